/*
 * Shows a data web service's name and operations in a grid and deploys it. RefreshViewData sets
 * the name, the operations table and the service id. It takes them from the service's stored XML,
 * or, for a service not yet stored, from UserData and the connection's web-service folder
 * provider. Deploy builds a SVCINFO DataSet from that table and a one-row LOCATIONS table. It
 * writes the DataSet to a file under the deploy path and stores the same bytes in SYSWS.DTWSPRJ95.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The data-web-service designer (18A6DB3F): a service's name and its operations, those of
    /// the object it was opened from (UserData 2 to 7: default name, folder, schema, object,
    /// specific name, routine type) or those of the service it opens (its SVCINFO). Deploy
    /// writes the service's definition into the deploy folder (its WSDL location and endpoint)
    /// and keeps it in SYSWS.DTWSPRJ95.
    /// </summary>
    public class DataWebServiceDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new ServiceView() };
        }

        public class ServiceView : IBMVSDesignerView
        {
            public readonly TextBox NameBox = new TextBox { Dock = DockStyle.Top };
            public readonly DataGridView OperationsGrid = new DataGridView { Dock = DockStyle.Fill };
            public readonly Button DeployButton = new Button { Text = "Deploy", Dock = DockStyle.Bottom };
            public DataTable Operations;
            /// <summary>
            /// The row key in SYSWS.DTWSPRJ95 is either the stored id attribute or a fresh GUID in
            /// "N" form (32 hex digits, no hyphens). It stays the same for every Deploy from this
            /// window.
            /// </summary>
            private string m_id;

            public ServiceView()
            {
                // Docking lays out the last-added control first. So the grid, added first, fills
                // what the button and the name row leave, and the label, added after the box, sits
                // above it.
                Controls.Add(OperationsGrid);
                Controls.Add(NameBox);
                Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
                Controls.Add(DeployButton);
                DeployButton.Click += delegate { Deploy(); };
            }

            private VSConnection Connection
            {
                // Throws InvalidCastException unless the designer object's parent is a DataConn.
                get { return ((DataConn)Designer.DesignerObject.Parent).VsConnInst; }
            }

            public override void RefreshViewData()
            {
                DataWebService service = (DataWebService)Designer.DesignerObject;
                if (service.Xml != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(service.Xml);
                    m_id = doc.DocumentElement.GetAttribute("id");
                    NameBox.Text = service.Name;
                    // The root element's text is turned into UTF-8 bytes for
                    // DWSUtility.ReadBinary, and only the first table it returns is used.
                    Operations = DWSUtility.ReadBinary(new MemoryStream(Encoding.UTF8.GetBytes(doc.DocumentElement.InnerText))).Tables[0];
                }
                else
                {
                    m_id = Guid.NewGuid().ToString("N");
                    NameBox.Text = (string)Designer.UserData[2];
                    Operations = Connection.WebServiceFolderProvider.DataWebServiceOperations((string)Designer.UserData[3], (string)Designer.UserData[4], (string)Designer.UserData[5], (string)Designer.UserData[7]);
                }
                OperationsGrid.DataSource = Operations;
            }

            public void Deploy()
            {
                string name = NameBox.Text.Trim();
                string file = Path.Combine(VSDbProviderObjectBase.WebServiceDeployPath, "dws", name + ".xml");
                string location = new Uri(file).AbsoluteUri;
                DataSet definition = new DataSet("SVCINFO");
                // This is a copy because a DataTable that already belongs to a DataSet cannot be
                // added to another. A table read from stored XML already belongs to one.
                definition.Tables.Add(Operations.Copy());
                DataTable locations = definition.Tables.Add("LOCATIONS");
                foreach (string column in new[] { "SVCNAME", "WSDLLOCATION", "ENDPOINT", "DEPSRVR" })
                    locations.Columns.Add(column);
                locations.Rows.Add(name, location, location, VSDbProviderObjectBase.WebServiceDeployPath);
                MemoryStream info = new MemoryStream();
                // WriteSchema puts the column schema into the same bytes that go to the file and
                // to the SVCINFO column.
                definition.WriteXml(info, XmlWriteMode.WriteSchema);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, info.ToArray());
                try
                {
                    // Deleting before inserting means a repeated deploy under the same id and name
                    // leaves one row. The file is already written by now and stays if the database
                    // refuses.
                    VSCommand delete = Connection.CreateCommand("DELETE FROM SYSWS.DTWSPRJ95 WHERE ID = @p0 AND SVCNAME = @p1");
                    VSDbProviderObjectBase.AddParameters(delete, m_id, name);
                    delete.ExecuteCommand();
                    VSCommand insert = Connection.CreateCommand("INSERT INTO SYSWS.DTWSPRJ95 (ID, SVCNAME, ISDEPLOYED, SVCINFO) VALUES (@p0, @p1, 'Y', @p2)");
                    VSDbProviderObjectBase.AddParameters(insert, m_id, name, info.ToArray());
                    insert.ExecuteCommand();
                }
                catch (DbException e)
                {
                    // Only a DbException is reported here, and returning skips the success message
                    // and the folder refresh.
                    ReportDeployment(e.Message);
                    return;
                }
                ReportDeployment("");
                if (Connection.Hierarchy != null)
                    Connection.Hierarchy.RefreshFolder("Web Services");
            }
        }
    }
}
