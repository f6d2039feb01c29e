/*
 * Handles the context-menu actions for a database view node in the data explorer. Each Click_
 * method receives the connection, the view's name (nodeID), its schema and the hierarchy accessor,
 * and gets the view's details from the connection's ViewsFolderProvider. From there it opens a
 * designer through IBMVSDesignerManager.LaunchDesigner, runs a drop, writes a sample WPF project
 * to disk, or hands off to a web-service or trigger helper. Several handlers first resync the
 * connection name with FixConnNameInVSCache, because that name becomes part of the designer path
 * key. The static nViewNumber counter is shared by every instance and keeps context keys and
 * default service names distinct.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.ModelExtension.Common;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.GUI.Designers;
using System.IO;
using IBM.Data.Tools.db2vcxml;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.DB2;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// This class represents the views in the database.
    /// </summary>
    public class View : MExtensionBase
    {
        /// <summary>
        /// Shared by every View instance and starts at 0. Click_ViewOpenDefn and Click_ViewDWS
        /// increment it before use, so the first open produces "OPEN VIEW1". Click_ViewClone only
        /// reads it, so a clone reuses the number of the most recent open or data web service
        /// launch.
        /// </summary>
        static int nViewNumber = 0;
        /// <summary>
        /// Constructor
        /// </summary>
        public View()
        {
        }

        /// <summary>
        /// Tells whether a new view can be created. Always enabled.
        /// </summary>        
        public bool Enable_NewView(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {            
            // Returns true without reading any argument, so the new-view command is never greyed
            // out by this class.
            return true;
        }

        /// <summary>
        /// Builds the view's source text by joining the first column of each row that GetSourceSQL
        /// returns, in row order. Text stored across several rows therefore comes back as one
        /// string. A null table, a null row collection or zero rows all give an empty string, and
        /// the replacements below leave an empty string unchanged.
        /// </summary>
        private string getViewSql(VSConnection VSConn, string sViewName, string sSchemaName)
        {
            String sql = "";
            // The two arguments go to GetSourceSQL in the same order this method receives them,
            // and the command is run at once to fill the table.
            VSCommand command = VSConn.ViewsFolderProvider.GetSourceSQL(sViewName, sSchemaName);
            DataTable SourceSql = command.GetDataTable();

            if (SourceSql != null)
            {
                if (SourceSql.Rows != null)
                {
                    if (SourceSql.Rows.Count != 0)
                    {
                        foreach (DataRow row in SourceSql.Rows)
                        {
                            sql += row[0].ToString();
                        }

                    }
                }
            }
            // The order of these two replacements matters. Every "x0." becomes a line break first,
            // and only then is any leftover "x0" removed. For example, "SELECT A x0.FROM B" turns
            // into "SELECT A" + CRLF + "FROM B". Running the removal first would turn "x0." into
            // "." and lose the break.
            sql = sql.Replace("x0.", "\r\n");
            sql = sql.Replace("x0", "");
            return sql;
        }

        // opening a view 
        /// <summary>
        /// Opening a view in a designer environment 
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewOpenDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string origConName;            
            // When the cache reports a different original name for this connection string and
            // provider, that name is written back to the connection. The path key built below then
            // uses the name the cache knows.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out origConName))
            {
                vsConn.DataConn.ConnectionName = origConName;
            }
            VSView VSViews = vsConn.ViewsFolderProvider;
            // The deep XML details of the view are the source both for the designer object and for
            // the title below.
            string xmlViews = VSViews.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
            IV view;
            view = new IV();
            view.Parent = vsConn.DataConn;

            // ExistingObject mode tells the object that this XML describes a view already in the
            // database, unlike the NewClone mode in Click_ViewClone.
            view.SetXML(xmlViews, Core.DesignerOpenMode.ExistingObject);
            
            // The joined source text from getViewSql is stored on the object before the designer
            // opens, so the designer has it without a second query.
            view.ViewShowSQL = getViewSql(vsConn, schemaName, nodeID);
            // Incremented before the context key is built, so each open definition gets a distinct
            // key such as "OPEN VIEW2" for the second one.
            nViewNumber++;
            // The context data holds exactly two entries: the key string at index 0 and the
            // connection at index 1.
            object[] contextData = new object[2];
            contextData[0] = "OPEN VIEW" + nViewNumber;
            contextData[1] = vsConn;

            string path = "";
            string vsConnXml = "";
            vsConnXml = vsConn.GetXml();
            // Path key for the designer. With connection name C1, database DB1, node name N,
            // schema S1 and view V1, it is "//C1/DB1/N/S1/V1".
            path = "//" + vsConn.DataConn.ConnectionName + "/" + VSViews.DbConnection.Database + "/" + nodeName + "/" + schemaName + "/" + nodeID;
            // Opens the view designer in Create mode, titled "schema.view". The identifier string
            // is the same one isViewDesignerReady searches for.
            IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("B7420DCC-8CB7-4364-8187-47840CB8E8EC",
                                                                path,
                                                                view,
                                                                vsConnXml,
                                                                contextData,
                                                                schemaName + "." + nodeID,
                                                                IBMVSCodeGenerator.CodeGeneratorMode.Create);
            // The designer receives the hierarchy accessor of the node it was opened from.
            designer.DataViewHierarchy = hier;
        }

        /// <summary>
        /// Returns true only when FindDesigner returns an open designer for the view-designer
        /// identifier and the given sign ID, and false when it returns null.
        /// </summary>
        private bool isViewDesignerReady(string sSignID)
        {
            bool bViewDesignerReady = false;
            IBMVSDesigner designer = null;
            designer = IBMVSDesignerManager.FindDesigner("B7420DCC-8CB7-4364-8187-47840CB8E8EC", sSignID);
            if (designer != null)
            {                
                bViewDesignerReady = true;
            }
            else
            {
                bViewDesignerReady = false;
            }

            return bViewDesignerReady;
        }

        // deleting a view 
        /// <summary>
        /// This method will delete a view in the database
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewDelete(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {   
            // The views-folder provider supplies both the database name for the path and the drop
            // operation.
            VSView viewFldr = vsConn.ViewsFolderProvider;
            string path = "";
            path = "//" + vsConn.DataConn.ConnectionName + "/" + viewFldr.DbConnection.Database + "/" + nodeName + "/" + schemaName + "/" + nodeID;
            // Schema and view names are trimmed for the prompt only, so "S1 " and " V1" appear as
            // "S1.V1". The drop below receives the names untrimmed.
            string[] parms = { schemaName.Trim() + "." + nodeID.Trim() };      
            DialogResult decision = System.Windows.Forms.MessageBox.Show(CNLS.loadString("DeleteWindowMessage", parms), CNLS.loadString("Warning"), System.Windows.Forms.MessageBoxButtons.YesNo);
            // Any answer other than Yes, including closing the box, returns without touching the
            // database or the tree.
            if (decision != DialogResult.Yes)
            {
                return;
            }

            // The drop runs before the tree node is removed. If ExecuteDropObject throws,
            // DropObjectNode is never reached and the node stays visible.
            viewFldr.ExecuteDropObject(schemaName, nodeID);            
            hier.DropObjectNode(itemId);
        }
        
        // cloning a view 
        /// <summary>
        /// This method will Clone a view in the designer environment 
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewClone(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string origConName;   
            // Same connection-name resync as Click_ViewOpenDefn, so the clone's path uses the
            // cached name.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out origConName))
            {
                vsConn.DataConn.ConnectionName = origConName;
            }

            VSView VSViews = vsConn.ViewsFolderProvider;
            string xmlView = VSViews.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
            // The object is built straight from the view's XML in NewClone mode, so the designer
            // treats it as a new object based on the existing one.
            IV view = new IV(xmlView, Core.DesignerOpenMode.NewClone);
            view.Parent = vsConn.DataConn;
            string viewName = "";
            // Only the parts that pass ValidPath go into viewName. A valid schema "S1" and node
            // "V1" give "S1.V1", and if the schema fails the check the result is just "V1".
            if (XmlPathUtil.ValidPath(schemaName))
            {
                viewName = schemaName + ".";
            }
            if (XmlPathUtil.ValidPath(nodeID))
            {
                viewName += nodeID;
            }

            object[] contextData = new object[2];
            // The counter is read but not incremented here, so the key matches the last value set
            // by an open or a data web service launch.
            contextData[0] = "OPEN VIEW" + nViewNumber;
            contextData[1] = vsConn;

            string path = "";
            // The last path segment is view.Name taken from the cloned object, not nodeID, so the
            // key follows the clone's name.
            path = "//" + vsConn.DataConn.ConnectionName + "/" + VSViews.DbConnection.Database + "/" + nodeName + "/" + schemaName + "/" + view.Name;
            // Unlike an open, no connection XML is passed, and the designer runs in Clone mode
            // with a "schema.Name" title.
            IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("B7420DCC-8CB7-4364-8187-47840CB8E8EC",
                                                                path,
                                                                view,
                                                                "",
                                                                contextData,
                                                                schemaName + "." + view.Name,
                                                                IBMVSCodeGenerator.CodeGeneratorMode.Clone);
            designer.DataViewHierarchy = hier;
        }
        
        // show View data 
        /// <summary>
        /// This method will show data associated with view in the designer window 
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ShowViewData(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {

            // Declared outside the try so it can be reused for every output-window message in this
            // method.
            string outputMessage = "";
            try
            {
                bool readOnly = false;
                int maxRowsToReturn;
                VSCommand showDataCmd;

                // The feature lookup is made only when the connection and its feature list exist.
                // Otherwise readOnly stays false and the view XML is fetched below.
                if (vsConn.DataConn != null && vsConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                {
                    // When the provider supports column read-only metadata, readOnly becomes true
                    // and the XML fetch further down is skipped.
                    readOnly = vsConn.ListOfFeatures.IsFeatureSupported(ProviderFeature.SupportsColumnReadOnly);
                }

                // Loads the localized text and replaces its "%1" placeholder with the qualified
                // view name before writing it to the output window.
                outputMessage = CNLS.loadString("MSG_CHANGE_DATA_CANCELED");
                outputMessage = outputMessage.Replace("%1", Utils.GetQualifiedName(schemaName, nodeID, null));
                VSServiceProvider.OutputManagerInst.AddMessage(outputMessage);

                VSView VSViews = vsConn.ViewsFolderProvider;
                // A limit of -1 means no row limit. Any other negative value is replaced by 100,
                // so -5 becomes 100 while -1 is kept. Zero and positive values pass through
                // unchanged.
                DataViewOptions.GetMaxRows(out maxRowsToReturn);

                if (maxRowsToReturn < 0 && maxRowsToReturn != -1)
                {
                    maxRowsToReturn = 100;
                }

                showDataCmd = null;
                // Picks one of three query shapes. With no limit it is a plain "Select * from
                // schema.view". When the provider lacks the read-only feature, the row-limit
                // clause from GetSQLForMaxRowsSQL is appended. Otherwise a "first N" form is used,
                // so a limit of 50 on S1.V1 gives "Select first 50 * from S1.V1", with names as
                // FormatModelIdentifier returns them.
                if (maxRowsToReturn == -1)
                {
                    showDataCmd = vsConn.CreateCommand("Select * from "
                        + SQLIdentifierFormatter.FormatModelIdentifier(schemaName)
                        + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID), CommandType.Text);
                }
                else if (!vsConn.ListOfFeatures.IsFeatureSupported(ProviderFeature.SupportsColumnReadOnly))
                {
                    showDataCmd = vsConn.CreateCommand("Select * from " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID) + " " + VSViews.GetSQLForMaxRowsSQL(maxRowsToReturn), CommandType.Text);
                }
                else
                {
                    showDataCmd = vsConn.CreateCommand("Select first " + maxRowsToReturn.ToString() + " * from " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID), CommandType.Text);
                }

                string viewDetails = "";
                // The view XML is fetched only when readOnly is false. Otherwise viewDetails stays
                // empty and no object is built below.
                if (!readOnly)
                {
                    viewDetails = VSViews.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
                }

                IV viewObject = null;
                // The object is created only from non-empty XML, and it gets the connection as
                // parent only in that case.
                if (viewDetails.Length > 0)
                {
                    viewObject = new IV(viewDetails);
                }
                if (viewObject != null)
                {
                    viewObject.Parent = vsConn.DataConn;
                }

                // Runs the select chosen above. This table is the one the data designer displays
                // and edits.
                DataTable dataTable = showDataCmd.GetDataTable();
                DbDataAdapter adapter;
                VSDataAdapter vsAdapter;

                // The adapter is built from the same select, so FillSchema describes the same
                // columns as the data table.
                vsAdapter = vsConn.CreateDataAdapter(showDataCmd);
                adapter = vsAdapter.DbDataAdapterInst;

                DataSet dataSet = new System.Data.DataSet();
                try
                {
                    // FillSchema reads the source's column metadata into a table named
                    // "schema.view". If that call throws, the fetched data table itself is added
                    // instead, so Tables[0] still exists for the loop below.
                    adapter.FillSchema(dataSet, System.Data.SchemaType.Source, SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID));
                }
                catch
                {
                    dataSet.Tables.Add(dataTable);
                }

                // Copies column metadata by position, which relies on the schema table listing the
                // columns in the same order as the data table. AutoIncrement is only ever set to
                // true here, never cleared, while ReadOnly is copied as is. A schema table with
                // fewer columns makes the index throw into the outer catch.
                for (int iCol = 0; iCol < dataTable.Columns.Count; iCol++)
                {
                    if (dataSet.Tables[0].Columns[iCol].AutoIncrement == true)
                    {
                        dataTable.Columns[iCol].AutoIncrement = true;
                    }
                    dataTable.Columns[iCol].ReadOnly = dataSet.Tables[0].Columns[iCol].ReadOnly;

                }

                DataTable aColumnsTable = null;
                try
                {
                    // Identity details come from the column catalog. A row counts only when
                    // IDENTITY is "Y" in any case and INCREMENT is non-blank, and then the column
                    // named by COLNAME gets its seed from START and its step from INCREMENT. For
                    // example, START "100" and INCREMENT "5" make new rows number 100, 105 and so
                    // on.
                    aColumnsTable = VSViews.GetDataTableDbObjectDetails(schemaName, nodeID);
                    foreach (DataRow aColumnsRow in aColumnsTable.Rows)
                    {
                        // A DBNull value passes this null check, but its text is empty, so it
                        // never equals "Y".
                        if (aColumnsRow["IDENTITY"] != null)
                        {
                            String IsIdentity = aColumnsRow["IDENTITY"].ToString();
                            if (IsIdentity.ToUpper() == "Y")
                            {
                                if (aColumnsRow["INCREMENT"] != null)
                                {
                                    if (aColumnsRow["INCREMENT"].ToString().Trim().Length > 0)
                                    {
                                        dataTable.Columns[aColumnsRow["COLNAME"].ToString()].AutoIncrement = true;
                                        // long.Parse throws on non-numeric text. Because the catch
                                        // sits outside the loop, one bad row stops processing for
                                        // all rows after it, while the data fetch itself goes on.
                                        long seed = long.Parse(aColumnsRow["START"].ToString());
                                        dataTable.Columns[aColumnsRow["COLNAME"].ToString()].AutoIncrementSeed = seed;
                                        long step = long.Parse(aColumnsRow["INCREMENT"].ToString());
                                        dataTable.Columns[aColumnsRow["COLNAME"].ToString()].AutoIncrementStep = step;
                                    }
                                }
                            }
                        }

                    }
                }
                catch
                {

                }

                DataTable xsrTable = new DataTable();
                bool useXsrObjects = false;
                try
                {
                    // The repository table is filled only when the connection supports the XML
                    // schema repository feature. Otherwise it stays an empty table.
                    if (vsConn.IsFeatureSupported(ProviderFeature.SupportsXmlSchemaRepository))
                    {
                        string xsrSql = "";
                        // The platform name is upper-cased, so "os390" matches as well. Only that
                        // platform can switch to the non-SYS-prefixed catalog tables.
                        if (vsConn.DataConn.DbPlatformName.ToUpper() == "OS390")
                        {
                            // The cast requires the underlying connection to be a DB2Connection.
                            // Any exception here lands in the empty catch below and leaves the
                            // repository table empty.
                            if (VSProviderFactory.isZOSFeatureSupported((DB2Connection)vsConn.DbConnectionInst, ProviderFeature.SupportsZOSXsrObjects.ToString().ToUpper()))
                            {
                                useXsrObjects = true;
                            }
                        }

                        // Both queries keep only hierarchy type 'P' and status 'C' rows. The
                        // SYS-prefixed form, used on every other platform or when the feature
                        // check fails, also restricts OBJECTTYPE to 'S'.
                        if (useXsrObjects)
                        {
                            xsrSql = "SELECT  SYSIBM.XSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.XSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.XSROBJECTS.XSROBJECTID as XSRObjectId, SYSIBM.XSROBJECTCOMPONENTS.COMPONENT FROM SYSIBM.XSROBJECTCOMPONENTS, SYSIBM.XSROBJECTHIERARCHIES, SYSIBM.XSROBJECTS WHERE        SYSIBM.XSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND                          SYSIBM.XSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.XSROBJECTS.XSROBJECTID AND                          (SYSIBM.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.XSROBJECTS.STATUS = 'C')";
                        }
                        else
                        {
                            xsrSql = "SELECT  SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.SYSXSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.SYSXSROBJECTS.XSROBJECTID as XSRObjectId, SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT FROM SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE        SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND                          (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S')";
                        }

                        // The repository query has its own command; the data command passed to the
                        // designer below stays the view's select.
                        VSCommand xsrCmd = vsConn.CreateCommand(xsrSql, CommandType.Text);
                        // A null result skips the added columns, but null is still what gets
                        // passed on to the designer.
                        xsrTable = xsrCmd.GetDataTable();
                        if (xsrTable != null)
                        {
                            // Two boolean columns named by localized strings are added and set to
                            // false for every row, followed by a string column. Reads of these
                            // columns must use the same localized names.
                            xsrTable.Columns.Add(new DataColumn(CNLS.loadString("XSR_VALID"), typeof(bool)));
                            xsrTable.Columns.Add(new DataColumn(CNLS.loadString("XSR_REF"), typeof(bool)));
                            for (int iRow = 0; iRow < xsrTable.Rows.Count; iRow++)
                            {
                                xsrTable.Rows[iRow][CNLS.loadString("XSR_VALID")] = false;
                                xsrTable.Rows[iRow][CNLS.loadString("XSR_REF")] = false;
                            }
                            xsrTable.Columns.Add(new DataColumn(CNLS.loadString("NAMESPACES"), typeof(string)));
                        }
                    }
                }
                catch
                {

                }

                try
                {
                    // Every DateTime column has its type set to String before the table goes to
                    // the designer. Any exception ends the loop, and the columns after the failing
                    // one keep their type.
                    for (int ix = 0; ix < dataTable.Columns.Count; ix++)
                    {
                        if (typeof(DateTime) == dataTable.Columns[ix].DataType)
                        {
                            dataTable.Columns[ix].DataType = typeof(String);
                        }
                    }
                }
                catch
                {

                }

                // The designer reads these eleven entries by position, so their order must stay as
                // is. That order is data table, "TABLE", schema, view, command, connection name,
                // connection, schema data set, repository table, column catalog table and "VIEW".
                // The column catalog table is null if its fetch failed.
                object[] parms = new object[] { dataTable, "TABLE", schemaName, nodeID,
            showDataCmd, vsConn.DataConn.Name, vsConn, dataSet, xsrTable, aColumnsTable, "VIEW" };

                // The connection's XML document is prepared before the data designer is launched.
                XmlObjectUtil.CreateXmlDocument(vsConn.DataConn);
                string viewDataName = schemaName + "." + nodeID;
                string path = "";
                // This path uses the connection string rather than the connection name and ends
                // with ":" plus the localized data title. Its key therefore never equals the
                // definition designer's path for the same view.
                path = "//" + vsConn.DataConn.ConnString + "/" + VSViews.DbConnection.Database + "/" + nodeName + "/" + schemaName + "/" + nodeID + ":" + CNLS.loadString("DATA_VIEW_TITLE");
                // Launches the data designer with no model object and an empty connection XML
                // string. Everything it needs travels in parms, and the title is "schema.view".
                IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D",
                    path,
                    null,
                    "",
                    parms,
                    viewDataName);
                designer.DataViewHierarchy = hier;


                outputMessage = CNLS.loadString("MSG_GETDATA_VIEW_SUCCESS");
                outputMessage = outputMessage.Replace("%1", Utils.GetQualifiedName(schemaName, nodeID, null));
                // The text added to the output window is a fixed English string with the qualified
                // name, not the localized outputMessage built on the line above.
                VSServiceProvider.OutputManagerInst.AddMessage("Successfuly retrived data for view[" + schemaName + "." + nodeID + "]");

            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred when there is one, and the same text
                // goes both to the output window and to a message box.
                if (ex.InnerException != null && ex.InnerException.Message != null)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.InnerException.Message);
                    System.Windows.Forms.MessageBox.Show(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.InnerException.Message, CNLS.loadString("DATA_VIEW_ERROR_CAPTION"));
                }
                else
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.Message);
                    System.Windows.Forms.MessageBox.Show(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.Message, CNLS.loadString("DATA_VIEW_ERROR_CAPTION"));
                }
                
            }
        }

        // show View script
        /// <summary>
        /// This method will launch the script designer, which will show the script for the current View.
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ShowViewScript(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {

            // These argument checks sit outside the try, so a null connection or an empty schema
            // or view name throws ArgumentException to the caller instead of being logged.
            if ((vsConn == null) || (schemaName == null) || (schemaName.Length <= 0) || (nodeID == null) || (nodeID.Length <= 0))
                throw new ArgumentException("Click_ShowViewScript");

            try
            {

                string origConName;
                // Resyncs the connection name first, because it appears in both the path and the
                // title below.
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out origConName))
                {
                    vsConn.DataConn.ConnectionName = origConName;
                }

                IV view = new IV();

                view.Parent = vsConn.DataConn;
                string XmlView = vsConn.ViewsFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
                // SetXML is called here without a mode, unlike the ExistingObject call in
                // Click_ViewOpenDefn.
                view.SetXML(XmlView);

                ScriptObj scriptObj = new ScriptObj();
                // The provider produces the script text from the populated object, and that text
                // becomes the script object's content.
                string script = vsConn.ViewsFolderProvider.GenerateShowScript(view);
                scriptObj.ScriptText = script;
                scriptObj.Parent = vsConn.DataConn;

                string path;
                // "ViewScriptView" is joined to the connection name with no separator, so
                // connection C1, node name N, schema S1 and view V1 give
                // "//ViewScriptViewC1/N/S1/V1".
                path = "//" + "ViewScriptView" + vsConn.DataConn.ConnectionName + "/" + nodeName + "/" + schemaName + "/" + nodeID;

                // The context carries one entry with a constant suffix of 0.
                object[] parms = new object[] { "ScriptView Designer " + 0 };
                string vsConnXml = "";

                vsConnXml = vsConn.GetXml();

                // The counter key joins the designer identifier with the connection's GUID, so
                // each connection keeps its own script count.
                string counterKey = "5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70" + vsConn.GetConnGuid();
                // The counter is registered before the launch. The value from IncrementCounter is
                // appended to the path so repeated launches get distinct paths, and
                // GetDesignerCounter numbers the window title.
                MExtensionFactory.AddCounter(counterKey);
                IBMVSDesigner newScriptView = IBMVSDesignerManager.LaunchDesigner("5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70",
                                                                path + MExtensionFactory.IncrementCounter(counterKey),
                                                                scriptObj,
                                                                vsConnXml,
                                                                parms,
                                                                CNLS.loadString("ScriptDesignerTitle") + MExtensionFactory.GetDesignerCounter(counterKey) + "-" + vsConn.DataConn.ConnectionName);
                newScriptView.DataViewHierarchy = hier;
            }
            catch
            {
                // Any failure while building or launching the script designer is reported only as
                // the ErrorScriptDDL message in the output window.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorScriptDDL"));
            }
        }

        /// <summary>
        /// This method will generate a sample data-bound WPF solution for the view and open it
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewNewXaml(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {            
            // 1. create a directory
            // 2. copy the directory with xaml files
            // 3. Call some methods to WRITE to sampleDataSet.xsd
            // 4. open the solution
            EnvDTE._DTE oDTE = VSServiceProvider.DteInst;

            // The sample goes to a fixed folder named after the view (its path separators made
            // underscores); an existing folder is deleted and recreated, and a failure there
            // stops the generator with a message.
            string samplePath = "C:\\db2XamlHelperSample" + nodeID.Replace('\\', '_').Replace('/', '_');

            // An existing sample folder is deleted recursively and recreated empty. If that fails,
            // for example because files are locked, a message box is shown and the method returns
            // before anything is copied.
            try
            {                
                System.IO.DirectoryInfo oDir = new System.IO.DirectoryInfo(samplePath);
                if (oDir.Exists)
                {
                    oDir.Delete(true);
                    oDir.Create();

                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(CNLS.loadString("XAML_SOLN_OPEN"), "XAML Code Generator");
                return;

            }


            // Cuts the install path back to its parent folder, so "D:\T\bin" becomes "D:\T", and
            // the template folder is then found under it.
            string installPath = VSHelperFncs.GetToolsInstallPath();
            installPath = installPath.Substring(0, installPath.LastIndexOf("\\"));

            // Copies the whole sample project template into the sample folder. Every file edited
            // below comes from this copy.
            Utils.DirCopy(installPath + "\\tools\\vsnet\\projecttemplates\\IBMWPFSampleApp", samplePath);

            VSTable VSTableFldr = vsConn.TablesFolderProvider;
            // Only the schema and table positions of the four restrictions are set. The null
            // entries apply no filter, so the query returns the columns of this one view.
            string[] restrictions = new string[4];
            restrictions[1] = schemaName;
            restrictions[2] = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
            // A RichTextBox is used only to load and save plain text. It is reused for each file
            // and cleared between them.
            System.Windows.Forms.RichTextBox XSDWRiter = new System.Windows.Forms.RichTextBox();
            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);
            string XSD = XSDWRiter.Text;
            // The template's query is replaced before the bare name. If "DEPARTMENT" were replaced
            // first, the full "SELECT DEPTNO FROM DEPARTMENT" text would no longer match.
            XSD = XSD.Replace("SELECT DEPTNO FROM DEPARTMENT", "SELECT * FROM " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID));
            XSD = XSD.Replace("DEPARTMENT", nodeID);
            string textString = "<Mapping SourceColumn=\"DEPTNO\" DataSetColumn=\"DEPTNO\" />";
            string replaceString = "<Mapping SourceColumn=\"DEPTNO\" DataSetColumn=\"DEPTNO\" />";
            // Each returned row's COLUMN_NAME drives both the mapping lines and the schema
            // elements generated below.
            DataTable table = vsConn.DbConnectionInst.GetSchema("Columns", restrictions);

            // replaceString starts equal to the template line but is cleared here, then rebuilt
            // with one mapping line per column. Columns A and B give two lines, A then B, each
            // ending in CRLF.
            replaceString = "";
            foreach (DataRow row in table.Rows)
            {
                replaceString = replaceString + textString.Replace("DEPTNO", row["COLUMN_NAME"].ToString()) + "\r\n";
            }

            // The single template mapping line in the XSD is replaced by the generated list.
            XSD = XSD.Replace(textString, replaceString);
            // The element template is assembled from parts. Each column gets a copy with DEPTNO
            // swapped for its name.
            textString = "<xs:element name=\"DEPTNO\" msprop:Generator_UserColumnName=\"DEPTNO\" msprop:Generator_ColumnVarNameInTable=\"columnDEPTNO\" msprop:Generator_ColumnPropNameInRow=\"DEPTNO\" msprop:Generator_ColumnPropNameInTable=\"DEPTNOColumn\">";
            textString = textString + "<xs:simpleType>";
            textString = textString + "<xs:restriction base=\"xs:string\">";
            textString = textString + "<xs:maxLength value=\"3\" />";
            textString = textString + "</xs:restriction>";
            textString = textString + "</xs:simpleType>";
            textString = textString + "</xs:element>";

            replaceString = "";
            foreach (DataRow row in table.Rows)
            {
                replaceString = replaceString + textString.Replace("DEPTNO", row["COLUMN_NAME"].ToString()) + "\r\n";
            }

            // Every generated element's maximum length is raised from the template's 3 to 255,
            // whatever the column's real type.
            replaceString = replaceString.Replace("xs:maxLength value=\"3\"", "xs:maxLength value=\"255\"");



            // The generated elements fill the [ELEMENTS] placeholder, and [KEYS] is removed, so
            // the schema declares no keys.
            XSD = XSD.Replace("[ELEMENTS]", replaceString);
            XSD = XSD.Replace("[KEYS]", "");


            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);

            // The live connection string is written in place of the template's "Database=SAMPLE"
            // text in app.config and in both settings files.
            string vsConnect = vsConn.DbConnectionInst.ConnectionString;

            XSDWRiter.Text = "";
            XSD = "";
            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\app.config", RichTextBoxStreamType.PlainText);
            XSD = XSDWRiter.Text;
            XSD = XSD.Replace("Database=SAMPLE", vsConnect);
            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\app.config", RichTextBoxStreamType.PlainText);
            XSDWRiter.Text = "";
            XSD = "";

            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\properties\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);
            XSD = XSDWRiter.Text;
            XSD = XSD.Replace("Database=SAMPLE", vsConnect);
            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\properties\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);
            XSDWRiter.Text = "";
            XSD = "";

            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\properties\\Settings.settings", RichTextBoxStreamType.PlainText);
            XSD = XSDWRiter.Text;
            XSD = XSD.Replace("Database=SAMPLE", vsConnect);
            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\properties\\Settings.settings", RichTextBoxStreamType.PlainText);



            //Window1.xaml
            XSDWRiter.Text = "";
            XSD = "";
            // In the window code-behind, both the template table name and the
            // <REPLACEWITHOBJECTNAME> placeholder become the view name.
            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);              
            XSD = XSDWRiter.Text;
            XSD = XSD.Replace("DEPARTMENT", nodeID);
            XSD = XSD.Replace("<REPLACEWITHOBJECTNAME>", nodeID);
            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);


            XSDWRiter.Text = "";
            XSD = "";
            XSDWRiter.LoadFile(samplePath + "\\IBMwpfddatabinding\\Window1.xaml", RichTextBoxStreamType.PlainText);
            XSD = XSDWRiter.Text;
            // The XAML binds only to the first column's name, which replaces DEPTNO, LBL1 and
            // LBL2. If GetSchema returns no rows, Rows[0] throws, and nothing here catches it.
            XSD = XSD.Replace("DEPTNO", table.Rows[0]["COLUMN_NAME"].ToString());
            XSD = XSD.Replace("LBL2", table.Rows[0]["COLUMN_NAME"].ToString());
            XSD = XSD.Replace("LBL1", table.Rows[0]["COLUMN_NAME"].ToString());
            XSDWRiter.Text = XSD;
            XSDWRiter.SaveFile(samplePath + "\\IBMwpfddatabinding\\Window1.xaml", RichTextBoxStreamType.PlainText);
            // The text box is disposed only after the last file is saved. An exception in any
            // earlier file step skips this call.
            XSDWRiter.Dispose();


            try
            {
                // If the solution cannot be opened, the message box reports where the code was
                // generated, and the method goes on to try opening the XSD.
                oDTE.Solution.Open(samplePath + "\\IBMWPFSampleApp.sln");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("XAML helper code is generated in C:\\db2XamlHelperSample but " + ex.Message +
                    "\r\nPlease load C:\\db2XamlHelperSample\\IBMWPFSampleApp.sln in Visual Studio 2008", "XAML Code Generation Information");
            }

            try
            {
                // Opens the XSD in its designer and runs the custom tool to regenerate the dataset
                // code. Any failure here is ignored.
                oDTE.ItemOperations.OpenFile(samplePath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", EnvDTE.Constants.vsViewKindDesigner);               
                oDTE.ExecuteCommand("Project.RunCustomTool", "");
            }
            catch
            {
            }

            return;
        }
        /// <summary>
        /// This method is the MicroSoft WS Wizard entry point
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewMSWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            // The arguments are validated outside the try, so invalid input throws
            // ArgumentException instead of being logged.
            if ((vsConn == null) || (schemaName == null) || (schemaName.Length <= 0) || (nodeID == null) || (nodeID.Length <= 0))
                throw new ArgumentException("Click_ViewMSWS");

            try
            {
                // Both names are formatted as SQL identifiers before deployment. Click_ViewIBMWS
                // passes them unformatted.
                nodeID = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                schemaName = SQLIdentifierFormatter.FormatModelIdentifier(schemaName);
                vsConn.ViewsFolderProvider.DeployMSWebService(schemaName, nodeID);

            }
            catch
            {
                // Any failure during deployment is reduced to the ErrorCodegenMSWS message in the
                // output window.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }

        }
        /// <summary>
        /// This method is the IBM Web Service Wizard entry point
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewIBMWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            // Same validation as Click_ViewMSWS, including the same exception message text.
            if ((vsConn == null) || (schemaName == null) || (schemaName.Length <= 0) || (nodeID == null) || (nodeID.Length <= 0))
                throw new ArgumentException("Click_ViewMSWS");

            try
            {
                // Schema and view names go to the deployment call exactly as received.
                vsConn.ViewsFolderProvider.DeployIBMWebService(schemaName, nodeID);
            }
            catch
            {
                // Failures are logged with the same ErrorCodegenMSWS message as the other
                // web-service handler.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }
        }
        /// <summary>
        /// This method will launch the trigger wizard for the view
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemId"></param>
        public void Click_ViewNewTrigger(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            try
            {
                // The wizard receives the connection, view name and schema. Any exception it
                // throws is shown in a message box with its text.
                ExtensionUtil.createTrigger_WithWizard(vsConn, nodeID, schemaName);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("NewTrigger with Wizard : Error launching trigger wizard. - " + ex.Message);
            }
            return;                      
        }


        /// <summary>
        /// This method will sign up for the various features for the extension. Enables and Disables.
        /// </summary>        
        public override void SignUpFeatureList()
        {
            // The base setup runs first, so the nine Disable settings that follow override
            // whatever it sets for these view context-menu features.
            base.SignUpFeatureList();
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuIBMWebService, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuMicrosoftWebService, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuViewXaml, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuDataWebService, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuViewNewTrigger, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuOpenViewDefinition, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuViewDelete, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuViewClone, SupportEnum.Disable);
            base.ListOfFeatures.SetFeature(ModelFeature.ContextMenuOpenView, SupportEnum.Disable);
        }

        /// <summary>
        /// This method will launch the Data Web Services designer for the view.
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="schemaName"></param>
        /// <param name="hier"></param>
        /// <param name="itemID"></param>
        public void Click_ViewDWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
                string origConName;   
                // The name is resynced inside the try, so a null connection throws here and is
                // shown by the catch below.
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out origConName))
                {
                    vsConn.DataConn.ConnectionName = origConName;
                }
                // The web-service object is built for the connection and has the connection as its
                // parent.
                DataWebService webService = new DataWebService(vsConn.DataConn);
                webService.Parent = vsConn.DataConn;

                // Shares the counter with Click_ViewOpenDefn. If the default name loads as "Svc"
                // and the counter reaches 3, the service is called "Svc3".
                nViewNumber++;
                // Eight slots are allocated and six are filled. Slots 0 and 1 are explicitly null,
                // slots 6 and 7 stay null, and the designer reads the rest by position: service
                // name, node name, schema and view.
                object[] parms = new object[8];
                string xmlConnFile = null;
                string xmlConnPath = null;
                string vsConnXml = "";


                vsConnXml = vsConn.GetXml();

                string serviceName = CNLS.loadString("DEFAULT_WEBSVCE_NAME") + nViewNumber.ToString();

                parms[0] = xmlConnFile;
                parms[1] = xmlConnPath;
                parms[2] = serviceName;
                parms[3] = nodeName;
                parms[4] = schemaName;
                parms[5] = nodeID;

                // The path is the literal prefix joined to the node name and counter with no
                // separators. The designer runs in Clone mode with the service name as its title.
                IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC",
                    "Data Web Service Designer" + nodeName + nViewNumber, webService, vsConnXml, parms, serviceName,
                    IBMVSCodeGenerator.CodeGeneratorMode.Clone);
                designer.DataViewHierarchy = hier;

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Click_CreateDeployDWS : Error launching data web services designer. - " + ex.Message);
            }

            // This check runs after the launch attempt. A null connection or view name first fails
            // inside the try and is shown in a message box, and then this line throws
            // ArgumentException to the caller.
            if ((vsConn == null) || (nodeID == null) || (nodeID.Length <= 0))
                throw new ArgumentException("Click_Table_Add_As_Web_Service");

            return;
        }
        

    }
}
