namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.ComponentModel;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.WorkflowBase.Attributes;
    using CYVIVEX.Interface.Module.OLEDB;

    /// <summary>
    /// Create a scope for an ms sql database
    /// </summary>
    [Designer(typeof(UBIKOLEScopeDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("Z Obsolete Activities")]
    public class CreateOLESQLScope : CYVIVEX.Interface.Module.OLEDB.old.CreateOLEDBScope<OLESQL>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateOLESQLScope"/> class.
        /// </summary>
        public CreateOLESQLScope()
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
            // All four values are passed on, in the order of the parameters. Unlike the Oracle
            // scope, this one uses the initial catalog, so the catalogue set on the scope reaches
            // the connection.
            return new OLESQL(dataSource, initialCatalog, userName, password);
        }
    }
}
