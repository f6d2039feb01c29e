using System.Windows.Forms;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;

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

        /// <summary>
        /// Tells the user how a deployment went: the server's message in the output window and a
        /// message box, or that it ran.
        /// </summary>
        /// <returns>Whether it ran.</returns>
        protected bool ReportDeployment(string error)
        {
            if (error.Length > 0)
            {
                string message = CNLS.loadString("DB2_GENERAL_ERROR", new object[] { error });
                VSServiceProvider.OutputManagerInst.AddMessage(message);
                MessageBox.Show(message, Designer.Text);
                return false;
            }
            VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("executedSuccessfully"));
            return true;
        }

        /// <summary>Brings the view's window to the front.</summary>
        public void Activate()
        {
            Designer.Activate();
        }
    }
}
