/*
 * Plugs an OLEODBC connection into the generic OLEDBScope base, which supplies the connection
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
    [ExportMetadata("ID", "E2A24FCC-BDB9-49AC-97B3-35FF2D62E1F3")]
    [ExportMetadata("Type", typeof(OLEODBCScope))]
    [ExportMetadata("Name", "OLEODBCScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE ODBC Scope")]
    [ExportMetadata("Version", 1)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class OLEODBCScope: OLEDBScope<OLEODBC>, ICyvivexPlugin
    {
		#region Constructor

		public OLEODBCScope()
		{
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// initialCatalog is accepted for the shared signature but ignored; the other three values
		/// go to OLEODBC in the order dataSource, userName, password.
		/// </summary>
		protected override TableBasedOLE CreateOLEObject(String dataSource,
														String initialCatalog,
														String userName,
														String password)
		{
			return new OLEODBC(dataSource, userName, password);
		}

		#endregion Overrides
	}
}
