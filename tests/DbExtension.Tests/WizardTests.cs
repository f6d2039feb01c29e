/*
 * Runs each create wizard the explorer opens from a node, sets its fields in step lambdas, then
 * checks the database catalog or the created object. Run and RunOn build the node dictionary and
 * pass the steps along with the Program.Run call; Scalar reads one value over a fresh connection.
 * Most tests drop what they created at the end so the next run can create it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBM.Data.Tools.db2vwiz.cindx.gui;
using IBM.Data.Tools.db2vwiz.clrsp.gui;
using IBM.Data.Tools.db2vwiz.ctable.gui;
using IBM.Data.Tools.db2vwiz.sp.gui;
using IBM.Data.Tools.db2vwiz.trigger.gui;
using IBM.Data.Tools.db2vwiz.udf.gui;
using IBM.Data.Tools.db2vwiz.view.gui;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using Xunit;

namespace DbExtension.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// Opens a new connection per call and returns the first column of the first row; COUNT(*)
        /// values come back as long, hence the 1L, 5L and 0L comparisons.
        /// </summary>
        private static object Scalar(string sql)
        {
            return Explorer.Connect().CreateCommand(sql).DbCommandInst.ExecuteScalar();
        }

        private static void Run(string className, string command, params Func<System.Windows.Forms.Form, bool>[] steps)
        {
            RunOn("employee", className, command, steps);
        }

        /// <summary>
        /// The node is always a Tables child in schema db2admin whatever the command; table becomes
        /// nodeID, so index and trigger commands see that table preselected.
        /// </summary>
        private static void RunOn(string table, string className, string command, params Func<System.Windows.Forms.Form, bool>[] steps)
        {
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, className, command,
                new Dictionary<string, string> { { "nodeID", table }, { "schemaName", "db2admin" }, { "nodeName", "Tables" } }), steps);
        }

        [Fact]
        public void TableWizardCreatesTheTableAndAWrongEntryBringsItBackWithTheServersMessage()
        {
            string caption = null;
            // The first OK fails on the unknown type nosuchtype; the next step's lambda records
            // the caption of the form it gets, and the third step changes the type to integer and
            // confirms again.
            Run("Tables", "NewTableWiz",
                Ui.On<TableCreateWizard>("OK", w =>
                {
                    w.SchemaBox.Text = "db2admin";
                    w.NameBox.Text = "wiz_table";
                    w.Columns.Rows.Add("id", "nosuchtype", 0, 0, false, true);
                    w.Columns.Rows.Add(); // the empty row Mono's grid adds
                }),
                Ui.MessageOk(form => caption = form.Text),
                Ui.On<TableCreateWizard>("OK", w => w.Columns.Rows[0]["Type"] = "integer"));
            // One key column with KEYSEQ 1 shows that the corrected OK created the table with id
            // as its key.
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM SYSCAT.COLUMNS WHERE TABNAME = 'wiz_table' AND KEYSEQ = 1"));
            // The server's error text, naming nosuchtype, must also reach the output messages with
            // the DB2 error prefix.
            Assert.Contains(VSServiceProvider.OutputManagerInst.Messages, m => m.StartsWith("DB2 error: ") && m.Contains("nosuchtype"));
            Assert.Equal("DB2 error", caption);
            Explorer.Connect().ExecuteScript("DROP TABLE db2admin.wiz_table");
        }

        [Fact]
        public void WizardCancelCreatesNothing()
        {
            // The name is typed but the wizard is cancelled, so no object of that name may exist.
            Run("Views", "NewViewWiz", Ui.On<ViewCreateWizard>("Cancel", w => w.NameBox.Text = "wiz_cancelled"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM SYSCAT.TABLES WHERE TABNAME = 'wiz_cancelled'"));
        }

        [Fact]
        public void ViewWizardCreatesTheView()
        {
            Run("Views", "NewViewWiz", Ui.On<ViewCreateWizard>("OK", w =>
            {
                w.NameBox.Text = "wiz_view";
                w.SelectBox.Text = "SELECT deptno FROM db2admin.department";
            }));
            // The view selects every deptno, so it must return as many rows as department holds,
            // five here.
            Assert.Equal(5L, Scalar("SELECT COUNT(*) FROM db2admin.wiz_view"));
            Explorer.Connect().ExecuteScript("DROP VIEW db2admin.wiz_view");
        }

        [Fact]
        public void IndexWizardIndexesTheColumnsPickedOnThePreselectedTable()
        {
            Run("Table", "TableNewIdx", Ui.On<CreateIndexWiz>("OK", w =>
            {
                w.SchemaBox.Text = "db2admin";
                w.NameBox.Text = "wiz_index";
                // Opened from the employee node, the wizard must already have that table selected.
                Assert.Equal("db2admin.employee", w.TableBox.SelectedItem);
                w.ColumnsBox.SetItemChecked(w.ColumnsBox.Items.IndexOf("lastname"), true);
            }));
            Assert.Equal("CREATE INDEX wiz_index ON db2admin.employee USING btree (lastname)", Scalar("SELECT indexdef FROM pg_indexes WHERE indexname = 'wiz_index'"));
            Explorer.Connect().ExecuteScript("DROP INDEX db2admin.wiz_index");
        }

        [Fact]
        public void TriggerWizardCreatesATriggerThatRunsForEachRowAndAgainOnceItsTableIsDropped()
        {
            VSConnection vsConn = Explorer.Connect();
            vsConn.ExecuteScript("CREATE TABLE db2admin.wiz_log (empno char(6))");
            // Twice over, the loop creates wiz_staff, adds the trigger, inserts one row and drops
            // the table; two rows in wiz_log show each insert fired once and the trigger could be
            // created again after the drop.
            foreach (string empno in new[] { "999998", "999999" })
            {
                vsConn.ExecuteScript("CREATE TABLE db2admin.wiz_staff (empno char(6))");
                RunOn("wiz_staff", "Table", "TableNewTrigger", Ui.On<TriggerCreateWizard>("OK", w =>
                {
                    w.NameBox.Text = "wiz_trigger";
                    w.BodyBox.Text = "INSERT INTO db2admin.wiz_log VALUES (N.empno)";
                }));
                vsConn.ExecuteScript("INSERT INTO db2admin.wiz_staff VALUES ('" + empno + "')@DROP TABLE db2admin.wiz_staff");
            }
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM db2admin.wiz_log"));
            vsConn.ExecuteScript("DROP TABLE db2admin.wiz_log");
        }

        [Fact]
        public void FunctionWizardCreatesTheFunction()
        {
            Run("Functions", "NewFuncWiz", Ui.On<UDFCreateWizard>("OK", w =>
            {
                w.SchemaBox.Text = "db2admin";
                w.NameBox.Text = "wiz_double";
                w.ParametersBox.Text = "X INTEGER";
                w.ReturnsBox.Text = "INTEGER";
                w.BodyBox.Text = "X * 2";
            }));
            // wiz_double returns X * 2, so 21 gives 42.
            Assert.Equal(42, Scalar("SELECT db2admin.wiz_double(21) FROM SYSIBM.SYSDUMMY1"));
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.wiz_double");
        }

        [Fact]
        public void ProcedureWizardCreatesTheProcedure()
        {
            Run("Procedures", "NewProcWiz", Ui.On<SPCreateWizard>("OK", w =>
            {
                w.SchemaBox.Text = "db2admin";
                w.NameBox.Text = "wiz_raise";
                w.ParametersBox.Text = "IN P_EMPNO CHAR(6)";
                w.BodyBox.Text = "DECLARE V_RATE DECIMAL(3,2) DEFAULT 1.10; UPDATE db2admin.employee SET salary = salary * V_RATE WHERE empno = P_EMPNO;";
            }));
            VSConnection vsConn = Explorer.Connect();
            // The salary is read after the procedure exists but before the call; the procedure
            // multiplies it by 1.10, and an empty string from ExecuteScript marks the CALL as
            // successful.
            object before = Scalar("SELECT salary FROM db2admin.employee WHERE empno = '000060'");
            Assert.Equal("", vsConn.ExecuteScript("CALL db2admin.wiz_raise('000060')"));
            Assert.Equal((decimal)before * 1.10m, Scalar("SELECT salary FROM db2admin.employee WHERE empno = '000060'"));
            // Puts the salary back to a fixed value so the next run starts from the same row.
            vsConn.ExecuteScript("UPDATE db2admin.employee SET salary = 72250 WHERE empno = '000060';DROP PROCEDURE db2admin.wiz_raise");
        }

        [Fact]
        public void ClrProcedureWizardRecordsTheExternalProcedure()
        {
            VSConnection vsConn = Explorer.Connect();
            // The CLR procedure command must be visible for this connection before the wizard is
            // run.
            Assert.True(new IBM.Data.Tools.ModelExtension.DbExtension.Procedures().Visible_NewProcCLRWiz(vsConn, "", "Procedures", null, null, 1));
            Run("Procedures", "NewProcCLRWiz", Ui.On<CLRSPWIZ>("OK", w =>
            {
                w.NameBox.Text = "wiz_clr";
                w.ParametersBox.Text = "IN X INTEGER";
                w.AssemblyBox.Text = "Sample.dll";
                w.ClassBox.Text = "Sample.Procs";
                w.MethodBox.Text = "Run";
            }));
            // The external name joins the assembly, class and method as assembly:class!method.
            Assert.Equal("Sample.dll:Sample.Procs!Run", Scalar("SELECT externalname FROM sysibm.sysexternalroutines WHERE routinename = 'wiz_clr' AND language = 'CLR'"));
            vsConn.ExecuteScript("DELETE FROM sysibm.sysexternalroutines WHERE routinename = 'wiz_clr'");
        }
    }
}
