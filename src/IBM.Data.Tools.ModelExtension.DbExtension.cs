/*
 * Handles the commands on web-service nodes under a DB2 connection: run, redeploy, delete and open
 * definition. It also supplies fixed lists of web services and their methods for the tree. The run
 * and delete commands use the same dispatch. On a "UW" server at 9.5 or later, or when the node's
 * "Id" property is non-empty, the DWS handler runs; an empty Id selects the WORF handler. Handlers
 * read node properties ("Id", "TestUrl", "Wsdl Location") through the hierarchy accessor and item
 * id, and delete handlers remove the tree node when they succeed. Both Enumerate overrides build
 * in-memory DataTables from hardcoded names and wrap any failure in a VSConnectionException.
 */
using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.VSCache;
using IBM.Data.Tools.Widgets;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;
using IBM.Data.Tools.GUI.Dialogs;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;
using System.Diagnostics;
using IBM.Data.DB2;
namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Extension for Web Service.
    /// </summary>
    public class WebService : MExtension
    {
        /// <summary>
        /// Static, so it is shared by every WebService instance. Click_WSOpenDefn increments it
        /// before each use, which gives each open request a distinct first parameter.
        /// </summary>
        private static int m_wsOpenDefnCounter = 0;

        /// <summary>
        /// Sends a run request to the DWS or WORF handler. It returns silently when no DTE instance
        /// is available, so nothing happens outside a running IDE.
        /// </summary>
        public void Click_RunIBMWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (VSServiceProvider.DteInst == null)
            {
                return;
            }

            int intMajor = 0;
            int intMinor = 0;

            // Splits the server version string into major and minor numbers for the threshold
            // check below.
            UIUtilities.getDBMajorMinorVersion(vsConn.DbConnectionInst.ServerVersion, out intMajor, out intMinor);

            // On a "UW" platform at version 9.5 or higher (major above 9, or 9 with minor >= 5),
            // the DWS path is taken without reading the Id.
            if (string.Compare(vsConn.DataConn.DbPlatformName, "UW", true) == 0)
            {
                if ((intMajor > 9) ||
                     (intMajor == 9 && intMinor >= 5))
                {
                    Click_RunDWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
                    return;
                }
            }


            // The schemaName argument is replaced here by the node's own "Id" property, so the
            // value passed in by the caller is not used.
            schemaName = hier.GetObjectProperty(itemId, "Id") as string;
            // An empty Id selects the WORF handler. For example, a node whose Id is "" opens its
            // TestUrl in a browser, while Id "MYPROJ" opens the invocation dialog.
            if (schemaName.Equals(""))
            {
                Click_RunWORFWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
                return;
            }
            Click_RunDWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
        }
        /// <summary>
        /// Reads only the node's "TestUrl" and starts Internet Explorer minimized with that URL as
        /// its argument; the other parameters are not read.
        /// </summary>
        public void Click_RunWORFWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            //Open a Web Browser Window in minimized form
            string testURL = hier.GetObjectProperty(itemId, "TestUrl") as string;
            ProcessStartInfo ibmwsTestInfo = new ProcessStartInfo("IExplore.exe");
            ibmwsTestInfo.WindowStyle = ProcessWindowStyle.Minimized;
            ibmwsTestInfo.Arguments = testURL;
            Process.Start(ibmwsTestInfo);
        }

        /// <summary>
        /// Opens a modal invocation dialog centered on its parent, with the connection and the
        /// node's WSDL location. Any exception from building or showing the dialog is shown in a
        /// message box and not rethrown.
        /// </summary>
        public void Click_RunDWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            try
            {
                webServiceInvocationDlgWindow WebSvcDlg = null;

                WebSvcDlg = new webServiceInvocationDlgWindow();
                WebSvcDlg.vsConn = vsConn;

                schemaName = hier.GetObjectProperty(itemId, "Id") as string;
                WebSvcDlg.wsURL = hier.GetObjectProperty(itemId, "Wsdl Location") as string;

                WebSvcDlg.StartPosition = FormStartPosition.CenterParent;

                WebSvcDlg.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Before redeploying, throws ArgumentException for a null connection or a null or empty
        /// nodeID. All three checks use the same message text.
        /// </summary>
        public void Click_RedeployIBMWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn == null)
            {
                throw new ArgumentException("Click_TableIBMWS");
            }

            if (nodeID == null)
            {
                throw new ArgumentException("Click_TableIBMWS");
            }

            if (nodeID.Length == 0)
            {
                throw new ArgumentException("Click_TableIBMWS");
            }
            try
            {
                // A failure during replacement is swallowed. Only a localized generic message goes
                // to the output window, and the exception details are discarded.
                vsConn.IBMWebServiceProvider.ReplaceIBMWebService(nodeID);
            }
            catch
            {
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }
        }
        /// <summary>
        /// Checks its arguments like the redeploy command, then returns silently when no DTE
        /// exists. After that it dispatches exactly as Click_RunIBMWS does.
        /// </summary>
        public void Click_DeleteIBMWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn == null)
            {
                throw new ArgumentException("Click_TableDelete");
            }

            if (nodeID == null)
            {
                throw new ArgumentException("Click_TableDelete");
            }

            if (nodeID.Length == 0)
            {
                throw new ArgumentException("Click_TableDelete");
            }

            if (VSServiceProvider.DteInst == null)
            {
                return;
            }

            int intMajor = 0;
            int intMinor = 0;

            UIUtilities.getDBMajorMinorVersion(vsConn.DbConnectionInst.ServerVersion, out intMajor, out intMinor);

            if (string.Compare(vsConn.DataConn.DbPlatformName, "UW", true) == 0)
            {
                if ((intMajor > 9) ||
                     (intMajor == 9 && intMinor >= 5))
                {
                    Click_DeleteDWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
                    return;
                }
            }

            schemaName = hier.GetObjectProperty(itemId, "Id") as string;

            if (schemaName.Equals(""))
            {
                Click_DeleteWORFWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
                return;
            }
            Click_DeleteDWS(vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId);
        }
        /// <summary>
        /// WORF deletion runs in this order: confirm, delete through the provider, remove the entry
        /// from the VS cache, then drop the tree node. A "No" answer or a false result from the
        /// provider stops it before the cache or the tree are touched.
        /// </summary>
        public void Click_DeleteWORFWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string[] prompts = { nodeID.Trim() };
            DialogResult msgResult = MessageBox.Show(CNLS.loadString("DeleteWindowMessage", prompts),
                CNLS.loadString("Warning"),
                MessageBoxButtons.YesNo);
            if (msgResult != DialogResult.Yes)
                return;

            // A false return ends the command with no message, and the cache and the tree stay
            // unchanged.
            if (!vsConn.IBMWebServiceProvider.DeleteIBMWebService(nodeID))
                return;

            VSCache.Model.createMaster().RemoveVSSpecialObject(
                new VSWebService(vsConn), nodeID);

            hier.DropObjectNode(itemId);
        }

        /// <summary>
        /// DWS deletion removes the service's row from the server table instead of calling the
        /// provider, and it does not update the VS cache.
        /// </summary>
        public void Click_DeleteDWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {

            string[] prompts = { nodeID.Trim() };
            DialogResult msgResult = MessageBox.Show(CNLS.loadString("DeleteWindowMessageDWS", prompts),
                CNLS.loadString("Warning"),
                MessageBoxButtons.YesNo);
            // The Id is read before the answer is checked, but it is only used when the user
            // confirms.
            schemaName = hier.GetObjectProperty(itemId, "Id") as string;
            if (msgResult != DialogResult.Yes)
                return;

            // Both literals go through EscapeSqlLiteral. For example, service O'Brien with Id P1
            // gives: Delete from SYSWS.DTWSPRJ95 where SVCNAME = 'O''Brien' and ID = 'P1'.
            String cmdText = "Delete from " + "SYSWS.DTWSPRJ95" + " where " + "SVCNAME" + " = " + "'" + EscapeSqlLiteral(nodeID) + "'" + " and " + "ID"
                + " = " + "'" + EscapeSqlLiteral(schemaName) + "'";
            VSCommand cmd = vsConn.CreateCommand(cmdText, CommandType.Text);
            try
            {
                // The tree node is dropped only when the delete statement does not throw. On a
                // failure the node stays and the user sees the message.
                cmd.ExecuteReader();
                hier.DropObjectNode(itemId);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, CNLS.loadString("Warning"));
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example,
        /// a'b becomes a''b. A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Opens the designer for a web service. It loads the service's XML description by Id and
        /// node name into a DataWebService, then launches the designer with the connection XML and
        /// the open parameters.
        /// </summary>
        public void Click_WSOpenDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string connectionName = vsConn.DataConn.ConnectionName;
            // The connection name is replaced when the cache reports a corrected name. This must
            // happen before the display name below is built.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connectionName))
                vsConn.DataConn.ConnectionName = connectionName;
            // The provider comes from the connection, and GetXmlDbObjectDetailsDeep is queried
            // with the node's Id and name.
            VSWebService provider = vsConn.WebServiceFolderProvider;
            schemaName = hier.GetObjectProperty(itemId, "Id") as string;
            String wsdlLocation = hier.GetObjectProperty(itemId, "Wsdl Location") as string;
            String xmlRoutine = provider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
            DataWebService webService = new DataWebService();
            webService.Parent = vsConn.DataConn;
            webService.SetXML(xmlRoutine);
            webService.Parent = vsConn.DataConn;
            // The counter goes up before the label is built, so the first open in a session is
            // labelled "OPEN WEB SERVICE1" and the next one "OPEN WEB SERVICE2".
            m_wsOpenDefnCounter++;
            Object[] openParams = { "OPEN WEB SERVICE" + m_wsOpenDefnCounter, vsConn, nodeID, wsdlLocation };
            string xmlConnection = "";
            xmlConnection = vsConn.GetXml();

            // The display name joins the connection name, which may have been corrected above,
            // with the service name parsed from the XML; for example, "MYDB.GetEmployees".
            String conDisplayName = vsConn.DataConn.ConnectionName + "." + webService.Name;

            IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner(
                "18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC", conDisplayName, webService,
                xmlConnection, openParams, schemaName + "." + nodeID, CodeGeneratorMode.CODE_GENERATION);

            // The hierarchy accessor is given to the designer only after LaunchDesigner returns.
            designer.DataViewHierarchy = hier;
        }

        /// <summary>
        /// Runs the base registration first, then sets four features to Not_Supported for
        /// web-service nodes.
        /// </summary>
        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            this.ListOfFeatures.SetFeature(ModelFeature.RunWebService, SupportEnum.Not_Supported);
            this.ListOfFeatures.SetFeature(ModelFeature.RedeployWebService, SupportEnum.Not_Supported);
            this.ListOfFeatures.SetFeature(ModelFeature.SchemaName, SupportEnum.Not_Supported);
            this.ListOfFeatures.SetFeature(ModelFeature.AccountName, SupportEnum.Not_Supported);
        }

        /// <summary>
        /// Ignores its arguments and returns a reader over a one-column "WSName" table. The table
        /// always has three fixed rows: DepartmentTableService, GetEmployees and
        /// UpdateEmployeeService.
        /// </summary>
        public override DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, object[] restrictions, string sort)
        {
            DataReader reader = null;

            try
            {
                System.Data.DataTable dt = null;
                dt = new System.Data.DataTable("WebServices");

                DataColumnCollection columns = dt.Columns;



                columns.Add(new DataColumn("WSName", typeof(string)));

                DataRow row = dt.NewRow();
                row["WSName"] = "DepartmentTableService";
                dt.Rows.Add(row);

                row = dt.NewRow();
                row["WSName"] = "GetEmployees";
                dt.Rows.Add(row);

                row = dt.NewRow();
                row["WSName"] = "UpdateEmployeeService";
                dt.Rows.Add(row);

                row.AcceptChanges();

                reader = new AdoDotNetDataTableReader(dt);

            }
            catch (Exception ex)
            {
                // Any failure while building the table is rethrown as VSConnectionException, with
                // the original exception's text added to the message.
                throw new VSConnectionException("Could not initialize connection name" + ex);
            }
            if (reader == null)
                throw new VSConnectionException("Could not initialize connection name");

            return reader;
        }




    }//end of class WebService     

    /// <summary>
    /// Extension for IBM Web Service Method.
    /// </summary>
    public class WebMethod : MExtension
    {

        /// <summary>
        /// Adds nothing to the base feature list.
        /// </summary>
        public override void SignUpFeatureList()
        {

            base.SignUpFeatureList();
        }



        /// <summary>
        /// restrictions[0] is read as the parent service name, and every row repeats it in WSName.
        /// A null restrictions array or a null first element throws inside the try and comes out as
        /// a VSConnectionException.
        /// </summary>
        public override DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, object[] restrictions, string sort)
        {

            DataReader reader = null;
            try
            {
                System.Data.DataTable dt = null;
                dt = new System.Data.DataTable("WebMethod");



                DataColumnCollection columns = dt.Columns;

                columns.Add(new DataColumn("WMName", typeof(string)));
                columns.Add(new DataColumn("WSName", typeof(string)));

                DataRow row;

                // Any service other than the two special names gets four rows: Select, Insert,
                // Update and Delete. For example, "DepartmentTableService" yields those four
                // methods.
                if (restrictions[0].ToString() != "GetEmployees" && restrictions[0].ToString() != "UpdateEmployeeService")
                {
                    row = dt.NewRow();
                    row["WMName"] = "Select";
                    row["WSName"] = restrictions[0].ToString();
                    dt.Rows.Add(row);

                    row = dt.NewRow();
                    row["WMName"] = "Insert";
                    row["WSName"] = restrictions[0].ToString();
                    dt.Rows.Add(row);

                    row = dt.NewRow();
                    row["WMName"] = "Update";
                    row["WSName"] = restrictions[0].ToString();
                    dt.Rows.Add(row);

                    row = dt.NewRow();
                    row["WMName"] = "Delete";
                    row["WSName"] = restrictions[0].ToString();
                    dt.Rows.Add(row);


                    row.AcceptChanges();
                }

                else if (restrictions[0].ToString() == "GetEmployees")
                {
                    row = dt.NewRow();
                    row["WMName"] = "Select";
                    row["WSName"] = restrictions[0].ToString();

                    dt.Rows.Add(row);
                    row.AcceptChanges();
                }

                else
                {
                    row = dt.NewRow();
                    row["WMName"] = "Update";
                    row["WSName"] = restrictions[0].ToString();
                    dt.Rows.Add(row);
                    row.AcceptChanges();
                }

                reader = new AdoDotNetDataTableReader(dt);
            }
            catch (Exception ex)
            {
                throw new VSConnectionException("Could not initialize connection name" + ex);
            }
            if (reader == null)
                throw new VSConnectionException("Could not initialize connection name");

            return reader;
        }

    }//end of WebMethod  
        
}
