/*
 * Opens the workbook at FullPath through OLEExcel and outputs a new list of its worksheet names.
 * It needs no enclosing scope. A null or empty path returns false and leaves WorksheetNames unset;
 * any other path returns true once the names are read.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.ComponentModel.Composition;

using CYVIVEX.Interface.Module.OLEDB.Designers;

using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Injection;

namespace  CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLEDefaultDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "9FC65486-673B-4AD6-B8F0-DA74BA8800F2")]
    [ExportMetadata("Type", typeof(GetExcelWorksheetNames))]
    [ExportMetadata("Name", "GetExcelWorksheetNames")]
    [ExportMetadata("Description", "WF Activity: Get OLE Excel Worksheet names")]
    [ExportMetadata("Version", 1)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class GetExcelWorksheetNames: CYVIVEXNativeActivity<bool>, ICyvivexPlugin
    {
		#region Arguments

		public InArgument<string> FullPath {get; set;}
		public OutArgument<List<string>> WorksheetNames {get; set;}

		#endregion Arguments

		#region Constructor

		public GetExcelWorksheetNames()
			: base()
		{
		}

		#endregion Constructor

		#region Methods

		protected override void Execute(NativeActivityContext context)
		{
			var result = false;
			var fullPath = FullPath.Get(context);

			if (!String.IsNullOrEmpty(fullPath))
			{
				// Passes false where OLEExcelScope passes its ContainsHeaders setting.
				var ole = new OLEExcel(fullPath, false);
				// The names are copied into a new List so the output does not share the sequence
				// OLEExcel returned.
				WorksheetNames.Set(context, new List<string>(ole.GetSourceWorksheetNames()));

				result = true;
			}

			Result.Set(context, result);
		}

		#endregion Methods
	}
}
