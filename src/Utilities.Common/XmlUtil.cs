using System.Xml;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlUtil
    {
        /// <summary>The attribute of the element's root, an empty string when it has none.</summary>
        public static string ReadAttr(string xml, string attributeName)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            return doc.DocumentElement.GetAttribute(attributeName);
        }
    }
}
