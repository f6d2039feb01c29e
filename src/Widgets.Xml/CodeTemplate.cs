using System.Windows.Forms;

namespace IBM.Data.Tools.Widgets.Xml
{
    public class CodeTemplate : Form
    {
        public CodeTemplate()
        {
        }

        /// <summary>
        /// This constructor does not create the box or add it to Controls; the field is null until
        /// assigned.
        /// </summary>
        public RichTextBox richTextBox1;
    }
}
