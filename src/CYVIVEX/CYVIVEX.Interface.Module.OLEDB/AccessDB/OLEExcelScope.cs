/*
 * Opens an Excel workbook through OLEExcel and publishes the connection to its children as
 * OLEDBProperty. Before opening, each CreateOLETableScope child contributes a table descriptor so
 * the connection knows which tables to load. Children then run one at a time through the current
 * index. After the last child completes, the queued transactions are written into their rows and
 * Update is called once. Result is true only when the path is non-empty and OpenConnection
 * succeeds; otherwise no child runs and nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Collections.ObjectModel;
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
    [ExportMetadata("ID", "3F6164B0-6C88-45F3-9311-051885D15C53")]
    [ExportMetadata("Type", typeof(OLEExcelScope))]
    [ExportMetadata("Name", "OLEExcelScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE Excel Scope")]
    [ExportMetadata("Version", 2)]
	[ExportMetadata("Company", "Fentalin GmbH")]
	public class OLEExcelScope: CYVIVEXNativeActivity<bool>, ICyvivexPlugin
    {
		#region Arguments

		[Browsable(false)]
		public Collection<Activity> Activities {get; set;}

		[Browsable(false)]
		public Collection<Variable> Variables {get; set;}

		public InArgument<String> FullPath {get; set;}
		public Boolean ContainsHeaders {get; set;}
		[PasswordPropertyText(true)]
		public InArgument<String> Password {get; set;}
		public OutArgument<List<OLETableDescriptor>> Tables {get; set;}

		#endregion Arguments

		#region Variables

		/// <summary>
		/// Index of the running child, starting at 0 because Execute schedules Activities[0].
		/// </summary>
		readonly Variable<int> current = new Variable<int>() { Default = 0 };

		#endregion Variables


		#region Constructor

		public OLEExcelScope() : base()
		{
			Activities = new Collection<Activity>();
			Variables = new Collection<Variable>();
		}

		#endregion Constructor

		#region Overrides

		protected override void Execute(NativeActivityContext context)
		{
			bool result = false;
			string fullPath = FullPath.Get(context);

			if (!String.IsNullOrEmpty(fullPath))
			{
				var ole = new OLEExcel(fullPath, ContainsHeaders);

				// All table descriptors are added before OpenConnection is called.
				foreach (var child in GetChildActivities(typeof(CreateOLETableScope)))
				{
					var scope = child as CreateOLETableScope;
					OLETableDescriptor tableDescriptor = scope.CreateTableDescriptor(context);

					ole.AddTableDescription(tableDescriptor);
				}

				if (ole.OpenConnection())
				{
					result = true;
					// Tables is filled only after a successful open, as a new list copied from
					// ole.TableDescriptors.
					Tables.Set(context, new List<OLETableDescriptor>(ole.TableDescriptors));

					// The connection becomes visible to descendants such as CreateOLEQueryScope
					// through OLEDBProperty.Name.
					context.Properties.Add(OLEDBProperty.Name, new OLEDBProperty(ole));

					if (Activities.Count > 0)
					{
						context.ScheduleActivity(Activities[0], OnChildCompleted);
					}
				}
			}

			Result.Set(context, result);
		}

		/// <summary>
		/// Unlike the row activities, this scope also registers Variables as public variables, so
		/// its children can see them.
		/// </summary>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			metadata.SetChildrenCollection(Activities);
			metadata.SetVariablesCollection(Variables);
			metadata.AddImplementationVariable(current);

			base.CacheMetadata(metadata);
		}

		/// <summary>
		/// Applies pending changes once the last child is done. With 2 children, completion of
		/// index 1 gives next = 2, which is not below 2, so the transactions are applied. With no
		/// children this callback never runs, so Update is never called.
		/// </summary>
		private void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
		{
			var next = current.Get(context) + 1;

			if (next < Activities.Count)
			{
				context.ScheduleActivity(Activities[next], OnChildCompleted);
				current.Set(context, next);
			}
			else
			{
				var property = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;

				if (property != null)
				{
					foreach (var transaction in property.Transactions)
					{
						var dataRow = transaction.DataRow;
						var columnName = transaction.ColumnName;

						switch (transaction.TransactionMode)
						{
							// Edits are wrapped in BeginEdit/EndEdit on the existing row; inserts
							// assign the value straight into the new row.
							case OLETransactionProperty.TransactionModes.Edit:
							{
								dataRow.BeginEdit();
								dataRow[columnName] = transaction.Value;
								dataRow.EndEdit();
								// A row changed in several columns is registered once per
								// transaction that touches it.
								property.OLEDB.RegisterForUpdate(dataRow);

								break;
							}

							case OLETransactionProperty.TransactionModes.Insert:
							{
								dataRow[columnName] = transaction.Value;
								property.OLEDB.RegisterForUpdate(dataRow);

								break;
							}
						}
					}

					// Update runs once, after every queued transaction has been applied.
					property.OLEDB.Update();
				}
			}
		}

		/// <summary>
		/// Tells the workflow runtime that the workflow may go idle while this activity is running.
		/// </summary>
		protected override bool CanInduceIdle
		{
			get {return true;}
		}

		#endregion Overrides
	}
}
