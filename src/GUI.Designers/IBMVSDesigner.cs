using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// A designer window: it works on one object (DesignerObject) of a connection
    /// (ConnectionXml), opened for what Mode says, and shows its views. The plainest window that
    /// does its job: the views are docked one below the other.
    /// </summary>
    public class IBMVSDesigner : Form
    {
        private readonly DesignerViewList m_views = new DesignerViewList();

        public DataViewHierarchyAccessor DataViewHierarchy { get; set; }

        public object[] UserData { get; set; }

        public Core DesignerObject { get; private set; }

        public string ConnectionXml { get; private set; }

        public IBMVSCodeGenerator.CodeGeneratorMode Mode { get; private set; }

        public DesignerViewList ListOfDesignerViews
        {
            get { return m_views; }
        }

        internal void Initialize(Core designerObject, string connectionXml, object[] userData, string title, IBMVSCodeGenerator.CodeGeneratorMode mode)
        {
            DesignerObject = designerObject;
            ConnectionXml = connectionXml;
            UserData = userData;
            Mode = mode;
            Text = title;
            Width = 800;
            Height = 500;
            StartPosition = FormStartPosition.CenterScreen;
            foreach (IBMVSDesignerView view in CreateViews())
            {
                view.Designer = this;
                view.Dock = DockStyle.Fill;
                m_views.Add(view);
                Controls.Add(view);
                view.RefreshViewData();
            }
        }

        /// <summary>The views of this kind of designer.</summary>
        protected virtual IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[0];
        }
    }
}
