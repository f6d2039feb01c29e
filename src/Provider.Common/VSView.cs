using System;
using System.Data;
using System.Data.Common;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSView : VSDbProviderObjectBase
    {
        public VSView(VSConnection vsConn) : base(vsConn)
        {
        }

        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            return ObjectDetailsXml("view", schemaName, objectName).OuterXml;
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            DropObject("VIEW", schemaName, objectName);
        }

        public string GenerateShowScript(IV view)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public VSCommand GetSourceSQL(string schemaName, string viewName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public void DeployMSWebService(string schemaName, string objectName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public void DeployIBMWebService(string schemaName, string objectName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public void AddNodeToTree()
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public void AddNodeToTree(string schemaName, string objectName)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
