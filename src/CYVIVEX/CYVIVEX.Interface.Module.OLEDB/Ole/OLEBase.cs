namespace CYVIVEX.Interface.Module.OLEDB
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using CYVIVEX.Interface.Data.Kernel;

    /// <summary>
    /// Base class for any ole database interaction
    /// </summary>
    public abstract class OLEBase : IOLEDatabase
    {
        /// <summary>
        /// The statement error code
        /// </summary>
        const int ERROR_CODE = -1;

        /// <summary>
        /// Gets the ole connect string.
        /// </summary>
        /// <value>The ole connect string.</value>
        public abstract string OLEConnectString { get; }

        /// <summary>
        /// Connections the is open.
        /// </summary>
        /// <returns><c>true</c> if the connection is open, <c>false</c> otherwise</returns>
        protected abstract bool ConnectionIsOpen();

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <returns></returns>
        public abstract bool OpenConnection();

        /// <summary>
        /// Reads the data from table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        public abstract bool ReadDataFromTable(OLETableDescriptor table);

        /// <summary>
        /// Gets or sets the data set.
        /// </summary>
        /// <value>The data set.</value>
        protected virtual DataSet DataSet { get; set; }

        // The errors that occured during operations
        List<string> m_errors = new List<string>();
        // Every row that is to be updated with this provider should be put here in order to reference the operations later
        List<DataRow> m_rowsToUpdate = new List<DataRow>();

        /// <summary>
        /// There is one adapter per table name. Update finds it through DataRow.Table.TableName, so
        /// the key must equal the DataSet table name used in Fill.
        /// </summary>
        Dictionary<string, OleDbDataAdapter> m_adapter = new Dictionary<string, OleDbDataAdapter>();

        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>The connection.</value>
        protected OleDbConnection Connection { get; set; }

        /// <summary>
        /// Executes the non query statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <returns>The number of created or modified rows.</returns>
        public virtual int ExecuteNonQueryStatement(OLENonQueryStatement statement)
        {
            int ret = ERROR_CODE;
            // A null or empty statement returns -1 without opening a connection and without
            // logging an error.
            if (statement != null && !string.IsNullOrEmpty(statement.Statement))
            {
                try
                {
                    // Each statement gets its own connection, which is disposed when the using
                    // blocks end.
                    using (Connection = new OleDbConnection(OLEConnectString))
                    using (OleDbCommand command = new OleDbCommand(statement.Statement, Connection))
                    {
                        Connection.Open();
                        // For statements other than INSERT, UPDATE or DELETE, ExecuteNonQuery
                        // returns -1, which matches ERROR_CODE.
                        ret = command.ExecuteNonQuery();
                    }
                }
                catch (Exception exception)
                {
                    AddError("ExecuteNonQueryStatement", exception.Message);
                    ret = ERROR_CODE;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a string to an OLE table type
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string TypeToString(DbType type)
        {
            // Only these four types map to a column type. Every other type yields an empty string,
            // and CreateStatement drops such columns.
            switch (type)
            {
                case DbType.Boolean: return "boolean";
                case DbType.String: return "string";
                case DbType.Int32: return "int";
                case DbType.DateTime: return "datetime";
                default: return "";
            }
        }

        /// <summary>
        /// Reads the data.
        /// </summary>
        /// <param name="oleConnection">The ole connection.</param>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        protected virtual bool ReadData(
            OleDbConnection oleConnection,
            OLETableDescriptor table)
        {
            bool returnValue = true;
            try
            {
                if (oleConnection != null && table != null)
                {
                    // The descriptor builds the select text and receives this instance, so the SQL
                    // can depend on the provider class.
                    OleDbDataAdapter adapter = new OleDbDataAdapter(table.SelectStatement(this), oleConnection);
                    adapter.TableMappings.Add(table.TableName, table.TableName);
                    // The update and insert commands are attached before Fill so that the stored
                    // adapter can write rows back later.
                    SetUpdateStatement(adapter, oleConnection, table);
                    SetInsertStatement(adapter, oleConnection, table);
                    // A single DataSet is shared by all tables read through this instance. It is
                    // created on first use.
                    if (DataSet == null)
                    {
                        DataSet = new DataSet();
                    }
                    adapter.Fill(DataSet, table.TableName);
                    // A re-read replaces the earlier adapter, so Update uses the commands from the
                    // latest read of that table.
                    if (m_adapter.ContainsKey(table.TableName))
                    {
                        m_adapter.Remove(table.TableName);
                    }
                    m_adapter.Add(table.TableName, adapter);
                }
            }
            catch (Exception exception)
            {
                // On failure, no adapter is stored for the table, and its rows are skipped by
                // Update.
                AddError("ReadData", exception.Message);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the insert statement.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="table">The table.</param>
        protected virtual void SetInsertStatement(OleDbDataAdapter adapter, OleDbConnection connection, OLETableDescriptor table)
        {
            if (adapter != null && table != null && table.ColumnDescriptors != null)
            {
                string statement = table.InsertStatement(this);
                if (statement != null)
                {
                    // OleDb binds parameters by position, so the descriptor order must match the
                    // placeholder order in the insert statement.
                    List<OleDbParameter> parameter = new List<OleDbParameter>();
                    foreach (IColumnDescriptor column in table.ColumnDescriptors)
                    {
                        parameter.Add(new OleDbParameter
                        {
                            ParameterName = column.ParameterName,
                            DbType = column.Type,
                            SourceColumn = column.Name
                        });
                    }
                    OleDbCommand command = new OleDbCommand(statement, connection);
                    command.Parameters.AddRange(parameter.ToArray());
                    adapter.InsertCommand = command;
                }
            }
        }

        /// <summary>
        /// Sets the update statement.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="table">The table.</param>
        protected virtual void SetUpdateStatement(OleDbDataAdapter adapter, OleDbConnection connection, OLETableDescriptor table)
        {
            if (adapter != null && table != null && table.ColumnDescriptors != null)
            {
                string statement = table.UpdateStatement(this);
                if (statement != null)
                {
                    List<OleDbParameter> primary = new List<OleDbParameter>();
                    List<OleDbParameter> nonprimary = new List<OleDbParameter>();
                    // Parameters are split so that the SET values come before the key values.
                    foreach (IColumnDescriptor column in table.ColumnDescriptors)
                    {
                        OleDbParameter parameter = new OleDbParameter
                        {
                            DbType = column.Type,
                            SourceColumn = column.Name,
                            ParameterName = column.ParameterName
                        };

                        if (column.IsPrimary)
                        {
                            primary.Add(parameter);
                        }
                        else
                        {
                            nonprimary.Add(parameter);
                        }
                    }
                    OleDbCommand command = new OleDbCommand(statement, connection);
                    command.Parameters.AddRange(nonprimary.ToArray());
                    // Primary parameters go last to match an UPDATE whose WHERE clause holds the
                    // key columns. For example, Id (primary), Name and Price bind as Name, Price,
                    // Id.
                    command.Parameters.AddRange(primary.ToArray());
                    adapter.UpdateCommand = command;
                }
            }
        }

        /// <summary>
        /// Creates the name of the column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal virtual string CreateColumnName(IColumnDescriptor column)
        {
            // This is an override hook; the base uses the descriptor name unchanged.
            return column.Name;
        }

        /// <summary>
        /// Creates the name of the parameter.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal virtual string CreateParameterName(IColumnDescriptor column)
        {
            return column.ParameterName;
        }

        /// <summary>
        /// Creates the name of the data set table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        protected virtual string CreateDataSetTableName(string tableName)
        {
            return tableName;
        }

        /// <summary>
        /// Tries the get data table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        public virtual bool TryGetDataTable(string tableName, out DataTable table)
        {
            table = null;
            if (DataSet != null)
            {
                // A missing table yields null, so the method returns false.
                table = DataSet.Tables[CreateDataSetTableName(tableName)];
            }
            return table != null;
        }

        /// <summary>
        /// Creates the statement.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns></returns>
        protected virtual string CreateStatement(OLETableDescriptor descriptor)
        {
            string columns = "";
            // Columns with an unmapped type or an empty name are skipped. Name (String) and Count
            // (Int32) give "CREATE TABLE [T] ([Name] string,[Count] int)".
            foreach (IColumnDescriptor column in descriptor.ColumnDescriptors)
            {
                string columnType = TypeToString(column.Type);
                if (!string.IsNullOrEmpty(columnType) && !string.IsNullOrEmpty(column.Name))
                {
                    if (columns.Length > 0)
                    {
                        columns += ",";
                    }
                    columns += string.Format("[{0}] {1}", CreateColumnName(column), columnType);
                }
            }
            return string.Format("CREATE TABLE {0} ({1})", CreateTableName(descriptor), columns);
        }

        /// <summary>
        /// Creates the name of the table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        internal virtual string CreateTableName(OLETableDescriptor table)
        {
            // Brackets allow table names that contain spaces.
            return string.Format("[{0}]", table.TableName);
        }

        /// <summary>
        /// Registers for update.
        /// </summary>
        /// <param name="row">The row.</param>
        public virtual void RegisterForUpdate(DataRow row)
        {
            // Duplicates are ignored, so a row changed in several columns is submitted once.
            if (!m_rowsToUpdate.Contains(row))
            {
                m_rowsToUpdate.Add(row);
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <returns></returns>
        public virtual bool Update()
        {
            bool hasErrors = false;
            // Rows are grouped by table name so that each group goes to that table's adapter in a
            // single call.
            Dictionary<string, List<DataRow>> tables = new Dictionary<string, List<DataRow>>();
            foreach (DataRow row in this.m_rowsToUpdate)
            {
                string tableName = row.Table.TableName;
                if (tables.ContainsKey(tableName))
                {
                    List<DataRow> rows;
                    if (tables.TryGetValue(tableName, out rows))
                    {
                        rows.Add(row);
                    }
                }
                else
                {
                    tables.Add(tableName, new List<DataRow> { row });
                }
            }
            foreach (KeyValuePair<string, List<DataRow>> pair in tables)
            {
                // A failure on one table is logged, and the remaining tables are still updated.
                try
                {
                    OleDbDataAdapter adapter;
                    // Rows whose table has no adapter are skipped without an error.
                    if (this.m_adapter.TryGetValue(pair.Key, out adapter))
                    {
                        // The adapter chooses insert or update for each row from its RowState.
                        adapter.Update(pair.Value.ToArray());
                    }
                }
                catch (Exception exc)
                {
                    AddError("Update", exc.Message);
                    hasErrors = true;
                }
            }
            return !hasErrors;
        }

        /// <summary>
        /// Adds the error.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="errorText">The error text.</param>
        protected virtual void AddError(string member, string errorText)
        {
            // This produces entries such as "Update @ yyyy.MM.dd HH:mm:ss: message" in local time.
            string error = string.Format("{0} @ {1}: {2}", member, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), errorText);
            this.m_errors.Add(error);
        }

        /// <summary>
        /// Errors the stack.
        /// </summary>
        /// <returns></returns>
        public string[] ErrorStack()
        {
            // The array is a copy, so callers cannot alter the stored errors.
            return m_errors.ToArray();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose releases the connection, the adapters and the data. Recorded errors and
            // registered rows are kept.
            if (Connection != null)
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
            Connection = null;
            m_adapter.Clear();
            if (DataSet != null)
            {
                DataSet.Clear();
            }
            DataSet = null;
        }
    }
}
