/*
 * Builds a DB2 BIND PACKAGE ... COPY command from the three boxes when OK is clicked, and runs it
 * as the only argument of a CALL. The constructor prefills the boxes with the collection, owner
 * and version the caller passes. On success the first cell of the result goes to the output
 * window, and setting DialogResult closes a modal showing. A DbException leaves DialogResult
 * unset, so the user can edit the boxes and press OK again.
 */
using System.Data.Common;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.db2vcmui.gui
{
    /// <summary>
    /// Defines a package variation of a native procedure's version: a copy of the version's
    /// package bound in another collection, with its owner. OK has the server bind the copy
    /// (BIND PACKAGE ... COPY through SYSPROC.ADMIN_COMMAND_DSN) and writes its message to the
    /// output window; the form stays open when the server refuses it.
    /// </summary>
    public class frmPackageVar : Form
    {
        public readonly TextBox CollectionBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox OwnerBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox VersionBox = new TextBox { Dock = DockStyle.Top };
        /// <summary>
        /// This button has no DialogResult of its own, so a click does not close the form; the
        /// handler sets DialogResult only after the server accepts the bind.
        /// </summary>
        public readonly Button OkButton = new Button { Text = "OK", Dock = DockStyle.Bottom };
        /// <summary>
        /// Form already has a CancelButton property, which the constructor points at this button so
        /// Esc cancels.
        /// </summary>
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        public frmPackageVar(VSConnection vsConn, string schemaName, string routineName, string specificName, string version, string connectionName, string packageCollection, string packageOwner)
        {
            Text = "Package variation of " + schemaName + "." + routineName + " (" + connectionName + ")";
            Width = 500;
            Height = 250;
            CollectionBox.Text = packageCollection;
            OwnerBox.Text = packageOwner;
            VersionBox.Text = version;
            // Controls are added in reverse of their on-screen order: with top docking the control
            // added last sits highest, so Collection comes first and each label sits above its
            // box.
            Controls.Add(VersionBox);
            Controls.Add(new Label { Text = "Version", Dock = DockStyle.Top });
            Controls.Add(OwnerBox);
            Controls.Add(new Label { Text = "Owner", Dock = DockStyle.Top });
            Controls.Add(CollectionBox);
            Controls.Add(new Label { Text = "Collection", Dock = DockStyle.Top });
            Controls.Add(OkButton);
            Controls.Add(CancelButton2);
            CancelButton = CancelButton2;
            OkButton.Click += delegate
            {
                // Example: collection COLL2, version V1, an empty owner, schema S, specific name
                // null and routine P give BIND PACKAGE(COLL2) COPY(S.P) COPYVER(V1) ACTION(ADD); a
                // blank version or owner drops its clause.
                string bind = "BIND PACKAGE(" + CollectionBox.Text.Trim() + ") COPY(" + schemaName + "." + (specificName ?? routineName) + ")"
                    + (VersionBox.Text.Trim().Length > 0 ? " COPYVER(" + VersionBox.Text.Trim() + ")" : "")
                    + (OwnerBox.Text.Trim().Length > 0 ? " OWNER(" + OwnerBox.Text.Trim() + ")" : "") + " ACTION(ADD)";
                VSCommand command = vsConn.CreateCommand("CALL SYSPROC.ADMIN_COMMAND_DSN(@p0, NULL)");
                VSDbProviderObjectBase.AddParameters(command, bind);
                try
                {
                    // The call runs here, inside the try, so a refused bind lands in the catch;
                    // the first column of the first row is taken as the message.
                    VSServiceProvider.OutputManagerInst.AddMessage(command.GetDataTable().Rows[0][0].ToString());
                    DialogResult = DialogResult.OK;
                }
                catch (DbException e)
                {
                    // The error goes both to the output window and to a message box titled with
                    // the form's caption.
                    VSServiceProvider.OutputManagerInst.AddMessage(e.Message);
                    MessageBox.Show(e.Message, Text);
                }
            };
        }
    }
}
