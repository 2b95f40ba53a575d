/*
 * Connects through the MSOLEDBSQL provider with a data source and initial catalog, optionally with
 * a login and password, and supplies a network-library setting as an additional parameter.
 */
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLESQL : DatabaseOLE
    {
        private const string SQL_PROVIDER = "MSOLEDBSQL";
        private const string SQL_NETWORK_LIBRARY = "Network Library=DBMSSOCN";

        public OLESQL(string dataSource, string initialCatalog, string user, string pwd)
        {
            OLEDataSource = dataSource;
            OLELogin = user;
            OLEPassword = pwd;
            OLEInitialCatalog = initialCatalog;
        }
        /// <summary>
        /// Leaves login and password null; only the data source and catalog are set.
        /// </summary>
        public OLESQL(string dataSource, string initialCatalog)
        {
            OLEDataSource = dataSource;
            OLELogin = null;
            OLEPassword = null;
            OLEInitialCatalog = initialCatalog;
        }

        protected override string OLEProvider
        {
            get {
                return SQL_PROVIDER; 
                }
        }

        protected override string OLEAdditionalParameter
        {
            get
            {
                return SQL_NETWORK_LIBRARY;
            }
        }

        /// <summary>
        /// Columns use positional '?' markers, so parameters bind in the order they appear.
        /// </summary>
        internal override string CreateParameterName(IColumnDescriptor column)
        {
            return "?";
        }
    }
}
