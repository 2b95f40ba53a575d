/*
 * Plugs an OLEOracle connection into the generic OLEDBScope base, which supplies the connection
 * settings. Only the data source, user name and password reach the connection.
 */
using System;
using System.Activities;

using System.ComponentModel;
using System.ComponentModel.Composition;

using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Injection;

using CYVIVEX.Interface.Module.OLEDB.Designers;

namespace CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLEScopeDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "1BB510D1-FA09-4EA5-BA6A-8C6E713A8208")]
    [ExportMetadata("Type", typeof(OLEOracleScope))]
    [ExportMetadata("Name", "OLEOracleScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE Oracle Scope")]
    [ExportMetadata("Version", 2)]
	[ExportMetadata("Company", "Fentalin GmbH")]

	public class OLEOracleScope: OLEDBScope<OLEOracle>, ICyvivexPlugin
    {
		#region Constructor

		public OLEOracleScope()
		{
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// initialCatalog is accepted for the shared signature but not passed on; the other three
		/// values go to OLEOracle in the order dataSource, userName, password.
		/// </summary>
		protected override TableBasedOLE CreateOLEObject(String dataSource,
														String initialCatalog,
														String userName,
														String password)
		{
			return new OLEOracle(dataSource, userName, password);
		}

		#endregion Overrides
	}
}
