using System.Windows.Forms;

namespace IBM.Data.Tools.db2vcmui.gui
{
    /// <summary>The database data web services are enabled on: its server, name, user and password.</summary>
    public class EnableWSDialog : Form
    {
        public readonly TextBox ServerBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox DatabaseBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox UserBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox PasswordBox = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        public EnableWSDialog()
        {
            Text = "Enable data web services";
            Width = 400;
            Height = 300;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // Docked controls are laid out last-added first: Cancel sits at the bottom with OK
            // above it, and the Server label is at the top followed by its box, then Database,
            // User and Password.
            foreach (Control control in new Control[] { PasswordBox, new Label { Text = "Password", Dock = DockStyle.Top }, UserBox, new Label { Text = "User", Dock = DockStyle.Top },
                DatabaseBox, new Label { Text = "Database", Dock = DockStyle.Top }, ServerBox, new Label { Text = "Server", Dock = DockStyle.Top }, ok, cancel })
                Controls.Add(control);
            // Enter and Esc press OK and Cancel, whose DialogResult closes the dialog.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string ServerName { get { return ServerBox.Text; } set { ServerBox.Text = value; } }

        public string Database { get { return DatabaseBox.Text; } set { DatabaseBox.Text = value; } }

        public string UserName { get { return UserBox.Text; } set { UserBox.Text = value; } }

        public string Password { get { return PasswordBox.Text; } set { PasswordBox.Text = value; } }

        public string ConnectionString
        {
            // For example, server s, database d, user u and password p give
            // "Server=s;Database=d;UID=u;PWD=p".
            get { return "Server=" + ServerName + ";Database=" + Database + ";UID=" + UserName + ";PWD=" + Password; }
        }
    }
}
