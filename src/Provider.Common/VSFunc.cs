using System;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSFunc : VSDbProviderObjectBase
    {
        public VSFunc(VSConnection vsConn) : base(vsConn)
        {
        }

        public bool SupportsSpecificName()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GenerateShowScript(Function3 func)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GenerateShowScript(Function3 func, string schemaName, string signature)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GenerateShowScript(Function2 func)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GetRoutineSource(string schemaName, string uniqueName, string nodeID)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GetRoutineSource(string schemaName, string uniqueName, string nodeID, bool onOS390)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void DeployMSWebService(string schemaName, string nodeID, string specificName, string routineType)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void DeployIBMWebService(string schemaName, string nodeID, string routineType)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Functions");
        }
    }
}
