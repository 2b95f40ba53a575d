namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Activities;
    using CYVIVEX.Interface.Module.OLEDB.Designers;
    using CYVIVEX.Injection;
    using CYVIVEX.WorkflowBase;
    using CYVIVEX.WorkflowBase.Attributes;

    /// <summary>
    /// Class to execute Non Query based Statements
    /// </summary>
    /// <example>
    /// <code>
    /// <?xml version="1.0" encoding="utf-8"?>
    /// <SequentialScope DisplayName="SequentialScope" sap2010:WorkflowViewState.IdRef="SequentialScope_1">
    ///   <SequentialScope.Variables>
    ///     <Variable x:TypeArguments="x:Int32" Name="NonQueryResult" />
    ///   </SequentialScope.Variables>
    ///   <OLESQLScope DialogText="Table reading from localhost (Product)" Password="{x:Null}" Result="True" UserName="{x:Null}" DataSource="(local)" InitialCatalogue="Southwind" sap2010:WorkflowViewState.IdRef="OLESQLScope_1">
    ///     <sap2010:WorkflowViewState.IdRef>OLESQLScope_1</sap2010:WorkflowViewState.IdRef>
    ///     <OLESQLScope.Activities>
    ///       <ExecuteNonQueryStatement DisplayName="ENQS-Change-Product" EffectedRecords="[NonQueryResult]" SQLStatement="[&quot;UPDATE Product SET Discontinued = 'true' WHERE ProductID = 1&quot;]" sap2010:WorkflowViewState.IdRef="ExecuteNonQueryStatement_2" />
    ///     </OLESQLScope.Activities>
    ///   </OLESQLScope>
    /// </SequentialScope>
    /// </code>
    /// </example>
    [Designer(typeof(UBIKOLENonQueryDesigner))]
    [CYVIVEX.WorkflowBase.Attributes.Category("CYVIVEX Data Exchange")]
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "3E7FB98C-5E27-4752-87E5-3A5FC49DA621")]
    [ExportMetadata("Type", typeof(ExecuteNonQueryStatement))]
    [ExportMetadata("Name", "ExecuteNonQueryStatement")]
    [ExportMetadata("Description", "WF Activity: Execute a non Query statement")]
    [ExportMetadata("Version", 1)]
    [ExportMetadata("Company", "Fentalin GmbH")]
    public class ExecuteNonQueryStatement : NativeActivity<bool>, IUBIKActivity, ICyvivexPlugin
    {
        /// <summary>
        /// Gets or sets the non standard query.
        /// </summary>
        /// <value>The query.</value>
        public InArgument<string> SQLStatement { get; set; }

        /// <summary>
        /// Gets or sets the effected amount of records caused by the operation
        /// </summary>
        /// <value>
        /// The effected amount of records.
        /// </value>
        public OutArgument<int> EffectedRecords { get; set; }

        /// <summary>
        /// When implemented in a derived class, this method contains the logic being used when the Activity executes in a native way.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Execute(NativeActivityContext context)
        {
            // The property is only present inside an enclosing scope that registered it under
            // OLEDBProperty.Name, as CreateOLEExcelScope does. Outside such a scope, prop is null.
            OLEDBProperty prop = context.Properties.Find(OLEDBProperty.Name) as OLEDBProperty;

            OLENonQueryStatement ole = new OLENonQueryStatement(this.SQLStatement.Get(context));

            // Without a scope, -1 is used. OLEBase returns the same value for an empty statement
            // or a failed execution, so these cases look alike to the caller.
            var i = prop != null ? prop.OLEDB.ExecuteNonQueryStatement(ole) : -1;

            // EffectedRecords is optional. When it is not bound, only Result is written.
            if (EffectedRecords != null)
                EffectedRecords.Set(context, i);

            // Result is true for any count that came back, including zero affected rows. Only -1
            // maps to false.
            this.Result.Set(context, i != -1);
        }
    }
}
