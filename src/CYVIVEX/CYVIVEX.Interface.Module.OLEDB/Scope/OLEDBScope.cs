namespace CYVIVEX.Interface.Module.OLEDB
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Activities;
    using System.Collections.ObjectModel;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.WorkflowBase;
    using CYVIVEX.WorkflowBase.Attributes;

    /// <summary>
    /// A Base class to access a OLE DataBase
    /// </summary>
    /// <typeparam name="T">The specific type</typeparam>
    [Designer(typeof(UBIKOLEScopeDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    public class OLEDBScope<T> : CYVIVEXNativeActivity<bool> where T : DatabaseOLE
    {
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
        /// Gets or sets the table names.
        /// </summary>
        /// <value>The table names.</value>
        [Browsable(false)]
        public List<string> TableNames { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        [PasswordPropertyText(true)]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public InArgument<string> UserName { get; set; }

        /// <summary>
        /// Gets or sets the name of the initial catalogue.
        /// </summary>
        /// <value>The name of the initial catalogue.</value>
        public InArgument<string> InitialCatalogue { get; set; }

        /// <summary>
        /// Gets or sets the source of the data.
        /// </summary>
        /// <value>The source of the data.</value>
        public InArgument<string> DataSource { get; set; }

        /// <summary>
        /// Gets or sets the tables.
        /// </summary>
        /// <value>The tables.</value>
        public OutArgument<List<OLETableDescriptor>> Tables { get; set; }

        /// <summary>
        /// The current
        /// </summary>
        Variable<int> current = new Variable<int> { Default = 0 };

        /// <summary>
        /// Initializes a new instance of the <see cref="OLEDBScope{T}"/> class.
        /// </summary>
        public OLEDBScope()
        {
            this.Activities = new Collection<Activity>();
            this.Variables = new Collection<Variable>();
            TableNames = new List<string>();
        }

        /// <summary>
        /// Creates the ole object.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="initialCatalog">The initial catalog.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>TableBasedOLE.</returns>
        protected virtual TableBasedOLE CreateOLEObject(
            string dataSource, 
            string initialCatalog, 
            string userName, 
            string password)
        {
            // Execute uses the returned object without a null check, so a derived scope must
            // override this method and return an object.
            return null;
        }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Execute(NativeActivityContext context)
        {
            bool res = true;
            // The arguments are read in the parameter order: data source, catalogue, user name,
            // password.
            TableBasedOLE ole = this.CreateOLEObject(
                this.DataSource.Get(context), 
                this.InitialCatalogue.Get(context), 
                this.UserName.Get(context), 
                this.Password.Get(context));
            // The descriptor of each table scope child is added before OpenConnection is called.
            foreach (Activity o in base.GetChildActivities(typeof(CreateOLETableScope)))
            {
                OLETableDescriptor table = (o as CreateOLETableScope).CreateTableDescriptor(context);
                ole.AddTableDescriptor(table);
            }


            if (ole.OpenConnection())
            {
                // Tables receives a copy of the descriptor list, not the list the OLE object
                // holds.
                this.Tables.Set(context, new List<OLETableDescriptor>(ole.TableDescriptors));
                // The property is added before any child is scheduled, so table scopes can find it
                // with Properties.Find.
                context.Properties.Add(OLEDBProperty.Name, new OLEDBProperty(ole));
                if (this.Activities.Count > 0)
                {
                    context.ScheduleActivity(this.Activities[0], this.OnChildCompleted);
                }
            }
            else
            {
                // When the connection fails, no property is added, no child runs and Result is
                // false.
                res = false;
            }
            // Result is set before any child runs. True reflects only the opened connection.
            this.Result.Set(context, res);
        }

        /// <summary>
        /// Caches the metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.SetChildrenCollection(this.Activities);
            metadata.SetVariablesCollection(this.Variables);
            metadata.AddImplementationVariable(this.current);

            // TableNames is rebuilt on every metadata pass, so it lists only the current children.
            TableNames.Clear();

            foreach (Activity activity in this.Activities)
            {
                if (activity is CreateOLETableScope)
                {
                    // Only table scopes whose display name differs from the type name are listed.
                    // For example, a child still named "CreateOLETableScope" is skipped, while one
                    // renamed "Orders" is added.
                    if (activity.DisplayName != activity.GetType().Name)
                    {
                        TableNames.Add(activity.DisplayName);
                    }
                    continue;
                }
                else if(!(activity is CreateOLEQueryScope) && !(activity is ExecuteNonQueryStatement))
                {
                    metadata.AddValidationError(string.Format("{0} only allows {1},{2} or {3} as first level children",
                        typeof(OLESQLScope).Name,
                        typeof(CreateOLEQueryScope).Name,
                        typeof(CreateOLETableScope).Name,
                        typeof(ExecuteNonQueryStatement).Name));
                }
            }
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// Called when [child completed].
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="completed">The completed.</param>
        protected virtual void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
        {
            // The children run in order, one at a time. current holds the index of the child that
            // has just completed.
            int next = this.current.Get(context) + 1;
            if (next < this.Activities.Count)
            {
                context.ScheduleActivity(this.Activities[next], this.OnChildCompleted);
                this.current.Set(context, next);
            }
            else
            {
                // After the last child, each collected value is written into its row and the row
                // is registered for update. A single Update call then covers all of them.
                OLEDBProperty prop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;
                if (prop != null)
                {
                    foreach (OLETransactionProperty oletransaction in prop.Transactions)
                    {
                        System.Data.DataRow row = oletransaction.DataRow;
                        string column = oletransaction.ColumnName;
                        // Transactions without a row are skipped.
                        if (row != null)
                        {
                            row.BeginEdit();
                            row[column] = oletransaction.Value;
                            row.EndEdit();
                            prop.OLEDB.RegisterForUpdate(row);
                        }
                    }
                    // Update is called even when no transaction was collected.
                    prop.OLEDB.Update();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [can induce idle].
        /// </summary>
        /// <value><c>true</c> if [can induce idle]; otherwise, <c>false</c>.</value>
        protected override bool CanInduceIdle
        {
            get
            {
                // Returning true permits children that create bookmarks, so the workflow may go
                // idle while they wait.
                return true;
            }
        }
    }
}
