using System;
using System.Xml;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.Utilities.Common;
using System.Data;
using IBM.Data.Tools.IBMObjects;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSProc : VSProviderObject<IProcedure>
    {
        public VSProc(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>Routines are named by their specific names on every platform of the server.</summary>
        public bool SupportsSpecificName()
        {
            return true;
        }

        /// <summary>
        /// The procedure's definition: name, schema, specific name, definer, language, origin,
        /// number of result sets, its text and its parameters. The procedure is named by its
        /// specific name, its name, or its signature name(types); the names may be in quotes.
        /// </summary>
        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            string schema = SQLObjectListBuilder.UnquoteIdentifier(schemaName);
            string key = objectName.IndexOf('(') < 0 ? SQLObjectListBuilder.UnquoteIdentifier(objectName) : objectName.Substring(0, objectName.IndexOf('(')).Trim();
            DataTable routine = Query("SELECT ROUTINENAME, SPECIFICNAME, DEFINER, LANGUAGE, ORIGIN, RESULT_SETS, TEXT FROM SYSCAT.ROUTINES " +
                "WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND ROUTINETYPE = 'P'", schema, key);
            if (routine.Rows.Count == 0)
                throw new VSCommandException();
            DataRow row = routine.Rows[0];
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("procedure");
            doc.AppendChild(root);
            root.SetAttribute("name", (string)row["ROUTINENAME"]);
            root.SetAttribute("schema", schema);
            root.SetAttribute("specificname", (string)row["SPECIFICNAME"]);
            root.SetAttribute("definer", (string)row["DEFINER"]);
            root.SetAttribute("language", (string)row["LANGUAGE"]);
            root.SetAttribute("origin", (string)row["ORIGIN"]);
            root.SetAttribute("resultsets", row["RESULT_SETS"].ToString());
            root.AppendChild(doc.CreateElement("text")).InnerText = (string)row["TEXT"];
            foreach (DataRow parameter in Query("SELECT PARMNAME, ORDINAL, ROWTYPE, TYPENAME FROM SYSCAT.ROUTINEPARMS WHERE ROUTINESCHEMA = @p0 AND SPECIFICNAME = @p1 ORDER BY ORDINAL",
                schema, row["SPECIFICNAME"]).Rows)
            {
                XmlElement element = doc.CreateElement("parameter");
                foreach (DataColumn column in parameter.Table.Columns)
                    element.SetAttribute(column.ColumnName.ToLowerInvariant(), parameter[column].ToString());
                root.AppendChild(element);
            }
            return doc.OuterXml;
        }

        public string GetXmlDbObjectDetails(string schemaName, string procedureName)
        {
            return GetXmlDbObjectDetailsDeep(schemaName, procedureName);
        }

        /// <summary>Drops the procedure named by its specific name, its name or its signature.</summary>
        public void ExecuteDropObject(string schemaName, string objectName)
        {
            m_vsConn.CreateCommand(objectName.IndexOf('(') < 0
                ? "DROP SPECIFIC PROCEDURE " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(objectName)
                : "DROP PROCEDURE " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + objectName).ExecuteCommand();
        }

        /// <summary>The procedure's CREATE statement, ended by the statement separator.</summary>
        public string GenerateShowScript(AlterProcedure proc)
        {
            return proc.CodeGenerator().CreateCreateSpCmd(true);
        }

        /// <summary>The script of the procedure the signature names in the schema, as GenerateShowScript(proc) writes it.</summary>
        public string GenerateShowScript(AlterProcedure proc, string schemaName, string signature)
        {
            return GenerateShowScript(proc);
        }

        /// <summary>
        /// The script of a native procedure, or of the version of it the object holds, as
        /// GenerateShowScript(proc) writes it.
        /// </summary>
        public string GenerateShowScript(AlterProcedure proc, string definer, bool native)
        {
            return GenerateShowScript(proc);
        }


        public void DeployMSWebService(string schemaName, string objectName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void DeployIBMWebService(string schemaName, string objectName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void QueryStatusDebug(string nodeID, string schemaName, string uniqueName, out bool isSupported, out bool isEnabledForDebug)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void LaunchDebugger(string nodeID, string schemaName, string uniqueName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void LaunchDebugger(string procName, string schemaName, string specificName, string versionId)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public DataSet DeriveResultSetsDS(string schemaName, string procedureName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public VSCommand GetDeriveResultSetRoutineCmd(string schemaName, string procedureName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public DataSet getResultSetDefDataset(VSConnection vsConnection, string schemaName, string procedureName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void cleanUpDatasetForMsBug(ref DataSet ds)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public DataReader GetDataReaderRSDetails(string schemaName, string procName, string owner)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string GetRoutineResultSets(string schemaName, string procName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public DbObject GetDbObject(string schemaName, string procName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string DeriveVersions(string schemaName, string name)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public DataSet DeriveVersionsDS(string schemaName, string routineName)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Procedures");
        }
    }
}
