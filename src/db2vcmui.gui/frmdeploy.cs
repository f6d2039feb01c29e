/*
 * Deploys by running the editable script on a connection made from the target box. The box starts
 * as the source's connection string, and the connection uses the source's provider. ExecuteScript
 * reports failure as a non-empty string, and connection, argument and database exceptions are
 * turned into the same kind of string. A failure is logged with the routine's display name and
 * shown, leaving the form open; success logs the target's name and closes the dialog.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.db2vcmui.gui
{
    /// <summary>
    /// Deploys a native procedure, or one version of it: its create script, which the user may
    /// change, is run on the target connection (the procedure's own connection until the user
    /// names another database). The outcome goes to the output window; the form stays open when
    /// the target refuses the script.
    /// </summary>
    public class frmdeploy : Form
    {
        public readonly TextBox TargetBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox ScriptBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        public readonly Button DeployButton = new Button { Text = "Deploy", Dock = DockStyle.Bottom };
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        public frmdeploy(VSConnection vsConn, string schemaName, string routineName, string specificName, string version, string connectionName, string script)
        {
            // The display name prefers the routine name over the specific name; e.g. schema S,
            // routine null, specific SQL01 and version V2 give "S.SQL01 V2".
            string routine = schemaName + "." + (routineName ?? specificName) + (version == null ? "" : " " + version);
            Text = "Deploy " + routine + " (" + connectionName + ")";
            Width = 600;
            Height = 400;
            TargetBox.Text = vsConn.DataConn.ConnString;
            ScriptBox.Text = script;
            Controls.Add(ScriptBox);
            Controls.Add(TargetBox);
            Controls.Add(new Label { Text = "Target connection", Dock = DockStyle.Top });
            Controls.Add(DeployButton);
            Controls.Add(CancelButton2);
            CancelButton = CancelButton2;
            DeployButton.Click += delegate
            {
                // targetName stays null when the connection fails, but it is read only on the
                // success path.
                string error, targetName = null;
                try
                {
                    VSConnection target = new VSProviderFactory().CreateConnection(TargetBox.Text, vsConn.DataConn.InvariantName);
                    targetName = target.DataConn.ConnectionName;
                    error = target.ExecuteScript(ScriptBox.Text);
                    target.DbConnectionInst.Close();
                }
                catch (Exception e)
                {
                    // Only these three exception types count as a failed deployment; anything else
                    // is rethrown by the bare throw with its stack intact.
                    if (!(e is DbException || e is ArgumentException || e is VSConnectionException))
                        throw;
                    error = e.Message;
                }
                // error is set on every path that reaches here, either by ExecuteScript or by the
                // catch; an empty string means the script ran.
                if (error.Length > 0)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DeployFailed", new string[] { routine, error }));
                    MessageBox.Show(error, Text);
                    return;
                }
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DeploySucceeded", new string[] { routine, targetName }));
                DialogResult = DialogResult.OK;
            };
        }
    }
}
