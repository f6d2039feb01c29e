using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSTable : VSDbProviderObjectBase
    {
        public VSTable(VSConnection vsConn) : base(vsConn)
        {
        }

        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            return ObjectDetailsXml("table", schemaName, objectName).OuterXml;
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            DropObject("TABLE", schemaName, objectName);
        }

        /// <summary>The table's CREATE TABLE statement, ended by the statement separator.</summary>
        public string GenerateShowScript(TableObj table)
        {
            return table.GetCreateStatement() + Core.StatementSeparator + "\r\n";
        }

        /// <summary>
        /// The primary key's columns in key order, as &lt;KEYS&gt;&lt;COLNAME&gt;...&lt;/COLNAME&gt;...&lt;/KEYS&gt;;
        /// an empty string when the table has no primary key.
        /// </summary>
        public string GetPrimaryKeys(string schemaName, string tableName)
        {
            DataTable keys = Query("SELECT COLNAME FROM SYSCAT.COLUMNS WHERE TABSCHEMA = @p0 AND TABNAME = @p1 AND KEYSEQ > 0 ORDER BY KEYSEQ", schemaName, tableName);
            if (keys.Rows.Count == 0)
                return "";
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("KEYS"));
            foreach (DataRow key in keys.Rows)
                doc.DocumentElement.AppendChild(doc.CreateElement("COLNAME")).InnerText = (string)key[0];
            return doc.OuterXml;
        }

        /// <summary>Deploys the table as a Microsoft web service (see TableOperations).</summary>
        public void DeployMSWebService(string schemaName, string objectName)
        {
            WriteMSWebService(ServiceName(objectName), TableOperations(schemaName, objectName, true));
        }

        /// <summary>Deploys the table as an IBM (WORF) web service (see TableOperations).</summary>
        public void DeployIBMWebService(string schemaName, string objectName)
        {
            WriteIBMWebService(ServiceName(objectName), TableOperations(schemaName, objectName, true), "TABLE", schemaName, objectName);
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Tables");
        }

        public void AddNodeToTree(string schemaName, string objectName)
        {
            AddNode("Tables", schemaName, objectName);
        }
    }
}
