using System.IO;
using System.Xml;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>The IBM (WORF) web services deployed from a connection.</summary>
    public class IBMWebServiceProvider
    {
        private readonly VSConnection m_vsConn;

        public IBMWebServiceProvider(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        /// <summary>Deploys the service again from the object it was made from, as recorded with it.</summary>
        public void ReplaceIBMWebService(string name)
        {
            XmlDocument services;
            VSWorf.loadDocInMem(VSCache.Model.createMaster().GetVSServerObjects(m_vsConn.WebServiceFolderProvider), out services);
            foreach (XmlElement service in services.DocumentElement.ChildNodes)
            {
                if (service.GetAttribute("name") != name)
                    continue;
                string[] source = service.GetAttribute("source").Split('|');
                if (source[0] == "TABLE")
                    m_vsConn.TablesFolderProvider.DeployIBMWebService(source[1], source[2]);
                else if (source[0] == "VIEW")
                    m_vsConn.ViewsFolderProvider.DeployIBMWebService(source[1], source[2]);
                else if (source[0] == "PROCEDURE")
                    m_vsConn.ProceduresFolderProvider.DeployIBMWebService(source[1], source[2]);
                else
                    m_vsConn.FuncFolderProvider.DeployIBMWebService(source[1], source[2], source[3]);
                return;
            }
            throw new VSCommandException();
        }

        /// <summary>Takes the service's definition out of the deploy folder; false when it is not deployed.</summary>
        public bool DeleteIBMWebService(string name)
        {
            string file = Path.Combine(VSDbProviderObjectBase.WebServiceDeployPath, "worf", name + ".dadx");
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }
    }
}
