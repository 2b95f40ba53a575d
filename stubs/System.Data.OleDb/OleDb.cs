// Stand-in for the OLE DB providers (MSOLEDBSQL, Microsoft.ACE.OLEDB.12.0, Microsoft.Jet.OLEDB.4.0, MSDASQL, OraOLEDB.Oracle),
// which are Windows COM components: the OLE DB classes the module calls, handing the work to SQLite and ClosedXML.
// A database's Data Source names the SQLite file that stands in for it; an Excel workbook is loaded into an
// in-memory SQLite database, a table per worksheet, and written back when a command changed it.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Only five members, with the real enum's values; the real OleDbType has many more.
    /// </summary>
    public enum OleDbType
    {
        Integer = 3,
        Date = 7,
        BSTR = 8,
        Boolean = 11,
        IUnknown = 13
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    /// <summary>
    /// Derives from SqliteParameter, so it carries Sqlite's members, unlike the real sealed
    /// OleDbParameter, which derives from DbParameter.
    /// </summary>
    public class OleDbParameter : SqliteParameter
    {
    }

    public class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }
    }

    public class OleDbConnection : SqliteConnection
    {
        private readonly string m_workbook;
        private readonly bool m_headers;

        /// <summary>
        /// Whether a command changed the data since the workbook was last loaded or written
        /// </summary>
        private bool m_changed;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object extendedProperties;
            if (builder.TryGetValue("Extended Properties", out extendedProperties) && extendedProperties.ToString().Contains("Excel"))
            {
                m_workbook = builder["Data Source"].ToString();
                m_headers = extendedProperties.ToString().IndexOf("HDR=Yes", StringComparison.OrdinalIgnoreCase) >= 0;
                ConnectionString = "Data Source=:memory:;Pooling=False";
            }
            else
            {
                ConnectionString = new SqliteConnectionStringBuilder { DataSource = builder["Data Source"].ToString(), Pooling = false }.ToString();
            }
        }

        public override void Open()
        {
            base.Open();
            if (m_workbook != null)
            {
                m_changed = false;
                LoadWorkbook();
            }
        }

        public override void Close()
        {
            if (State == ConnectionState.Open)
            {
                // Closing an open connection writes a changed workbook back, a step the real
                // OleDbConnection does not take.
                WriteBack();
            }
            base.Close();
        }

        /// <summary>
        /// The restrictions argument is ignored and the table has only TABLE_NAME, whereas the real
        /// method filters by the restrictions and returns more columns such as TABLE_TYPE.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
            {
                throw new NotSupportedException("This OLE DB stand-in serves the Tables schema only");
            }
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME", typeof(string));
            foreach (string name in TableNames())
            {
                tables.Rows.Add(m_workbook != null ? name + "$" : name);
            }
            return tables;
        }

        /// <summary>
        /// Gives the OLE DB statement to SQLite: each ? marker becomes the name of the parameter at its position,
        /// and in a workbook [Sheet$] names the table Sheet. A statement other than a SELECT changes the data.
        /// </summary>
        internal string Translate(string statement, SqliteParameterCollection parameters)
        {
            StringBuilder text = new StringBuilder();
            char quote = '\0';
            int position = 0;
            foreach (char c in statement)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    quote = c == '[' ? ']' : c;
                }
                else if (c == '?' && position < parameters.Count)
                {
                    text.Append(parameters[position++].ParameterName);
                    continue;
                }
                text.Append(c);
            }
            m_changed |= !statement.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
            return m_workbook == null ? text.ToString() : Regex.Replace(text.ToString(), @"\[([^\]]*)\$\]", "[$1]");
        }

        /// <summary>
        /// Writes the tables back to the workbook when a command changed them.
        /// </summary>
        internal void WriteBack()
        {
            if (m_workbook == null || !m_changed)
            {
                return;
            }
            using (XLWorkbook workbook = new XLWorkbook())
            {
                foreach (string name in TableNames())
                {
                    IXLWorksheet sheet = workbook.Worksheets.Add(name);
                    using (SqliteDataReader reader = new SqliteCommand(string.Format("SELECT * FROM [{0}]", name), this).ExecuteReader())
                    {
                        int row = 1;
                        for (int column = 0; m_headers && column < reader.FieldCount; column++)
                        {
                            sheet.Cell(row, column + 1).Value = reader.GetName(column);
                        }
                        row += m_headers ? 1 : 0;
                        for (; reader.Read(); row++)
                        {
                            for (int column = 0; column < reader.FieldCount; column++)
                            {
                                sheet.Cell(row, column + 1).Value = reader.IsDBNull(column) ? Blank.Value : XLCellValue.FromObject(reader.GetValue(column));
                            }
                        }
                    }
                }
                workbook.SaveAs(m_workbook);
            }
            m_changed = false;
        }

        /// <summary>
        /// Loads every worksheet into a table named as the sheet; its columns are named by the header row, or F1, F2, ...,
        /// and typed REAL when their first value is a number, else TEXT, as the Excel provider types them by their cells.
        /// </summary>
        private void LoadWorkbook()
        {
            if (!File.Exists(m_workbook))
            {
                return;
            }
            using (XLWorkbook workbook = new XLWorkbook(m_workbook))
            {
                foreach (IXLWorksheet sheet in workbook.Worksheets)
                {
                    int columns = Math.Max(1, sheet.LastColumnUsed()?.ColumnNumber() ?? 0);
                    int rows = sheet.LastRowUsed()?.RowNumber() ?? 0;
                    int firstRow = m_headers ? 2 : 1;
                    List<string> names = new List<string>();
                    List<string> markers = new List<string>();
                    for (int column = 1; column <= columns; column++)
                    {
                        string header = m_headers ? sheet.Cell(1, column).GetString() : null;
                        IXLCell first = sheet.Column(column).CellsUsed().FirstOrDefault(cell => cell.Address.RowNumber >= firstRow);
                        names.Add(string.Format("[{0}] {1}", string.IsNullOrEmpty(header) ? "F" + column : header, first != null && first.Value.IsNumber ? "REAL" : "TEXT"));
                        markers.Add("@p" + column);
                    }
                    new SqliteCommand(string.Format("CREATE TABLE [{0}] ({1})", sheet.Name, string.Join(",", names)), this).ExecuteNonQuery();
                    SqliteCommand insert = new SqliteCommand(string.Format("INSERT INTO [{0}] VALUES ({1})", sheet.Name, string.Join(",", markers)), this);
                    markers.ForEach(marker => insert.Parameters.Add(new SqliteParameter { ParameterName = marker }));
                    for (int row = firstRow; row <= rows; row++)
                    {
                        for (int column = 1; column <= columns; column++)
                        {
                            insert.Parameters[column - 1].Value = ToValue(sheet.Cell(row, column).Value);
                        }
                        insert.ExecuteNonQuery();
                    }
                }
            }
        }

        private static object ToValue(XLCellValue value)
        {
            if (value.IsBlank)
            {
                return DBNull.Value;
            }
            if (value.IsBoolean)
            {
                return value.GetBoolean();
            }
            if (value.IsNumber)
            {
                return value.GetNumber();
            }
            if (value.IsDateTime)
            {
                return value.GetDateTime();
            }
            return value.ToString();
        }

        private List<string> TableNames()
        {
            List<string> names = new List<string>();
            using (SqliteDataReader reader = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", this).ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }
            return names;
        }
    }

    public class OleDbCommand : SqliteCommand
    {
        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection)
        {
        }

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            // The translated text replaces CommandText, so afterwards the command holds SQLite
            // text with parameter names, unlike the real OleDbCommand, which leaves CommandText as
            // set.
            CommandText = ((OleDbConnection)Connection).Translate(CommandText, Parameters);
            return base.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            int records = base.ExecuteNonQuery();
            ((OleDbConnection)Connection).WriteBack();
            return records;
        }
    }
}
