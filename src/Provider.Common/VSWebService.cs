using System.Data;
using System.Text;
using System.Xml;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>The data web services of a connection, kept in SYSWS.DTWSPRJ95.</summary>
    public class VSWebService : VSDbProviderObjectBase
    {
        public VSWebService(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>The data web service of the id and name: a webservice element (name, id) holding its SVCINFO definition.</summary>
        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            DataTable service = Query("SELECT SVCINFO FROM SYSWS.DTWSPRJ95 WHERE ID = @p0 AND SVCNAME = @p1", schemaName, objectName);
            if (service.Rows.Count == 0)
                throw new VSCommandException();
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("webservice"));
            root.SetAttribute("name", objectName);
            root.SetAttribute("id", schemaName);
            root.AppendChild(doc.CreateElement("svcinfo")).InnerText = Encoding.UTF8.GetString((byte[])service.Rows[0][0]);
            return doc.OuterXml;
        }
    }
}
