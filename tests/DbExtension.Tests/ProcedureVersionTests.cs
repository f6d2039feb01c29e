/*
 * Integration tests for the procedure-version menu commands on a z/OS-flavoured DB2 connection.
 * Each test first calls Versions, which rebuilds the same two-version procedure and returns a
 * connection to it. Commands are then run through DbExplorer.Program.Run or by calling menu
 * handlers directly, with Ui driving any dialogs. The effect is checked in the SYSIBM catalog, in
 * the output messages, in the opened designer or in the recorded DTE calls. The deploy tests also
 * reset and read a second database through TargetConnection and Target.
 */
using System.Collections.Generic;
using System.Linq;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.db2vcmui.gui;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class ProcedureVersionTests
    {
        /// <summary>
        /// Appending Platform=OS390 makes the extension treat the connection as z/OS, which the
        /// version commands rely on.
        /// </summary>
        private const string ZosConnection = Explorer.ConnectionString + ";Platform=OS390";

        /// <summary>
        /// Builds the shared fixture: procedure db2admin.proc_ver with V1 (returns P1, active
        /// because CREATE makes it) and V2 (returns P1 * 2, added by ALTER and so inactive).
        /// </summary>
        private static VSConnection Versions()
        {
            VSConnection vsConn = new VSProviderFactory().CreateConnection(ZosConnection, "IBM.Data.DB2");
            // The '@'-separated script clears version and package rows and drops the procedure, so
            // every test starts from the same catalog state whatever earlier tests left.
            vsConn.ExecuteScript("DELETE FROM sysibm.sysroutineversions@DELETE FROM sysibm.syspackage@DROP PROCEDURE IF EXISTS db2admin.proc_ver");
            // ExecuteScript returns message text (the refused CREATE test reads an error from it),
            // so requiring an empty result stops the test here if setup did not succeed.
            Assert.Equal("", vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_ver (IN P1 INTEGER, OUT P2 INTEGER) VERSION V1 LANGUAGE SQL BEGIN DECLARE X INTEGER; SET X = P1; SET P2 = X; END@" +
                "ALTER PROCEDURE db2admin.proc_ver ADD VERSION V2 (IN P1 INTEGER, OUT P2 INTEGER) LANGUAGE SQL BEGIN DECLARE Y INTEGER; SET Y = P1 * 2; SET P2 = Y; END"));
            return vsConn;
        }

        /// <summary>
        /// Properties of a version node under the Versions folder; SpecificName is simply the
        /// procedure name unless a test overrides it.
        /// </summary>
        private static Dictionary<string, string> Node(string version)
        {
            return new Dictionary<string, string> { { "nodeID", version }, { "nodeName", "Versions" }, { "schemaName", "db2admin" }, { "ROUTINE", "proc_ver" }, { "SpecificName", "proc_ver" } };
        }

        [Fact]
        public void EnumerateListsTheVersionsWithTheActiveOne()
        {
            VSConnection vsConn = Versions();
            // The restrictions select schema and routine; rows come back V1 first, and the Y/N
            // after the names is the active flag.
            List<string> rows = Explorer.Rows(new ProcedureVersions().Enumerate("", vsConn, "", new object[] { "db2admin", "proc_ver" }, null));
            Assert.Equal(2, rows.Count);
            Assert.StartsWith("V1 db2admin proc_ver Y", rows[0]);
            Assert.StartsWith("V2 db2admin proc_ver N", rows[1]);
        }

        [Fact]
        public void ActivateVersionMakesTheVersionTheProcedureThatRuns()
        {
            VSConnection vsConn = Versions();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerActivateVersion", Node("V2"));
            // Reading ACTIVE ordered by VERSION gives V1 then V2, so "N Y" means activation moved
            // the active flag from V1 to V2.
            Assert.Equal("N Y", string.Join(" ", vsConn.CreateCommand("SELECT ACTIVE FROM SYSIBM.SYSROUTINEVERSIONS ORDER BY VERSION").GetDataTable().Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
            // The definition must now hold V2's doubling body; it is compared lowercased so the
            // check does not depend on the case the server stores.
            Assert.Contains("y := p1 * 2", ((string)vsConn.CreateCommand("SELECT pg_get_functiondef('db2admin.proc_ver'::regproc)").DbCommandInst.ExecuteScalar()).ToLowerInvariant());
        }

        [Fact]
        public void EnableAndDisableDebuggingSetTheVersionsDebugMode()
        {
            VSConnection vsConn = Versions();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerEnableDebugging", Node("V2"));
            // V2 starts with DISALLOW from Versions, so ALLOW proves the enable command changed
            // it, and the next step proves disable reverts it.
            Assert.Equal("ALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V2'").DbCommandInst.ExecuteScalar());
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerDisableDebugging", Node("V2"));
            Assert.Equal("DISALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V2'").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void DeleteDropsAnInactiveVersionAndItsNodeAfterYes()
        {
            VSConnection vsConn = Versions();
            DataViewHierarchyAccessor hier = Explorer.Node(Node("V2").ToDictionary(p => p.Key, p => (object)p.Value));
            // Node 1 is the V2 node; answering Yes must drop the inactive version and remove the
            // node, leaving one row in SYSROUTINEVERSIONS.
            Ui.Answer("Yes", () => new ProcedureVersion().Click_ProcVerDelete(vsConn, "V2", "Versions", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            Assert.Equal(1L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSROUTINEVERSIONS").DbCommandInst.ExecuteScalar());
            // After V2 is gone, V1 is the only and active version; its delete is expected to fail
            // and report through the output window.
            Ui.Answer("Yes", () => new ProcedureVersion().Click_ProcVerDelete(vsConn, "V1", "Versions", null, "db2admin", Explorer.Node(Node("V1").ToDictionary(p => p.Key, p => (object)p.Value)), 1));
            Assert.Equal("Version V1 of procedure db2admin.proc_ver could not be deleted.", VSServiceProvider.OutputManagerInst.Messages.Last());
        }

        [Fact]
        public void CreatingAVersionedProcedureThatExistsIsRefused()
        {
            VSConnection vsConn = Versions();
            // A second CREATE with a new version name is refused rather than adding V3; the next
            // checks confirm neither the active version nor the version count changed.
            Assert.Contains("procedure db2admin.proc_ver already exists", vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_ver (IN P1 INTEGER, OUT P2 INTEGER) VERSION V3 LANGUAGE SQL BEGIN SET P2 = P1; END"));
            Assert.Equal("V1", vsConn.CreateCommand("SELECT string_agg(VERSION, ' ') FROM SYSIBM.SYSROUTINEVERSIONS WHERE ACTIVE = 'Y'").DbCommandInst.ExecuteScalar());
            Assert.Equal(2L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSROUTINEVERSIONS").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void ShowScriptShowsTheVersionsStatement()
        {
            Versions();
            // The script shown is V2's own CREATE statement, not the active V1 body.
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerShowScript", Node("V2"));
            string script = ((ScriptViewDesigner.ScriptTextView)Ui.TakeDesigner<ScriptViewDesigner>().ListOfDesignerViews[0]).ScriptText;
            Assert.StartsWith("CREATE PROCEDURE db2admin.proc_ver (IN P1 INTEGER, OUT P2 INTEGER) VERSION V2 LANGUAGE SQL BEGIN DECLARE Y INTEGER;", script);
        }
    
        [Fact]
        public void NativeProcEnableAndDisableDebuggingSetTheActiveVersionsDebugMode()
        {
            VSConnection vsConn = Versions();
            // A procedure-folder node rather than a version node, so the commands act on whichever
            // version is active.
            Dictionary<string, string> procedure = new Dictionary<string, string> { { "nodeID", "proc_ver" }, { "nodeName", "Procedures" }, { "schemaName", "db2admin" }, { "uniqueName", "proc_ver" } };
            DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcEnableDebugging", procedure);
            // Only the active V1 gains ALLOW; ordered by version this reads "ALLOW DISALLOW",
            // showing V2 was not touched.
            Assert.Equal("ALLOW DISALLOW", string.Join(" ", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS ORDER BY VERSION").GetDataTable().Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
            DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcDisableDebugging", procedure);
            Assert.Equal("DISALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V1'").DbCommandInst.ExecuteScalar());
        }

        /// <summary>
        /// Procedure node with the LANGUAGE and ORIGIN properties that the procedure-level
        /// start-debug, deploy, package and add-version commands read.
        /// </summary>
        private static Dictionary<string, string> Procedure()
        {
            return new Dictionary<string, string> { { "nodeID", "proc_ver" }, { "nodeName", "Procedures" }, { "schemaName", "db2admin" }, { "uniqueName", "proc_ver" }, { "LANGUAGE", "SQL" }, { "ORIGIN", "N" } };
        }

        /// <summary>
        /// Opens a separate connection to the target database for each query and returns its single
        /// scalar as a string.
        /// </summary>
        private static string Target(string sql)
        {
            return (string)new VSProviderFactory().CreateConnection(TargetConnection, "IBM.Data.DB2").CreateCommand(sql).DbCommandInst.ExecuteScalar();
        }

        /// <summary>
        /// The deploy target, also marked OS390; the deploy tests type this string into the deploy
        /// form.
        /// </summary>
        private const string TargetConnection = "Server=localhost:50000;Database=TARGET;UID=db2admin;PWD=db2admin;Platform=OS390";

        [Fact]
        public void RunCallsTheChosenVersionAndShowsItsResult()
        {
            Versions();
            // The run-options dialog gets 21 for the first parameter before Run; V2 doubles it, so
            // the result grid must show p2 = 42 (V1 would give 21).
            Ui.Steps(() => DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerRun", Node("V2")),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "21"));
            DataViewDesigner designer = Ui.TakeDesigner<DataViewDesigner>();
            Assert.Equal(42, ((DataViewDesigner.DataGridsView)designer.ListOfDesignerViews[0]).Tables[0].Rows[0]["p2"]);
        }

        [Fact]
        public void StepIntoHandsTheVersionToTheDebuggerOnlyWhenItAllowsDebugMode()
        {
            VSConnection vsConn = Versions();
            Dictionary<string, string> node = Node("V2");
            // SpecificName is replaced with the catalog value, so the step-into command receives
            // the real specific name instead of the procedure name.
            node["SpecificName"] = (string)vsConn.CreateCommand("SELECT SPECIFICNAME FROM SYSCAT.ROUTINES WHERE ROUTINESCHEMA = 'db2admin' AND ROUTINENAME = 'proc_ver'").DbCommandInst.ExecuteScalar();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerStepInto", node);
            // V2 was created without debug mode, so the first step-into only writes this refusal
            // and does not reach the debugger.
            Assert.Equal("db2admin.proc_ver VERSION V2 is not enabled for debugging.", VSServiceProvider.OutputManagerInst.Messages.Last());
            Assert.Equal("", vsConn.ExecuteScript("ALTER PROCEDURE db2admin.proc_ver ALTER VERSION V2 ALLOW DEBUG MODE"));
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerStepInto", node);
            // Once V2 allows debug mode, the DTE receives Debug.StepInto with the
            // version-qualified name.
            Assert.Equal("DTE DTE.ExecuteCommand(Debug.StepInto, db2admin.proc_ver VERSION V2)", DteStandIn.Of(VSServiceProvider.DteInst).Calls.Last());
        }

        [Fact]
        public void ProcStartDebugIsShownOnZosAndEnabledWhenTheActiveVersionAllowsDebugMode()
        {
            VSConnection vsConn = Versions();
            DataViewHierarchyAccessor hier = Explorer.Node(Procedure().ToDictionary(p => p.Key, p => (object)p.Value));
            // The menu is visible on the z/OS connection but disabled while the active V1 does not
            // allow debug mode; on the Explorer.Connect connection it is hidden.
            Assert.True(new Procedure().Visible_ProcStartDebug(vsConn, "proc_ver", "Procedures", null, "db2admin", hier, 1, "proc_ver"));
            Assert.False(new Procedure().Enable_ProcStartDebug(vsConn, "proc_ver", "Procedures", null, "db2admin", hier, 1, "proc_ver"));
            Assert.False(new Procedure().Visible_ProcStartDebug(Explorer.Connect(), "proc_ver", "Procedures", null, "db2admin", hier, 1, "proc_ver"));
            vsConn.ExecuteScript("ALTER PROCEDURE db2admin.proc_ver ALTER ACTIVE VERSION ALLOW DEBUG MODE");
            Assert.True(new Procedure().Enable_ProcStartDebug(vsConn, "proc_ver", "Procedures", null, "db2admin", hier, 1, "proc_ver"));
            // With the active version debuggable, start-debug passes the name without a VERSION
            // clause, unlike the version-level step-into.
            DbExplorer.Program.Run(ZosConnection, "Procedure", "ProcStartDebug", Procedure());
            Assert.Equal("DTE DTE.ExecuteCommand(Debug.StepInto, db2admin.proc_ver)", DteStandIn.Of(VSServiceProvider.DteInst).Calls.Last());
        }

        [Fact]
        public void NativeProcDeployCreatesTheProcedureOnTheTargetDatabase()
        {
            Versions();
            // The target is cleared the same way Versions clears the source, so the deploy creates
            // the procedure rather than colliding with an earlier run.
            new VSProviderFactory().CreateConnection(TargetConnection, "IBM.Data.DB2").ExecuteScript("DELETE FROM sysibm.sysroutineversions@DROP PROCEDURE IF EXISTS db2admin.proc_ver");
            Ui.Steps(() => DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcDeploy", Procedure()),
                Ui.On<frmdeploy>("Deploy", f => f.TargetBox.Text = TargetConnection));
            Assert.Equal("db2admin.proc_ver was deployed to localhost.TARGET.", VSServiceProvider.OutputManagerInst.Messages.Last());
            // Only the active version is expected on the target, so V1 rather than V2 ends up
            // active there.
            Assert.Equal("V1", Target("SELECT VERSION FROM SYSIBM.SYSROUTINEVERSIONS WHERE ACTIVE = 'Y'"));
        }

        [Fact]
        public void ProcVerDeployCreatesTheVersionOnTheTargetAndAFailureKeepsTheFormOpen()
        {
            Versions();
            new VSProviderFactory().CreateConnection(TargetConnection, "IBM.Data.DB2").ExecuteScript("DELETE FROM sysibm.sysroutineversions@DROP PROCEDURE IF EXISTS db2admin.proc_ver");
            // The first Deploy targets a database that does not exist; after the error box is
            // acknowledged, the same deploy form is still open and matches the next step, which
            // deploys to the real target.
            Ui.Steps(() => DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerDeploy", Node("V2")),
                Ui.On<frmdeploy>("Deploy", f => f.TargetBox.Text = TargetConnection.Replace("TARGET", "NOSUCHDB")), Ui.MessageOk(),
                Ui.On<frmdeploy>("Deploy", f => f.TargetBox.Text = TargetConnection));
            Assert.Contains(VSServiceProvider.OutputManagerInst.Messages, m => m.StartsWith("db2admin.proc_ver V2 could not be deployed: ") && m.Contains("NOSUCHDB"));
            // V2 is the only version deployed to the cleared target, so it is the active one
            // there.
            Assert.Equal("V2", Target("SELECT VERSION FROM SYSIBM.SYSROUTINEVERSIONS WHERE ACTIVE = 'Y'"));
        }

        [Fact]
        public void NativeProcDefinePackagesBindsACopyOfTheActiveVersionsPackage()
        {
            VSConnection vsConn = Versions();
            string collection = null;
            // The step records the collection and owner the form is prefilled with, then changes
            // only the collection to COLL2 before OK.
            Ui.Steps(() => DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcDefinePackages", Procedure()),
                Ui.On<frmPackageVar>("OK", f => { collection = f.CollectionBox.Text + " " + f.OwnerBox.Text; f.CollectionBox.Text = "COLL2"; }));
            Assert.Equal("db2admin db2admin", collection);
            // The bound copy keeps the active version V1 and the prefilled owner, under the new
            // collection.
            Assert.Equal("COLL2 proc_ver V1 db2admin", string.Join(" ", vsConn.CreateCommand("SELECT COLLID, NAME, VERSION, OWNER FROM SYSIBM.SYSPACKAGE WHERE COLLID = 'COLL2'").GetDataTable().Rows[0].ItemArray));
        }

        [Fact]
        public void ProcVerDefinePackagesBindsACopyOfTheVersionsPackageAndAnUnknownVersionIsRefused()
        {
            VSConnection vsConn = Versions();
            // The first OK asks for unknown version V9; the middle step skips the package form so
            // it acknowledges only the error box; the last step reuses the still-open form, where
            // COLL3 typed earlier remains.
            Ui.Steps(() => DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerDefinePackages", Node("V2")),
                Ui.On<frmPackageVar>("OK", f => { f.CollectionBox.Text = "COLL3"; f.VersionBox.Text = "V9"; }), f => !(f is frmPackageVar) && Ui.MessageOk()(f),
                Ui.On<frmPackageVar>("OK", f => { f.VersionBox.Text = "V2"; f.OwnerBox.Text = "OWNER3"; }));
            // The failed bind of V9 leaves this message in the output before the successful retry.
            Assert.Contains(VSServiceProvider.OutputManagerInst.Messages, m => m.Contains("BIND for package db2admin.proc_ver version V9 unsuccessful"));
            Assert.Equal("COLL3 proc_ver V2 OWNER3", string.Join(" ", vsConn.CreateCommand("SELECT COLLID, NAME, VERSION, OWNER FROM SYSIBM.SYSPACKAGE WHERE COLLID = 'COLL3'").GetDataTable().Rows[0].ItemArray));
        }

        [Fact]
        public void NativeProcAddVersionDeploysTheNewVersion()
        {
            VSConnection vsConn = Versions();
            DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcAddVersion", Procedure());
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // The add-version editor starts from an ALTER ... ADD VERSION NEWVERSION statement
            // with the procedure's parameter list already filled in.
            Assert.StartsWith("ALTER PROCEDURE \"db2admin\".\"proc_ver\" ADD VERSION NEWVERSION (IN P1 INTEGER, OUT P2 INTEGER) LANGUAGE SQL BEGIN", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("NEWVERSION", "V3");
            view.Deploy();
            // Deploying the edited statement adds V3 as an inactive version, so V1 stays the one
            // that runs.
            Assert.Equal("N", vsConn.CreateCommand("SELECT ACTIVE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V3'").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void OpenDefDeploysTheChangedVersion()
        {
            VSConnection vsConn = Versions();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerOpenDef", Node("V1"));
            RoutineDesigner.RoutineTextView view = (RoutineDesigner.RoutineTextView)Ui.TakeDesigner<RoutineDesigner>().ListOfDesignerViews[0];
            // Opening V1's definition yields a REPLACE VERSION statement for that same version.
            Assert.StartsWith("ALTER PROCEDURE \"db2admin\".\"proc_ver\" REPLACE VERSION V1 (IN P1 INTEGER, OUT P2 INTEGER) LANGUAGE SQL BEGIN", view.TextBox.Text);
            view.TextBox.Text = view.TextBox.Text.Replace("SET P2 = X", "SET P2 = X + 1");
            view.Deploy();
            // V1 is active, so the server definition reflects the edited body after deploy.
            Assert.Contains("p2 := x + 1", ((string)vsConn.CreateCommand("SELECT pg_get_functiondef('db2admin.proc_ver'::regproc)").DbCommandInst.ExecuteScalar()).ToLowerInvariant());
        }
    }
}
