using System;

namespace IBM.Data.Tools.Provider.Common
{
    public abstract class VSProviderObject<T> : VSProviderObjectBase<T>
    {
        protected VSProviderObject(VSConnection vsConn) : base(vsConn)
        {
        }

        public VSCommand GetDeriveResultSetRoutineCmd(string schemaName, string procedureName, string specificName)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
