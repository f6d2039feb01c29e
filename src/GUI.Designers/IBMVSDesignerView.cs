using System.Windows.Forms;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// One view of a designer window, showing what the designer holds.
    /// </summary>
    public abstract class IBMVSDesignerView : UserControl
    {
        public IBMVSDesigner Designer { get; internal set; }

        /// <summary>Shows the designer's object and data again, as they are now.</summary>
        public abstract void RefreshViewData();

        /// <summary>Brings the view's window to the front.</summary>
        public void Activate()
        {
            Designer.Activate();
        }
    }
}
