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
        private static List<string> Rows(DataReader reader)
        {
            List<string> rows = new List<string>();
            while (reader.Read())
                rows.Add(string.Join(" ", Enumerable.Range(0, reader.ItemCount).Select(i => reader.GetItem(i).ToString())));
            return rows;
        }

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
            Register(vsConn, "db2admin", "xsr_complete", "C");
            Register(vsConn, "db2admin", "xsr_incomplete", "I");
            Register(vsConn, "other", "xsr_other", "C");
            List<string> rows = Rows(new XmlSchemas().Enumerate("XmlSchemas", vsConn, "XmlSchemas", null)).Select(r => r.Substring(r.IndexOf(' ') + 1)).ToList();
            Assert.Equal(new[] { "xsr_complete db2admin Complete", "xsr_incomplete db2admin Incomplete", "xsr_other other Complete" }, rows.OrderBy(r => r).ToArray());

            VSConnection filtered = new VSProviderFactory().CreateConnection(Explorer.ConnectionString + ";SchemaFilter=db2admin;XmlSchemaFilter=xsr_c", "IBM.Data.DB2");
            Assert.Equal(new[] { "xsr_complete db2admin Complete" }, Rows(new XmlSchemas().Enumerate("XmlSchemas", filtered, "XmlSchemas", null)).Select(r => r.Substring(r.IndexOf(' ') + 1)).ToArray());
            filtered.DbConnectionInst.Close();
            vsConn.ExecuteScript("DELETE FROM sysibm.sysxsrobjectcomponents@DELETE FROM sysibm.sysxsrobjects");
        }
    }
}
