/*
 * Plugs an OLEAccess connection into the generic OLEDBScope base, which supplies the connection
 * settings. Of those settings, this factory uses only the data source and password.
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
    [ExportMetadata("ID", "66CA1D40-0968-44FD-B574-758B22D037A3")]
    [ExportMetadata("Type", typeof(OLEAccessScope))]
    [ExportMetadata("Name", "OLEAccessScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE Access Scope")]
    [ExportMetadata("Version", 1)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class OLEAccessScope: OLEDBScope<OLEAccess>, ICyvivexPlugin
    {
		#region Constructor

		public OLEAccessScope()
		{
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// initialCatalog and userName are accepted for the shared signature but not passed on;
		/// only dataSource and password reach the OLEAccess constructor.
		/// </summary>
		protected override TableBasedOLE CreateOLEObject(String dataSource,
														String initialCatalog,
														String userName,
														String password)
		{
			return new OLEAccess(dataSource, password);
		}

		#endregion Overrides
	}
}
