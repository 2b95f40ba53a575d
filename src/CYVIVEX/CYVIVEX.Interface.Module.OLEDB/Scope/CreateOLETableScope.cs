namespace CYVIVEX.Interface.Module.OLEDB
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Data;
    using System.Activities;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using CYVIVEX.Interface.Data.Kernel;
    using CYVIVEX.Interface.Module.OLEDB.old;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.Injection;
    using CYVIVEX.WorkflowBase;
    using CYVIVEX.WorkflowBase.Activities.Interface;
    using CYVIVEX.WorkflowBase.Attributes;

    /// <summary>
    /// Create a table and an associated scope for this table.
    /// </summary>
    [Designer(typeof(UBIKOLETableDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "7A0D0A1E-B2B2-460F-AB5E-ACB7F5E27B1B")]
    [ExportMetadata("Type", typeof(CreateOLETableScope))]
    [ExportMetadata("Name", "OLETableScope")]
    [ExportMetadata("Description", "WF Activity: Create OLE Table Scope")]
    [ExportMetadata("Version", 2)]
    [ExportMetadata("Company", "Fentalin GmbH")]
    public class CreateOLETableScope : CYVIVEXNativeActivity<bool>, ICyvivexPlugin
    {
        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        /// <value>The body.</value>
        [Browsable(false)]
        public Activity Body { get; set; }

        /// <summary>
        /// Gets or sets the activities.
        /// </summary>
        /// <value>The activities.</value>
        [Browsable(false)]
        public Collection<Activity> Activities { get; set; }

        /// <summary>
        /// Gets or sets the variables.
        /// </summary>
        /// <value>The variables.</value>
        [Browsable(false)]
        public Collection<Variable> Variables { get; set; }

        /// <summary>
        /// Gets or sets the table.
        /// </summary>
        /// <value>The table.</value>
        public OutArgument<DataTable> Table { get; set; }

        /// <summary>
        /// GEts or sets all rows of the table.
        /// </summary>
        /// <value>All rows of the table.</value>
        public OutArgument<IEnumerable<DataRow>> Rows { get; set; }

        /// <summary>
        /// Gets or sets the List of column descriptors.
        /// </summary>
        /// <value>The columns.</value>
        public List<OLEColumnDescriptor> Columns { get; set; }

        /// <summary>
        /// Gets or sets the TableName.
        /// </summary>
        /// <value>The name of the table.</value>
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// The current
        /// </summary>
        private Variable<int> current = new Variable<int> { Default = 0 };

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateOLETableScope" /> class.
        /// </summary>
        public CreateOLETableScope()
        {
            this.Activities = new Collection<Activity>();
            this.Variables = new Collection<Variable>();
            this.Columns = new List<OLEColumnDescriptor>();
        }

        /// <summary>
        /// Caches the metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Each metadata pass starts with an empty column list. Columns return only through
            // RegisterColumn, so any descriptor registered before this point is dropped.
            this.Columns.Clear();
            // The children are registered here; Variables is not registered anywhere in this
            // class.
            metadata.SetChildrenCollection(this.Activities);
            // An implementation variable is kept per activity instance by the runtime and is not
            // visible to the children. That lets OnChildCompleted know which child ran last.
            metadata.AddImplementationVariable(this.current);
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// Registers the column.
        /// </summary>
        /// <param name="column">The column.</param>
        public void RegisterColumn(OLEColumnDescriptor column)
        {
            // A column that is already registered (by Equals) is moved to the end instead of added
            // twice. The list never holds a column more than once, and the last registration
            // decides its position.
            if (this.Columns.Contains(column))
            {
                this.Columns.Remove(column);
            }
            this.Columns.Add(column);
        }

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>System.String.</returns>
        protected virtual string GetTableName(NativeActivityContext context)
        {
            // Without a TableName expression, the display name serves as the table name.
            string tableName = DisplayName;
            if (this.TableName != null && this.TableName.Expression != null)
            {
                var expr = this.TableName.Expression;
                var vbExpression = expr as Microsoft.VisualBasic.Activities.VisualBasicValue<string>;

                // A literal is turned into Visual Basic text by wrapping it in quotes. For
                // example, the literal Orders becomes the expression "Orders", which evaluates
                // back to the same string.
                if (expr is System.Activities.Expressions.Literal<string>)
                {
                    vbExpression = new Microsoft.VisualBasic.Activities.VisualBasicValue<string>("\"" + expr.ToString() + "\"");
                }

                // The expression is evaluated against this activity's data context, with this
                // assembly as its only reference.
                tableName = Invoker.Evaluate<object, string>(null, vbExpression, new List<System.Reflection.Assembly>() { typeof(CreateOLETableScope).Assembly }, context.DataContext);
            }
            return tableName;
        }

        /// <summary>
        /// When implemented in a derived class, this method contains the logic being used when the Activity executes in a native way.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Execute(NativeActivityContext context)
        {
            bool res = false;
            string tableName = this.GetTableName(context);
            // The database property is added by the enclosing database scope. Without it, or when
            // the table is not found, Result is false and no child runs.
            OLEDBProperty oledbprop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;

            DataTable table;
            if (oledbprop != null && oledbprop.OLEDB.TryGetDataTable(tableName, out table))
            {
                this.Table.Set(context, table);
                this.Rows.Set(context, table.AsEnumerable());
                // Children find the table through this property and record their transactions on
                // it. Those transactions are handed on to the database scope after the last child
                // completes.
                context.Properties.Add(OLETableProperty.Name, new OLETableProperty(table));
                if (this.Activities.Count > 0)
                {
                    // Only the first child is scheduled here. The others run one at a time from
                    // OnChildCompleted.
                    context.ScheduleActivity(this.Activities[0], this.OnChildCompleted);
                }
                res = true;
            }

            // Result is set before any child runs. True means only that the table was found, not
            // that the children succeeded.
            this.Result.Set(context, res);
        }

        /// <summary>
        /// Called when [child completed].
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="completed">The completed.</param>
        protected virtual void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
        {
            // current starts at 0, the index of the child scheduled in Execute. With three
            // children, the callbacks schedule indexes 1 and 2, and at next = 3 the transactions
            // are handed on.
            int next = this.current.Get(context) + 1;
            if (next < this.Activities.Count)
            {
                context.ScheduleActivity(this.Activities[next], this.OnChildCompleted);
                this.current.Set(context, next);
            }
            else
            {
                // This branch is reached only after Execute found both properties, so oledbprop is
                // not null whenever prop is.
                OLETableProperty prop = context.Properties.Find(OLETableProperty.Name) as OLETableProperty;
                OLEDBProperty oledbprop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;
                if (prop != null)
                {
                    foreach (OLETransactionProperty oletransaction in prop.Transactions)
                    {
                        // The transactions are only collected here. The database scope writes them
                        // after its own last child completes.
                        oledbprop.Transactions.Add(oletransaction);
                    }
                }
            }
        }

        private void OnComplete(NativeActivityContext context, ActivityInstance completedInstance)
        {

        }

        /// <summary>
        /// When implemented in a derived class, this method contains the logic used for cancellation of the composite activity.
        /// </summary>
        /// <param name="context"></param>
        protected override void Cancel(NativeActivityContext context)
        {
            Console.WriteLine("Cancel");
            // Children are cancelled only when cancellation was actually requested.
            if (context.IsCancellationRequested)
            {
                Console.WriteLine("IsCancellationRequested");
                context.CancelChildren();
            }
        }

        /// <summary>
        /// Called when [abort].
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Abort(NativeActivityAbortContext context)
        {
            base.Abort(context);
            Console.WriteLine("Abort Reason: {0}", context.Reason.Message);
        }

        /// <summary>
        /// Creates the table descriptor.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>OLETableDescriptor.</returns>
        public virtual OLETableDescriptor CreateTableDescriptor(NativeActivityContext context)
        {
            // The database scope calls this from its own Execute, before the connection opens. The
            // table name is therefore evaluated with the context the scope passes in.
            var td = new OLETableDescriptor
            {
                TableName = GetTableName(context)
            };

            // ToArray copies the list, so columns registered later do not change this descriptor.
            td.ColumnDescriptors = Columns.ToArray();

            return td;
        }
    }
}
