/*
 * Plugs an OLESQL connection into the generic OLEDBScope base, which supplies the connection
 * settings. Unlike the other database scopes, this one uses all four settings, including the
 * initial catalog.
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
    [ExportMetadata("ID", "12DC1B9B-5766-485C-85D3-5871B8FCA73C")]
    [ExportMetadata("Type", typeof(OLESQLScope))]
    [ExportMetadata("Name", "OLESQLScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE SQL Scope")]
    [ExportMetadata("Version", 2)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class OLESQLScope: OLEDBScope<OLESQL>, ICyvivexPlugin
    {
		#region Constructor

		public OLESQLScope()
		{
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// All four values are forwarded to OLESQL in the same order they are received.
		/// </summary>
		protected override TableBasedOLE CreateOLEObject(String dataSource,
														String initialCatalog,
														String userName,
														String password)
		{
			return new OLESQL(dataSource, initialCatalog, userName, password);
		}

		#endregion Overrides
	}
}
