using System;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// A provider whose objects are of type T.
    /// </summary>
    public abstract class VSProviderObjectBase<T> : VSDbProviderObjectBase
    {
        protected VSProviderObjectBase(VSConnection vsConn) : base(vsConn)
        {
        }

        public void DeployXSRWebService(string schemaName, string procedureName, string args, string serviceName)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
