using System.Collections.Generic;
using System.Linq;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class XmlSchemaTests
    {
        private static void Register(VSConnection vsConn, string schema, string name, string status)
        {
            Assert.Equal("", vsConn.ExecuteScript("INSERT INTO sysibm.sysxsrobjects (xsrobjectschema, xsrobjectname, status) VALUES ('" + schema + "', '" + name + "', '" + status + "')@" +
                "INSERT INTO sysibm.sysxsrobjectcomponents (component) VALUES (convert_to('<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"/>', 'UTF8'))@" +
                "INSERT INTO sysibm.sysxsrobjecthierarchies (xsrobjectid, xsrcomponentid, htype) SELECT max(o.xsrobjectid), max(c.xsrcomponentid), 'P' " +
                "FROM sysibm.sysxsrobjects o, sysibm.sysxsrobjectcomponents c"));
        }

        [Fact]
        public void EnumerateListsTheRegisteredSchemasWithTheirStatusSpelledOutWithinTheFilters()
        {
            VSConnection vsConn = Explorer.Connect();
            vsConn.ExecuteScript("DELETE FROM sysibm.sysxsrobjectcomponents@DELETE FROM sysibm.sysxsrobjects");
            Register(vsConn, "db2admin", "xsr_complete", "C");
            Register(vsConn, "db2admin", "xsr_incomplete", "I");
            Register(vsConn, "other", "xsr_other", "C");
            List<string> rows = Explorer.Rows(new XmlSchemas().Enumerate("XmlSchemas", vsConn, "XmlSchemas", null)).Select(r => r.Substring(r.IndexOf(' ') + 1)).ToList();
            Assert.Equal(new[] { "xsr_complete db2admin Complete", "xsr_incomplete db2admin Incomplete", "xsr_other other Complete" }, rows.OrderBy(r => r).ToArray());

            VSConnection filtered = new VSProviderFactory().CreateConnection(Explorer.ConnectionString + ";SchemaFilter=db2admin;XmlSchemaFilter=xsr_c", "IBM.Data.DB2");
            Assert.Equal(new[] { "xsr_complete db2admin Complete" }, Explorer.Rows(new XmlSchemas().Enumerate("XmlSchemas", filtered, "XmlSchemas", null)).Select(r => r.Substring(r.IndexOf(' ') + 1)).ToArray());
            filtered.DbConnectionInst.Close();
            vsConn.ExecuteScript("DELETE FROM sysibm.sysxsrobjectcomponents@DELETE FROM sysibm.sysxsrobjects");
        }
    
        [Fact]
        public void RegisterXSRRegistersTheSchemaCompleteAndOpenXSRDefnShowsIt()
        {
            string xsd = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dept.xsd");
            System.IO.File.WriteAllText(xsd, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"dept\" type=\"xs:string\"/></xs:schema>");
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchemas", "RegisterXSR", new Dictionary<string, string> { { "nodeName", "XML Schemas" } });
            IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner designer = System.Windows.Forms.Application.OpenForms.OfType<IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner>().Last();
            IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner.XmlSchemaView view = (IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner.XmlSchemaView)designer.ListOfDesignerViews[0];
            view.NameBox.Text = "xsr_dept";
            string added = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "deptTypes.xsd");
            System.IO.File.WriteAllText(added, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:simpleType name=\"deptno\"><xs:restriction base=\"xs:string\"/></xs:simpleType></xs:schema>");
            view.FilesBox.Text = xsd + "\r\n" + added;
            view.RemarksBox.Text = "Departments";
            Ui.Steps(view.Save);
            Assert.False(designer.Visible);
            VSConnection vsConn = Explorer.Connect();
            Assert.Contains("xsr_dept db2admin Complete", Explorer.Rows(new XmlSchemas().Enumerate("XmlSchemas", vsConn, "XmlSchemas", null)).Select(r => r.Substring(r.IndexOf(' ') + 1)));
            Assert.Equal(new[] { "P dept.xsd", "D deptTypes.xsd" }, Explorer.Rows(new Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataTableReader(vsConn.CreateCommand(
                "SELECT h.htype, regexp_replace(h.schemalocation, '.*/', '') FROM sysibm.sysxsrobjecthierarchies h JOIN sysibm.sysxsrobjects o ON o.xsrobjectid = h.xsrobjectid " +
                "WHERE o.xsrobjectname = 'xsr_dept' ORDER BY h.htype DESC").GetDataTable())));

            // The handler writes the document under C:\VSNETTEMPDIR, which Mono maps to C:/VSNETTEMPDIR in the current folder.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine("C:", "VSNETTEMPDIR"));
            string id = vsConn.CreateCommand("SELECT XSROBJECTID FROM SYSIBM.SYSXSROBJECTS WHERE XSROBJECTNAME = 'xsr_dept'").DbCommandInst.ExecuteScalar().ToString();
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "OpenXSRDefn", new Dictionary<string, string> { { "nodeID", "xsr_dept" }, { "nodeName", "XML Schemas" },
                { "RelationalSchemaName", "db2admin" }, { "SqlIdentifier", id }, { "Status", "Complete" } });
            view = (IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner.XmlSchemaView)Ui.TakeDesigner<IBM.Data.Tools.GUI.Designers.XmlSchemaDesigner>().ListOfDesignerViews[0];
            Assert.Equal("Departments", view.RemarksBox.Text);
            Assert.Contains("name=\"dept\"", view.FilesBox.Text);
            Assert.True(view.FilesBox.ReadOnly);
            vsConn.ExecuteScript("DELETE FROM sysibm.sysxsrobjectcomponents@DELETE FROM sysibm.sysxsrobjects");
        }
    
        private const string DeptSchema = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"dept\"><xs:complexType><xs:sequence>" +
            "<xs:element name=\"deptno\" type=\"xs:string\"/><xs:element name=\"size\" type=\"xs:int\"/></xs:sequence><xs:attribute name=\"kind\">" +
            "<xs:simpleType><xs:restriction base=\"xs:string\"><xs:enumeration value=\"staff\"/></xs:restriction></xs:simpleType></xs:attribute></xs:complexType></xs:element></xs:schema>";

        private static Dictionary<string, string> RegisteredNode(VSConnection vsConn, string name, string schema = DeptSchema, string marker = "")
        {
            vsConn.ExecuteScript("DELETE FROM sysibm.sysxsrobjectcomponents@DELETE FROM sysibm.sysxsrobjects");
            Assert.Equal("", vsConn.ExecuteScript("CALL SYSPROC.XSR_REGISTER('db2admin', '" + name + "', 'dept.xsd', '" + marker + "'::bytea || convert_to('" + schema + "', 'UTF8'), NULL)@" +
                "CALL SYSPROC.XSR_COMPLETE('db2admin', '" + name + "', NULL, 0)"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine("C:", "VSNETTEMPDIR"));
            string id = vsConn.CreateCommand("SELECT XSROBJECTID FROM SYSIBM.SYSXSROBJECTS WHERE XSROBJECTNAME = '" + name + "'").DbCommandInst.ExecuteScalar().ToString();
            return new Dictionary<string, string> { { "nodeID", name }, { "nodeName", "XML Schemas" }, { "RelationalSchemaName", "db2admin" }, { "SqlIdentifier", id }, { "Status", "Complete" } };
        }

        [Fact]
        public void ViewXMLSchemaWritesTheSchemaToAFileAndOpensIt()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "ViewXMLSchema", RegisteredNode(Explorer.Connect(), "xsr_view"));
            string opened = DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls.Last();
            Assert.StartsWith("DTE ItemOperations.OpenFile(C:\\VSNETTEMPDIR\\xsr_view.xsd", opened);
            Assert.Contains("name=\"deptno\"", System.IO.File.ReadAllText(System.IO.Path.Combine("C:", "VSNETTEMPDIR", "xsr_view.xsd")));

            // A schema is written as it is encoded (UTF-8), and one that includes a document kept
            // outside the folder is still shown.
            VSConnection vsConn = Explorer.Connect();
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_accents", DeptSchema.Replace("<xs:element name=\"dept\">", "<xs:include schemaLocation=\"../types.xsd\"/><xs:element name=\"dept\"><xs:annotation><xs:documentation>Département</xs:documentation></xs:annotation>"));
            Assert.Equal("", vsConn.ExecuteScript("UPDATE sysibm.sysxsrobjects SET objectinfo = ('<info><document docID=\"' || (SELECT max(xsrcomponentid) FROM sysibm.sysxsrobjectcomponents) || '\"><schemaLocation>../types.xsd</schemaLocation></document></info>')::xml"));
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "ViewXMLSchema", node);
            Assert.Contains("<xs:documentation>Département</xs:documentation>", System.IO.File.ReadAllText(System.IO.Path.Combine("C:", "VSNETTEMPDIR", "xsr_accents.xsd")));
        }

        [Fact]
        public void GenSampleWritesASampleInstanceOfTheSchemaAndOpensIt()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "GenSample", RegisteredNode(Explorer.Connect(), "xsr_sample"));
            string opened = DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls.Last();
            Assert.Contains("xsr_sample.sample.xml", opened);
            System.Xml.XmlDocument sample = new System.Xml.XmlDocument();
            sample.Load(System.IO.Path.Combine("C:", "VSNETTEMPDIR", "xsr_sample.sample.xml"));
            Assert.Equal("<dept kind=\"staff\"><deptno>string</deptno><size>1</size></dept>", sample.DocumentElement.OuterXml);

            // A node without a status is taken as complete.
            Dictionary<string, string> node = RegisteredNode(Explorer.Connect(), "xsr_nostatus");
            node.Remove("Status");
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "GenSample", node);
            Assert.Contains("xsr_nostatus.sample.xml", DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls.Last());
        }
    
        [Fact]
        public void GenerateXMLHelperCodeCopiesTheHelperSampleAndOpensItsSolution()
        {
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchemas", "cmdGenerateXMLHelperCode", new Dictionary<string, string> { { "nodeName", "XML Schemas" } });
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine("C:", "db2XmlHelperSample", "db2XmlHelperSample", "XmlHelper.cs")));
            Assert.Equal("DTE _Solution.Open(C:\\db2XmlHelperSample\\db2XmlHelperSample.sln)", DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls.Last());
        }
    
        [Fact]
        public void CompareXMLSchemasWritesTheDifferencesWithAnotherSchemaAndHandsThemToTheHost()
        {
            VSConnection vsConn = Explorer.Connect();
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_left");
            Assert.Equal("", vsConn.ExecuteScript("CALL SYSPROC.XSR_REGISTER('db2admin', 'xsr_right', 'dept.xsd', convert_to('" + DeptSchema.Replace("xs:int", "xs:long") + "', 'UTF8'), NULL)@" +
                "CALL SYSPROC.XSR_COMPLETE('db2admin', 'xsr_right', NULL, 0)"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine("C:", "temp"));
            object picked = null;
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "CompareXMLSchemas", node),
                Ui.On<IBM.Data.Tools.Widgets.Xml.XmlCompare>("Compare", c => picked = c.OtherBox.SelectedItem));
            Assert.Equal("db2admin.xsr_right", picked);
            List<string> calls = DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls;
            Assert.Equal("DTE DTE.ExecuteCommand(View.WebBrowser, )", calls[calls.Count - 2]);
            string file = calls.Last().Substring(calls.Last().IndexOf("207, ") + 5).Split(',')[0];
            string diff = System.IO.File.ReadAllText(file);
            Assert.Contains("- &lt;xs:element name=&quot;size&quot; type=&quot;xs:int&quot; /&gt;", diff);
            Assert.Contains("+ &lt;xs:element name=&quot;size&quot; type=&quot;xs:long&quot; /&gt;", diff);
        }
    
        [Fact]
        public void UnRegisterXSRDropsTheSchemaAndItsNodeAfterYes()
        {
            VSConnection vsConn = Explorer.Connect();
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_drop");
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(node.ToDictionary(p => p.Key, p => (object)p.Value));
            Ui.Answer("Yes", () => new XmlSchema().Click_UnRegisterXSR(vsConn, "xsr_drop", "XML Schemas", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            Assert.Equal(0L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSXSROBJECTS WHERE XSROBJECTNAME = 'xsr_drop'").DbCommandInst.ExecuteScalar());
            Assert.Equal(0L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSXSROBJECTCOMPONENTS").DbCommandInst.ExecuteScalar());

            string caption = null;
            Ui.Steps(() => new XmlSchema().Click_UnRegisterXSR(vsConn, "xsr_drop", "XML Schemas", null, "db2admin", Explorer.Node(node.ToDictionary(p => p.Key, p => (object)p.Value)), 1),
                Ui.Click("Yes"), Ui.MessageOk(form => caption = form.Text));
            Assert.Equal("Error", caption);
        }

        [Fact]
        public void EnumerateListsARegisteredSchemaOnZosAndISeries()
        {
            foreach (string platform in new[] { "OS390", "AS400" })
            {
                VSConnection vsConn = new VSProviderFactory().CreateConnection(Explorer.ConnectionString + ";Platform=" + platform, "IBM.Data.DB2");
                Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_listed");
                Assert.Equal(new[] { node["SqlIdentifier"] + " xsr_listed db2admin Complete" }, Explorer.Rows(new XmlSchemas().Enumerate("XmlSchemas", vsConn, "XmlSchemas", null)));
                vsConn.DbConnectionInst.Close();
            }
        }
    
        [Fact]
        public void UnRegisterXSROnZosRemovesTheSchemaThroughXsrRemove()
        {
            VSConnection vsConn = new VSProviderFactory().CreateConnection(Explorer.ConnectionString + ";Platform=OS390", "IBM.Data.DB2");
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_remove");
            Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier = Explorer.Node(node.ToDictionary(p => p.Key, p => (object)p.Value));
            Ui.Answer("Yes", () => new XmlSchema().Click_UnRegisterXSR(vsConn, "xsr_remove", "XML Schemas", null, "db2admin", hier, 1));
            Assert.False(hier.Contains(1));
            Assert.Equal(0L, vsConn.CreateCommand("SELECT COUNT(*) FROM SYSIBM.SYSXSROBJECTS WHERE XSROBJECTNAME = 'xsr_remove'").DbCommandInst.ExecuteScalar());
        }

        [Fact]
        public void GenerateWebMethodDeploysTheDecompositionCallForTheSchema()
        {
            VSConnection vsConn = Explorer.Connect();
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_ws");
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "GenerateWebMethod", node);
            string service = System.IO.File.ReadAllText(System.IO.Path.Combine(VSDbProviderObjectBase.WebServiceDeployPath, "xsr_wsService", "xsr_wsService.asmx"));
            Assert.Contains("public DataSet XDBDECOMPXML(string xmldoc, string documentid, string validation)", service);
            Assert.Contains("command.Parameters.Add(\"@xmlschemaname\", \"xsr_ws\");", service);
        }

        [Fact]
        public void CompareXSRsShowsTheLinesInWhichTwoRegisteredSchemasDiffer()
        {
            VSConnection vsConn = Explorer.Connect();
            RegisteredNode(vsConn, "xsr_a");
            Assert.Equal("", vsConn.ExecuteScript("CALL SYSPROC.XSR_REGISTER('db2admin', 'xsr_b', 'dept.xsd', convert_to('" + DeptSchema.Replace("xs:int", "xs:long") + "', 'UTF8'), NULL)@" +
                "CALL SYSPROC.XSR_COMPLETE('db2admin', 'xsr_b', NULL, 0)"));
            DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchemas", "CompareXSRs", new Dictionary<string, string> { { "nodeName", "XML Schemas" } });
            IBM.Data.Tools.GUI.Designers.SchemaCompareDesigner.CompareView view = (IBM.Data.Tools.GUI.Designers.SchemaCompareDesigner.CompareView)
                Ui.TakeDesigner<IBM.Data.Tools.GUI.Designers.SchemaCompareDesigner>().ListOfDesignerViews[0];
            view.FirstBox.SelectedItem = "db2admin.xsr_a";
            view.SecondBox.SelectedItem = "db2admin.xsr_b";
            view.Compare();
            Assert.Equal("- <xs:element name=\"size\" type=\"xs:int\" />\r\n+ <xs:element name=\"size\" type=\"xs:long\" />", view.DifferencesBox.Text);
        }
    
        [Fact]
        public void XSRCloneComparesTheSchemaWithAnotherAndHandsTheDifferencesToTheHost()
        {
            VSConnection vsConn = Explorer.Connect();
            Dictionary<string, string> node = RegisteredNode(vsConn, "xsr_src", DeptSchema, "\\xEFBBBF"); // kept with the marker of older DB2 versions
            Assert.Equal("", vsConn.ExecuteScript("CALL SYSPROC.XSR_REGISTER('db2admin', 'xsr_dst', 'dept.xsd', convert_to('" + DeptSchema + "', 'UTF8'), NULL)@" +
                "CALL SYSPROC.XSR_COMPLETE('db2admin', 'xsr_dst', NULL, 0)"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine("C:", "temp"));
            Ui.Steps(() => DbExplorer.Program.Run(Explorer.ConnectionString, "XmlSchema", "XSRClone", node), Ui.On<IBM.Data.Tools.Widgets.Xml.XmlCompare>("Compare"));
            string raised = DteStandIn.Of(IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.DteInst).Calls.Last();
            Assert.Contains("xsrdiff_db2admin.xsr_src_db2admin.xsr_dst.html", raised);
        }
    }
}
