using System.Collections.Generic;
using System.Xml;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A routine (procedure or function) loaded from its XML: schema, specific name, definer,
    /// language, origin, its CREATE statement and its parameters; or one version of a native
    /// procedure, loaded from its VERSION element (VSProc.DeriveVersions).
    /// </summary>
    public abstract class RoutineObject : Core
    {
        private readonly List<XmlElement> m_parameters = new List<XmlElement>();
        protected string m_definer;
        protected string m_origin;
        protected string m_version;
        protected string m_signature;

        public string Schema { get; protected set; }

        public string SpecificName { get; protected set; }

        public string Language { get; protected set; }

        /// <summary>The routine's CREATE statement.</summary>
        public string Text { get; protected set; }

        /// <summary>The parameters, each with parmname, ordinal, rowtype (P in, O out, B both) and typename.</summary>
        public List<XmlElement> Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>Whether the routine is external (ORIGIN E): recorded by the server, its body elsewhere.</summary>
        public bool IsExternal
        {
            get { return m_origin == "E"; }
        }

        protected override void Load(XmlElement root)
        {
            Schema = root.GetAttribute("schema");
            SpecificName = root.GetAttribute("specificname");
            m_definer = root.GetAttribute("definer");
            m_origin = root.GetAttribute("origin");
            XmlNode version = root.SelectSingleNode("VERSION");
            m_version = version == null ? root.GetAttribute("version") : version.InnerText;
            Language = root.SelectSingleNode("LANGUAGE").InnerText;
            Text = root.SelectSingleNode("text").InnerText;
            m_parameters.Clear();
            foreach (XmlElement parameter in root.SelectNodes("parameter"))
                m_parameters.Add(parameter);
        }
    }
}
