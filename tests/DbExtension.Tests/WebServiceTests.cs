/*
 * Exercises the explorer's web-service commands end to end: each test runs a node command through
 * DbExplorer.Program.Run, usually with a node dictionary built by Node, then reads back the files
 * written under Deploy, the rows listed for the web-services folder, or the SYSWS.DTWSPRJ95
 * project table. The static constructor sets DB2_WS_DEPLOY_PATH to Deploy and creates fn_ws and
 * proc_ws before the first test, so generated files are read from that temp folder. Data web
 * service tests deploy through DeployService or the same inline steps, which empty SYSWS.DTWSPRJ95
 * first so that a bare ID query afterwards returns the service just deployed. Designer-based tests
 * close each designer they open, because DesignerView looks up the open designer forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.GUI.Dialogs;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using Xunit;

namespace DbExtension.Tests
{
    public class WebServiceTests
    {
        /// <summary>
        /// Root for all generated output: ASMX services and web.config go under
        /// &lt;name&gt;Service, DADX files under worf, and data web service XML under dws.
        /// </summary>
        private static readonly string Deploy = Path.Combine(Path.GetTempPath(), "DbExtension.Tests", "WebServices");
        /// <summary>
        /// The test connection string with Platform=OS390 appended, used for the services created
        /// and run over a z/OS connection.
        /// </summary>
        private const string ZosConnection = Explorer.ConnectionString + ";Platform=OS390";

        /// <summary>
        /// Runs once before the first test of the class; the variable must be set before any
        /// command generates files so output lands under Deploy. The '@' separates the two
        /// statements, and CREATE OR REPLACE lets the script run again against a database that
        /// already has them.
        /// </summary>
        static WebServiceTests()
        {
            Environment.SetEnvironmentVariable("DB2_WS_DEPLOY_PATH", Deploy);
            Explorer.Connect().ExecuteScript("CREATE OR REPLACE FUNCTION db2admin.fn_ws(x INTEGER) RETURNS INTEGER LANGUAGE SQL RETURN x * 2@" +
                "CREATE OR REPLACE PROCEDURE db2admin.proc_ws(IN p_dept CHAR(3), OUT p_name VARCHAR(36)) LANGUAGE plpgsql AS $$ BEGIN " +
                "SELECT deptname INTO p_name FROM db2admin.department WHERE deptno = p_dept; END $$");
        }

        /// <summary>
        /// Builds the node dictionary Program.Run receives: name becomes nodeID and uniqueName,
        /// folder becomes nodeName, and the schema is fixed to db2admin. The extra properties are
        /// read as key/value pairs, so Node("fn_ws", "Functions", "FunctionType", "S") adds
        /// FunctionType=S; a pair reusing a key overrides it, and an odd count throws
        /// IndexOutOfRangeException on the last key.
        /// </summary>
        private static Dictionary<string, string> Node(string name, string folder, params string[] properties)
        {
            Dictionary<string, string> node = new Dictionary<string, string> { { "nodeID", name }, { "nodeName", folder }, { "schemaName", "db2admin" }, { "uniqueName", name } };
            for (int i = 0; i < properties.Length; i += 2)
                node[properties[i]] = properties[i + 1];
            return node;
        }

        /// <summary>The rows of the web-services folder.</summary>
        private static List<string> Listed(VSConnection vsConn)
        {
            // Enumerates with empty strings and a null last argument; the assertions match
            // substrings of the string rows returned.
            return Explorer.Rows(new WebServices().Enumerate("", vsConn, "", null));
        }

        private static string Read(params string[] path)
        {
            // Prepends Deploy to the parts, so Read("worf", "employeeService.dadx") reads
            // Deploy/worf/employeeService.dadx; a missing file throws and fails the test.
            return File.ReadAllText(Path.Combine(new[] { Deploy }.Concat(path).ToArray()));
        }

        [Fact]
        public void TableMSWSGeneratesSelectInsertUpdateAndDeleteByTheKey()
        {
            // The update signature takes every department column as a string, the DELETE keys on
            // deptno alone, and web.config must carry the exact connection string the command ran
            // with.
            DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableMSWS", Node("department", "Tables"));
            string service = Read("departmentService", "departmentService.asmx");
            Assert.Contains("public DataSet update(string deptno, string deptname, string mgrno, string admrdept, string location)", service);
            // The doubled escapes match quoted identifiers as they appear inside a C# string
            // literal in the generated source.
            Assert.Contains("new DB2Command(\"DELETE FROM \\\"db2admin\\\".\\\"department\\\" WHERE \\\"deptno\\\" = @deptno\"", service);
            Assert.Contains("connectionString=\"" + Explorer.ConnectionString + "\"", Read("departmentService", "web.config"));
        }

        [Fact]
        public void ViewMSWSGeneratesTheSelect()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ViewMSWS", Node("vdepmg1", "Views"));
            string service = Read("vdepmg1Service", "vdepmg1Service.asmx");
            Assert.Contains("public DataSet select()", service);
            // A view service only gets a select, so the word insert must not appear anywhere in
            // its source.
            Assert.DoesNotContain("insert", service);
        }

        [Fact]
        public void ProcMSWSGeneratesTheCallAndAMissingProcedureIsReported()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcMSWS", Node("proc_ws", "Procedures"));
            // The OUT parameter p_name is passed as NULL; only the IN parameter p_dept becomes a
            // command parameter.
            Assert.Contains("new DB2Command(\"CALL \\\"db2admin\\\".\\\"proc_ws\\\"(@p_dept, NULL)\"", Read("proc_wsService", "proc_wsService.asmx"));
            // proc_none does not exist: the command must report failure as the last output message
            // and leave no service folder.
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcMSWS", Node("proc_none", "Procedures"));
            Assert.Equal("The web service could not be generated.", VSServiceProvider.OutputManagerInst.Messages.Last());
            Assert.False(Directory.Exists(Path.Combine(Deploy, "proc_noneService")));
        }

        [Fact]
        public void FuncMSWSGeneratesTheFunctionsSelect()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "FuncMSWS", Node("fn_ws", "Functions", "FunctionType", "S"));
            // The INTEGER argument x is exposed as a string parameter and bound as @x in a SELECT
            // from SYSIBM.SYSDUMMY1.
            Assert.Contains("public DataSet fn_ws(string x)", Read("fn_wsService", "fn_wsService.asmx"));
            Assert.Contains("SELECT \\\"db2admin\\\".\\\"fn_ws\\\"(@x) FROM SYSIBM.SYSDUMMY1", Read("fn_wsService", "fn_wsService.asmx"));
        }

        [Fact]
        public void TableIBMWSDeploysTheDadxAndTheServiceIsListed()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableIBMWS", Node("employee", "Tables"));
            // The DADX form uses :empno for the key, where the ASMX services use @empno.
            Assert.Contains("<SQL_update>DELETE FROM \"db2admin\".\"employee\" WHERE \"empno\" = :empno</SQL_update>", Read("worf", "employeeService.dadx"));
            List<string> rows = Listed(Explorer.Connect());
            // The listed row must start with the service name, then the WSDL URL (endpoint +
            // "/WSDL") and the endpoint, which is the file URI of the deployed DADX.
            string endpoint = new Uri(Path.Combine(Deploy, "worf", "employeeService.dadx")).AbsoluteUri;
            Assert.Contains(rows, r => r.StartsWith(" employeeService  " + endpoint + "/WSDL " + endpoint + " "));
        }

        [Fact]
        public void ViewProcAndFuncIBMWSDeployTheirOperations()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ViewIBMWS", Node("vdepmg1", "Views"));
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcIBMWS", Node("proc_ws", "Procedures"));
            DbExplorer.Program.Run(Explorer.ConnectionString, "Function", "FuncIBMWS", Node("fn_ws", "Functions", "FunctionType", "S"));
            Assert.Contains("<SQL_query>SELECT * FROM \"db2admin\".\"vdepmg1\"</SQL_query>", Read("worf", "vdepmg1Service.dadx"));
            Assert.Contains("<SQL_call>CALL \"db2admin\".\"proc_ws\"(:p_dept, NULL)</SQL_call>", Read("worf", "proc_wsService.dadx"));
            Assert.Contains("<parameter name=\"x\" type=\"INTEGER\" />", Read("worf", "fn_wsService.dadx"));
        }

        [Fact]
        public void NewDB2WSDeploysTheDepartmentTableOfTheCurrentSchema()
        {
            // Removes any departmentService.dadx left by TableMSWS-style runs, so the assertion
            // below passes only if NewDB2WS wrote the file again.
            File.Delete(Path.Combine(Deploy, "worf", "departmentService.dadx"));
            // This node has no schemaName or uniqueName, yet the expected query still names
            // db2admin.department.
            DbExplorer.Program.Run(Explorer.ConnectionString, "WebServices", "NewDB2WS", new Dictionary<string, string> { { "nodeID", "WebServices" }, { "nodeName", "WebServices" } });
            Assert.Contains("<SQL_query>SELECT * FROM \"db2admin\".\"department\"</SQL_query>", Read("worf", "departmentService.dadx"));
        }

        [Fact]
        public void RedeployAndDeleteOfAWorfServiceOnZos()
        {
            VSConnection vsConn = new VSProviderFactory().CreateConnection(ZosConnection, "IBM.Data.DB2");
            // Deploys act's service directly through the tables folder provider of a z/OS
            // connection, so the redeploy and delete below have a service to act on.
            vsConn.TablesFolderProvider.DeployIBMWebService("db2admin", "act");
            string dadx = Path.Combine(Deploy, "worf", "actService.dadx");
            // Deleting the DADX makes the File.Exists check prove that RedeployIBMWS wrote it
            // back.
            File.Delete(dadx);
            DbExplorer.Program.Run(ZosConnection, "WebService", "RedeployIBMWS", Node("actService", "WebServices"));
            Assert.True(File.Exists(dadx));

            // Hierarchy accessor with an empty Id; item 1 is the node the delete must remove.
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(new Dictionary<string, object> { { "Id", "" } });
            // The delete receives the service name, folder, schema, hierarchy and item 1;
            // afterwards the item, the DADX and the listed row must all be gone.
            Ui.Answer("Yes", () => new WebService().Click_DeleteIBMWS(vsConn, "actService", "WebServices", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            Assert.False(File.Exists(dadx));
            Assert.DoesNotContain(Listed(vsConn), r => r.Contains("actService"));
        }

        [Fact]
        public void EnableDbRemembersTheDatabaseAndShowsItNextTime()
        {
            // The first run fills the dialog's server, database and credentials and confirms;
            // getEnableInfo must then report a connection whose database alias is TARGET.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "WebServices", "EnableDb", Node("WebServices", "WebServices")),
                Ui.On<EnableWSDialog>("OK", f => { f.ServerName = "localhost:50000"; f.Database = "TARGET"; f.UserName = "db2admin"; f.Password = "db2admin"; }));
            VSConnection enabled;
            Assert.True(WebServices.getEnableInfo(out enabled));
            Assert.Equal("TARGET", enabled.DataConn.DatabaseAliasName);
            string shown = null;
            // The second run cancels after copying the dialog's ConnectionString, which must be
            // rebuilt from the four values saved by the first run.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "WebServices", "EnableDb", Node("WebServices", "WebServices")),
                Ui.On<EnableWSDialog>("Cancel", f => shown = f.ConnectionString));
            Assert.Equal("Server=localhost:50000;Database=TARGET;UID=db2admin;PWD=db2admin", shown);
        }

        private static DataWebServiceDesigner.ServiceView DesignerView()
        {
            // Takes the most recently opened DataWebServiceDesigner and casts its first view;
            // Last() throws if none is open, so it must follow a command that opens a designer.
            return (DataWebServiceDesigner.ServiceView)System.Windows.Forms.Application.OpenForms.OfType<DataWebServiceDesigner>().Last().ListOfDesignerViews[0];
        }

        /// <summary>Deploys a data web service over the function fn_ws from its node, and returns its id.</summary>
        private static string DeployFunctionService(string name)
        {
            return DeployService(name, "Function", "FuncDWS", Node("fn_ws", "Functions", "FunctionType", "S"));
        }

        /// <summary>Deploys the data web service that the command opens on the node, and returns its id.</summary>
        private static string DeployService(string name, string className, string command, Dictionary<string, string> node)
        {
            VSConnection vsConn = Explorer.Connect();
            // Emptying the project table means the final ID query finds only the row this deploy
            // writes; with several rows ExecuteScalar would return whichever comes first.
            vsConn.ExecuteScript("DELETE FROM SYSWS.DTWSPRJ95");
            DbExplorer.Program.Run(Explorer.ConnectionString, className, command, node);
            DataWebServiceDesigner.ServiceView view = DesignerView();
            view.NameBox.Text = name;
            view.Deploy();
            // Closing removes the designer from Application.OpenForms before another command opens
            // a new one.
            view.Designer.Close();
            return (string)vsConn.CreateCommand("SELECT ID FROM SYSWS.DTWSPRJ95").DbCommandInst.ExecuteScalar();
        }

        [Fact]
        public void TableDWSDeploysTheServiceWhichIsListedWithItsOperations()
        {
            VSConnection vsConn = Explorer.Connect();
            vsConn.ExecuteScript("DELETE FROM SYSWS.DTWSPRJ95");
            DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableDWS", Node("department", "Tables"));
            DataWebServiceDesigner.ServiceView view = DesignerView();
            // The table designer lists its operations in this order;
            // RunDWSInvokesAProcedureAndATableInsertWithSeveralTypedValues relies on insert being
            // at index 1.
            Assert.Equal(new[] { "select", "insert", "update", "delete" }, view.Operations.Rows.Cast<DataRow>().Select(r => (string)r["NAME"]).ToArray());
            view.NameBox.Text = "deptService";
            view.Deploy();
            view.Designer.Close();
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ViewDWS", Node("vdepmg1", "Views"));
            // Each DesignerView call looks up the newest designer again, here the view designer
            // just opened.
            DesignerView().NameBox.Text = "managerService";
            DesignerView().Deploy();
            DesignerView().Designer.Close();
            // Both the WSDL and endpoint columns are expected to be the file URI of the deployed
            // XML under dws.
            string location = new Uri(Path.Combine(Deploy, "dws", "deptService.xml")).AbsoluteUri;
            Directory.CreateDirectory(Path.Combine("C:", "testbinaryret.bin")); // what another user left where the drive root is not ours
            List<string> services = Listed(vsConn);
            Assert.Contains(services, r => r.Contains(" deptService Y " + location + " " + location + " "));
            Assert.Contains(services, r => r.Contains(" managerService Y "));
            // Two services are deployed, so the ID is selected by SVCNAME before restricting the
            // operations enumeration to it.
            string id = (string)vsConn.CreateCommand("SELECT ID FROM SYSWS.DTWSPRJ95 WHERE SVCNAME = 'deptService'").DbCommandInst.ExecuteScalar();
            List<string> operations = Explorer.Rows(new WebServiceOperations().Enumerate("", vsConn, "", new object[] { id }, null));
            Assert.Equal(4, operations.Count);
            Assert.Contains(operations, r => r.Contains(" delete DELETE FROM \"db2admin\".\"department\" WHERE \"deptno\" = @deptno"));
            Directory.Delete(Path.Combine("C:", "testbinaryret.bin"));
        }

        [Fact]
        public void ViewAndProcDWSOpenTheDesignerOnTheirOperations()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "View", "ViewDWS", Node("vdepmg1", "Views"));
            // The view designer's first operation is the SELECT over the view; for the procedure
            // only the IN parameter p_dept is listed with its type.
            Assert.Equal("SELECT * FROM \"db2admin\".\"vdepmg1\"", DesignerView().Operations.Rows[0]["STATEMENT"]);
            DesignerView().Designer.Close();
            DbExplorer.Program.Run(Explorer.ConnectionString, "Procedure", "ProcDWS", Node("proc_ws", "Procedures"));
            Assert.Equal("p_dept CHARACTER", DesignerView().Operations.Rows[0]["PARAMETERS"]);
            DesignerView().Designer.Close();
        }

        [Fact]
        public void RunIBMWSInvokesTheChosenOperationWithTheValueEntered()
        {
            // fn_ws returns x * 2, so invoking its operation with 21 must give 42.
            string id = DeployFunctionService("fnService");
            object result = null;
            // Id and Wsdl Location reach the command as node properties; the Invoke step sets the
            // single parameter value and the Cancel step reads the first cell of the result grid.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "WebService", "RunIBMWS",
                Node("fnService", "Web Services", "Id", id, "Wsdl Location", new Uri(Path.Combine(Deploy, "dws", "fnService.xml")).AbsoluteUri)),
                Ui.On<webServiceInvocationDlgWindow>("Invoke", f => f.Values.Rows[0]["Value"] = "21"),
                Ui.On<webServiceInvocationDlgWindow>("Cancel", f => result = ((DataTable)f.ResultGrid.DataSource).Rows[0][0]));
            Assert.Equal(42, result);
        }

        [Fact]
        public void RunDWSInvokesAProcedureAndATableInsertWithSeveralTypedValues()
        {
            VSConnection vsConn = Explorer.Connect();
            vsConn.ExecuteScript("CREATE TABLE db2admin.ws_parts (id INTEGER, name VARCHAR(20), qty SMALLINT, price DECIMAL(5,2), added DATE)@" +
                "CREATE PROCEDURE db2admin.ws_add_part (IN p_id INTEGER, IN p_name VARCHAR(20), IN p_qty SMALLINT, IN p_price DECIMAL(5,2), IN p_added DATE) " +
                "LANGUAGE SQL BEGIN INSERT INTO db2admin.ws_parts VALUES (p_id, p_name, p_qty, p_price, p_added); END");
            // Each array holds service name, node class, command, object name, folder and id
            // value; the procedure call inserts id 7 and the table insert id 5, so both rows show
            // in the final ordered query.
            foreach (string[] service in new[] { new[] { "partCall", "Procedure", "ProcDWS", "ws_add_part", "Procedures", "7" }, new[] { "partInsert", "Table", "TableDWS", "ws_parts", "Tables", "5" } })
            {
                string id = DeployService(service[0], service[1], service[2], Node(service[3], service[4]));
                Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "WebService", "RunDWS",
                    Node(service[0], "Web Services", "Id", id, "Wsdl Location", new Uri(Path.Combine(Deploy, "dws", service[0] + ".xml")).AbsoluteUri)),
                    Ui.On<webServiceInvocationDlgWindow>("Invoke", f =>
                    {
                        // Index 1 is insert among the table's select, insert, update and delete;
                        // the procedure service has its call at index 0.
                        f.OperationBox.SelectedIndex = service[1] == "Table" ? 1 : 0;
                        // Values fill the grid rows in parameter order, covering INTEGER, VARCHAR,
                        // SMALLINT, DECIMAL and DATE.
                        string[] values = { service[5], "washer", "40", "0.05", "2024-03-04" };
                        for (int i = 0; i < values.Length; i++)
                            f.Values.Rows[i]["Value"] = values[i];
                        f.Values.Rows.Add(); // the empty row Mono's grid adds
                    }),
                    Ui.On<webServiceInvocationDlgWindow>("Cancel"));
            }
            // to_char turns the date into text for the row strings, and ORDER BY id puts the id 5
            // row first.
            Assert.Equal(new[] { "5 washer 40 0.05 2024-03-04", "7 washer 40 0.05 2024-03-04" }, Explorer.Rows(new Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataTableReader(
                vsConn.CreateCommand("SELECT id, name, qty, price, to_char(added, 'YYYY-MM-DD') FROM db2admin.ws_parts ORDER BY id").GetDataTable())));
            vsConn.ExecuteScript("DROP PROCEDURE db2admin.ws_add_part@DROP TABLE db2admin.ws_parts");
        }

        [Fact]
        public void ADataWebServiceIsRedeployedOpenedAndDeletedAfterYes()
        {
            string id = DeployFunctionService("fnOpened");
            // Deleting the XML makes the File.Exists check prove that RedeployIBMWS wrote it again
            // for a data web service.
            File.Delete(Path.Combine(Deploy, "dws", "fnOpened.xml"));
            DbExplorer.Program.Run(Explorer.ConnectionString, "WebService", "RedeployIBMWS", Node("fnOpened", "Web Services", "Id", id));
            Assert.True(File.Exists(Path.Combine(Deploy, "dws", "fnOpened.xml")));
            // WSOpenDefn reopens the designer with the saved name and fn_ws's parameter with its
            // type.
            DbExplorer.Program.Run(Explorer.ConnectionString, "WebService", "WSOpenDefn", Node("fnOpened", "Web Services", "Id", id));
            Assert.Equal("fnOpened", DesignerView().NameBox.Text);
            Assert.Equal("x INTEGER", DesignerView().Operations.Rows[0]["PARAMETERS"]);
            DesignerView().Designer.Close();

            VSConnection vsConn = Explorer.Connect();
            // The hierarchy node's Id matches the deployed service; after the confirmed delete its
            // project row must be gone, leaving the table empty since DeployService cleared it
            // first.
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(new Dictionary<string, object> { { "Id", id } });
            Ui.Answer("Yes", () => new WebService().Click_DeleteIBMWS(vsConn, "fnOpened", "Web Services", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            // COUNT(*) comes back as a long, hence 0L.
            Assert.Equal(0L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSWS.DTWSPRJ95").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void CreateDeployDWSDeploysANewServiceByItsDefaultName()
        {
            VSConnection vsConn = Explorer.Connect();
            vsConn.ExecuteScript("DELETE FROM SYSWS.DTWSPRJ95");
            // With no service in the project table, the designer opens with a generated name
            // beginning WebServiceFunction.
            DbExplorer.Program.Run(Explorer.ConnectionString, "WebServices", "CreateDeployDWS", Node("WebServices", "Web Services"));
            DataWebServiceDesigner.ServiceView view = DesignerView();
            Assert.StartsWith("WebServiceFunction", view.NameBox.Text);
            view.Deploy();
            view.Designer.Close();
            // Deploying stores that generated name as SVCNAME, and the new service lists no
            // operations.
            Assert.Equal(view.NameBox.Text, vsConn.CreateCommand("SELECT SVCNAME FROM SYSWS.DTWSPRJ95").DbCommandInst.ExecuteScalar());
            string id = (string)vsConn.CreateCommand("SELECT ID FROM SYSWS.DTWSPRJ95").DbCommandInst.ExecuteScalar();
            Assert.Empty(Explorer.Rows(new WebServiceOperations().Enumerate("", vsConn, "", new object[] { id }, null)));
        }

        [Fact]
        public void RunIBMWSOfAWorfServiceOpensItsTestPageInTheBrowser()
        {
            // The launched browser writes its command line to the file named by IEXPLORE_LOG;
            // deleting it first means only this run's line can be read.
            string log = Path.Combine(Deploy, "browser.log");
            File.Delete(log);
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
            DbExplorer.Program.Run(ZosConnection, "WebService", "RunIBMWS", Node("actService", "Web Services", "Id", "", "TestUrl", "file:///worf/actService.dadx/TEST"));
            // Polls up to 100 times at 50 ms, about five seconds, until the log exists and ends
            // with a newline, so the launch may finish after Run returns.
            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).EndsWith("\n")); i++)
                System.Threading.Thread.Sleep(50);
            Assert.Equal("IExplore file:///worf/actService.dadx/TEST", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void TableDSWSShowsItsMessage()
        {
            bool shown = false;
            // shown is set from the step lambda's result, so the assertion fails if that step
            // never runs.
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "Table", "TableDSWS", Node("department", "Tables")), f => shown = Ui.MessageOk()(f));
            Assert.True(shown);
        }
    }
}
