using System;
using System.Xml;

namespace IBM.Data.Tools.db2vcxml
{
    public static class XmlProcessor
    {
        public static string processXmlFromWizard(XmlDocument masterDom, ObjectType objType, XmlNode xformNode, out string projectName, out string createObject, out string schemaName, out string objectName, out string specificName, out string invObjSchema, out string invObjName)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
