using System.Collections.Generic;
using System.Linq;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class ProcedureVersionTests
    {
        private const string ZosConnection = Explorer.ConnectionString + ";Platform=OS390";

        private static VSConnection Versions()
        {
            VSConnection vsConn = new VSProviderFactory().CreateConnection(ZosConnection, "IBM.Data.DB2");
            vsConn.ExecuteScript("DELETE FROM sysibm.sysroutineversions@DROP PROCEDURE IF EXISTS db2admin.proc_ver");
            Assert.Equal("", vsConn.ExecuteScript("CREATE PROCEDURE db2admin.proc_ver (IN P1 INTEGER) VERSION V1 LANGUAGE SQL BEGIN DECLARE X INTEGER; SET X = P1; END@" +
                "ALTER PROCEDURE db2admin.proc_ver ADD VERSION V2 (IN P1 INTEGER) LANGUAGE SQL BEGIN DECLARE Y INTEGER; SET Y = P1 * 2; END"));
            return vsConn;
        }

        private static Dictionary<string, string> Node(string version)
        {
            return new Dictionary<string, string> { { "nodeID", version }, { "nodeName", "Versions" }, { "schemaName", "db2admin" }, { "ROUTINE", "proc_ver" }, { "SpecificName", "proc_ver" } };
        }

        [Fact]
        public void EnumerateListsTheVersionsWithTheActiveOne()
        {
            VSConnection vsConn = Versions();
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
            Assert.Equal("N Y", string.Join(" ", vsConn.CreateCommand("SELECT ACTIVE FROM SYSIBM.SYSROUTINEVERSIONS ORDER BY VERSION").GetDataTable().Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
            Assert.Contains("y := p1 * 2", ((string)vsConn.CreateCommand("SELECT TEXT FROM SYSCAT.ROUTINES WHERE ROUTINENAME = 'proc_ver'").DbCommandInst.ExecuteScalar()).ToLowerInvariant());
        }

        [Fact]
        public void EnableAndDisableDebuggingSetTheVersionsDebugMode()
        {
            VSConnection vsConn = Versions();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerEnableDebugging", Node("V2"));
            Assert.Equal("ALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V2'").DbCommandInst.ExecuteScalar());
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerDisableDebugging", Node("V2"));
            Assert.Equal("DISALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V2'").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void DeleteDropsAnInactiveVersionAndItsNodeAfterYes()
        {
            VSConnection vsConn = Versions();
            DataViewHierarchyAccessor hier = Explorer.Node(Node("V2").ToDictionary(p => p.Key, p => (object)p.Value));
            Ui.Answer("Yes", () => new ProcedureVersion().Click_ProcVerDelete(vsConn, "V2", "Versions", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            Assert.Equal(1L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSROUTINEVERSIONS").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void ShowScriptShowsTheVersionsStatement()
        {
            Versions();
            DbExplorer.Program.Run(ZosConnection, "ProcedureVersion", "ProcVerShowScript", Node("V2"));
            string script = ((ScriptViewDesigner.ScriptTextView)Ui.TakeDesigner<ScriptViewDesigner>().ListOfDesignerViews[0]).ScriptText;
            Assert.StartsWith("CREATE PROCEDURE db2admin.proc_ver (IN P1 INTEGER) VERSION V2 LANGUAGE SQL BEGIN DECLARE Y INTEGER;", script);
        }
    
        [Fact]
        public void NativeProcEnableAndDisableDebuggingSetTheActiveVersionsDebugMode()
        {
            VSConnection vsConn = Versions();
            Dictionary<string, string> procedure = new Dictionary<string, string> { { "nodeID", "proc_ver" }, { "nodeName", "Procedures" }, { "schemaName", "db2admin" }, { "uniqueName", "proc_ver" } };
            DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcEnableDebugging", procedure);
            Assert.Equal("ALLOW DISALLOW", string.Join(" ", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS ORDER BY VERSION").GetDataTable().Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
            DbExplorer.Program.Run(ZosConnection, "Procedure", "NativeProcDisableDebugging", procedure);
            Assert.Equal("DISALLOW", vsConn.CreateCommand("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE VERSION = 'V1'").DbCommandInst.ExecuteScalar());
        }
    }
}
