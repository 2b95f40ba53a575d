/*
 * Connects through the MSDASQL provider to an ODBC data source with a login and password.
 */
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEODBC : DatabaseOLE
    {
        private const string ODBC_PROVIDER = "MSDASQL";
        public OLEODBC(string dataSource, string user, string pwd)
        {
            OLEDataSource = dataSource;
            OLELogin = user;
            OLEPassword = pwd;
        }

        protected override string OLEProvider
        {
            get
            {
                return ODBC_PROVIDER;
            }
        }
        /// <summary>
        /// Statements use the descriptor's TableName exactly as given.
        /// </summary>
        internal override string CreateTableName(OLETableDescriptor table)
        {
            return table.TableName;
        }

        /// <summary>
        /// Parameters are positional '?' markers, bound in the order they appear in the statement
        /// text.
        /// </summary>
        internal override string CreateParameterName(IColumnDescriptor column)
        {
            return "?";
        }
    }
}
