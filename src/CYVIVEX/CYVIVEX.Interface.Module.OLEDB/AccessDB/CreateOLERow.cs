/*
 * Appends a new row to the table that an enclosing activity publishes as OLETableProperty, outputs
 * it, and publishes it as OLERowProperty with NewRow set. Value activities nested inside can then
 * record their changes as inserts. Children run one at a time in collection order: Execute starts
 * the first, and each completion schedules the next, tracked by the current index. When no table
 * property is found, no row is created, no child runs and Result is false.
 */
using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.Data;

using System.ComponentModel;
using System.ComponentModel.Composition;
using CYVIVEX.Interface.Module.OLEDB.Designers;

using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Injection;

namespace CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLERowDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "F415E384-258F-435A-A0FD-85C8BCF7B6DB")]
    [ExportMetadata("Type", typeof(CreateOLERow))]
    [ExportMetadata("Name", "OLERow")]
    [ExportMetadata("Description", "WF Activity: Create OLE Row")]
    [ExportMetadata("Version", 2)]
	[ExportMetadata("Company", "Fentalin GmbH")]

	public class CreateOLERow: CYVIVEXNativeActivity<bool>, IOLERowActivity, ICyvivexPlugin
    {
		#region Arguments

		public OutArgument<DataRow> DataRow {get; set;}

		[Browsable(false)]
		public Activity Body {get; set;}

		[Browsable(false)]
		public Collection<Activity> Activities {get; set;}

		[Browsable(false)]
		public Collection<Variable> Variables {get; set;}

		#endregion Arguments

		#region Variables

		/// <summary>
		/// Index of the child now running, starting at 0 because Execute schedules Activities[0].
		/// With 3 children, completion of index 0 schedules 1, completion of 1 schedules 2, and
		/// completion of 2 computes 3 and stops.
		/// </summary>
		readonly Variable<int> current = new Variable<int>() { Default = 0 };

		#endregion Variables

		#region Constructor

		public CreateOLERow()
		{
			Activities = new Collection<Activity>();
            Variables = new Collection<Variable>();
        }

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// Registering Activities as children lets the runtime accept ScheduleActivity on them;
		/// current must be an implementation variable to be read and written per instance.
		/// </summary>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			metadata.SetChildrenCollection(Activities);
			metadata.AddImplementationVariable(current);

			base.CacheMetadata(metadata);
		}

		protected override void Execute(NativeActivityContext context)
		{
			var result = false;

			var tableProperty = context.Properties.Find(OLETableProperty.Name) as OLETableProperty;

			if (tableProperty != null)
			{
				DataRow row = tableProperty.Table.NewRow();
				// The row joins the table's Rows before any child sets a value in it.
				tableProperty.Table.Rows.Add(row);
				DataRow.Set(context, row);

				// NewRow = true is the flag EditOLEValue reads to choose Insert mode for its
				// transaction.
				context.Properties.Add(OLERowProperty.Name, new OLERowProperty(row) { NewRow = true });

				result = true;

				if (Activities.Count > 0)
				{
					context.ScheduleActivity(Activities[0], OnChildCompleted);
				}
			}

			Result.Set(context, result);
		}

		/// <summary>
		/// Advances to the next child; after the last one it schedules nothing, so the activity
		/// completes.
		/// </summary>
		private void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
		{
			var next = current.Get(context) + 1;

			if (next < Activities.Count)
			{
				context.ScheduleActivity(Activities[next], OnChildCompleted);
				// Setting current after scheduling works because the scheduled child does not
				// start until this callback returns.
				current.Set(context, next);
			}
		}

		private void OnComplete(NativeActivityContext context, ActivityInstance completedInstance)
		{
		}

		/// <summary>
		/// Children are cancelled only when cancellation was actually requested.
		/// </summary>
		protected override void Cancel(NativeActivityContext context)
		{
			Console.WriteLine("Cancel");

			// if any children, set them as no longer active (guaranteed to be schedulable in Cancel())
			if (context.IsCancellationRequested)
			{
				Console.WriteLine("IsCancellationRequested");
				context.CancelChildren();
			}
		}

		/// <summary>
		/// The base abort runs first, then the reason's message is written to the console.
		/// </summary>
		protected override void Abort(NativeActivityAbortContext context)
		{
			base.Abort(context);
			Console.WriteLine("Abort Reason: {0}", context.Reason.Message);
		}

		#endregion Overrides
	}
}
