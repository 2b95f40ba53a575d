// The host's part, which the CYVIVEX platform plays for the module: it discovers the module's activities
// through MEF, then runs one workflow built from them:
//   dotnet run --project example -- <database file> <table>
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Reflection;
using CYVIVEX.Injection;
using CYVIVEX.Interface.Module.OLEDB;
using CYVIVEX.WorkflowBase.Attributes;

// Catalogs only the assembly that holds OLESQLScope, so only plugins exported from it are listed;
// each export's metadata dictionary gives the name, version and description, and the Type whose
// Category attribute gives the name in parentheses.
using (CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(OLESQLScope).Assembly)))
{
    foreach (Lazy<ICyvivexPlugin, IDictionary<string, object>> export in container.GetExports<ICyvivexPlugin, IDictionary<string, object>>())
    {
        Type type = (Type)export.Metadata["Type"];
        Console.WriteLine("{0} {1}: {2} ({3})", export.Metadata["Name"], export.Metadata["Version"], export.Metadata["Description"],
            type.GetCustomAttribute<Category>().Name);
    }
}
// With fewer than two arguments the program stops after listing the plugins; args[0] is the data
// source and args[1] the table.
if (args.Length < 2)
{
    return;
}

// Declared in the scope's Variables so it lives in the scope's instance; CreateOLETableScope's
// Rows and ForEach's Values are both bound to it, and both activities sit below the scope, so both
// can reach it.
Variable<IEnumerable<DataRow>> rows = new Variable<IEnumerable<DataRow>>("rows");
DelegateInArgument<DataRow> row = new DelegateInArgument<DataRow>("row");
OLESQLScope scope = new OLESQLScope
{
    DataSource = args[0],
    Variables = { rows },
    Activities =
    {
        new CreateOLETableScope
        {
            TableName = args[1],
            Rows = rows,
            Activities =
            {
                new ForEach<DataRow>
                {
                    Values = rows,
                    Body = new ActivityAction<DataRow>
                    {
                        Argument = row,
                        Handler = new WriteLine { Text = new InArgument<string>(context => string.Join(", ", row.Get(context).ItemArray)) }
                    }
                }
            }
        }
    }
};
// Runs the whole tree to its end on this thread and prints what Invoke returns.
Console.WriteLine("Result: {0}", WorkflowInvoker.Invoke(scope));
