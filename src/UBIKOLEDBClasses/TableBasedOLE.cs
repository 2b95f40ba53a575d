/*
 * Adds an ordered list of table descriptors to OLEBase, with a view of it as names, and reads the
 * provider's table schema over a short-lived connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public abstract class TableBasedOLE : OLEBase
    {
        public virtual OLETableDescriptor[] TableDescriptors
        { 
            // The getter returns a fresh array, so editing that array does not change the list;
            // use AddTableDescriptor, or the setter, which replaces the list with the given items.
            get { return m_tables.ToArray(); } 
            set { m_tables = new List<OLETableDescriptor>(); m_tables.AddRange(value); }  
        }

        public virtual void AddTableDescriptor(OLETableDescriptor table)
        {
            m_tables.Add(table);
        }
        /// <summary>
        /// Container for TableDescriptor objects
        /// </summary>
        private List<OLETableDescriptor> m_tables = new List<OLETableDescriptor>();

        public virtual string[] TableNames
        {
            get
            {
                List<string> tableNames = new List<string>();
                foreach (OLETableDescriptor descriptor in TableDescriptors)
                {
                    tableNames.Add(descriptor.TableName);
                }
                return tableNames.ToArray();
            }
            // Replaces all descriptors with column-less ones named as given; duplicate names are
            // kept, unlike the merging in the OLEExcel worksheet setter.
            set
            {
                TableDescriptors = new OLETableDescriptor[0];
                foreach (string tableName in value)
                {
                    OLETableDescriptor ot = new OLETableDescriptor() { TableName = tableName, ColumnDescriptors = null };
                    AddTableDescriptor(ot);
                }
            }
        }

        /// <summary>
        /// Opens its own connection and applies no restrictions to the Tables schema, so every
        /// table the provider lists is returned; on failure the error is recorded and null is
        /// returned.
        /// </summary>
        public virtual DataTable GetTableSchema()
        {
            try
            {
                using (OleDbConnection oc = new OleDbConnection(OLEConnectString))
                {
                    oc.Open();
                    DataTable schemaTable = oc.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    oc.Close();
                    return schemaTable;
                }
            }
            catch (Exception exception)
            {
                AddError("GetTableSchema", exception.Message);
            }
            return null;
        }

    }
}
