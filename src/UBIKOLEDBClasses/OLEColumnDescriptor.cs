using System;
using System.Data;
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    /// <summary>
    /// Represents a column of a table within a row of a data table
    /// Connects the column-name of the data table with the 
    /// column.index of the database table
    /// </summary>
    public class OLEColumnDescriptor : IColumnDescriptor
    {
        public virtual string Name { get; set; }
        public virtual string ParameterName { get { return "@" + Name; } }
        public virtual DbType Type { get; set; }
        /// <summary>
        /// Only Boolean, String, Int32 and DateTime are mapped. Every other DbType falls back to
        /// IUnknown.
        /// </summary>
        public virtual OleDbType OleDbType {
            get {
                switch (Type)
                {
                    case DbType.Boolean:
                        return OleDbType.Boolean;
                    case DbType.String:
                        return OleDbType.BSTR;
                    case DbType.Int32:
                        return OleDbType.Integer;
                    case DbType.DateTime:
                        return OleDbType.Date;
                    default:
                        return OleDbType.IUnknown;

                }
            }
        }
        public virtual bool IsPrimary { get; set; }

        public virtual string ID { get; set; }

        /// <summary>
        /// Compares ID only. Descriptors with different names but the same ID are equal, and two
        /// null IDs also match.
        /// </summary>
        public override bool Equals(object obj)
        {
            OLEColumnDescriptor cd = obj as OLEColumnDescriptor;
            return cd != null && cd.ID == ID;
        }
    }
}
