/*
 * Connects through the provider named in ORACLE_PROVIDER using a data source, login and password;
 * no initial catalog is set.
 */
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEOracle : DatabaseOLE
    {
        private const string ORACLE_PROVIDER = "OraOLEDB.Oracle";
        public OLEOracle(string dataSource, string user, string pwd)
        {
            OLEDataSource = dataSource;
            OLELogin = user;
            OLEPassword = pwd;
        }

        protected override string OLEProvider
        {
            get
            {
                return ORACLE_PROVIDER;
            }
        }

        /// <summary>
        /// Table names are inserted into statements unchanged.
        /// </summary>
        internal override string CreateTableName(OLETableDescriptor table)
        {
            return table.TableName;
        }

        /// <summary>
        /// Each column gets the positional '?' marker, so values must be supplied in statement
        /// order.
        /// </summary>
        internal override string CreateParameterName(IColumnDescriptor column)
        {
            return "?";
        }
    }
}
