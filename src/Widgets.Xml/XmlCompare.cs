using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Widgets.Xml
{
    /// <summary>
    /// Compares a registered XML schema (its document in XdiffOrigFileName) with another one the
    /// user picks from XsrTable (xsrobjectschema, xsrobjectname, component). Compare writes the
    /// lines each has that the other has not to an HTML file, XdiffFileName.
    /// </summary>
    public class XmlCompare : Form
    {
        public readonly ComboBox OtherBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly Button CompareButton = new Button { Text = "Compare", Dock = DockStyle.Bottom };
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        public VSConnection vsConn;

        public XmlCompare()
        {
            Text = "Compare XML Schemas";
            Width = 500;
            Height = 200;
            Controls.Add(OtherBox);
            Controls.Add(new Label { Text = "Compare with", Dock = DockStyle.Top });
            Controls.Add(CompareButton);
            Controls.Add(CancelButton2);
            CancelButton = CancelButton2;
            Load += delegate
            {
                foreach (DataRow row in XsrTable.Rows)
                {
                    string name = row["xsrobjectschema"] + "." + row["xsrobjectname"];
                    if (name != OriginalXsrObjectName && !OtherBox.Items.Contains(name))
                        OtherBox.Items.Add(name);
                }
                if (OtherBox.Items.Count > 0)
                    OtherBox.SelectedIndex = 0;
            };
            CompareButton.Click += delegate { Compare(); };
        }

        /// <summary>Opened to compare a schema before it is cloned; compares the same way.</summary>
        public XmlCompare(string arg) : this()
        {
        }

        public string OriginalXsrObjectName { get; set; }

        public string OriginalName { get; set; }

        public string OriginalSchemaName { get; set; }

        public DataTable XsrTable { get; set; }

        public string XdiffOrigFileName { get; set; }

        public string XdiffFileName { get; set; }

        public void Compare()
        {
            string other = (string)OtherBox.SelectedItem;
            DataRow row = XsrTable.Rows.Cast<DataRow>().First(r => r["xsrobjectschema"] + "." + r["xsrobjectname"] == other);
            XmlDocument original = new XmlDocument();
            original.Load(XdiffOrigFileName.Replace('\\', Path.DirectorySeparatorChar));
            XmlDocument compared = new XmlDocument();
            compared.LoadXml(Encoding.UTF8.GetString((byte[])row["component"]));
            StringBuilder html = new StringBuilder("<html><body><h1>" + Escape(OriginalXsrObjectName) + " : " + Escape(other) + "</h1><pre>");
            foreach (string line in Differences(original, compared))
                html.Append(Escape(line)).Append("\n");
            html.Append("</pre></body></html>");
            XdiffFileName = Path.Combine(Path.GetTempPath(), "xsrdiff_" + OriginalXsrObjectName + "_" + other + ".html");
            File.WriteAllText(XdiffFileName, html.ToString());
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The lines the first document has and the second has not ("- " before them), then those
        /// only the second has ("+ "), both documents indented the same way.
        /// </summary>
        public static List<string> Differences(XmlDocument first, XmlDocument second)
        {
            List<string> firstLines = Lines(first);
            List<string> secondLines = Lines(second);
            return firstLines.Where(l => !secondLines.Contains(l)).Select(l => "- " + l)
                .Concat(secondLines.Where(l => !firstLines.Contains(l)).Select(l => "+ " + l)).ToList();
        }

        /// <summary>The document's lines, indented the same way for both documents.</summary>
        private static List<string> Lines(XmlDocument document)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                document.DocumentElement.WriteTo(writer);
            return text.ToString().Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
