using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSView : VSDbProviderObjectBase
    {
        public VSView(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>The view's definition: its columns and its text (the CREATE VIEW statement).</summary>
        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            XmlDocument doc = ObjectDetailsXml("view", schemaName, objectName);
            string text = "";
            foreach (DataRow row in GetSourceSQL(schemaName, objectName).GetDataTable().Rows)
                text += row[0];
            doc.DocumentElement.PrependChild(doc.CreateElement("text")).InnerText = text;
            return doc.OuterXml;
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            DropObject("VIEW", schemaName, objectName);
        }

        /// <summary>The view's CREATE VIEW statement, ended by the statement separator.</summary>
        public string GenerateShowScript(IV view)
        {
            return "CREATE VIEW " + SQLIdentifierFormatter.FormatModelIdentifier(view.Schema) + "." + SQLIdentifierFormatter.FormatModelIdentifier(view.Name)
                + " AS\r\n" + view.Query + Core.StatementSeparator + "\r\n";
        }

        /// <summary>The command that reads the view's text from the catalog, in one or more rows.</summary>
        public VSCommand GetSourceSQL(string schemaName, string viewName)
        {
            VSCommand command = m_vsConn.CreateCommand("SELECT TEXT FROM SYSCAT.VIEWS WHERE VIEWSCHEMA = @p0 AND VIEWNAME = @p1");
            AddParameters(command, schemaName, viewName);
            return command;
        }

        /// <summary>Deploys the view as a Microsoft web service (see TableOperations).</summary>
        public void DeployMSWebService(string schemaName, string objectName)
        {
            WriteMSWebService(ServiceName(objectName), TableOperations(schemaName, objectName, false));
        }

        /// <summary>Deploys the view as an IBM (WORF) web service (see TableOperations).</summary>
        public void DeployIBMWebService(string schemaName, string objectName)
        {
            WriteIBMWebService(ServiceName(objectName), TableOperations(schemaName, objectName, false), "VIEW", schemaName, objectName);
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Views");
        }

        public void AddNodeToTree(string schemaName, string objectName)
        {
            AddNode("Views", schemaName, objectName);
        }
    }
}
