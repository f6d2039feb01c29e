/*
 * Drives the function commands end to end against the database that Explorer.ConnectionString
 * names: each test creates its functions with SQL, runs a command through DbExplorer.Program.Run
 * or a Function method, works the designer or dialog it opens through Ui, and checks the result in
 * SYSCAT.ROUTINES. Create returns a routine's specific name, which Node stores under uniqueName
 * along with the other node properties the commands read. Each test drops what it made only at its
 * end, so a failed assert leaves its function in the database.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Widgets;
using Xunit;

namespace DbExtension.Tests
{
    public class FunctionTests
    {
        /// <summary>
        /// Requires ExecuteScript to give an empty string for the script, then looks up the
        /// specific name by ROUTINENAME alone; with two routines of one name, ExecuteScalar gives
        /// only the first row's value.
        /// </summary>
        private static string Create(string sql, string name)
        {
            VSConnection vsConn = Explorer.Connect();
            Assert.Equal("", vsConn.ExecuteScript(sql));
            return (string)vsConn.CreateCommand("SELECT SPECIFICNAME FROM SYSCAT.ROUTINES WHERE ROUTINENAME = '" + name + "'").DbCommandInst.ExecuteScalar();
        }

        private static string Scalar(string name)
        {
            // Makes a one-argument SQL scalar function that doubles its input, e.g. name(21)
            // returns 42, and returns its specific name.
            return Create("CREATE FUNCTION db2admin." + name + " (X INTEGER) RETURNS INTEGER LANGUAGE SQL DETERMINISTIC RETURN X * 2", name);
        }

        /// <summary>
        /// Builds the node properties the commands read: name, folder, schema, the specific name as
        /// uniqueName, FunctionType ('S' by default, 'T' for the table function below) and LANGUAGE
        /// SQL.
        /// </summary>
        private static Dictionary<string, string> Node(string name, string specificName, string functionType = "S")
        {
            return new Dictionary<string, string> { { "nodeID", name }, { "nodeName", "Functions" }, { "schemaName", "db2admin" }, { "uniqueName", specificName },
                { "FunctionType", functionType }, { "LANGUAGE", "SQL" } };
        }

        /// <summary>
        /// COUNT(*) comes back as a long, hence the cast; 0 means no routine of that name exists.
        /// </summary>
        private static long Count(string name)
        {
            return (long)Explorer.Connect().CreateCommand("SELECT COUNT(*) FROM SYSCAT.ROUTINES WHERE ROUTINENAME = '" + name + "'").DbCommandInst.ExecuteScalar();
        }

        [Fact]
        public void NewFuncDeploysTheFunctionTheUserEdits()
        {
            // NewFunc opens a RoutineDesigner holding a template; TakeDesigner takes that
            // designer, and its first view holds the editable text.
            DbExplorer.Program.Run(Explorer.ConnectionString, "Functions", "NewFunc", new Dictionary<string, string>());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.StartsWith("CREATE FUNCTION Function", view.TextBox.Text);
            view.TextBox.Text = "CREATE FUNCTION db2admin.func_new (A INTEGER, B INTEGER) RETURNS INTEGER LANGUAGE SQL RETURN A + B";
            // Deploy runs whatever the text box holds, so the template was first replaced by a
            // statement naming db2admin.func_new.
            view.Deploy();
            Assert.Equal(1, Count("func_new"));
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_new");
        }

        [Fact]
        public void FuncDeleteDropsTheFunctionAndItsNodeAfterYes()
        {
            string specific = Scalar("func_delete");
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(new Dictionary<string, object>());
            // Ui.Answer presses Yes on the confirmation; the function is dropped by its specific
            // name and node 1 must leave the accessor.
            Ui.Answer("Yes", () => new Function().Click_FuncDelete(Explorer.Connect(), "func_delete", "Functions", null, "db2admin", hier, 1, specific));
            Assert.Equal(0, Count("func_delete"));
            Assert.False(hier.Contains(1));
        }

        [Fact]
        public void ShowFuncDataRunsAScalarFunctionAndATableFunctionWithTheArgumentsEntered()
        {
            string scalar = Scalar("func_twice");
            // The first parameter row of the run-options dialog gets 21 before Run, so the scalar
            // function returns 21 * 2 = 42 in the first cell.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "ShowFuncData", Node("func_twice", scalar)),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "21"));
            DataTable rows = ((DataViewDesigner.DataGridsView)Ui.TakeDesigner<DataViewDesigner>().ListOfDesignerViews[0]).Tables[0];
            Assert.Equal(42, rows.Rows[0][0]);

            string table = Create("CREATE FUNCTION db2admin.func_depts (FROMDEPT CHAR(3)) RETURNS TABLE (DEPTNO CHAR(3)) LANGUAGE SQL " +
                "RETURN SELECT deptno FROM db2admin.department WHERE deptno >= FROMDEPT", "func_depts");
            // The table function returns the departments from FROMDEPT on; with D01 the expected
            // rows are D01 and E01.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "ShowFuncData", Node("func_depts", table, "T")),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "D01"));
            rows = ((DataViewDesigner.DataGridsView)Ui.TakeDesigner<DataViewDesigner>().ListOfDesignerViews[0]).Tables[0];
            Assert.Equal(new[] { "D01", "E01" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["deptno"]).ToArray());
            // The @ separates the two DROP statements within one script.
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_twice@DROP FUNCTION db2admin.func_depts");
        }

        [Fact]
        public void FuncOpenDefnOpensTheDefinitionOfSqlFunctionsOnlyAndDeployReplacesIt()
        {
            string specific = Scalar("func_open");
            // Visible_FuncOpenDefn reads LANGUAGE from node 1 of the accessor; with OLEDB the
            // command must be hidden.
            Assert.False(new Function().Visible_FuncOpenDefn(Explorer.Connect(), "func_open", "Functions", null, "db2admin",
                Explorer.Node(new Dictionary<string, object> { { "LANGUAGE", "OLEDB" } }), 1));
            DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "FuncOpenDefn", Node("func_open", specific));
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // The definition comes back as the server stores it, with a lower-case x in
            // parentheses, so the Replace below must match that exact text.
            Assert.Contains("RETURN (x * 2)", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("RETURN (x * 2)", "RETURN (x * 3)");
            view.Deploy();
            // The deployed body is now x * 3, so 21 gives 63.
            Assert.Equal(63, Explorer.Connect().CreateCommand("SELECT db2admin.func_open(21) FROM SYSIBM.SYSDUMMY1").DbCommandInst.ExecuteScalar());
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_open");

            // On iSeries the designer gets the body that follows the parameters, whatever their names hold.
            Dictionary<string, string> node = Node("func_begin", Create("CREATE FUNCTION db2admin.func_begin (p_begin_at INTEGER) RETURNS INTEGER LANGUAGE plpgsql AS $$ BEGIN RETURN p_begin_at * 2; END $$", "func_begin"));
            // SIGNATURE is added for this run only; the parameter name holds "begin", so a search
            // for BEGIN that did not skip the parameter list would start the text too early.
            node["SIGNATURE"] = "func_begin(INTEGER)";
            // Appending ;Platform=AS400 to the connection string selects the iSeries path for this
            // run only.
            DbExplorer.Program.Run(Explorer.ConnectionString + ";Platform=AS400", "Function", "FuncOpenDefn", node);
            Assert.StartsWith("BEGIN RETURN p_begin_at * 2;", ((RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0]).TextBox.Text);
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_begin");
        }

        [Fact]
        public void FuncCloneDeploysACopyUnderTheNewName()
        {
            string specific = Scalar("func_orig");
            // FuncClone opens the definition under the original name; renaming it before Deploy
            // creates a second function, so both counts must be 1.
            DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "FuncClone", Node("func_orig", specific));
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.StartsWith("CREATE FUNCTION db2admin.func_orig(", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("db2admin.func_orig(", "db2admin.func_copy(");
            view.Deploy();
            Assert.Equal(1, Count("func_copy"));
            Assert.Equal(1, Count("func_orig"));
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_copy@DROP FUNCTION db2admin.func_orig");
        }

        [Fact]
        public void ShowFuncScriptShowsTheDropCommentTheCreateStatementAndTheGrants()
        {
            string specific = Scalar("func_script");
            Explorer.Connect().ExecuteScript("GRANT EXECUTE ON FUNCTION db2admin.func_script TO PUBLIC");
            DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "ShowFuncScript", Node("func_script", specific));
            string script = ((ScriptViewDesigner.ScriptTextView)Ui.TakeDesigner<ScriptViewDesigner>().ListOfDesignerViews[0]).ScriptText;
            // The script opens with the terminator directive and a commented-out DROP SPECIFIC,
            // followed by CREATE OR REPLACE with the parameter in the server's lower-case
            // spelling.
            Assert.StartsWith("--#SET TERMINATOR @\r\n-- DROP SPECIFIC FUNCTION \"db2admin\".\"" + specific + "\"\r\nCREATE OR REPLACE FUNCTION db2admin.func_script(x integer)", script);
            // The grant made above comes back keyed by the quoted specific name and ends with the
            // @ terminator.
            Assert.Contains("GRANT EXECUTE ON SPECIFIC FUNCTION \"db2admin\".\"" + specific + "\" TO PUBLIC\r\n@", script);
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_script");
        }
    
        [Fact]
        public void NewOLEDBTableFuncRecordsTheExternalFunction()
        {
            // NewOLEDBTableFunc opens a template with LANGUAGE OLEDB; after deploy, the EXTERNAL
            // NAME text must come back as IMPLEMENTATION of an external function row (ROUTINETYPE
            // F, ORIGIN E).
            DbExplorer.Program.Run(Explorer.ConnectionString, "Functions", "NewOLEDBTableFunc", new Dictionary<string, string>());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.Contains("LANGUAGE OLEDB", view.TextBox.Text);
            view.TextBox.Text = "CREATE FUNCTION db2admin.func_oledb () RETURNS TABLE (ORDERID INTEGER) LANGUAGE OLEDB EXTERNAL NAME '!orders!Provider=SQLOLEDB;'";
            view.Deploy();
            Assert.Equal("!orders!Provider=SQLOLEDB;", Explorer.Connect().CreateCommand("SELECT IMPLEMENTATION FROM SYSCAT.ROUTINES WHERE ROUTINENAME = 'func_oledb' AND ROUTINETYPE = 'F' AND ORIGIN = 'E'").DbCommandInst.ExecuteScalar());
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_oledb");
            Assert.Equal(0, Count("func_oledb"));
        }

        [Fact]
        public void NewWSFuncCreatesTheFunctionThatCallsTheServiceOperation()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Functions", "NewWSFunc", new Dictionary<string, string>());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            Assert.Contains("DB2XML.SOAPHTTPNV('http://host/service', 'urn:operation'", view.TextBox.Text);
            // The regex swaps only the template's function name, so the SOAPHTTPNV call the
            // template wrote is deployed unchanged.
            view.TextBox.Text = System.Text.RegularExpressions.Regex.Replace(view.TextBox.Text, @"^CREATE FUNCTION \w+", "CREATE FUNCTION db2admin.func_ws");
            view.Deploy();
            Assert.Equal(1, Count("func_ws"));
            Explorer.Connect().ExecuteScript("DROP FUNCTION db2admin.func_ws");
        }
    }
}
