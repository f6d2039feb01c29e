/*
 * Compares the primary documents of two XML schemas registered on the connection passed in
 * UserData[1]. RefreshViewData loads each schema's name and component into m_schemas and lists the
 * names in both drop-downs in row order. Compare decodes the two picked components and shows
 * XmlCompare's differences one per line.
 */
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Widgets.Xml;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The annotated-schema compare designer (B8F265F8): two of the connection's registered XML
    /// schemas, picked by name, and the lines in which their primary documents differ.
    /// </summary>
    public class SchemaCompareDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new CompareView() };
        }

        public class CompareView : IBMVSDesignerView
        {
            public readonly ComboBox FirstBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            public readonly ComboBox SecondBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            public readonly TextBox DifferencesBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
            public readonly Button CompareButton = new Button { Text = "Compare", Dock = DockStyle.Bottom };
            /// <summary>
            /// Both boxes list these rows in the same order, so a box's SelectedIndex is the row
            /// index that Document reads.
            /// </summary>
            private DataTable m_schemas;

            public CompareView()
            {
                // The fill box is added first so that it docks last, taking the space the boxes
                // and button leave. FirstBox, added after SecondBox, sits above it.
                Controls.Add(DifferencesBox);
                Controls.Add(SecondBox);
                Controls.Add(FirstBox);
                Controls.Add(CompareButton);
                CompareButton.Click += delegate { Compare(); };
            }

            public override void RefreshViewData()
            {
                VSConnection vsConn = (VSConnection)Designer.UserData[1];
                // Names come out as SCHEMA.NAME, sorted by that text. Only objects with STATUS 'C'
                // and OBJECTTYPE 'S', joined through hierarchy rows with HTYPE 'P', are listed.
                m_schemas = vsConn.CreateCommand("SELECT o.XSROBJECTSCHEMA || '.' || o.XSROBJECTNAME AS NAME, c.COMPONENT FROM SYSIBM.SYSXSROBJECTS o " +
                    "JOIN SYSIBM.SYSXSROBJECTHIERARCHIES h ON h.XSROBJECTID = o.XSROBJECTID AND h.HTYPE = 'P' " +
                    "JOIN SYSIBM.SYSXSROBJECTCOMPONENTS c ON c.XSRCOMPONENTID = h.XSRCOMPONENTID WHERE o.STATUS = 'C' AND o.OBJECTTYPE = 'S' ORDER BY 1").GetDataTable();
                // The boxes are cleared first so that a second refresh does not list each schema
                // twice.
                FirstBox.Items.Clear();
                SecondBox.Items.Clear();
                foreach (DataRow schema in m_schemas.Rows)
                {
                    FirstBox.Items.Add(schema["NAME"]);
                    SecondBox.Items.Add(schema["NAME"]);
                }
            }

            public void Compare()
            {
                // Both boxes need a selection, because with none SelectedIndex is -1 and the row
                // lookup throws. DropDownList keeps every other index within the rows.
                DifferencesBox.Text = string.Join("\r\n", XmlCompare.Differences(Document(FirstBox.SelectedIndex), Document(SecondBox.SelectedIndex)));
            }

            private XmlDocument Document(int index)
            {
                XmlDocument document = new XmlDocument();
                // COMPONENT holds a byte array, which is decoded as UTF-8 before parsing.
                document.LoadXml(Encoding.UTF8.GetString((byte[])m_schemas.Rows[index]["COMPONENT"]));
                return document;
            }
        }
    }
}
