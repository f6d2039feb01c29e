using System.Collections.Generic;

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

        /// <summary>
        /// Deploys a web method (a Microsoft web service) that calls the procedure with its first
        /// parameters fixed to the arguments (separated by ^), e.g. the decomposition procedure
        /// with the XML schema it decomposes into.
        /// </summary>
        public void DeployXSRWebService(string schemaName, string procedureName, string args, string serviceName)
        {
            WebServiceOperation operation = RoutineOperation(schemaName, procedureName, true, false);
            string[] values = args.Split('^');
            for (int i = 0; i < values.Length && i < operation.Parameters.Count; i++)
                operation.Values[operation.Parameters[i].Key] = values[i];
            WriteMSWebService(ServiceName(serviceName), new List<WebServiceOperation> { operation });
        }
    }
}
