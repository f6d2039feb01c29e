/*
 * Drives the procedure commands end to end against a server that runs plpgsql bodies as well as
 * DB2 SQL ones: tests create procedures, mostly from the Depts template, run commands through
 * DbExplorer.Program.Run or Procedure and Procedures methods, answer dialogs through Ui, and check
 * SYSCAT.ROUTINES and the windows left open. Several tests read result-set folders through
 * ProcedureRSetsAll, ProcedureRSets, ProcedureRSet and ProcedureRSetSE, whose rows depend on what
 * earlier calls on the same connection kept, so the order of calls within a test matters. Each
 * test drops its procedures at its end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Widgets;
using Xunit;

namespace DbExtension.Tests
{
    public class ProcedureTests
    {
        /// <summary>
        /// {0} is the procedure name; p_count receives the number of departments from p_from on,
        /// and the refcursor lists their deptno, e.g. C01 gives C01, D01, E01 and a count of 3.
        /// </summary>
        private const string Depts = "CREATE PROCEDURE db2admin.{0}(IN p_from CHAR(3), OUT p_count INTEGER, INOUT rs refcursor DEFAULT NULL) LANGUAGE plpgsql AS $$ " +
            "BEGIN SELECT count(*) INTO p_count FROM db2admin.department WHERE deptno >= p_from; OPEN rs FOR SELECT deptno FROM db2admin.department WHERE deptno >= p_from ORDER BY deptno; END $$";

        /// <summary>
        /// Requires the script to give an empty string, then returns the new procedure's specific
        /// name.
        /// </summary>
        private static string Create(string name)
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript(string.Format(Depts, name)));
            return Specific(name);
        }

        /// <summary>
        /// Looks up by ROUTINENAME only; ExecuteScalar gives the first row's SPECIFICNAME, or null
        /// when there is no such routine.
        /// </summary>
        private static string Specific(string name)
        {
            return (string)Explorer.Connect().CreateCommand("SELECT SPECIFICNAME FROM SYSCAT.ROUTINES WHERE ROUTINENAME = '" + name + "'").DbCommandInst.ExecuteScalar();
        }

        /// <summary>
        /// SIGNATURE always lists the Depts template's parameter types, even when a test uses this
        /// helper for a procedure with other parameters.
        /// </summary>
        private static Dictionary<string, string> Node(string name, string specificName)
        {
            return new Dictionary<string, string> { { "nodeID", name }, { "nodeName", "Procedures" }, { "schemaName", "db2admin" }, { "uniqueName", specificName },
                { "ORIGIN", "Q" }, { "SIGNATURE", name + "(CHARACTER, INTEGER, REFCURSOR)" } };
        }

        private static long Count(string name)
        {
            return (long)Explorer.Connect().CreateCommand("SELECT COUNT(*) FROM SYSCAT.ROUTINES WHERE ROUTINENAME = '" + name + "'").DbCommandInst.ExecuteScalar();
        }

        [Fact]
        public void NewProcDeploysTheStatementTheUserEdits()
        {
            // Enable_NewProc is checked on its own first, with node 1 and no accessor.
            Assert.True(new Procedures().Enable_NewProc(Explorer.Connect(), "", "Procedures", null, null, 1));
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedures", "NewProc", new Dictionary<string, string>());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // The template uses \r\n line breaks and the fixed name PROCEDURE1.
            Assert.StartsWith("CREATE PROCEDURE PROCEDURE1 (IN PARM1 INTEGER)\r\nLANGUAGE SQL\r\nBEGIN", view.TextBox.Text);
            view.TextBox.Text = "CREATE PROCEDURE db2admin.proc_new (IN P1 INTEGER) LANGUAGE SQL BEGIN DECLARE V INTEGER; SET V = P1; END";
            view.Deploy();
            Assert.Equal(1, Count("proc_new"));
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_new");
        }

        [Fact]
        public void ProcDeleteDropsTheProcedureAndItsNodeAfterYes()
        {
            string specific = Create("proc_delete");
            Dictionary<string, object> properties = Node("proc_delete", specific).ToDictionary(p => p.Key, p => (object)p.Value);
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(properties);
            // After Yes, the procedure is dropped by its specific name and node 1 must leave the
            // accessor.
            Ui.Answer("Yes", () => new Procedure().Click_ProcDelete(Explorer.Connect(), "proc_delete", "Procedures", null, "db2admin", hier, 1, specific));
            Assert.Equal(0, Count("proc_delete"));
            Assert.False(hier.Contains(1));
        }

        [Fact]
        public void ProcDeleteOfAnExternalProcedureRunsTheDropScriptAndAFailureNamesTheProcedure()
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_ext (IN X INTEGER) LANGUAGE CLR EXTERNAL NAME 'a.dll:C!M'"));
            // ORIGIN E on the node marks an external procedure; proc_ext also serves as the
            // specific name.
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(new Dictionary<string, object> { { "ORIGIN", "E" } });
            Ui.Answer("Yes", () => new Procedure().Click_ProcDelete(vsConn, "proc_ext", "Procedures", null, "db2admin", hier, 1, "proc_ext"));
            Assert.Equal(0, Count("proc_ext"));
            Assert.False(hier.Contains(1));

            hier = Explorer.Node(new Dictionary<string, object> { { "ORIGIN", "Q" } });
            // proc_gone was never created, so the drop fails: node 1 must stay, and the last
            // output message names schema and procedure.
            Ui.Answer("Yes", () => new Procedure().Click_ProcDelete(vsConn, "proc_gone", "Procedures", null, "db2admin", hier, 1, "proc_gone"));
            Assert.True(hier.Contains(1));
            Assert.Equal("The procedure could not be deleted: db2admin.proc_gone", VSServiceProvider.OutputManagerInst.Messages.Last());
        }

        [Fact]
        public void ShowProcDataRunsTheProcedureWithTheValuesEnteredAndRefreshesItsWindow()
        {
            string specific = Create("proc_run");
            // C01 goes into the first parameter row, p_from; the designer's first table holds the
            // cursor's rows and the second holds the output parameters.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ShowProcData", Node("proc_run", specific)),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "C01"));
            // The window is found through Application.OpenForms so that the same form can be
            // compared after the second run.
            DataViewDesigner designer = Application.OpenForms.OfType<DataViewDesigner>().Last();
            DataTable[] tables = ((DataViewDesigner.DataGridsView)designer.ListOfDesignerViews[0]).Tables;
            Assert.Equal(new[] { "C01", "D01", "E01" }, tables[0].Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray());
            Assert.Equal(3, tables[1].Rows[0]["p_count"]);

            // A second run with E01 must reuse the open window and refresh it, leaving a single
            // row in place of the three.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ShowProcData", Node("proc_run", specific)),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "E01"));
            Assert.Same(designer, Application.OpenForms.OfType<DataViewDesigner>().Last());
            Assert.Single(((DataViewDesigner.DataGridsView)designer.ListOfDesignerViews[0]).Tables[0].Rows);
            // Closes the window kept open for the comparison.
            designer.Close();
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_run");
        }

        [Fact]
        public void ShowProcDataShowsTheServersMessageForAValueItRefusesAndCancelRunsNothing()
        {
            Explorer.Connect().ExecuteScript("CREATE PROCEDURE db2admin.proc_positive(IN n INTEGER) LANGUAGE plpgsql AS $$ BEGIN IF n < 1 THEN RAISE EXCEPTION 'n must be positive'; END IF; END $$");
            // 0 is refused by the procedure; the next form that is not the options dialog is the
            // message box, which is acknowledged with OK; the options dialog then comes up again
            // and Cancel closes it, so no DataViewDesigner may be open and the server's text must
            // reach the output pane.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ShowProcData", Node("proc_positive", "proc_positive")),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "0"),
                f => !(f is ProcedureRunOptionsDlg) && Ui.MessageOk()(f),
                Ui.On<ProcedureRunOptionsDlg>("Cancel"));
            Assert.Contains("n must be positive", VSServiceProvider.OutputManagerInst.Messages.Last());
            Assert.Empty(Application.OpenForms.OfType<DataViewDesigner>());
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_positive");
        }

        [Fact]
        public void ADb2ProcedureWithCursorsWithReturnDeploysRunsAndListsItsResultSetsInOrder()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedures", "NewProc", new Dictionary<string, string>());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // A DB2-style procedure with two WITH RETURN cursors and an OUT parameter; with E01,
            // C1 starts at employee 000050 GEYER and C2 at department E01, and P_MSG arrives as
            // the third table, after both result sets.
            view.TextBox.Text = "CREATE PROCEDURE db2admin.proc_cursors (IN P_DEPT CHAR(3), OUT P_MSG VARCHAR(20)) LANGUAGE SQL DYNAMIC RESULT SETS 2 BEGIN " +
                "DECLARE C1 CURSOR WITH RETURN FOR SELECT empno, lastname FROM db2admin.employee WHERE workdept >= P_DEPT ORDER BY empno; " +
                "DECLARE C2 CURSOR WITH RETURN TO CALLER FOR SELECT deptno FROM db2admin.department WHERE deptno >= P_DEPT; SET P_MSG = 'listed all'; OPEN C1; OPEN C2; END";
            view.Deploy();
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ShowProcData", Node("proc_cursors", Specific("proc_cursors"))),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "E01"));
            DataTable[] tables = ((DataViewDesigner.DataGridsView)Ui.TakeDesigner<DataViewDesigner>().ListOfDesignerViews[0]).Tables;
            Assert.Equal("000050 GEYER", string.Join(" ", tables[0].Rows[0].ItemArray));
            Assert.Equal("E01", tables[1].Rows[0][0]);
            Assert.Equal("listed all", tables[2].Rows[0]["p_msg"]);

            VSConnection vsConn = Explorer.Connect();
            // Each row's first value is a result set's name; the names count from RESULTSET0 in
            // cursor order.
            List<string> sets = Explorer.Rows(new ProcedureRSetsAll().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_cursors", "" }, null)).Select(r => r.Split(' ')[0]).ToList();
            Assert.Equal(new[] { "RESULTSET0", "RESULTSET1" }, sets);
            // ProcedureRSetSE lists a set's columns as name and type, with the types spelled the
            // way the server reports them.
            Assert.Equal(new[] { "empno CHARACTER(6)", "lastname CHARACTER VARYING(15)" }, Explorer.Rows(new ProcedureRSetSE().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_cursors", sets[0] }, null)));
            Assert.Equal(new[] { "deptno CHARACTER(3)" }, Explorer.Rows(new ProcedureRSetSE().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_cursors", sets[1] }, null)));

            // This refcursor has no DEFAULT NULL, yet the columns of its single set, named
            // RESULTSET, must still be found: one column n INTEGER from SELECT a AS n.
            vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_nodefault(IN a INTEGER, OUT b INTEGER, INOUT rs refcursor) LANGUAGE plpgsql AS $$ BEGIN OPEN rs FOR SELECT a AS n; END $$");
            Assert.Equal(new[] { "n INTEGER" }, Explorer.Rows(new ProcedureRSetSE().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_nodefault", "RESULTSET" }, null)));
            vsConn.ExecuteScript("DROP PROCEDURE db2admin.proc_cursors@DROP PROCEDURE db2admin.proc_nodefault");
        }

        [Fact]
        public void ShowProcScriptShowsTheCreateStatement()
        {
            string specific = Create("proc_script");
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ShowProcScript", Node("proc_script", specific));
            string script = ((ScriptViewDesigner.ScriptTextView)Ui.TakeDesigner<ScriptViewDesigner>().ListOfDesignerViews[0]).ScriptText;
            // Parameter names and types come back in the server's lower-case spelling, and the
            // script must end with the @ terminator.
            Assert.StartsWith("CREATE OR REPLACE PROCEDURE db2admin.proc_script(IN p_from character, OUT p_count integer, INOUT rs refcursor DEFAULT NULL", script);
            Assert.EndsWith("@", script.TrimEnd());
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_script");
        }

        [Fact]
        public void ProcOpenDefnOpensTheDefinitionAndDeployReplacesIt()
        {
            string specific = Create("proc_open");
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcOpenDefn", Node("proc_open", specific));
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.Contains("OPEN rs FOR SELECT deptno", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("ORDER BY deptno", "ORDER BY deptno DESC");
            view.Deploy();
            // The deploy replaced the procedure, so the catalog TEXT must now hold the changed
            // ORDER BY.
            Assert.Contains("ORDER BY deptno DESC", (string)Explorer.Connect().CreateCommand("SELECT TEXT FROM SYSCAT.ROUTINES WHERE ROUTINENAME = 'proc_open'").DbCommandInst.ExecuteScalar());

            // The node is rebuilt with the specific name the catalog holds now.
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcOpenDefn", Node("proc_open", Specific("proc_open")));
            view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // The inserted nosuchstatement makes the deploy fail; Ui.Answer presses OK on the
            // message, and the count of 1 shows the procedure is still there.
            view.TextBox.Text = view.TextBox.Text.Replace("BEGIN", "BEGIN nosuchstatement;");
            Ui.Answer("OK", view.Deploy);
            Assert.Equal(1, Count("proc_open"));
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_open");
        }

        [Fact]
        public void ProcCloneDeploysACopyUnderTheNewName()
        {
            string specific = Create("proc_orig");
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcClone", Node("proc_orig", specific));
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.StartsWith("CREATE PROCEDURE db2admin.proc_orig(", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("db2admin.proc_orig(", "db2admin.proc_copy(");
            // Deploying the renamed text creates a second procedure, so both counts must be 1.
            view.Deploy();
            Assert.Equal(1, Count("proc_copy"));
            Assert.Equal(1, Count("proc_orig"));
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_copy@DROP PROCEDURE db2admin.proc_orig");
        }
    
        [Fact]
        public void OpenRSDefnKeepsTheDerivedResultSetsForTheResultSetNodes()
        {
            string specific = Create("proc_rs");
            VSConnection vsConn = Explorer.Connect();
            string shown = null;
            // The definition dialog comes up filled with the column found for the result set; its
            // first row is joined by blanks and recorded before OK keeps the definition.
            Ui.Steps(() => new Procedure().Click_OpenRSDefn(vsConn, "proc_rs", "Procedures", null, "db2admin", Explorer.Node(new Dictionary<string, object>()), 1, specific),
                Ui.On<ResultsetDefdlg>("OK", d => shown = string.Join(" ", d.Definition.Tables[0].Rows[0].ItemArray)));
            Assert.Equal("deptno CHARACTER(3)", shown);
            // After OK, the folder lists one set named RESULTSET, followed by schema, procedure
            // and an empty last value, and ProcedureRSet lists that set's column.
            Assert.Equal(new[] { "RESULTSET db2admin proc_rs " }, Explorer.Rows(new ProcedureRSetsAll().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_rs", "" }, null)));
            Assert.Equal(new[] { "deptno CHARACTER(3)" }, Explorer.Rows(new ProcedureRSet().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_rs" }, null)));
            // The procedure is replaced by one that raises before opening the cursor, so the
            // listings below must come from what was kept rather than from running it.
            vsConn.ExecuteScript(string.Format(Depts, "proc_rs").Replace("CREATE", "CREATE OR REPLACE").Replace("BEGIN", "BEGIN RAISE EXCEPTION 'not run';"));
            Assert.Equal(new[] { "deptno CHARACTER(3)" }, Explorer.Rows(new ProcedureRSetSE().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_rs", "RESULTSET" }, null)));
            // ProcedureRSets spells the name ResultSet, unlike ProcedureRSetsAll's RESULTSET.
            Assert.Equal(new[] { "ResultSet db2admin proc_rs " }, Explorer.Rows(new ProcedureRSets().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_rs" }, null)));
            // Without restrictions the names ProcedureRSets kept are used, and no dialog is shown.
            Ui.Steps(() => Assert.Equal(new[] { "RESULTSET db2admin proc_rs " }, Explorer.Rows(new ProcedureRSetsAll().Enumerate("", vsConn, "", null, null))));
            vsConn.ExecuteScript("DROP PROCEDURE db2admin.proc_rs");
        }

        [Fact]
        public void ResultSetsThatCannotBeDerivedOpenTheDefinitionDialogAndCancelListsNone()
        {
            VSConnection vsConn = Explorer.Connect();
            // The procedure raises on every call, so its result set cannot be derived.
            vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_fails(INOUT rs refcursor DEFAULT NULL) LANGUAGE plpgsql AS $$ BEGIN RAISE EXCEPTION 'no rows for you'; END $$");
            bool asked = false;
            // Enumerate shows the definition dialog instead; Cancel must leave the folder empty,
            // and the flag proves the dialog appeared.
            Ui.Steps(() => Assert.Empty(Explorer.Rows(new ProcedureRSetsAll().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_fails", "" }, null))),
                Ui.On<ResultsetDefdlg>("Cancel", d => asked = true));
            Assert.True(asked);
            vsConn.ExecuteScript("DROP PROCEDURE db2admin.proc_fails");

            // Without discovery the dialog is shown; without restrictions its rows name what ProcedureRSets kept.
            Create("proc_asked");
            // A second connection with DiscoverResultSets=false; ProcedureRSets first records
            // proc_asked on it, then ProcedureRSetsAll without restrictions shows the dialog,
            // where Derive and then OK must yield the one set.
            VSConnection undiscovered = new VSProviderFactory().CreateConnection(Explorer.ConnectionString + ";DiscoverResultSets=false", "IBM.Data.DB2");
            new ProcedureRSets().Enumerate("", undiscovered, "", new object[] { "db2admin", "proc_asked" }, null);
            Ui.Steps(() => Assert.Equal(new[] { "RESULTSET db2admin proc_asked " }, Explorer.Rows(new ProcedureRSetsAll().Enumerate("", undiscovered, "", null, null))),
                Ui.On<ResultsetDefdlg>("Derive"), Ui.On<ResultsetDefdlg>("OK"));
            // Closed here because this connection is not the shared one Explorer keeps.
            undiscovered.DbConnectionInst.Close();
            vsConn.ExecuteScript("DROP PROCEDURE db2admin.proc_asked");
        }

        [Fact]
        public void GetConnectionTestsTheNodesConnectionThroughTheHostsProvider()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedures", "SignUpFeatureList", new Dictionary<string, string>());
            // GetConnection is private and static, so it is reached by reflection; its third
            // argument is an out parameter, read back from arguments[2] after Invoke.
            System.Reflection.MethodInfo getConnection = typeof(Procedure).GetMethod("GetConnection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            object[] arguments = { Explorer.Connect(), new Microsoft.VisualStudio.Data.DataViewHierarchyAccessor(Explorer.ConnectionString), null };
            Assert.True((bool)getConnection.Invoke(null, arguments));
            // A connection string naming a database that does not exist must give false and put
            // the server's error text in the out argument.
            arguments[1] = new Microsoft.VisualStudio.Data.DataViewHierarchyAccessor(Explorer.ConnectionString.Replace("Database=SAMPLE", "Database=NOSUCH"));
            Assert.False((bool)getConnection.Invoke(null, arguments));
            Assert.Contains("database \"NOSUCH\" does not exist", (string)arguments[2]);
        }

        [Fact]
        public void ZOSOptionsIsShownFromDb2Version8AndRunsAsWritten()
        {
            Assert.True(new Procedures().Visible_zOSOptions(Explorer.Connect(), "", "Procedures", null, null, 1));
            bool shown = false;
            // Clicking must show a message box; shown records that MessageOk accepted the form.
            Ui.Steps(() => new Procedures().Click_zOSOptions(Explorer.Connect(), "", "Procedures", null, null, 1), f => shown = Ui.MessageOk()(f));
            Assert.True(shown);
        }
    }
}
