/*
 * Checks the rules the jobs depend on: the validation messages given for invalid workflows, the
 * SQL statements and connection strings built by descriptors and provider classes, how an Excel
 * source merges table descriptions, and how failures turn into return values and ErrorStack
 * entries. Most tests call the provider classes directly, without a workflow. The last test also
 * runs a workflow on a missing table.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Data;
using CYVIVEX.Interface.Data.Kernel;
using Xunit;
using static CYVIVEX.Interface.Module.OLEDB.Tests.Workflows;

namespace CYVIVEX.Interface.Module.OLEDB.Tests
{
    /// <summary>
    /// The rules the jobs rest on: validation, statements, connection strings and error paths.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Id is the primary column, so update statements use it in WHERE and set only Name. The
        /// failure test reads Items with these columns, and the Excel test checks that this same
        /// array is kept.
        /// </summary>
        private static readonly IColumnDescriptor[] Columns =
        {
            new OLEColumnDescriptor { Name = "Id", Type = DbType.Int32, IsPrimary = true },
            new OLEColumnDescriptor { Name = "Name", Type = DbType.String }
        };

        /// <summary>
        /// A SQL database on a file that tells whether its connection is left open.
        /// </summary>
        private class SQLProbe : OLESQL
        {
            /// <summary>
            /// The file is passed as the first argument, and null as the second.
            /// </summary>
            public SQLProbe(string file) : base(file, null)
            {
            }

            public bool IsOpen
            {
                // Exposes the connection state so that tests can check it after each call.
                get { return ConnectionIsOpen(); }
            }
        }

        [Fact]
        public void InvalidWorkflowsAreRefusedNamingTheProblem()
        {
            EditOLEValue outside = Value("Name", DbType.String, "x");
            // An EditOLEValue placed directly under a table scope, with no row activity around it,
            // is refused before the workflow runs.
            Exception noRow = Assert.Throws<InvalidWorkflowException>(() => WorkflowInvoker.Invoke(new OLESQLScope { Activities = { TableScope("Items", null, outside) } }));
            Assert.Contains("EditOLEValue has to be embedded into a EditOLERow activity", noRow.Message);

            EditOLEValue noValue = new EditOLEValue { ColumnName = "Name" };
            // Here the value sits inside an EditOLERow but has no Value.
            CreateOLETableScope table = TableScope("Items", null, new EditOLERow { Activities = { noValue } });
            Exception missing = Assert.Throws<InvalidWorkflowException>(() => WorkflowInvoker.Invoke(new OLESQLScope { Activities = { table } }));
            Assert.Contains("Property 'Value' of OLE Value activity cannot be null or empty", missing.Message);
            // The nesting check passes, so only the missing Value is reported.
            Assert.DoesNotContain("embedded", missing.Message);

            Exception child = Assert.Throws<InvalidWorkflowException>(() => WorkflowInvoker.Invoke(new OLEAccessScope { Activities = { new WriteLine() } }));
            // The message checked here names OLESQLScope, although the scope used is
            // OLEAccessScope.
            Assert.Contains("OLESQLScope only allows CreateOLEQueryScope,CreateOLETableScope or ExecuteNonQueryStatement as first level children", child.Message);
        }

        [Fact]
        public void TableDescriptorsBuildTheStatementsOfTheirTable()
        {
            OLESQL sql = new OLESQL("server", "shop");
            OLETableDescriptor table = new OLETableDescriptor { TableName = "Items" };
            // Without column descriptors the select takes every column.
            Assert.Equal("SELECT * FROM [Items]", table.SelectStatement(sql));

            table.ColumnDescriptors = Columns;
            Assert.Equal("SELECT Id,Name FROM [Items]", table.SelectStatement(sql));
            Assert.Equal("INSERT INTO [Items] (Id,Name) VALUES (?,?)", table.InsertStatement(sql));
            // The update sets every column except the primary one, and uses the primary one to
            // find the row.
            Assert.Equal("UPDATE [Items] SET Name=? WHERE Id=?", table.UpdateStatement(sql));
            // The Oracle provider leaves the table name without brackets.
            Assert.Equal("UPDATE Items SET Name=? WHERE Id=?", table.UpdateStatement(new OLEOracle("orcl", "user", "secret")));

            OLEQueryDescriptor query = new OLEQueryDescriptor { OLEStatement = new OLEQueryStatement("SELECT * FROM Items WHERE Qty > 4") };
            // The query descriptor takes its table name from the statement's FROM clause.
            Assert.Equal("Items", query.TableName);
            Assert.Equal("SELECT * FROM Items WHERE Qty > 4", query.SelectStatement(sql));
            Assert.False(query.ExecuteOnDbOpen());
        }

        [Fact]
        public void EachProviderBuildsItsConnectionString()
        {
            Assert.Equal("Provider=MSOLEDBSQL;Data Source=server;Integrated Security=SSPI;Initial Catalog=shop;Network Library=DBMSSOCN;",
                new OLESQL("server", "shop").OLEConnectString);
            Assert.Equal("Provider=MSOLEDBSQL;Data Source=server;User ID=user;Password=secret;Initial Catalog=shop;Network Library=DBMSSOCN;",
                new OLESQL("server", "shop", "user", "secret").OLEConnectString);
            Assert.Equal("Provider=OraOLEDB.Oracle;Data Source=orcl;User ID=user;Password=secret;", new OLEOracle("orcl", "user", "secret").OLEConnectString);
            Assert.Equal("Provider=MSDASQL;Data Source=dsn;Integrated Security=SSPI;", new OLEODBC("dsn", null, null).OLEConnectString);
            Assert.Equal("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=shop.accdb;Jet OLEDB:Database Password=secret;", new OLEAccess("shop.accdb", "secret").OLEConnectString);
            // With a null password the Access string adds Persist Security Info=False instead of a
            // database password.
            Assert.Equal("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=shop.accdb;Persist Security Info=False;", new OLEAccess("shop.accdb", null).OLEConnectString);
            Assert.Contains("Extended Properties='Excel 8.0;HDR=Yes;IMEX=0'", new OLEExcel("shop.xlsx", true).OLEConnectString);
            // HDR follows the headers flag: Yes for true, No for false.
            Assert.Contains("HDR=No;", new OLEExcel("shop.xlsx", false).OLEConnectString);
        }

        [Fact]
        public void ExcelDescriptionsReplaceTheColumnsOfTheirSheet()
        {
            OLEExcel excel = new OLEExcel("shop.xlsx", true);
            excel.AddTableDescription(new OLETableDescriptor { TableName = "Sheet1", ColumnDescriptors = new IColumnDescriptor[0] });
            // A second description for a sheet that is already present replaces the first instead
            // of being added.
            excel.AddTableDescription(new OLETableDescriptor { TableName = "Sheet1", ColumnDescriptors = Columns });
            excel.AddTableDescription(new OLETableDescriptor { TableName = "Sheet2" });

            // The names keep the order in which each sheet was first added.
            Assert.Equal(new[] { "Sheet1", "Sheet2" }, excel.WorksheetNames);
            Assert.Same(Columns, excel.TableDescriptors[0].ColumnDescriptors);
        }

        [Fact]
        public void FailuresAreReportedAndKeptInTheErrorStack()
        {
            string file = Database();
            SQLProbe sql = new SQLProbe(file);
            // Qty = Qty matches both rows, so 2 is returned, and the connection is closed
            // afterwards.
            Assert.Equal(2, sql.ExecuteNonQueryStatement(new OLENonQueryStatement("UPDATE Items SET Qty = Qty")));
            Assert.False(sql.IsOpen);
            // A failing statement gives -1 instead of throwing, still closes the connection, and
            // adds an error entry that starts with the method name and " @ ".
            Assert.Equal(-1, sql.ExecuteNonQueryStatement(new OLENonQueryStatement("UPDATE Nothing SET Qty = 0")));
            Assert.False(sql.IsOpen);
            Assert.StartsWith("ExecuteNonQueryStatement @ ", Assert.Single(sql.ErrorStack()));

            Assert.True(sql.ReadDataFromTable(new OLETableDescriptor { TableName = "Items", ColumnDescriptors = Columns }));
            DataTable items;
            Assert.True(sql.TryGetDataTable("Items", out items));
            // The new row repeats Id 1 and becomes Rows[2], the third row after apple and pear.
            items.Rows.Add(1, "twin");
            sql.RegisterForUpdate(items.Rows[2]);
            // Update reports the failure as false, and its entry comes second, after the earlier
            // one.
            Assert.False(sql.Update());
            Assert.StartsWith("Update @ ", sql.ErrorStack()[1]);

            Variable<IEnumerable<DataRow>> rows = new Variable<IEnumerable<DataRow>>();
            // A table scope on a missing table makes the whole workflow return false instead of
            // throwing.
            Assert.False(WorkflowInvoker.Invoke(new OLESQLScope { DataSource = file, Variables = { rows }, Activities = { TableScope("Missing", rows) } }));
        }
    }
}
