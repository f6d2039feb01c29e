/*
 * Shows a ScriptObj's text in an editable multiline box and hands the edited text back through
 * ScriptText.
 */
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The script view (5046E7F5): the text of the ScriptObj it is opened on.
    /// </summary>
    public class ScriptViewDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new ScriptTextView() };
        }

        /// <summary>The script's text.</summary>
        public class ScriptTextView : IBMVSDesignerView
        {
            private readonly TextBox m_text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false };

            public ScriptTextView()
            {
                Controls.Add(m_text);
            }

            /// <summary>
            /// Returns the box's current text, with the CRLF endings set on load.
            /// </summary>
            public string ScriptText
            {
                get { return m_text.Text; }
            }

            public override void RefreshViewData()
            {
                // CRLF is collapsed to LF first so that the second step makes every ending CRLF
                // without doubling: "a\r\nb\nc" becomes "a\r\nb\r\nc", which the box needs in
                // order to break lines.
                m_text.Text = ((ScriptObj)Designer.DesignerObject).ScriptText.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
        }
    }
}
