/*
 * Makes an existing DataRow, taken from the DataRow input, the current row for its children, so
 * nested value activities record their changes against it. If an enclosing activity already
 * published an OLERowProperty, that property's Row is replaced in place. Otherwise a new property
 * is added with NewRow false, which makes value activities record edits. Children then run one at
 * a time in collection order through the current index, as in CreateOLERow.
 */
using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.Data;

using System.ComponentModel;
using System.ComponentModel.Composition;

using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Interface.Module.OLEDB.Designers;
using CYVIVEX.Injection;

namespace CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLERowDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "FEE2C12C-0066-4046-A830-84B39CB1347D")]
    [ExportMetadata("Type", typeof(EditOLERow))]
    [ExportMetadata("Name", "EditOLERow")]
    [ExportMetadata("Description", "WF Activity: Edit OLE Row")]
	[ExportMetadata("Version", 1)]
	[ExportMetadata("Company", "Fentalin GmbH")]
    public class EditOLERow: CYVIVEXNativeActivity<bool>, IOLERowActivity, ICyvivexPlugin
    {
		#region Arguments

		public InArgument<DataRow> DataRow {get; set;}

		[Browsable(false)]
		public Activity Body {get; set;}

		[Browsable(false)]
		public Collection<Activity> Activities {get; set;}

		[Browsable(false)]
		public Collection<Variable> Variables {get; set;}

		#endregion Arguments

		#region Variables

		/// <summary>
		/// Index of the running child. Execute starts at 0, and OnChildCompleted moves it forward
		/// until it reaches Activities.Count.
		/// </summary>
		private readonly Variable<int> current = new Variable<int>() { Default = 0 };

		#endregion Variables

		#region Constructor

		public EditOLERow()
		{
			Activities = new Collection<Activity>();
			Variables = new Collection<Variable>();
		}

		#endregion Constructor

		#region Overrides

		/// <summary>
		/// Registers the children so they can be scheduled, and current as per-instance state.
		/// </summary>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			metadata.SetChildrenCollection(Activities);
			metadata.AddImplementationVariable(current);

			base.CacheMetadata(metadata);
		}

		protected override void Execute(NativeActivityContext context)
		{
			DataRow row = DataRow.Get(context);

			var rowProperty = context.Properties.Find(OLERowProperty.Name) as OLERowProperty;

			// The found property is shared with the activity that added it, so replacing Row
			// changes the row that activity sees too. Its NewRow flag is kept, so under a
			// CreateOLERow changes are still recorded as inserts.
			if (rowProperty != null)
			{
				rowProperty.Row = row;
			}
			else
			{
				context.Properties.Add(OLERowProperty.Name, new OLERowProperty(row) { NewRow = false });
			}

			if (Activities.Count > 0)
			{
				context.ScheduleActivity(Activities[0], OnChildCompleted);
			}

			// Result is true whatever the input row was, including null.
			Result.Set(context, true);
		}

		/// <summary>
		/// Schedules Activities[next] while next is below the count; otherwise it does nothing and
		/// the activity completes.
		/// </summary>
		private void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
		{
			var next = current.Get(context) + 1;

			if (next < Activities.Count)
			{
				context.ScheduleActivity(Activities[next], OnChildCompleted);
				current.Set(context, next);
			}
		}

		private void OnComplete(NativeActivityContext context, ActivityInstance completedInstance)
		{
		}

		/// <summary>
		/// Cancels the children only when cancellation was requested.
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

		protected override void Abort(NativeActivityAbortContext context)
		{
			base.Abort(context);
			Console.WriteLine("Abort Reason: {0}", context.Reason.Message);
		}

		#endregion Overrides
	}
}
