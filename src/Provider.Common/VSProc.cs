using System;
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

        public bool SupportsSpecificName()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string GetXmlDbObjectDetails(string schemaName, string procedureName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string GenerateShowScript(AlterProcedure proc)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string GenerateShowScript(AlterProcedure proc, string schemaName, string signature)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string GenerateShowScript(AlterProcedure proc, string definer, bool native)
        {
            throw new NotImplementedException("procedures (issue 6)");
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
