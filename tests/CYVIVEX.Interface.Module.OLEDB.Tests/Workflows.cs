using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CYVIVEX.Interface.Module.OLEDB.Tests
{
    /// <summary>
    /// Builds workflows from the module's activities, as a user would, on files made in a temp folder.
    /// </summary>
    internal static class Workflows
    {
        /// <summary>
        /// A SQLite file with the table Items (Id, Name, Qty): (1, apple, 3), (2, pear, 5).
        /// </summary>
        public static string Database()
        {
            // The GUID name gives each test its own file, so tests cannot see each other's data.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // Query also serves for setup. Its reader runs the batch and yields no rows.
            Query(file, "CREATE TABLE Items (Id INTEGER PRIMARY KEY, Name TEXT, Qty INTEGER); INSERT INTO Items VALUES (1, 'apple', 3), (2, 'pear', 5)");
            return file;
        }

        /// <summary>
        /// The rows a statement gives on the file, each as "value,value,..."
        /// </summary>
        public static List<string> Query(string file, string statement)
        {
            List<string> rows = new List<string>();
            // Pooling is off so disposing really closes the file, leaving it free for the module
            // and for later reads.
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString()))
            {
                connection.Open();
                using (SqliteDataReader reader = new SqliteCommand(statement, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Values are joined through ToString, so a NULL column prints as empty, as
                        // in "3,plum,".
                        rows.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// A workbook with the sheet Sheet1 holding a header row (Name, Qty, Note) and (apple, 3, blank), (pear, 5, fragile), and an empty sheet Other.
        /// </summary>
        public static string Workbook()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Sheet1");
                // The apple row has only two values, so its Note cell stays blank.
                sheet.Cell(1, 1).InsertData(new[] { new object[] { "Name", "Qty", "Note" }, new object[] { "apple", 3 }, new object[] { "pear", 5, "fragile" } });
                workbook.Worksheets.Add("Other");
                workbook.SaveAs(file);
            }
            return file;
        }

        /// <summary>
        /// The used cells of a worksheet, a row each as "value,value,..."
        /// </summary>
        public static List<string> Sheet(string file, string name)
        {
            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                // Only the first two columns are read, so Note never appears. RowsUsed skips empty
                // rows, so an empty sheet gives an empty list.
                return workbook.Worksheet(name).RowsUsed().Select(r => string.Join(",", r.Cells(1, 2).Select(c => c.Value))).ToList();
            }
        }

        /// <summary>
        /// A table scope on the table, its rows bound to the variable
        /// </summary>
        public static CreateOLETableScope TableScope(string table, Variable<IEnumerable<DataRow>> rows, params Activity[] children)
        {
            // rows may be null when no child reads the table's rows.
            CreateOLETableScope scope = new CreateOLETableScope { TableName = table, Rows = rows };
            // Children are added in the given order, which is the order they run in.
            children.ToList().ForEach(scope.Activities.Add);
            return scope;
        }

        /// <summary>
        /// Edits each of the rows: the key column is the primary one, the column is set to value(row).
        /// </summary>
        public static ForEach<DataRow> EditEach(InArgument<IEnumerable<DataRow>> rows, string key, DbType keyType, string column, Func<DataRow, object> value)
        {
            // The same delegate argument feeds both the row being edited and the value lambda, so
            // each value is computed from its own row.
            DelegateInArgument<DataRow> row = new DelegateInArgument<DataRow>();
            // The edited column is always declared Int32, whatever type the key column has.
            return new ForEach<DataRow>
            {
                Values = rows,
                Body = new ActivityAction<DataRow>
                {
                    Argument = row,
                    Handler = new EditOLERow
                    {
                        DataRow = row,
                        Activities =
                        {
                            new EditOLEValue { ColumnName = key, IsPrimary = true, DataType = keyType },
                            new EditOLEValue { ColumnName = column, DataType = DbType.Int32, Value = new LambdaValue<object>(c => value(row.Get(c))) }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Sets a column of the current row to a value.
        /// </summary>
        public static EditOLEValue Value(string column, DbType type, object value)
        {
            return new EditOLEValue { ColumnName = column, DataType = type, Value = new Literal<object>(value) };
        }

        /// <summary>
        /// Runs one workflow definition as two instances at once, each on its own file, as a host may: the first waits in the
        /// row it appends until the second has run to its end. The row's Name is the name of the instance's file, which the file then holds.
        /// </summary>
        public static void RunTwoInstances(Func<InArgument<string>, CreateOLERow, Activity<bool>> build, Func<string, List<string>> rows, string first, string second)
        {
            // Each run sees the file name set in its own execution flow, so one workflow
            // definition can serve both instances.
            AsyncLocal<string> file = new AsyncLocal<string>();
            using (ManualResetEventSlim waiting = new ManualResetEventSlim())
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Func<string> value = () =>
                {
                    // Only the first instance parks, and only once. The IsSet check stops a second
                    // evaluation from blocking again.
                    if (file.Value == first && !waiting.IsSet)
                    {
                        waiting.Set();
                        // The timeout makes a deadlock fail the test instead of hanging it.
                        done.Wait(TimeSpan.FromSeconds(30));
                    }
                    return Path.GetFileName(file.Value);
                };
                // A single definition is shared by both runs, which pins that a run keeps no
                // per-instance state in the definition.
                Activity<bool> workflow = build(new InArgument<string>(c => file.Value),
                    new CreateOLERow { Activities = { new EditOLEValue { ColumnName = "Name", DataType = DbType.String, Value = new LambdaValue<object>(c => value()) } } });
                Task<bool> parked = Task.Run(() => { file.Value = first; return WorkflowInvoker.Invoke(workflow); });
                // The first instance must be parked inside its row before the second one starts.
                Assert.True(waiting.Wait(TimeSpan.FromSeconds(30)));
                file.Value = second;
                Assert.True(WorkflowInvoker.Invoke(workflow));
                // The first instance is released only after the second has finished completely.
                done.Set();
                Assert.True(parked.Result);
            }
            // Each file must hold its own file name, so neither run wrote into the other's file.
            Assert.Contains(rows(first), row => row.StartsWith(Path.GetFileName(first)));
            Assert.Contains(rows(second), row => row.StartsWith(Path.GetFileName(second)));
        }
    }
}
