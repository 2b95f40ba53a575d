/*
 * Runs a SQL statement through the connection that an enclosing scope publishes as OLEDBProperty,
 * and hands the resulting DataTable to its children. Execute builds an OLEQueryDescriptor from the
 * statement, a table name and the inherited Columns collection, then asks the connection to read.
 * It then fetches the loaded table by the same name, sets the Table and Rows outputs and publishes
 * the table as OLETableProperty. Children run only after all of this. Result is true only when the
 * connection property exists, the read succeeds and the table can be retrieved.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.ComponentModel;
using System.ComponentModel.Composition;

using CYVIVEX.Interface.Data.Kernel;
using CYVIVEX.Interface.Module.OLEDB.Designers;

using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Injection;

namespace CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLEQueryDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "955B218C-8E05-4581-80BA-27459003FE3E")]
    [ExportMetadata("Type", typeof(CreateOLEQueryScope))]
    [ExportMetadata("Name", "OLEQueryScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE Query Scope")]
    [ExportMetadata("Version", 2)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class CreateOLEQueryScope: CreateOLETableScope, ICyvivexPlugin
    {
		#region Arguments

		public InArgument<String> SQLStatement {get; set;}

		#endregion Arguments

		#region Constructor

		public CreateOLEQueryScope()
			: base()
		{
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// Returns the text of the TableName argument's expression, from ToString, instead of
		/// evaluating it against the context; returns null when the argument or its expression is
		/// absent.
		/// </summary>
		protected override string GetTableName(NativeActivityContext context)
		{
			if (TableName != null && TableName.Expression != null)
			{
				return TableName.Expression.ToString();
			}

			return null;
		}

		protected override void Execute(NativeActivityContext context)
		{
			var result = false;
			var oledbprop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;

			if (oledbprop != null)
			{
				var queryDescriptor = new OLEQueryDescriptor();

				queryDescriptor.OLEStatement = new OLEQueryStatement(SQLStatement.Get(context));

				string tableName = GetTableName(context);

				// When no name is given, the descriptor's own TableName is taken instead, so the
				// lookup below uses the same name the read was made with.
				if (!string.IsNullOrEmpty(tableName))
				{
					queryDescriptor.TableName = tableName;
				}
				else
				{
					tableName = queryDescriptor.TableName;
				}

				queryDescriptor.ColumnDescriptors = Columns.ToArray();

				if (oledbprop.OLEDB.ReadDataFromTable(queryDescriptor))
				{
					// The table is looked up by name after the read; a successful read alone does
					// not make Result true.
					if (oledbprop.OLEDB.TryGetDataTable(tableName, out DataTable table))
					{
						Table.Set(context, table);
						Rows.Set(context, table.AsEnumerable());
						// Publishing the table lets descendant row and value activities find it by
						// OLETableProperty.Name.
						context.Properties.Add(OLETableProperty.Name, new OLETableProperty(table));

						if (Activities.Count > 0)
						{
							// Only the first child is started here; the inherited OnChildCompleted
							// callback schedules the rest.
							context.ScheduleActivity(Activities[0], OnChildCompleted);
						}

						result = true;
					}
				}
			}

			Result.Set(context, result);
		}
		#endregion Overrides
	}
}
