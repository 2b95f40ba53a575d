namespace CYVIVEX.Interface.Module.OLEDB
{
    using System;
    using System.Data.OleDb;

    /// <summary>
    /// a base for any connection to a database
    /// </summary>
    public abstract class DatabaseOLE : TableBasedOLE
    {
        /// <summary>
        /// Gets the ole provider.
        /// </summary>
        /// <value>The ole provider.</value>
        protected abstract string OLEProvider { get; }

        /// <summary>
        /// Gets or sets the ole data source.
        /// </summary>
        /// <value>The ole data source.</value>
        protected virtual string OLEDataSource { get; set; }
        /// <summary>
        /// Gets or sets the ole login.
        /// </summary>
        /// <value>The ole login.</value>
        protected virtual string OLELogin { get; set; }
        /// <summary>
        /// Gets or sets the ole password.
        /// </summary>
        /// <value>The ole password.</value>
        protected virtual string OLEPassword { get; set; }
        /// <summary>
        /// Gets or sets the ole initial catalog.
        /// </summary>
        /// <value>The ole initial catalog.</value>
        protected virtual string OLEInitialCatalog { get; set; }

        /// <summary>
        /// Gets the ole additional parameter.
        /// </summary>
        /// <value>The ole additional parameter.</value>
        protected virtual string OLEAdditionalParameter
        {
            get
            {
                // Null means nothing is appended to the connect string. Subclasses override this
                // to add provider-specific settings.
                return null;
            }
        }

        /// <summary>
        /// Gets the ole connect string.
        /// </summary>
        /// <value>The ole connect string.</value>
        public override string OLEConnectString
        {
            get
            {
                string connString = null;
                // A null login selects integrated security. An empty login still takes the User ID
                // branch. For example, provider P with data source "(local)" gives
                // "Provider=P;Data Source=(local);Integrated Security=SSPI;".
                if (OLELogin == null)
                {
                    connString = string.Format("Provider={0};Data Source={1};Integrated Security=SSPI;", OLEProvider, OLEDataSource);
                }
                else
                {
                    connString = string.Format("Provider={0};Data Source={1};User ID={2};Password={3};", OLEProvider, OLEDataSource, OLELogin, OLEPassword);
                }
                if (!string.IsNullOrEmpty(OLEInitialCatalog))
                {
                    // The catalog is appended after the credentials, for example "...;Initial
                    // Catalog=Southwind;".
                    connString += string.Format("Initial Catalog={0};", OLEInitialCatalog);
                }
                if (!string.IsNullOrEmpty(OLEAdditionalParameter))
                {
                    // A trailing semicolon is added here, so overrides return the parameter
                    // without one.
                    connString += string.Format("{0};", OLEAdditionalParameter);
                }
                return connString;
            }
        }

        /// <summary>
        /// Tells whether the connection is open.
        /// </summary>
        /// <returns><c>true</c> if the connection is open, <c>false</c> otherwise</returns>
        protected override bool ConnectionIsOpen()
        {
            return Connection != null && Connection.State == System.Data.ConnectionState.Open;
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public override bool OpenConnection()
        {
            // On open, only tables whose descriptor answers ExecuteOnDbOpen are read.
            return FetchDataFromTables(TableDescriptors);
        }

        /// <summary>
        /// Reads the data from table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public override bool ReadDataFromTable(OLETableDescriptor table)
        {
            // forceRead bypasses ExecuteOnDbOpen, so this single table is always read.
            return FetchDataFromTables(new OLETableDescriptor[] { table }, true);
        }

        /// <summary>
        /// Fetches the data from tables.
        /// </summary>
        /// <param name="tables">The tables.</param>
        /// <param name="forceRead">if set to <c>true</c> [force read].</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        private bool FetchDataFromTables(OLETableDescriptor[] tables, bool forceRead = false)
        {
            bool returnValue = false;
            try
            {
                Connection = new OleDbConnection(OLEConnectString);
                Connection.Open();
                returnValue = true;
                // returnValue is already true once Open succeeds, so with no tables it only
                // reports the open. A failed ReadData clears it, but the remaining tables are
                // still read.
                if (tables != null && tables.Length > 0)
                {
                    foreach (OLETableDescriptor td in tables)
                    {
                        if (forceRead || td.ExecuteOnDbOpen())
                        {
                            returnValue &= ReadData(Connection, td);
                        }
                    }
                }
                // The adapters stored by ReadData keep this connection. A data adapter opens a
                // closed connection for the duration of Update.
                Connection.Close();
            }
            catch (Exception e)
            {
                // Exceptions are recorded in the error stack rather than rethrown. If Open throws,
                // the result stays false.
                AddError("ReadData", e.Message);
            }
            return returnValue;
        }
    }
}
