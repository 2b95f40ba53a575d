namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.ComponentModel;
    using System.Activities;
    using System.Collections.Generic;
    using System.Data;
    using System.Collections.ObjectModel;
    using CYVIVEX.Interface.Data.Kernel;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.WorkflowBase;
    using CYVIVEX.WorkflowBase.Attributes;

    /// <summary>
    /// Create an OLE Exchange Based on Excel Compatible files
    /// <example>
    /// <code>
    /// <?xml version="1.0" encoding="utf-8"?>
    /// <Sequence DisplayName="ExcelTest" sap2010:WorkflowViewState.IdRef="Sequence_1" xmlns="http://schemas.microsoft.com/netfx/2009/xaml/activities" xmlns:av="http://schemas.microsoft.com/winfx/2007/xaml/presentation" xmlns:ni="clr-namespace:DralaFen.Interface.Interfaces;assembly=DralaFen.Interface.Interfaces" xmlns:s="clr-namespace:System;assembly=System" xmlns:sad="clr-namespace:System.Activities.Debugger;assembly=System.Activities" xmlns:sap="http://schemas.microsoft.com/netfx/2009/xaml/activities/presentation" xmlns:scg="clr-namespace:System.Collections.Generic;assembly=mscorlib" xmlns:sco="clr-namespace:System.Collections.ObjectModel;assembly=mscorlib" xmlns:sdt="clr-namespace:System.Data;assembly=System.Data" xmlns:sl="clr-namespace:System.Linq;assembly=System.Core" xmlns:ubok="clr-namespace:CYVIVEX.Interface.Module.OLEDB;assembly=CYVIVEX.Interface.Module.OLEDB" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml" xmlns:sap2010="http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation" xmlns:scg1="clr-namespace:System.Collections.Generic;assembly=System.Core">
    ///   <Sequence.Variables>
    ///     <Variable x:TypeArguments="scg:Dictionary(x:String, x:String)" Name="DataDictionary" />
    ///     <Variable x:TypeArguments="s:Text" Name="CommandText" />
    ///     <Variable x:TypeArguments="ni:IOLEDatabase" Name="oleDatabase" />
    ///     <Variable x:TypeArguments="sco:List(ubok:OLETableDescriptor)" Name="OLEDBTables" />
    ///     <Variable x:TypeArguments="ni:IOLETransactionProperty" Name="oleTransaction" />
    ///     <Variable x:TypeArguments="av:Object" Name="value" />
    ///   </Sequence.Variables>
    ///   <OLEEXCELScope DialogText="Reading Table From Excel" sap2010:WorkflowViewState.IdRef="OLEEXCELScope_1" ContainsHeaders="False">
    ///     <OLEEXCELScope.Activities>
    ///       <CreateOLETableScope DisplayName="DoDb-Notebook-GenData" sap2010:WorkflowViewState.IdRef="CreateOLETableScope_1">
    ///         <CreateOLETableScope.Activities>
    ///           <ForEach x:TypeArguments="sdt:DataRow" DisplayName="ForEach" sap2010:WorkflowViewState.IdRef="ForEach_1" Values="[Rows]">
    ///             <ActivityAction x:TypeArguments="sdt:DataRow">
    ///               <ActivityAction.Argument>
    ///                 <DelegateInArgument x:TypeArguments="sdt:DataRow" Name="item" />
    ///               </ActivityAction.Argument>
    ///               <Sequence DisplayName="Write Data" sap2010:WorkflowViewState.IdRef="Sequence_2">
    ///                 <Sequence.Variables>
    ///                   <Variable x:TypeArguments="scg:List(ubok:OLETransactionProperty)" Name="Transactions" />
    ///                 </Sequence.Variables>
    ///                 <ubok:SetOLETransaction ColumName="Column1" sap2010:WorkflowViewState.IdRef="SetOLETransaction_5" Transactions="[Transactions]" UseOLEParameter="False">
    ///                   <ubok:SetOLETransaction.Value>
    ///                     <InArgument x:TypeArguments="x:Object">
    ///                       <VisualBasicValue x:TypeArguments="x:Object" ExpressionText="item" />
    ///                     </InArgument>
    ///                   </ubok:SetOLETransaction.Value>
    ///                 </ubok:SetOLETransaction>
    ///                 <If Condition="[ CStr(item(&quot;State&quot;)) = &quot;WA&quot; ]" DisplayName="If Western Australia !" sap2010:WorkflowViewState.IdRef="If_1">
    ///                   <If.Then>
    ///                     <Sequence DisplayName="Edit Data" sap2010:WorkflowViewState.IdRef="Sequence_3">
    ///                       <ubok:SetOLETransaction ColumName="Column2" DisplayName="Set State WA !!" sap2010:WorkflowViewState.IdRef="SetOLETransaction_6" Transactions="[Transactions]" UseOLEParameter="False" Value="Western Australia !" />
    ///                       <ubok:SetOLETransaction ColumName="Column3" DisplayName="Set State Row Count" sap2010:WorkflowViewState.IdRef="SetOLETransaction_7" Transactions="[Transactions]" UseOLEParameter="False">
    ///                         <ubok:SetOLETransaction.Value>
    ///                           <InArgument x:TypeArguments="x:Object">
    ///                             <CSharpValue x:TypeArguments="x:Object">Transactions.Count + 1</CSharpValue>
    ///                           </InArgument>
    ///                         </ubok:SetOLETransaction.Value>
    ///                       </ubok:SetOLETransaction>
    ///                     </Sequence>
    ///                   </If.Then>
    ///                 </If>
    ///                 <ubok:EditRow Transactions="[Transactions]" sap2010:WorkflowViewState.IdRef="EditRow_1" />
    ///               </Sequence>
    ///             </ActivityAction>
    ///           </ForEach>
    ///         </CreateOLETableScope.Activities>
    ///         <CreateOLETableScope.Columns>
    ///           <ubok:OLEColumnDescriptor IsPrimary="False" IsRequired="False" Name="Column1" Type="String" />
    ///           <ubok:OLEColumnDescriptor IsPrimary="False" IsRequired="False" Name="Column2" Type="String" />
    ///           <ubok:OLEColumnDescriptor IsPrimary="False" IsRequired="False" Name="Column3" Type="Int32" />
    ///         </CreateOLETableScope.Columns>
    ///         <ubok:CreateOLETableScope.TableName>
    ///           <InArgument x:TypeArguments="s:String">
    ///             <VisualBasicValue x:TypeArguments="s:String" ExpressionText="Environment.GetEnvironmentVariable(&quot;USERPROFILE&quot;) + &quot;\Augmensys\Data\temp\gendata.xlsx&quot;" />
    ///           </InArgument>
    ///         </ubok:CreateOLETableScope.TableName>
    ///       </CreateOLETableScope>
    ///     </OLEEXCELScope.Activities>
    ///   </OLEEXCELScope>
    ///   <OLEEXCELScope Password="{x:Null}" sap2010:WorkflowViewState.IdRef="OLEEXCELScope_2" UserName="{x:Null}" ContainsHeaders="False">
    ///     <sap2010:WorkflowViewState.IdRef>OLEEXCELScope_2</sap2010:WorkflowViewState.IdRef>
    ///     <OLEEXCELScope.Activities>
    ///       <CreateOLETableScope DisplayName="DoDb-Notebook-GenData" sap2010:WorkflowViewState.IdRef="CreateOLETableScope_2">
    ///         <sap2010:WorkflowViewState.IdRef>CreateOLETableScope_2</sap2010:WorkflowViewState.IdRef>
    ///         <CreateOLETableScope.Activities>
    ///           <ForEach x:TypeArguments="sdt:DataRow" DisplayName="ForEachRow" sap2010:WorkflowViewState.IdRef="ForEach`1_3">
    ///             <sap2010:WorkflowViewState.IdRef>ForEach`1_3</sap2010:WorkflowViewState.IdRef>
    ///             <ActivityAction x:TypeArguments="sdt:DataRow">
    ///               <ActivityAction.Argument>
    ///                 <DelegateInArgument x:TypeArguments="sdt:DataRow" Name="item" />
    ///               </ActivityAction.Argument>
    ///               <Sequence DisplayName="Sequence" sap2010:WorkflowViewState.IdRef="Sequence_4">
    ///                 <sap2010:WorkflowViewState.IdRef>Sequence_4</sap2010:WorkflowViewState.IdRef>
    ///                 <TypedDataRowReference x:TypeArguments="ubok:EditRow" DisplayName="WriteData" sap2010:WorkflowViewState.IdRef="EditRow_2" />
    ///               </Sequence>
    ///             </ActivityAction>
    ///           </ForEach>
    ///         </CreateOLETableScope.Activities>
    ///       </CreateOLETableScope>
    ///     </OLEEXCELScope.Activities>
    ///     <ubok:OLEEXCELScope.FullPath>
    ///       <InArgument x:TypeArguments="s:String">
    ///         <VisualBasicValue x:TypeArguments="s:String" ExpressionText="Environment.GetEnvironmentVariable(&quot;USERPROFILE&quot;) + &quot;\Augmensys\Data\temp\SimpleData.xlsx&quot;" />
    ///       </InArgument>
    ///     </ubok:OLEEXCELScope.FullPath>
    ///   </OLEEXCELScope>
    ///   <sap:WorkflowViewStateService.ViewState>
    ///     <scg1:Dictionary x:TypeArguments="x:String, x:Object">
    ///       <x:Boolean x:Key="IsExpanded">True</x:Boolean>
    ///     </scg1:Dictionary>
    ///   </sap:WorkflowViewStateService.ViewState>
    /// </Sequence>
    /// </code>
    /// </example>
    /// </summary>
    [Designer(typeof(UBIKOLEScopeDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("Z Obsolete Activities")]
    public class CreateOLEExcelScope : CYVIVEXNativeActivity<bool>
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
        /// Gets or sets the full path to the excel file
        /// </summary>
        /// <value>The name of the file.</value>
        public InArgument<string> FullPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [contains headers].
        /// </summary>
        /// <value><c>true</c> if [contains headers]; otherwise, <c>false</c>.</value>
        public bool ContainsHeaders { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        [PasswordPropertyText]
        public string Password { get; set; }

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
        /// Initializes a new instance of the <see cref="CreateOLEExcelScope"/> class.
        /// </summary>
        public CreateOLEExcelScope()
        {
            // The collections are created here so that XAML can add children and variables to
            // them.
            this.Activities = new Collection<Activity>();
            this.Variables = new Collection<Variable>();
        }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Execute(NativeActivityContext context)
        {
            bool res = false;
            string fullPath = this.FullPath.Get(context);
            // A null or empty path opens nothing and runs no child, and Result stays false.
            if (!string.IsNullOrEmpty(fullPath))
            {
                OLEExcel ole = new OLEExcel(fullPath, this.ContainsHeaders);
                foreach (Activity child in this.GetChildActivities(typeof(CreateOLETableScope)))
                {
                    var tableScope = child as CreateOLETableScope;
                    // The scope's DisplayName becomes the table name. ReadData uses that name as
                    // both the DataSet table and the adapter key. The columns are copied, so later
                    // edits to the scope's Columns have no effect.
                    OLETableDescriptor table = new OLETableDescriptor { TableName = tableScope.DisplayName, ColumnDescriptors = tableScope.Columns.ToArray() };
                    ole.AddTableDescription(table);
                }
                // If the open fails, no child is scheduled. The details are only available through
                // ErrorStack.
                if (ole.OpenConnection())
                {
                    res = true;
                    this.Tables.Set(context, new List<OLETableDescriptor>(ole.TableDescriptors));
                    // This property lets descendants such as ExecuteNonQueryStatement reach the
                    // database through context.Properties.Find.
                    context.Properties.Add(OLEDBProperty.Name, new OLEDBProperty(ole));
                    if (this.Activities.Count > 0)
                    {
                        // Children run one at a time. The first starts here, and the rest start
                        // from OnChildCompleted.
                        context.ScheduleActivity(this.Activities[0], this.OnChildCompleted);
                    }
                }
            }
            // Result reflects only whether the connection opened. It is set before any child runs
            // and ignores the later Update.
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
            // As an implementation variable, current holds this instance's child index and is
            // hidden from the children.
            metadata.AddImplementationVariable(this.current);
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// Called when [child completed].
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="completed">The completed.</param>
        void OnChildCompleted(NativeActivityContext context, ActivityInstance completed)
        {
            // current holds the index of the last scheduled child and starts at 0. With three
            // activities, next becomes 1, then 2, and then 3, which ends the loop.
            int next = this.current.Get(context) + 1;
            if (next < this.Activities.Count)
            {
                context.ScheduleActivity(this.Activities[next], this.OnChildCompleted);
                // Setting the index after scheduling is safe because the callback runs only after
                // this method returns.
                this.current.Set(context, next);
            }
            else
            {
                // Transactions are applied only after the last child completes, and then Update
                // writes them all at once.
                OLEDBProperty prop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;
                if (prop != null)
                {
                    foreach (OLETransactionProperty oletransaction in prop.Transactions)
                    {
                        System.Data.DataRow row = oletransaction.DataRow;
                        string column = oletransaction.ColumnName;
                        // An edit is wrapped in BeginEdit/EndEdit so the change is committed as a
                        // single proposed version. Other transaction modes are ignored.
                        if (oletransaction.TransactionMode == OLETransactionProperty.TransactionModes.Edit)
                        {
                            row.BeginEdit();
                            row[column] = oletransaction.Value;
                            row.EndEdit();
                            prop.OLEDB.RegisterForUpdate(row);
                        }
                        else if (oletransaction.TransactionMode == OLETransactionProperty.TransactionModes.Insert)
                        {
                            // An insert writes the value directly. The row's RowState decides
                            // whether the adapter inserts it or updates it.
                            row[column] = oletransaction.Value;
                            prop.OLEDB.RegisterForUpdate(row);
                        }
                    }
                    // The Update result is not used. Failures appear only in ErrorStack.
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
                // This declares that the activity may go idle.
                return true;
            }
        }
    }
}
