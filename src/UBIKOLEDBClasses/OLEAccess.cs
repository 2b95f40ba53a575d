/*
 * Supplies connection details for a file database opened through the ACE OLE DB provider, with an
 * optional database password.
 */
using System.Data.OleDb;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEAccess : DatabaseOLE
    {
        private const string ACCESS_PROVIDER = "Microsoft.ACE.OLEDB.12.0";

        public OLEAccess(string dataSource, string pwd)
        {
            OLEDataSource = dataSource;
            OLEPassword = pwd;
        }

        protected override string OLEProvider
        {
            get
            {
                return ACCESS_PROVIDER;
            }
        }

        public override string OLEConnectString
        {
            get
            {
                string ole = null;
                // With a password, the string carries the Jet database-password property; without
                // one, source db.accdb yields the provider, Data Source=db.accdb and Persist
                // Security Info=False.
                if (!string.IsNullOrEmpty(OLEPassword))
                    ole = string.Format("Provider={0};Data Source={1};Jet OLEDB:Database Password={2};", OLEProvider, OLEDataSource, OLEPassword);
                else
                    ole = string.Format("Provider={0};Data Source={1};Persist Security Info=False;", OLEProvider, OLEDataSource);
                return ole;
            }
        }

        /// <summary>
        /// Every column maps to the positional '?' marker, so parameters bind by position rather
        /// than by name.
        /// </summary>
        internal override string CreateParameterName(IColumnDescriptor column)
        {
            return "?";
        }
    }
}
