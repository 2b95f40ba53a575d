/*
 * Describes one table by name and columns and builds SELECT, INSERT and UPDATE text from them. It
 * asks the given OLEBase to format table names, column names and parameter markers, so each
 * provider can apply its own syntax.
 */
using System;
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    /// <summary>
    /// Descriptor class for a table in a data table
    /// </summary>
    public class OLETableDescriptor
    {
        /// <summary>
        /// Table name
        /// </summary>
        public virtual string TableName { get; set; }
        /// <summary>
        /// container for column descriptors
        /// </summary>
        public virtual IColumnDescriptor[] ColumnDescriptors { get; set; }

        /// <summary>
        /// Base descriptors report true; OLEQueryDescriptor overrides this to false.
        /// </summary>
        public virtual bool ExecuteOnDbOpen()
        {
            return true;
        }

        public virtual string SelectStatement(OLEBase ole)
        {
            // Without column descriptors every column is selected with '*'; otherwise columns with
            // empty names are skipped, so A, an unnamed column and B yield SELECT A,B FROM T, with
            // names as formatted by ole.
            string columns = "*";
            if (ColumnDescriptors != null && ColumnDescriptors.Length > 0)
            {
                columns = "";
                foreach (IColumnDescriptor c in ColumnDescriptors)
                {
                    if (!string.IsNullOrEmpty(c.Name))
                    {
                        if (columns.Length > 0)
                            columns += ",";
                        columns += ole.CreateColumnName(c);
                    }
                }
            }
            return string.Format("SELECT {0} FROM {1}", columns, ole.CreateTableName(this));
        }

        public virtual string InsertStatement(OLEBase ole)
        {
            // Returns null without column descriptors; otherwise every column, named or not, gets
            // a name and a marker, so A and B with '?' markers give INSERT INTO T (A,B) VALUES
            // (?,?).
            if (ColumnDescriptors != null)
            {
                string columns = "";
                string values = "";
                foreach (IColumnDescriptor c in ColumnDescriptors)
                {
                    if (columns.Length > 0)
                        columns += ",";
                    if (values.Length > 0)
                        values += ",";
                    columns += ole.CreateColumnName(c);
                    values += ole.CreateParameterName(c);
                }
                return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", ole.CreateTableName(this), columns, values);
            }
            return null;
        }

        public virtual string UpdateStatement(OLEBase ole)
        {
            if (ColumnDescriptors != null)
            {
                string wheres = "";
                string sets = "";
                foreach (IColumnDescriptor c in ColumnDescriptors)
                {
                    // Primary columns form the WHERE clause joined by AND, and the rest form the
                    // SET list. For Id primary and Name with '?' markers, the text is UPDATE T SET
                    // Name=? WHERE Id=?, so positional markers run SET first and WHERE last
                    // whatever the descriptor order.
                    if (c.IsPrimary)
                    {
                        if (wheres.Length > 0)
                            wheres += " AND ";
                        wheres += String.Format("{0}={1}", ole.CreateColumnName(c), ole.CreateParameterName(c));
                    }
                    else
                    {
                        if (sets.Length > 0)
                            sets += ",";
                        sets += String.Format("{0}={1}", ole.CreateColumnName(c), ole.CreateParameterName(c));
                    }
                }

                return string.Format("UPDATE {0} SET {1} WHERE {2}", ole.CreateTableName(this), sets, wheres);
            }
            return null;

        }
    }
}
