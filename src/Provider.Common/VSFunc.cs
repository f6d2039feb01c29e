using System.Collections.Generic;
using System;
using System.IO;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSFunc : VSDbProviderObjectBase
    {
        public VSFunc(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>Functions are named by their specific names on every platform of the server.</summary>
        public bool SupportsSpecificName()
        {
            return true;
        }

        /// <summary>The function's definition (see RoutineDetailsXml).</summary>
        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            return RoutineDetailsXml("F", SQLObjectListBuilder.UnquoteIdentifier(schemaName), objectName.IndexOf('(') < 0 ? SQLObjectListBuilder.UnquoteIdentifier(objectName) : objectName);
        }

        /// <summary>Drops the function named by its specific name, its name or its signature.</summary>
        public void ExecuteDropObject(string schemaName, string objectName)
        {
            DropRoutine("FUNCTION", schemaName, objectName);
        }

        /// <summary>The function's CREATE statement, ended by the statement separator.</summary>
        public string GenerateShowScript(Function3 func)
        {
            return Script(func);
        }

        public string GenerateShowScript(Function3 func, string schemaName, string signature)
        {
            return GenerateShowScript(func);
        }

        /// <summary>The OLE DB function's CREATE statement, ended by the statement separator.</summary>
        public string GenerateShowScript(Function2 func)
        {
            return Script(func);
        }

        private static string Script(RoutineObject routine)
        {
            return routine.Text + "\r\n" + Core.StatementSeparator + "\r\n";
        }

        /// <summary>A file holding the function's source, its CREATE statement ended by the statement separator.</summary>
        public string GetRoutineSource(string schemaName, string uniqueName, string nodeID)
        {
            Function3 function = new Function3(m_vsConn.DataConn);
            function.SetXML(GetXmlDbObjectDetailsDeep(schemaName, uniqueName));
            string file = Path.Combine(Path.GetTempPath(), "db2source_" + Guid.NewGuid().ToString("N") + ".sql");
            File.WriteAllText(file, GenerateShowScript(function));
            return file;
        }

        /// <summary>The function's source on z/OS, kept as on the other platforms.</summary>
        public string GetRoutineSource(string schemaName, string uniqueName, string nodeID, bool onOS390)
        {
            return GetRoutineSource(schemaName, uniqueName, nodeID);
        }

        /// <summary>Deploys the function (a table function when routineType is T) as a Microsoft web service with one method, its call.</summary>
        public void DeployMSWebService(string schemaName, string nodeID, string specificName, string routineType)
        {
            WriteMSWebService(ServiceName(nodeID), new List<WebServiceOperation> { RoutineOperation(schemaName, specificName ?? nodeID, false, routineType == "T") });
        }

        /// <summary>Deploys the function (a table function when routineType is T) as an IBM (WORF) web service with one operation, its call.</summary>
        public void DeployIBMWebService(string schemaName, string nodeID, string routineType)
        {
            WriteIBMWebService(ServiceName(nodeID), new List<WebServiceOperation> { RoutineOperation(schemaName, nodeID, false, routineType == "T") }, "FUNCTION", schemaName, nodeID, routineType);
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Functions");
        }
    }
}
