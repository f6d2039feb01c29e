/*
 * Checks the WPF sample each NewXaml command writes under C:\db2XamlHelperSample<object
 * name>\IBMwpfddatabinding, and that the command asks VSServiceProvider.DteInst to open the sample
 * solution. Sample reads one generated file by object name, and DteCalls returns the calls
 * recorded for that DTE instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Widgets;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class XamlTests
    {
        private static string Sample(string name, string file)
        {
            // Folder name is the prefix joined directly to the object name, such as
            // db2XamlHelperSampleact.
            return File.ReadAllText(Path.Combine("C:", "db2XamlHelperSample" + name, "IBMwpfddatabinding", file));
        }

        private static List<string> DteCalls()
        {
            return DteStandIn.Of(VSServiceProvider.DteInst).Calls;
        }

        [Fact]
        public void TableNewXamlWritesTheSampleForTheTablesColumnsAndOpensIt()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableNewXaml", new Dictionary<string, string> { { "nodeID", "act" }, { "schemaName", "db2admin" }, { "nodeName", "Tables" } });
            string xsd = Sample("act", "SampleDataSet.xsd");
            Assert.Contains("SELECT * FROM \"db2admin\".\"act\"", xsd);
            // Every column of act maps to a data set column of the same name.
            Assert.Contains("<Mapping SourceColumn=\"actkwd\" DataSetColumn=\"actkwd\" />", xsd);
            Assert.Contains("<xs:element name=\"actdesc\"", xsd);
            Assert.Contains("connectionString=\"" + Explorer.ConnectionString + "\"", Sample("act", "app.config"));
            Assert.Contains("DisplayMemberPath=\"actno\"", Sample("act", "Window1.xaml"));
            Assert.Contains(DteCalls(), c => c.StartsWith("DTE _Solution.Open(C:\\db2XamlHelperSampleact\\IBMWPFSampleApp.sln"));
        }

        [Fact]
        public void ViewNewXamlWritesTheSampleForTheViewsColumns()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ViewNewXaml", new Dictionary<string, string> { { "nodeID", "vdepmg1" }, { "schemaName", "db2admin" }, { "nodeName", "Views" } });
            Assert.Contains("<Mapping SourceColumn=\"lastname\" DataSetColumn=\"lastname\" />", Sample("vdepmg1", "SampleDataSet.xsd"));
            Assert.Contains(DteCalls(), c => c.StartsWith("DTE _Solution.Open(C:\\db2XamlHelperSamplevdepmg1\\IBMWPFSampleApp.sln"));
        }

        [Fact]
        public void ProcNewXamlWritesTheSampleForTheFirstResultSetOfARunWithTheProceduresParameters()
        {
            // The procedure opens two cursors; only the first result set may shape the sample, so
            // empno from rs2 must not appear.
            Explorer.Connect().ExecuteScript("CREATE PROCEDURE db2admin.proc_xaml(IN p_from CHAR(3), OUT p_count INTEGER, OUT p_total BIGINT, INOUT rs refcursor DEFAULT NULL, INOUT rs2 refcursor DEFAULT NULL) " +
                "LANGUAGE plpgsql AS $$ BEGIN p_count := 2; p_total := 5000000000; OPEN rs FOR SELECT deptno, deptname FROM db2admin.department WHERE deptno >= p_from; OPEN rs2 FOR SELECT empno FROM db2admin.employee; END $$");
            // SIGNATURE lists all five parameter types; the run dialog's first parameter, p_from,
            // is set to D01 before Run.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcNewXaml", new Dictionary<string, string> { { "nodeID", "proc_xaml" },
                { "schemaName", "db2admin" }, { "nodeName", "Procedures" }, { "uniqueName", "proc_xaml" }, { "SIGNATURE", "proc_xaml(CHARACTER, INTEGER, BIGINT, REFCURSOR, REFCURSOR)" } }),
                Ui.On<ProcedureRunOptionsDlg>("Run", d => d.ProcedureRuntOptionWidget.Parameters.Rows[0]["Value"] = "D01"));
            string xsd = Sample("proc_xaml", "SampleDataSet.xsd");
            Assert.Contains("<Mapping SourceColumn=\"deptname\" DataSetColumn=\"deptname\" />", xsd);
            Assert.DoesNotContain("empno", xsd);
            Assert.Contains("DbType=\"String\" Direction=\"Input\" ParameterName=\"p_from\"", xsd);
            // The INTEGER output p_count maps to Int32 with an Output direction.
            Assert.Contains("DbType=\"Int32\" Direction=\"Output\" ParameterName=\"p_count\" Precision=\"255\" ProviderType=\"Integer\"", xsd);
            Assert.Contains("CommandType=\"StoredProcedure\"", xsd);
            // p_total is BIGINT and set above the Int32 range, so the code-behind declares it as a
            // nullable long.
            Assert.Contains("long? p_total;", Sample("proc_xaml", "Window1.xaml.cs"));
            Explorer.Connect().ExecuteScript("DROP PROCEDURE db2admin.proc_xaml");
        }
    }
}
