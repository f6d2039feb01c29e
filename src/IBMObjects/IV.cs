using System.Text.RegularExpressions;
using System.Xml;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A view, as the view designer creates, opens or clones it: its schema, name and text,
    /// loaded from the view's XML (VSView.GetXmlDbObjectDetailsDeep).
    /// </summary>
    public class IV : Core
    {
        public IV()
        {
        }

        public IV(string xml)
        {
            SetXML(xml);
        }

        public IV(string xml, DesignerOpenMode mode)
        {
            SetXML(xml, mode);
        }

        public string Schema { get; set; }

        /// <summary>The view's CREATE VIEW statement as the server keeps it.</summary>
        public string Text { get; private set; }

        /// <summary>The view's SQL as the designer shows it.</summary>
        public string ViewShowSQL { get; set; }

        /// <summary>The fullselect of the view: its text after CREATE VIEW name AS.</summary>
        public string Query
        {
            get { return FullSelect(Text); }
        }

        /// <summary>The fullselect of a CREATE VIEW statement; a bare fullselect is returned as it is.</summary>
        public static string FullSelect(string createView)
        {
            return Regex.Replace(createView ?? "", @"^\s*CREATE\s+VIEW\s+.*?\s+AS\s+", "", RegexOptions.IgnoreCase | RegexOptions.Singleline).Trim();
        }

        protected override void Load(XmlElement root)
        {
            Schema = root.GetAttribute("schema");
            XmlNode text = root.SelectSingleNode("text");
            Text = text == null ? "" : text.InnerText;
        }
    }
}
