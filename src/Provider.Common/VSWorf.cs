using System.Xml;

namespace IBM.Data.Tools.Provider.Common
{
    public static class VSWorf
    {
        /// <summary>Loads the XML of the WORF services; false when it is empty or not XML.</summary>
        public static bool loadDocInMem(string xml, out XmlDocument doc)
        {
            doc = new XmlDocument();
            if (string.IsNullOrEmpty(xml))
                return false;
            try
            {
                doc.LoadXml(xml);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
