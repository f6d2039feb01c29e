using System;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSWebService : VSDbProviderObjectBase
    {
        public VSWebService(VSConnection vsConn) : base(vsConn)
        {
        }
    }
}
