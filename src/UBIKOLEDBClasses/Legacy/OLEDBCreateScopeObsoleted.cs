/*
 * Builds an OLE database object in an obsolete workflow scope, reads the tables its table-scope
 * children describe, runs its children one after another and then writes queued row changes back.
 * Execute gathers the descriptors, opens the connection, publishes the object to descendants as an
 * OLEDBProperty and schedules the first child. OnChildCompleted walks the remaining children with
 * the current index and, after the last one, applies every collected transaction with
 * RegisterForUpdate and a single Update.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.OleDb;
using CYVIVEX.Interface.Module.OLEDB.Designers;
using CYVIVEX.WorkflowBase;
using CYVIVEX.WorkflowBase.Attributes;

namespace CYVIVEX.Interface.Module.OLEDB.old
{

    [CYVIVEX.WorkflowBase.Attributes.Category("Z Obsolete Activities")]
    [Designer(typeof(UBIKOLEScopeDesigner))]
    public class CreateOLEDBScope<T> : CYVIVEXNativeActivity<bool> where T : DatabaseOLE
    {
        [Browsable(false)]
        public Collection<Activity> Activities { get; set; }
        [Browsable(false)]
        public Collection<Variable> Variables { get; set; }
        [Browsable(false)]
        public List<string> TableNames { get; set; }

        public string DataSource { get; set; }

        public string InitialCatalog { get; set; }

        public string UserName { get; set; }

        [PasswordPropertyText]
        public string Password { get; set; }

        protected virtual string GetPassword()
        {
            return Password;
        }
        protected virtual string GetUserName()
        {
            return UserName;
        }
        protected virtual string GetInitialCatalogue()
        {
            return InitialCatalog;
        }
        protected virtual string GetDataSource()
        {
            return DataSource;
        }

        public OutArgument<List<OLETableDescriptor>> Tables { get; set; }

        /// <summary>
        /// Index of the child now running; Execute starts child 0, so the default of 0 matches that
        /// start.
        /// </summary>
        private Variable<int> current = new Variable<int> { Default = 0 };

        public CreateOLEDBScope()
            : base()
        {
            Activities = new Collection<Activity>();
            Variables = new Collection<Variable>();
            TableNames = new List<string>();
        }

        /// <summary>
        /// Factory for the data source; the base returns null, so Execute needs an override that
        /// returns an object.
        /// </summary>
        protected virtual TableBasedOLE CreateOLEObject(string dataSource, string initialCatalog, string userName, string password)
        {
            return null;
        }
        protected override void Execute(NativeActivityContext context)
        {
            bool success = true;
            TableBasedOLE ole = CreateOLEObject(GetDataSource(), GetInitialCatalogue(), GetUserName(), GetPassword());

            // Descriptors are registered before OpenConnection is called, and Tables is then
            // filled from the object's descriptor list.
            foreach (Activity act in GetChildActivities(typeof(CreateOLETableScope)))
            {
                OLETableDescriptor ot = (act as CreateOLETableScope).CreateTableDescriptor(context);
                ole.AddTableDescriptor(ot);
            }
            if (ole.OpenConnection())
            {
                Tables.Set(context, new List<OLETableDescriptor>(ole.TableDescriptors));
                // Registering the property lets descendant activities find the open object, and
                // OnChildCompleted looks it up again by the same name to commit transactions.
                context.Properties.Add(OLEDBProperty.Name, new OLEDBProperty(ole));
                if (Activities.Count > 0)
                {
                    context.ScheduleActivity(Activities[0], OnChildCompleted);
                }
            }
            else
            {
                success = false;
            }
            // Result reflects only whether the connection opened; it is set before any child has
            // run.
            Result.Set(context, success);
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.SetChildrenCollection(Activities);
            metadata.SetVariablesCollection(Variables);
            metadata.AddImplementationVariable(current);
            // TableNames is rebuilt on each metadata pass and lists only table-scope children
            // whose DisplayName differs from their type name.
            TableNames.Clear();
            foreach (Activity a in Activities)
            {
                if (a is CreateOLETableScope)
                {
                    if (a.DisplayName != a.GetType().Name)
                    {
                        TableNames.Add(a.DisplayName);
                    }
                }
                else if (!(a is CreateOLEQueryScope) && !(a is ExecuteNonQueryStatement))
                {
                    // Any direct child that is not a table scope, query scope or non-query
                    // statement is reported as a validation error.
                    metadata.AddValidationError(string.Format("{0} only allows {1},{2} or {3} as first level children",
                                                typeof(OLESQLScope).Name, typeof(CreateOLEQueryScope).Name, typeof(CreateOLETableScope).Name, typeof(ExecuteNonQueryStatement).Name));
                }
            }
            base.CacheMetadata(metadata);
        }

        protected virtual void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
        {
            // Example with three children: Execute ran child 0; the completions give i = 1 and i =
            // 2, each scheduled and stored, and i = 3 reaches the commit branch.
            int i = current.Get(context) + 1;
            if (i < Activities.Count)
            {
                context.ScheduleActivity(Activities[i], OnChildCompleted);
                current.Set(context, i);
            }
            else
            {
                OLEDBProperty op = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;
                if (op != null)
                {
                    // Each transaction writes one value into one column of its row inside
                    // BeginEdit/EndEdit; null rows are skipped, and a row touched by several
                    // transactions is registered each time.
                    foreach (OLETransactionProperty p in op.Transactions)
                    {
                        var row = p.DataRow;
                        var columnName = p.ColumnName;
                        if (row != null)
                        {
                            row.BeginEdit();
                            row[columnName] = p.Value;
                            row.EndEdit();
                            op.OLEDB.RegisterForUpdate(row);
                        }
                    }
                    // All registered rows are written back in one Update call after the last child
                    // completes.
                    op.OLEDB.Update();
                }
            }

        }

        /// <summary>
        /// Returning true allows the scope to go idle while its scheduled children wait.
        /// </summary>
        protected override bool CanInduceIdle
        {
            get { return true; }
        }
    }
}
