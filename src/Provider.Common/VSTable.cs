using System;
using System.Data;
using System.Data.Common;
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
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public void ExecuteDropObject(string schemaName, string objectName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public string GenerateShowScript(TableObj table)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public string GetSQLForMaxRowsSQL(int maxRows)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public DataTable GetDataTableDbObjectDetails(string schemaName, string objectName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public string GetPrimaryKeys(string schemaName, string tableName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public System.Data.IDbConnection DbConnection { get { throw new NotImplementedException("tables and views (issue 4)"); } }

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
