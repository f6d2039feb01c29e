/*
 * Integration tests for the table and view delete and show-data commands on the default Explorer
 * connection. Delete tests create scratch objects, answer the confirmation through Ui.Answer, and
 * check both the SYSCAT.TABLES catalog (through Count) and whether the hierarchy node was removed.
 * Show-data tests open a DataViewDesigner and read its first grid, including column flags and the
 * row limit set by DB2_DATAVIEW_MAXROWS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class TableViewDataTests
    {
        /// <summary>
        /// Hierarchy node for an object in schema db2admin, used as node 1 by the delete and
        /// show-data handlers.
        /// </summary>
        private static DataViewHierarchyAccessor Node(string name)
        {
            return Explorer.Node(new Dictionary<string, object> { { "nodeID", name }, { "schemaName", "db2admin" } });
        }

        /// <summary>
        /// Counts matching catalog rows for the name, giving 1 when the table or view exists and 0
        /// after it is dropped.
        /// </summary>
        private static int Count(VSConnection vsConn, string name)
        {
            return Convert.ToInt32(vsConn.CreateCommand("SELECT COUNT(*) FROM SYSCAT.TABLES WHERE TABSCHEMA = 'db2admin' AND TABNAME = '" + name + "'").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void TableDeleteDropsTheTableAndItsNodeAfterYes()
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript("CREATE TABLE db2admin.scratch_delete (id integer)"));
            DataViewHierarchyAccessor hier = Node("scratch_delete");
            // The delete menu must be visible for an ordinary table node before the click is
            // tried.
            Assert.True(new Table().Visible_TableDelete(vsConn, "scratch_delete", "Tables", null, "db2admin", hier, 1));
            Ui.Answer("Yes", () => new Table().Click_TableDelete(vsConn, "scratch_delete", "Tables", null, "db2admin", hier, 1));
            Assert.Equal(0, Count(vsConn, "scratch_delete"));
            Assert.False(hier.Contains(1));
            // The last output line is the success message, not an earlier one from other commands.
            Assert.Equal("Executed successfully.", VSServiceProvider.OutputManagerInst.Messages[VSServiceProvider.OutputManagerInst.Messages.Count - 1]);
        }

        [Fact]
        public void TableDeleteKeepsTableAndNodeAfterNoAndRefusesAnEmptySchema()
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript("CREATE TABLE db2admin.scratch_keep (id integer)"));
            DataViewHierarchyAccessor hier = Node("scratch_keep");
            // Answering No must leave both the table and its node in place.
            Ui.Answer("No", () => new Table().Click_TableDelete(vsConn, "scratch_keep", "Tables", null, "db2admin", hier, 1));
            Assert.Equal(1, Count(vsConn, "scratch_keep"));
            Assert.True(hier.Contains(1));
            // An empty schema is rejected with ArgumentException before anything is asked or
            // dropped.
            Assert.Throws<ArgumentException>(() => new Table().Click_TableDelete(vsConn, "scratch_keep", "Tables", null, "", hier, 1));
            // A node whose TYPE property is N hides the delete menu.
            Assert.False(new Table().Visible_TableDelete(vsConn, "scratch_keep", "Tables", null, "db2admin",
                Explorer.Node(new Dictionary<string, object> { { "TYPE", "N" } }), 1));
            // Cleanup, since this test keeps the table it created.
            vsConn.ExecuteScript("DROP TABLE db2admin.scratch_keep");
        }

        [Fact]
        public void TableDeleteOfAMissingTableSaysSoAndKeepsTheNode()
        {
            DataViewHierarchyAccessor hier = Node("no_such_table");
            // Yes is answered, but the drop fails, so the node must stay and the failure is
            // reported by name.
            Ui.Answer("Yes", () => new Table().Click_TableDelete(Explorer.Connect(), "no_such_table", "Tables", null, "db2admin", hier, 1));
            Assert.True(hier.Contains(1));
            Assert.Contains("The table db2admin.no_such_table could not be deleted.", VSServiceProvider.OutputManagerInst.Messages);
        }

        [Fact]
        public void TableShowDataShowsTheRowsWithIdentityAndKeyFlags()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableShowData",
                new Dictionary<string, string> { { "nodeID", "act" }, { "schemaName", "db2admin" }, { "nodeName", "Tables" } });
            // The first grid of the opened designer holds the table's rows; TakeDesigner also
            // closes the window.
            DataTable rows = ((DataViewDesigner.DataGridsView)Ui.TakeDesigner<DataViewDesigner>().ListOfDesignerViews[0]).Tables[0];
            Assert.Equal(3, rows.Rows.Count);
            Assert.True(rows.Columns["actno"].AutoIncrement);
            // The identity settings of actno are copied to the column as seed 40 and step 10, and
            // its key status makes it Unique while actkwd is not.
            Assert.Equal(40, rows.Columns["actno"].AutoIncrementSeed);
            Assert.Equal(10, rows.Columns["actno"].AutoIncrementStep);
            Assert.True(rows.Columns["actno"].Unique);
            Assert.False(rows.Columns["actkwd"].Unique);
        }

        [Fact]
        public void TableShowDataStopsAtTheMaximumRows()
        {
            // Limits show-data to 2 rows; the finally block clears the variable so later tests get
            // the default limit again.
            Environment.SetEnvironmentVariable("DB2_DATAVIEW_MAXROWS", "2");
            try
            {
                new Table().Click_TableShowData(Explorer.Connect(), "employee", "Tables", null, "db2admin", Node("employee"), 1);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DB2_DATAVIEW_MAXROWS", null);
            }
            DataTable rows = ((DataViewDesigner.DataGridsView)Ui.TakeDesigner<DataViewDesigner>().ListOfDesignerViews[0]).Tables[0];
            // Only 2 of employee's rows are fetched, while key flags are still applied to the
            // grid.
            Assert.Equal(2, rows.Rows.Count);
            Assert.True(rows.Columns["empno"].Unique);
        }

        [Fact]
        public void ViewDeleteDropsTheViewAndItsNodeAfterYesOnly()
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript("CREATE VIEW db2admin.scratch_view AS SELECT deptno FROM db2admin.department"));
            DataViewHierarchyAccessor hier = Node("scratch_view");
            // No must leave the view; only the later Yes drops it and removes the node.
            Ui.Answer("No", () => new View().Click_ViewDelete(vsConn, "scratch_view", "Views", null, "db2admin", hier, 1));
            Assert.Equal(1, Count(vsConn, "scratch_view"));
            Ui.Answer("Yes", () => new View().Click_ViewDelete(vsConn, "scratch_view", "Views", null, "db2admin", hier, 1));
            Assert.Equal(0, Count(vsConn, "scratch_view"));
            Assert.False(hier.Contains(1));
        }

        [Fact]
        public void ShowViewDataShowsTheViewsRows()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ShowViewData",
                new Dictionary<string, string> { { "nodeID", "vdepmg1" }, { "schemaName", "db2admin" }, { "nodeName", "Views" } });
            DataViewDesigner designer = Ui.TakeDesigner<DataViewDesigner>();
            DataTable rows = ((DataViewDesigner.DataGridsView)designer.ListOfDesignerViews[0]).Tables[0];
            Assert.Equal(5, rows.Rows.Count);
            Assert.Equal(new[] { "deptno", "deptname", "mgrno", "firstnme", "lastname" }, new[] { rows.Columns[0].ColumnName, rows.Columns[1].ColumnName, rows.Columns[2].ColumnName, rows.Columns[3].ColumnName, rows.Columns[4].ColumnName });
            // With DB2_DATAVIEW_MAXROWS unset, the command kept in UserData[4] fetches at most 100
            // rows.
            Assert.Equal("Select * from \"db2admin\".\"vdepmg1\" FETCH FIRST 100 ROWS ONLY", ((VSCommand)designer.UserData[4]).DbCommandInst.CommandText);
        }
    }
}
