using System.Xml;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// Base of the database objects the designers work on: an object has a name, the object it
    /// belongs to (a connection's DataConn, or another object), and is loaded from the XML that
    /// the providers' GetXmlDbObjectDetails* methods return.
    /// </summary>
    public class Core
    {
        /// <summary>
        /// What ends one statement of a script from another; not ";", which also ends the
        /// statements inside a routine's body.
        /// </summary>
        public static string StatementSeparator = "@";

        private string m_xml;

        public Core Parent { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The XML the object was last loaded from.
        /// </summary>
        public string Xml
        {
            get { return m_xml; }
        }

        public void SetXML(string xml)
        {
            SetXML(xml, DesignerOpenMode.OPEN);
        }

        /// <summary>
        /// Loads the object from its XML; the root element's name attribute is the object's name.
        /// A clone is loaded the same way: the handler that opens it decides what it keeps.
        /// </summary>
        public void SetXML(string xml, DesignerOpenMode mode)
        {
            m_xml = xml;
            if (string.IsNullOrEmpty(xml))
                return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            Name = doc.DocumentElement.GetAttribute("name");
            Load(doc.DocumentElement);
        }

        /// <summary>Reads what the object keeps beyond its name from the root element of its XML.</summary>
        protected virtual void Load(XmlElement root)
        {
        }

        public enum DesignerOpenMode
        {
            OPEN,
            ExistingObject = OPEN,
            CLONE,
            MODE_CLONE = CLONE,
            NewClone = CLONE
        }
    }
}
