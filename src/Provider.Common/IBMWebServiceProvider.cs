using System;
using System.Data;
using System.IO;
using System.Xml;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>The IBM web services (WORF and data web services) deployed from a connection.</summary>
    public class IBMWebServiceProvider
    {
        private readonly VSConnection m_vsConn;

        public IBMWebServiceProvider(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        /// <summary>
        /// Deploys the service again: a WORF service from the object it was made from, as recorded
        /// with it; a data web service from its definition in SYSWS.DTWSPRJ95, written back to its
        /// WSDL location.
        /// </summary>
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
            VSCommand command = m_vsConn.CreateCommand("SELECT ID, SVCINFO FROM SYSWS.DTWSPRJ95 WHERE SVCNAME = @p0");
            VSDbProviderObjectBase.AddParameters(command, name);
            DataTable dataServices = command.GetDataTable();
            if (dataServices.Rows.Count == 0)
                throw new VSCommandException();
            foreach (DataRow dataService in dataServices.Rows)
            {
                byte[] definition = (byte[])dataService["SVCINFO"];
                DataSet info = db2vcmui.gui.DWSUtility.ReadBinary(new MemoryStream(definition));
                string file = new Uri((string)info.Tables[1].Rows[0]["WSDLLOCATION"]).LocalPath;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, definition);
                VSCommand deployed = m_vsConn.CreateCommand("UPDATE SYSWS.DTWSPRJ95 SET ISDEPLOYED = 'Y' WHERE ID = @p0 AND SVCNAME = @p1");
                VSDbProviderObjectBase.AddParameters(deployed, dataService["ID"], name);
                deployed.ExecuteCommand();
            }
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
