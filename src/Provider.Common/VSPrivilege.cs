using System;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSPrivilege : VSDbProviderObjectBase
    {
        public VSPrivilege(VSConnection vsConn) : base(vsConn)
        {
        }

        public string GetGrantRevokeStatement(string connectionName, Function3 routine)
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
