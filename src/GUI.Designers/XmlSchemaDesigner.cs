/*
 * Shows a registered XML schema or registers a new one. The constructor adds the remarks, location
 * and decomposition controls to the base view around the files box. RefreshViewData fills the
 * controls from Designer.UserData, whose layout differs between the read-only and new cases, and
 * in read-only mode it locks every field and hides Register. Create reads the files box line by
 * line and passes every statement through Run on one shared transaction. That transaction is
 * committed at the end or rolled back on any exception. AddNode then places a completed schema
 * node under "XML Schemas".
 */
using System;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The XML-schema designer (B555C92E). Opened read-only on a registered schema it shows its
    /// name, schema, remarks, location, decomposition flag and primary document (UserData:
    /// document, connection, name, schema, remarks, -, id, location, decomposition). On a new
    /// schema (UserData: name, connection, automation object) the user names the schema and picks
    /// its .xsd files, the first the primary document; Register registers them with DB2's
    /// XSR_REGISTER, XSR_ADDSCHEMADOC and XSR_COMPLETE and adds the node.
    /// </summary>
    public class XmlSchemaDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new XmlSchemaView() };
        }

        public class XmlSchemaView : ObjectDesignerView
        {
            public readonly TextBox FilesBox;
            public readonly TextBox RemarksBox = new TextBox { Dock = DockStyle.Top };
            public readonly TextBox LocationBox = new TextBox { Dock = DockStyle.Top };
            public readonly CheckBox DecompositionBox = new CheckBox { Text = "Used for decomposition", Dock = DockStyle.Top };

            public XmlSchemaView() : this(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both })
            {
            }

            /// <summary>
            /// The same text box goes to the base constructor and is kept in FilesBox, so Create
            /// reads the text typed into the control the base shows.
            /// </summary>
            private XmlSchemaView(TextBox files) : base(files)
            {
                FilesBox = files;
                // Top-docked controls added later sit higher, so each label added after its box
                // appears above that box.
                Controls.Add(DecompositionBox);
                Controls.Add(LocationBox);
                Controls.Add(new Label { Text = "Schema location", Dock = DockStyle.Top });
                Controls.Add(RemarksBox);
                Controls.Add(new Label { Text = "Remarks", Dock = DockStyle.Top });
                SaveButton.Text = "Register";
            }

            private bool ReadOnlyView
            {
                get { return Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.ReadOnly; }
            }

            public override void RefreshViewData()
            {
                object[] data = Designer.UserData;
                if (ReadOnlyView)
                {
                    // A missing document becomes "", so Replace and File.Exists below never
                    // receive null.
                    string document = (string)data[0] ?? "";
                    NameBox.Text = (string)data[2];
                    SchemaBox.Text = (string)data[3];
                    RemarksBox.Text = (string)data[4];
                    LocationBox.Text = (string)data[7];
                    // The flag arrives as a string, and only the exact text "True" ticks the box.
                    DecompositionBox.Checked = (string)data[8] == "True";
                    string path = document.Replace('\\', Path.DirectorySeparatorChar);
                    // A document that names an existing file shows that file's contents; otherwise
                    // the stored text itself is shown.
                    FilesBox.Text = File.Exists(path) ? File.ReadAllText(path) : document;
                    foreach (Control control in new Control[] { NameBox, SchemaBox, RemarksBox, LocationBox, FilesBox })
                        ((TextBox)control).ReadOnly = true;
                    DecompositionBox.Enabled = false;
                    SaveButton.Visible = false;
                }
                else
                {
                    // For a new schema, UserData[0] is the default name and the schema defaults to
                    // the connection's user.
                    NameBox.Text = (string)data[0];
                    SchemaBox.Text = Connection.DefaultUserID;
                }
            }

            /// <summary>The files picked, one a line.</summary>
            private string[] Files
            {
                // Splitting on '\r' and '\n' separately and dropping empty entries turns
                // "a.xsd\r\nb.xsd\r\n" into exactly ["a.xsd", "b.xsd"].
                get { return FilesBox.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries); }
            }

            /// <summary>
            /// Registers the documents and completes the schema in one transaction; the remarks go
            /// to the catalog.
            /// </summary>
            protected override string Create()
            {
                string[] files = Files;
                DbTransaction transaction = Connection.DbConnectionInst.BeginTransaction();
                try
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        // A typed location replaces only the first document's location; every
                        // other document gets the file URI of its full path, so "b.xsd" resolves
                        // against the current directory.
                        string location = LocationBox.Text.Length > 0 && i == 0 ? LocationBox.Text : new Uri(Path.GetFullPath(files[i].Trim())).AbsoluteUri;
                        // The first file registers the schema and every later file is added to it,
                        // each with schema, name, location and the file's bytes, so the
                        // registering call has to come first.
                        Run(transaction, "CALL SYSPROC." + (i == 0 ? "XSR_REGISTER" : "XSR_ADDSCHEMADOC") + "(@p0, @p1, @p2, @p3, NULL)",
                            SchemaBox.Text, NameBox.Text, location, File.ReadAllBytes(files[i].Trim()));
                    }
                    // Completion runs only after every document has been added, with the
                    // decomposition flag passed as 1 or 0.
                    Run(transaction, "CALL SYSPROC.XSR_COMPLETE(@p0, @p1, NULL, @p2)", SchemaBox.Text, NameBox.Text, DecompositionBox.Checked ? 1 : 0);
                    // The remarks are written straight into the catalog row that matches this
                    // schema and name.
                    Run(transaction, "UPDATE SYSIBM.SYSXSROBJECTS SET REMARKS = @p0 WHERE XSROBJECTSCHEMA = @p1 AND XSROBJECTNAME = @p2", RemarksBox.Text, SchemaBox.Text, NameBox.Text);
                    transaction.Commit();
                    // An empty string reports success, and the catch block returns the message
                    // instead of throwing.
                    return "";
                }
                catch (Exception e)
                {
                    transaction.Rollback();
                    return e.Message;
                }
            }

            private void Run(DbTransaction transaction, string sql, params object[] values)
            {
                VSCommand command = Connection.CreateCommand(sql);
                // Binding each command to the shared transaction is what lets the single Rollback
                // undo every earlier call.
                command.DbCommandInst.Transaction = transaction;
                VSDbProviderObjectBase.AddParameters(command, values);
                command.ExecuteCommand();
            }

            protected override void AddNode(string schemaName, string name)
            {
                Connection.Hierarchy.AddObjectNode("XML Schemas", new System.Collections.Generic.Dictionary<string, object>
                    { { "RelationalSchemaName", schemaName }, { "nodeID", name }, { "Status", "Complete" } });
            }
        }
    }
}
