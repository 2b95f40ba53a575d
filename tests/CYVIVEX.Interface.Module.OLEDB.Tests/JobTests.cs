/*
 * Runs whole workflows built from the module's activities against fresh temporary SQLite files and
 * workbooks, then reads those files back directly to check what each job wrote. Each test
 * assembles an activity tree with the TableScope, EditEach and Value helpers, invokes it with
 * WorkflowInvoker, checks the Result and Tables outputs where it asks for the output dictionary,
 * and compares rows through Query or Sheet. Several tests end with RunTwoInstances, so one
 * workflow definition also runs as two concurrent instances that must each write only their own
 * file. The last test checks what the module's assembly exports to a MEF host.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.IO;
using System.Linq;
using CYVIVEX.Injection;
using Xunit;
using static CYVIVEX.Interface.Module.OLEDB.Tests.Workflows;

namespace CYVIVEX.Interface.Module.OLEDB.Tests
{
    /// <summary>
    /// One test a job, each running a workflow built from the module's activities.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void SQLScopeEditsTheRowsOfItsTableScopeThenInsertsARow()
        {
            // The file starts with the rows (1, apple, 3) and (2, pear, 5).
            string file = Database();
            Variable<IEnumerable<DataRow>> rows = new Variable<IEnumerable<DataRow>>();
            OLESQLScope edit = new OLESQLScope { DataSource = file, Variables = { rows } };
            // The table scope binds the rows of Items to rows, and EditEach finds each row by Id
            // and sets Qty to Qty + 1: apple goes from 3 to 4 and pear from 5 to 6, as checked
            // below.
            edit.Activities.Add(TableScope("Items", rows, EditEach(rows, "Id", DbType.Int32, "Qty", row => Convert.ToInt32(row["Qty"]) + 1)));
            // The cast to Activity picks the Invoke overload that returns every output by name;
            // with Activity<bool> only the bool Result comes back, as on the second run.
            IDictionary<string, object> outputs = WorkflowInvoker.Invoke((Activity)edit);
            Assert.True((bool)outputs["Result"]);
            // One table scope ran, so Tables is expected to hold exactly one descriptor, named
            // after its table.
            Assert.Equal("Items", Assert.Single((List<OLETableDescriptor>)outputs["Tables"]).TableName);

            Variable<DataRow> created = new Variable<DataRow>();
            CreateOLERow insert = new CreateOLERow { DataRow = created };
            // The value is "plum" only if created already holds the new row when the value is
            // read; otherwise it is null and Name would stay empty.
            insert.Activities.Add(new EditOLEValue { ColumnName = "Name", DataType = DbType.String, Value = new LambdaValue<object>(c => created.Get(c) == null ? null : "plum") });
            // created has to be declared on the scope so that both the insert and the lambda above
            // can reach it.
            OLESQLScope scope = new OLESQLScope { DataSource = file, Variables = { rows, created } };
            scope.Activities.Add(TableScope("Items", rows, insert));
            Assert.True(WorkflowInvoker.Invoke(scope));

            // The new row gets Id 3 from the file's key, and its Qty is empty because no value was
            // given for it.
            Assert.Equal(new[] { "1,apple,4", "2,pear,6", "3,plum," }, Query(file, "SELECT * FROM Items ORDER BY Id"));

            // No rows variable is bound here; each instance appends one row whose Name is the name
            // of its own file.
            RunTwoInstances((path, row) => new OLESQLScope { DataSource = path, Activities = { TableScope("Items", null, row) } },
                path => Query(path, "SELECT Name FROM Items"), Database(), Database());
        }

        [Theory]
        [InlineData(typeof(OLEAccessScope))]
        [InlineData(typeof(OLEOracleScope))]
        [InlineData(typeof(OLEODBCScope))]
        public void DatabaseScopeInsertsARow(Type scopeType)
        {
            string file = Database();
            // dynamic lets one test body set DataSource, UserName, Password and Activities by name
            // on each scope type.
            dynamic scope = Activator.CreateInstance(scopeType);
            scope.DataSource = new InArgument<string>(file);
            scope.UserName = new InArgument<string>("user");
            scope.Password = new InArgument<string>("secret");
            // Id is left out, so the file assigns the next key, 3, which the query below selects.
            CreateOLERow insert = new CreateOLERow { Activities = { Value("Name", DbType.String, "kiwi"), Value("Qty", DbType.Int32, 9) } };
            scope.Activities.Add(TableScope("Items", null, insert));

            Assert.True(WorkflowInvoker.Invoke((Activity<bool>)scope));
            Assert.Equal(new[] { "kiwi,9" }, Query(file, "SELECT Name, Qty FROM Items WHERE Id = 3"));
        }

        [Fact]
        public void ExcelScopeEditsAndInsertsRowsOfAWorkbookAndCreatesAMissingOne()
        {
            // Sheet1 holds the header Name, Qty, Note and the rows (apple, 3) and (pear, 5).
            string file = Workbook();
            Variable<DataTable> table = new Variable<DataTable>();
            // The sheet's rows come out through table as a DataTable; EditEach walks them through
            // AsEnumerable.
            CreateOLETableScope edit = new CreateOLETableScope { TableName = "Sheet1", Table = table };
            // Rows are matched by Name and Qty is doubled: apple 3 becomes 6 and pear 5 becomes
            // 10. The cast to double shows that Qty is expected to be read from the sheet as a
            // double.
            edit.Activities.Add(EditEach(new InArgument<IEnumerable<DataRow>>(c => table.Get(c).AsEnumerable()), "Name", DbType.String, "Qty", row => (double)row["Qty"] * 2));
            IDictionary<string, object> outputs = WorkflowInvoker.Invoke((Activity)new OLEExcelScope { FullPath = file, ContainsHeaders = true, Variables = { table }, Activities = { edit } });
            Assert.True((bool)outputs["Result"]);
            Assert.Equal("Sheet1", Assert.Single((List<OLETableDescriptor>)outputs["Tables"]).TableName);

            CreateOLERow insert = new CreateOLERow { Activities = { Value("Name", DbType.String, "kiwi"), Value("Qty", DbType.Int32, 1), Value("Note", DbType.String, "fresh") } };
            // Only DisplayName is set here; the check below shows that the row still lands in
            // Sheet1.
            Assert.True(WorkflowInvoker.Invoke(new OLEExcelScope { FullPath = file, ContainsHeaders = true, Activities = { new CreateOLETableScope { DisplayName = "Sheet1", Activities = { insert } } } }));
            // Sheet reads only the first two columns, so the Note value "fresh" is not part of
            // this check.
            Assert.Equal(new[] { "Name,Qty", "apple,6", "pear,10", "kiwi,1" }, Sheet(file, "Sheet1"));

            // A path that does not exist yet, so the scope has to create the workbook.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            CreateOLERow row = new CreateOLERow { Activities = { Value("Name", DbType.String, "kiwi"), Value("Qty", DbType.Int32, 1) } };
            OLEExcelScope create = new OLEExcelScope { FullPath = missing, ContainsHeaders = true, Activities = { new CreateOLETableScope { TableName = "Fruit", Activities = { row } } } };
            Assert.True(WorkflowInvoker.Invoke(create));
            // After the first run the new sheet Fruit holds only the header row, not the row that
            // was inserted.
            Assert.Equal(new[] { "Name,Qty" }, Sheet(missing, "Fruit"));
            Assert.True(WorkflowInvoker.Invoke(create));
            // The same definition run again on the existing workbook appends kiwi,1 under the
            // header.
            Assert.Equal(new[] { "Name,Qty", "kiwi,1" }, Sheet(missing, "Fruit"));

            RunTwoInstances((path, row) => new OLEExcelScope { FullPath = path, ContainsHeaders = true, Activities = { new CreateOLETableScope { DisplayName = "Sheet1", Activities = { row } } } },
                path => Sheet(path, "Sheet1"), Workbook(), Workbook());
        }

        [Fact]
        public void QueryScopeExposesTheRowsTheSelectGives()
        {
            string file = Database();
            Variable<DataTable> table = new Variable<DataTable>();
            // Only pear (Qty 5) passes Qty > 4, so only pear is edited.
            CreateOLEQueryScope query = new CreateOLEQueryScope { SQLStatement = "SELECT * FROM Items WHERE Qty > 4", Table = table };
            query.Activities.Add(EditEach(new InArgument<IEnumerable<DataRow>>(c => table.Get(c).AsEnumerable()), "Id", DbType.Int32, "Qty", row => 0));

            Assert.True(WorkflowInvoker.Invoke(new OLESQLScope { DataSource = file, Variables = { table }, Activities = { query } }));
            // Pear's Qty is set to 0, while apple, which the select left out, keeps 3.
            Assert.Equal(new[] { "1,apple,3", "2,pear,0" }, Query(file, "SELECT * FROM Items ORDER BY Id"));
        }

        [Fact]
        public void NonQueryStatementOutputsTheRecordsItChanged()
        {
            string file = Database();
            Variable<int> records = new Variable<int>();
            Variable<bool> ran = new Variable<bool>();
            // The update touches both rows, so records becomes 2 and ran becomes true.
            ExecuteNonQueryStatement update = new ExecuteNonQueryStatement { SQLStatement = "UPDATE Items SET Qty = 0", EffectedRecords = records, Result = ran };
            ExecuteNonQueryStatement log = new ExecuteNonQueryStatement
            {
                SQLStatement = new InArgument<string>(c => string.Format("INSERT INTO Items (Name, Qty) VALUES ('{0}', {1})", ran.Get(c), records.Get(c)))
            };

            Assert.True(WorkflowInvoker.Invoke(new OLESQLScope { DataSource = file, Variables = { records, ran }, Activities = { update, log } }));
            // The logged row gets Id 3, and bool true is written as the text True.
            Assert.Equal(new[] { "True,2" }, Query(file, "SELECT Name, Qty FROM Items WHERE Id = 3"));
        }

        [Fact]
        public void GetExcelWorksheetNamesListsTheSheetsOfAWorkbook()
        {
            IDictionary<string, object> outputs = WorkflowInvoker.Invoke((Activity)new GetExcelWorksheetNames { FullPath = Workbook() });

            Assert.True((bool)outputs["Result"]);
            // Both sheets are listed in workbook order, including the empty sheet Other.
            Assert.Equal(new[] { "Sheet1", "Other" }, (List<string>)outputs["WorksheetNames"]);
        }

        [Fact]
        public void ObsoleteScopesReadAndWriteRows()
        {
            string file = Database();
            Variable<IEnumerable<DataRow>> rows = new Variable<IEnumerable<DataRow>>();
            // The obsolete scopes are expected to give the same Result and Tables outputs as the
            // newer ones.
            CreateOLESQLScope sql = new CreateOLESQLScope { DataSource = file, Variables = { rows } };
            sql.Activities.Add(TableScope("Items", rows, EditEach(rows, "Id", DbType.Int32, "Qty", row => 7)));
            IDictionary<string, object> outputs = WorkflowInvoker.Invoke((Activity)sql);
            Assert.True((bool)outputs["Result"]);
            Assert.Equal("Items", Assert.Single((List<OLETableDescriptor>)outputs["Tables"]).TableName);
            // Both rows end with Qty 7 because the value ignores the row.
            Assert.Equal(new[] { "7", "7" }, Query(file, "SELECT Qty FROM Items"));

            string workbook = Workbook();
            // The same rows variable is bound again, this time to the worksheet's rows.
            CreateOLETableScope sheet = new CreateOLETableScope { DisplayName = "Sheet1", Rows = rows };
            sheet.Activities.Add(EditEach(rows, "Name", DbType.String, "Qty", row => 8));
            outputs = WorkflowInvoker.Invoke((Activity)new CreateOLEExcelScope { FullPath = workbook, ContainsHeaders = true, Variables = { rows }, Activities = { sheet } });
            Assert.True((bool)outputs["Result"]);
            Assert.Equal("Sheet1", Assert.Single((List<OLETableDescriptor>)outputs["Tables"]).TableName);
            Assert.Equal(new[] { "Name,Qty", "apple,8", "pear,8" }, Sheet(workbook, "Sheet1"));

            RunTwoInstances((path, row) => new CreateOLEExcelScope { FullPath = path, ContainsHeaders = true, Activities = { new CreateOLETableScope { DisplayName = "Sheet1", Activities = { row } } } },
                path => Sheet(path, "Sheet1"), Workbook(), Workbook());
        }

        [Fact]
        public void TheModuleExportsItsActivitiesToTheHost()
        {
            // The catalog covers only the module's assembly, so every export counted below comes
            // from it.
            using (CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(OLESQLScope).Assembly)))
            {
                List<Lazy<ICyvivexPlugin, IDictionary<string, object>>> exports = container.GetExports<ICyvivexPlugin, IDictionary<string, object>>().ToList();

                // Each export carries metadata read by key: Name, Type and Version.
                Assert.Equal(12, exports.Count);
                Lazy<ICyvivexPlugin, IDictionary<string, object>> sql = exports.Single(e => (string)e.Metadata["Name"] == "OLESQLScope");
                Assert.Equal(typeof(OLESQLScope), sql.Metadata["Type"]);
                Assert.Equal(2, sql.Metadata["Version"]);
                // Reading Value creates the part, which has to be an OLESQLScope.
                Assert.IsType<OLESQLScope>(sql.Value);
            }
            // ActivityList has to contain both the newer and the obsolete activities.
            List<string> names = CYVIVEXActivities.ActivityList().Select(t => t.Name).ToList();
            Assert.Contains("EditOLEValue", names);
            Assert.Contains("CreateOLEExcelScope", names);
            // The list is expected to be already sorted by name in the current culture.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
        }
    }
}
