using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.VSCache
{
    /// <summary>
    /// What the tools keep between sessions, in DbExtension\cache.xml under the user's local
    /// application data: the tools settings (key and value) and, for each connection, the WORF
    /// web services deployed from it.
    /// </summary>
    public class Model
    {
        private static readonly string File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DbExtension", "cache.xml");
        private readonly XmlDocument m_doc = new XmlDocument();

        private Model()
        {
            if (System.IO.File.Exists(File))
                m_doc.Load(File);
            else
                m_doc.AppendChild(m_doc.CreateElement("cache"));
        }

        public static Model createMaster()
        {
            return new Model();
        }

        public static bool getToolsSetting(string key, out string value)
        {
            XmlElement setting = new Model().Element("setting", "key", key, false);
            value = setting == null ? null : setting.GetAttribute("value");
            return setting != null;
        }

        public static void setToolsSetting(string key, string value)
        {
            Model model = new Model();
            model.Element("setting", "key", key, true).SetAttribute("value", value);
            model.Save();
        }

        /// <summary>The WORF services of the provider's connection: a services element with a service element for each.</summary>
        public string GetVSServerObjects(VSWebService provider)
        {
            XmlElement services = Services(provider, false);
            return services == null ? "<services/>" : services.OuterXml;
        }

        /// <summary>Records a WORF service of the provider's connection with its properties (as attributes), in place of one of that name.</summary>
        public void SetVSSpecialObject(VSWebService provider, string name, IDictionary<string, string> properties)
        {
            RemoveService(provider, name);
            XmlElement service = (XmlElement)Services(provider, true).AppendChild(m_doc.CreateElement("service"));
            service.SetAttribute("name", name);
            foreach (KeyValuePair<string, string> property in properties)
                service.SetAttribute(property.Key, property.Value);
            Save();
        }

        public void RemoveVSSpecialObject(VSWebService provider, string name)
        {
            RemoveService(provider, name);
            Save();
        }

        private void RemoveService(VSWebService provider, string name)
        {
            XmlElement services = Services(provider, false);
            if (services == null)
                return;
            foreach (XmlElement service in new List<XmlElement>(GetElements(services)))
                if (service.GetAttribute("name") == name)
                    services.RemoveChild(service);
        }

        private static IEnumerable<XmlElement> GetElements(XmlElement parent)
        {
            foreach (XmlNode child in parent.ChildNodes)
                if (child is XmlElement)
                    yield return (XmlElement)child;
        }

        private XmlElement Services(VSWebService provider, bool create)
        {
            return Element("services", "connection", VSProviderUtil.GetConnGuidFromConnStr(provider.DbConnection.ConnectionString), create);
        }

        /// <summary>The child of the cache named name whose attribute has the value, made when asked.</summary>
        private XmlElement Element(string name, string attribute, string value, bool create)
        {
            foreach (XmlElement element in GetElements(m_doc.DocumentElement))
                if (element.Name == name && element.GetAttribute(attribute) == value)
                    return element;
            if (!create)
                return null;
            XmlElement made = (XmlElement)m_doc.DocumentElement.AppendChild(m_doc.CreateElement(name));
            made.SetAttribute(attribute, value);
            return made;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            m_doc.Save(File);
        }
    }
}
