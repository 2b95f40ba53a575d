/*
 * Evaluates a Value child and records the result as a pending column change instead of writing it
 * into the row. CacheMetadata walks up the parent chain by reflection. It requires an
 * IOLERowActivity ancestor and registers a column descriptor with every CreateOLETableScope
 * ancestor, so those table scopes learn their columns before they run. Execute picks the row from
 * the DataRow input or the enclosing OLERowProperty, keeps it in m_row and schedules Value.
 * OnValueEvaluated then adds an OLETransactionProperty to the table property's Transactions:
 * Insert mode when the row property says NewRow, Edit mode otherwise. Primary columns are
 * registered but their Value is never evaluated.
 */
using System;
using System.Activities;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Composition;
using CYVIVEX.Interface.Module.OLEDB.Designers;
using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;
using CYVIVEX.Injection;

namespace CYVIVEX.Interface.Module.OLEDB
{
	[Designer(typeof(UBIKOLEValueDesigner))]
	[CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "76428537-3D83-4B53-8FF4-820C001763E4")]
    [ExportMetadata("Type", typeof(EditOLEValue))]
    [ExportMetadata("Name", "EditOLEValue")]
    [ExportMetadata("Description", "WF Activity: Edit OLE Value")]
    [ExportMetadata("Version", 1)]
	[ExportMetadata("Company", "Fentalin GmbH")]

	public class EditOLEValue: NativeActivity<bool>, IUBIKActivity, ICyvivexPlugin
    {
		#region Member variable

		/// <summary>
		/// Holds the row chosen in Execute so that OnValueEvaluated, which runs later, records the
		/// transaction for that same row.
		/// </summary>
		private readonly Variable<DataRow> m_row = new Variable<DataRow>();
		
		#endregion Member variable

		#region Arguments

		/// <summary>
		/// Value is a child activity rather than an argument; its result reaches OnValueEvaluated.
		/// </summary>
		public Activity<object> Value {get; set;}
		public InArgument<DataRow> DataRow {get; set;}
		public OutArgument<object> CreatedValue {get; set;}
		public InArgument<string> ColumnName {get; set;}
		public DbType DataType {get; set;}
		public bool IsPrimary {get; set;}

		#endregion Arguments

		#region Constructor

		public EditOLEValue()
		{
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// Uses the text of the ColumnName expression, not its evaluated value; with no ColumnName
		/// the activity's DisplayName becomes the column name.
		/// </summary>
		protected virtual string GetColumnName()
		{
			if (ColumnName != null && ColumnName.Expression != null)
			{
				return ColumnName.Expression.ToString();
			}

			return DisplayName;
		}

		#endregion Methods

		#region Overrides

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			bool hasOLEParent = false;

			Activity activity = this;

			do
			{
				// Reads the non-public Parent property by reflection, one level per pass; the loop
				// ends when the root's Parent is null.
				activity = (Activity)activity.GetType().GetProperty("Parent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(activity, null);

				// An IOLERowActivity at any depth above satisfies the check.
				if (activity != null && activity is IOLERowActivity)
				{
					hasOLEParent = true;
				}

				// Every CreateOLETableScope ancestor receives a descriptor, not only the nearest.
				// The column ID is this activity's Id.
				if (activity is CreateOLETableScope createOLETableScope)
				{
					var olecolumn = new OLEColumnDescriptor() { Name = GetColumnName(), Type = DataType, IsPrimary = IsPrimary };
					olecolumn.ID = Id;

					createOLETableScope.RegisterColumn(olecolumn);
				}
			} while (activity != null);

			if (hasOLEParent == false)
			{
				metadata.AddValidationError(string.Format("{0} has to be embedded into a {1} activity", typeof(EditOLEValue).Name, typeof(EditOLERow).Name));
			}

			// A primary column may have no Value, since Execute never evaluates it.
			if (Value == null && IsPrimary == false)
			{
				metadata.AddValidationError("Property 'Value' of OLE Value activity cannot be null or empty");
			}

			metadata.AddImplementationVariable(m_row);
			base.CacheMetadata(metadata);
		}

		protected override void Execute(NativeActivityContext context)
		{
			bool result = false;

			// A null input falls back to the row that an enclosing row activity published as
			// OLERowProperty.
			if (DataRow.Get(context) == null)
			{
				var property = context.Properties.Find(OLERowProperty.Name) as OLERowProperty;

				if (property.Row != m_row.Get(context))
				{
					m_row.Set(context, property.Row);
				}
			}
			else
			{
				m_row.Set(context, DataRow.Get(context));
			}

			// Without a row, Value is not evaluated and Result stays false.
			if (m_row.Get(context) != null)
			{
				if (Value != null && IsPrimary == false)
				{
					context.ScheduleActivity<object>(Value, OnValueEvaluated);
				}
				result = true;
			}

			Result.Set(context, result);
		}

		private void OnValueEvaluated(NativeActivityContext context, ActivityInstance completedInstance, object result)
		{
			var tableProperty = context.Properties.Find(OLETableProperty.Name) as OLETableProperty;
			var rowProperty = context.Properties.Find(OLERowProperty.Name) as OLERowProperty;

			// Without a table property no transaction is recorded, though CreatedValue is still
			// set.
			if (tableProperty != null)
			{
				var transaction = new OLETransactionProperty();

				transaction.ColumnName = GetColumnName();
				transaction.DataRow = m_row.Get(context);
				transaction.DataTable = tableProperty.Table;
				transaction.Value = result;

				// CreateOLERow sets NewRow true, giving Insert; EditOLERow adds its property with
				// false, giving Edit.
				if (rowProperty.NewRow)
				{
					transaction.TransactionMode = OLETransactionProperty.TransactionModes.Insert;
				}
				else
				{
					transaction.TransactionMode = OLETransactionProperty.TransactionModes.Edit;
				}

				// The change is queued here, not applied; the row keeps its old value until a
				// scope applies the transactions.
				tableProperty.Transactions.Add(transaction);
			}

			if (CreatedValue != null)
			{
				CreatedValue.Set(context, result);
			}
		}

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
