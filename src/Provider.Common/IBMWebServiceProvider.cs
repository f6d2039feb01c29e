using System;

namespace IBM.Data.Tools.Provider.Common
{
    public class IBMWebServiceProvider
    {
        private readonly VSConnection m_vsConn;

        public IBMWebServiceProvider(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        public void ReplaceIBMWebService(string name)
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public bool DeleteIBMWebService(string name)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
