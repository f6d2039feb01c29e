using System;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// Base of the providers of a connection's folders (tables, views, routines, ...): each reads
    /// its objects from the server's catalog and changes them through the connection.
    /// </summary>
    public abstract class VSDbProviderObjectBase
    {
        protected readonly VSConnection m_vsConn;

        protected VSDbProviderObjectBase(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        /// <summary>The object's definition as XML, with its parts (columns, parameters, ...).</summary>
        public virtual string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            throw new NotImplementedException(GetType().Name + ": web services (issue 9)");
        }

        public virtual void ExecuteDropObject(string schemaName, string routineName, string versionId)
        {
            throw new NotImplementedException(GetType().Name + ": z/OS native procedures (issue 7)");
        }
    }
}
