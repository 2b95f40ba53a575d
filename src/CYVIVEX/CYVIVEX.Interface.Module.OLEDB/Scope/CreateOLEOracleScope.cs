namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.ComponentModel;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.WorkflowBase.Attributes;
    using CYVIVEX.Interface.Module.OLEDB;

    /// <summary>
    /// Create a scope for a oracle database
    /// </summary>
    [Designer(typeof(UBIKOLEScopeDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("Z Obsolete Activities")]
    public class CreateOLEOracleScope : CYVIVEX.Interface.Module.OLEDB.old.CreateOLEDBScope<OLEOracle>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateOLEOracleScope"/> class.
        /// </summary>
        public CreateOLEOracleScope()
        {

        }

        /// <summary>
        /// Creates the ole object.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="initialCatalog">The initial catalog.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>TableBasedOLE.</returns>
        protected override TableBasedOLE CreateOLEObject(string dataSource, string initialCatalog, string userName, string password)
        {
            // The initial catalog is not passed on. OLEOracle is built from the data source, user
            // name and password only, so a catalogue set on this scope has no effect on the
            // connection it creates.
            return new OLEOracle(dataSource, userName, password);
        }
    }
}
