/*
 * Treats a spreadsheet file as an OLE DB source whose worksheets are tables. OpenConnection
 * returns false for an empty path and reads every described worksheet when the file exists.
 * Otherwise it runs a create statement for each described table. The connection string picks its
 * provider by process bitness and carries the header and mixed-data flags. Worksheet names are
 * held as the table descriptors inherited from TableBasedOLE, and they get the trailing '$' only
 * when they are queried.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEExcel : TableBasedOLE, IOLEExcel
    {
        public virtual bool ContainsHeaders { get; set; }
        public virtual string FileFullPath { get; set; }

        /// <summary>
        /// Written as the IMEX value of the connection string.
        /// </summary>
        public virtual int ImportMixedData { get; set; }

        /// <summary>
        /// Views the table descriptors as worksheet names; the setter replaces all of them with
        /// column-less descriptors and merges repeated names through AddTableDescription, so the
        /// names A and A yield one descriptor.
        /// </summary>
        public virtual string[] WorksheetNames
        {
            get 
            {
                List<string> worksheetNames = new List<string>();
                foreach (OLETableDescriptor descriptor in TableDescriptors)
                {
                    worksheetNames.Add(descriptor.TableName);
                }
                return worksheetNames.ToArray(); 
            }
            set
            {
                TableDescriptors = new OLETableDescriptor[0];
                foreach (string worksheetName in value)
                {
                    OLETableDescriptor ot = new OLETableDescriptor() { TableName = worksheetName, ColumnDescriptors = null };
                    AddTableDescription(ot);
                }
            }
        }

        /// <summary>
        /// Reads worksheet names from the provider's table schema and returns null when the schema
        /// could not be read.
        /// </summary>
        public virtual string[] GetSourceWorksheetNames()
        {
            DataTable schemaTable = GetTableSchema();
            if (schemaTable != null)
            {
                List<string> worksheetNames = new List<string>();
                foreach (DataRow row in schemaTable.Rows)
                {
                    string tableName = row["TABLE_NAME"].ToString();
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        // strip ' on start and end
                        if (tableName.EndsWith("'") && tableName.StartsWith("'"))
                        {
                            // Example: the schema name 'My Sheet$' loses its quotes to become My
                            // Sheet$, then its trailing '$' to become My Sheet; TrimEnd removes
                            // every trailing '$', not just one.
                            tableName = tableName.Substring(1, tableName.Length - 2);
                        }
                        // strip $ on end
                        if (tableName.EndsWith("$"))
                        {
                            tableName = tableName.TrimEnd('$');
                        }
                        worksheetNames.Add(tableName);
                    }
                    
                }
                return worksheetNames.ToArray();
            }
            return null;
        }



        /// <summary>
        /// Returns a copy that carries the '$' suffix used for worksheet queries, so Sheet1 becomes
        /// Sheet1$ while the stored descriptor keeps its plain name; the column array is shared,
        /// not copied.
        /// </summary>
        private OLETableDescriptor CreateExcelTableDescriptor(OLETableDescriptor source)
        {
            OLETableDescriptor ot = new OLETableDescriptor();
            ot.TableName = source.TableName;
            if (!ot.TableName.EndsWith("$"))
            {
                ot.TableName += "$";
            }
            ot.ColumnDescriptors = source.ColumnDescriptors;
            return ot;
        }

        /// <summary>
        /// Replaces the column descriptors of a descriptor with the same TableName instead of
        /// adding a second one; the comparison is exact and case-sensitive.
        /// </summary>
        public virtual void AddTableDescription(OLETableDescriptor table)
        {
            OLETableDescriptor existingOt = null;
            foreach (OLETableDescriptor d in TableDescriptors)
            {
                if (d.TableName == table.TableName)
                    existingOt = d;
            }
            if (existingOt != null)
            {
                existingOt.ColumnDescriptors = table.ColumnDescriptors;
                return;
            }
            AddTableDescriptor(table);
        }


        /// <summary>
        /// Defaults to 8.0 and is written after 'Excel ' in the extended properties.
        /// </summary>
        private string m_excelVersion = "8.0";

        public OLEExcel(string fileFullPath, bool containsHeaders)
        {
            FileFullPath = fileFullPath;
            ContainsHeaders = containsHeaders;
        }
        public virtual string ExcelVersion
        {
            get { return m_excelVersion; }
            set { m_excelVersion = value; }
        }

        public override string OLEConnectString
        {
            get {
                string hdr = "No";
                if (ContainsHeaders)
                    hdr = "Yes";
                
                // A 64-bit process uses the ACE 12.0 provider and a 32-bit one the Jet 4.0
                // provider. Example: headers on, version 8.0 and ImportMixedData 1 give Extended
                // Properties='Excel 8.0;HDR=Yes;IMEX=1'.
                if (Environment.Is64BitProcess)
                {
                    return string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source='{0}';Extended Properties='Excel {1};HDR={2};IMEX={3}'",
                        FileFullPath, ExcelVersion, hdr, ImportMixedData);
                }
                else 
                {
                    return string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source='{0}';Extended Properties='Excel {1};HDR={2};IMEX={3}';",
                        FileFullPath, ExcelVersion, hdr, ImportMixedData);
                }
             }
        }

        protected override bool ConnectionIsOpen()
        {
            return false;
        }

        public override bool ReadDataFromTable(OLETableDescriptor table)
        {
            return false;
        }

        public override bool OpenConnection()
        {
            if (string.IsNullOrEmpty(FileFullPath))
            {
                return false;
            }
            // An existing file is read; for a missing one, a create statement is run for each
            // described table.
            if (File.Exists(FileFullPath))
            {
                return ReadExcelTable();
            }
            return CreateExcelTable();
        }


        protected virtual bool ReadExcelTable()
        {
            bool valid = false;
            // With no descriptors nothing is read and false is returned.
            if (TableDescriptors != null && TableDescriptors.Length > 0)
            {
                try
                {
                    Connection = new OleDbConnection(OLEConnectString);
                    Connection.Open();
                    valid = true;
                    foreach (OLETableDescriptor table in TableDescriptors)
                    {
                        // The &= keeps reading the remaining worksheets after one fails, but any
                        // failure makes the result false.
                        valid &= ReadData(Connection, CreateExcelTableDescriptor(table));

                    }
                    Connection.Close();

                }
                catch (Exception exception)
                {
                    // The exception is recorded through AddError, and the shared Connection is
                    // closed if it was created.
                    AddError("ReadExcelTable", exception.Message);
                    if (Connection != null)
                    {
                        Connection.Close();
                    }
                }
            }
            return valid;
        }

        protected virtual bool CreateExcelTable()
        {
            // Returns true only when every create statement ran without an exception; the
            // exception itself is not recorded.
            if (TableDescriptors != null)
            {
                bool exception = false;
                try
                {
                    using (OleDbConnection oc = new OleDbConnection(OLEConnectString))
                    {
                        oc.Open();
                        foreach (OLETableDescriptor table in TableDescriptors)
                        {
                            using (OleDbCommand command = new OleDbCommand(CreateStatement(table), oc))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    exception = true;
                }
                return !exception;
            }
            return false;
        }

        /// <summary>
        /// Names the dataset table by appending '$' to the given table name.
        /// </summary>
        protected override string CreateDataSetTableName(string tableName)
        {
            return tableName + "$";
        }
    }
}
