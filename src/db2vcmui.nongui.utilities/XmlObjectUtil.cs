using System.Collections.Generic;
using System.Xml;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcmui.nongui.utilities
{
    /// <summary>
    /// The XML documents that describe the connections the designers work on.
    /// </summary>
    public static class XmlObjectUtil
    {
        private static readonly Dictionary<string, XmlDocument> m_documents = new Dictionary<string, XmlDocument>();

        /// <summary>Makes the document of the connection from what the connection says of itself.</summary>
        public static void CreateXmlDocument(DataConn dataConn)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(dataConn.VsConnInst.GetXml());
            m_documents[dataConn.ConnectionName] = doc;
        }
    }
}
