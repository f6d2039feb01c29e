using System.Xml;

namespace IBM.Data.Tools.db2vcxml
{
    /// <summary>
    /// Reads what a create wizard returns: a root element with the object's TYPE and an XFORMS
    /// element whose attributes say what to create (PROJECT, CREATE, SCHEMA, NAME, SPECIFICNAME,
    /// and INVSCHEMA / INVNAME of the table an index or trigger is on) and whose text is the
    /// statement that creates it.
    /// </summary>
    public static class XmlProcessor
    {
        /// <returns>The statement.</returns>
        public static string processXmlFromWizard(XmlDocument masterDom, ObjectType objType, XmlNode xformNode, out string projectName, out string createObject, out string schemaName, out string objectName, out string specificName, out string invObjSchema, out string invObjName)
        {
            XmlElement xforms = (XmlElement)xformNode;
            projectName = xforms.GetAttribute("PROJECT");
            createObject = xforms.GetAttribute("CREATE");
            schemaName = xforms.GetAttribute("SCHEMA");
            objectName = xforms.GetAttribute("NAME");
            specificName = xforms.GetAttribute("SPECIFICNAME");
            invObjSchema = xforms.GetAttribute("INVSCHEMA");
            invObjName = xforms.GetAttribute("INVNAME");
            return xforms.InnerText;
        }
    }
}
