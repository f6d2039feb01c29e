/*
 * Handles data web service commands from the Visual Studio data view for a database connection:
 * deploying a table service, storing which connection is enabled for data web services, launching
 * a designer to create a service, and listing existing services under the web services node. The
 * enabled connection is kept in one tools setting, "WSEnabledConn", which getEnableInfo reads and
 * setEnableInfo overwrites, and Click_EnableDb uses both to prefill and then save its dialog.
 * Enumeration runs EnumerateDWS first, which queries the service catalog table and fills each
 * row's location fields from its stored binary definition. EnumerateWORF then appends services
 * cached in the model and wraps the combined table in a reader. A static counter gives each
 * designer launch a distinct default name and title.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;


using Microsoft.Win32;

using EnvDTE;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;

using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;

using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;

using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.db2vcxml;

#region WebServices
using Microsoft.VisualStudio.Data.AdoDotNet;

using IBM.Data.DB2;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Menu handlers and the web services node enumerator for a connection; SignUpFeatureList adds
    /// to the features that MExtension registers.
    /// </summary>
    public class WebServices : MExtension
    {

        public WebServices()
        {
        }

        #region CLR stored procedures menu selection.....

        public void Click_NewCLRWS(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
        }
        #endregion



        #region Table menu selection.....

        /// <summary>
        /// Shared by every instance and never reset; each Click_CreateDeployDWS call increments it
        /// before use, so the first launch gets suffix 1 and the title "Data Web Service
        /// Designer1".
        /// </summary>
        static int suffix = 0;

        /// <summary>
        /// Generation of IBM-WSTable web service
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="itemId"></param>
        public void Click_NewDB2WS(VSConnection vsConn, string nodeID, string nodeName,
                IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            // A null connection or a null or empty nodeID throws before anything is deployed.
            if (vsConn == null || nodeID == null || nodeID.Length == 0)
                throw new ArgumentException("Click_TableIBMWS");

            try
            {
                // The table name passed is the literal "department" under the connection's current
                // schema; nodeID and nodeName are used only by the check above.
                vsConn.TablesFolderProvider.DeployIBMWebService(vsConn.CurrentSchema, "department");
            }
            catch
            {
                // Any exception is swallowed and only a localized message goes to the output
                // window, so the exception's own text is not shown.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }
        }
        #endregion



        #region Enable database for Data-WebServices
        /// <summary>
        /// Returns true only when the setting exists, DB2ConnUtil.IsUsable accepts the stored
        /// string, and the factory returns a connection; in every other case enabledConn is null or
        /// the result is false.
        /// </summary>
        public static bool getEnableInfo(out VSConnection enabledConn)
        {
            bool result = false;
            enabledConn = null;

            try
            {
                string sConnStr = null;

                /** "WSEnabledConn" tools settings record, should
                *      always contain only one connection at a given time.
                */
                if (VSCache.Model.getToolsSetting("WSEnabledConn", out sConnStr) && DB2ConnUtil.IsUsable(sConnStr))
                {
                    { /// create ws connection
                        VSProviderFactory factoryInst = new VSProviderFactory();
                        // The connection is created with the "IBM.Data.DB2" invariant name,
                        // whatever provider the stored string came from.
                        enabledConn = factoryInst.CreateConnection(sConnStr, "IBM.Data.DB2");
                    }

                    result = (enabledConn != null);
                }
            }
            catch (Exception e)
            { /** VSConnectionException' is not thrown if connection
               *      is not available - rather sets enabledConn to null. */
                Debug.Assert(false, e.Message);
                // Debug.Assert(false) pops up only in debug builds; in a release build the failure
                // just yields false.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns true once the setting is saved. Callers here ignore the return value.
        /// </summary>
        public static bool setEnableInfo(string connStr)
        {
            // The single setting is overwritten, so saving a new connection replaces the
            // previously enabled one; an exception leaves the result false.
            bool result = false;
            try
            {
                /// only one connection setting is stored at a time
                VSCache.Model.setToolsSetting("WSEnabledConn", connStr);
                result = true;
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        ///		Enable/Disable Data Web Services on the database
        /// </summary>
        /// <param name="vsConn"></param>
        /// <param name="nodeID"></param>
        /// <param name="nodeName"></param>
        /// <param name="uiHier"></param>
        /// <param name="itemId"></param>
        public void Click_EnableDb(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            // Same argument check as Click_NewDB2WS; vsConn is not used after it.
            if (vsConn == null || nodeID == null || nodeID.Length == 0)
                throw new ArgumentException("Click_TableIBMWS");

            VSConnection enabledConn;
            EnableWSDialog form;
            DialogResult formResult;

            enabledConn = null;
            // The dialog starts empty and gets fields only when a usable enabled connection is
            // already stored.
            form = new EnableWSDialog();

            /**  If DWS include are already Enabled on some db
             *      update current Enable Data Web Services Dialog */
            if (getEnableInfo(out enabledConn) == true)
            {
                // Prefills from the stored enabled connection, which can be a different database
                // than the node that was clicked.
                form.ServerName = enabledConn.DataConn.ServerName;
                form.Database = enabledConn.DataConn.DatabaseAliasName;
                form.UserName = enabledConn.DataConn.UserName;
                form.Password = enabledConn.DataConn.Password;
            }

            {
                formResult = form.ShowDialog();
            }

            /** If user hits OK, save settings */
            if (formResult == DialogResult.OK)
            {
                // Only OK saves; Cancel or closing the dialog leaves the stored connection
                // unchanged.
                setEnableInfo(form.ConnectionString);
            }
        }
        #endregion  // End Enable Data WebServices

        #region Create and Deploy Web service

        public void Click_CreateDeployDWS(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            // There is no argument check here; a null vsConn throws on its first use and is
            // reported by the message box below.
            try
            {
                string ConnCacheName = vsConn.DataConn.ConnectionName;
                // When FixConnNameInVSCache returns true, the name it supplies replaces the
                // connection's name before the designer is built; otherwise the name stays as it
                // was.
                if (VSServiceProvider.FixConnNameInVSCache(
                    vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out ConnCacheName))
                {
                    vsConn.DataConn.ConnectionName = ConnCacheName;
                }

                // The web service object is built over the connection and also has it as its
                // Parent.
                Core webService = new DataWebService(vsConn.DataConn);

                webService.Parent = vsConn.DataConn;

                // Incremented before the names below are built, so names start at 1, not 0.
                suffix++;

                string Comments = null;
                string LocProp = null;
                string connXml = "";
                connXml = vsConn.GetXml();
                // Localized prefix plus the counter, e.g. a third launch appends "3" to the
                // prefix.
                string DefaultWsdlName = CNLS.loadString("DEFAULT_WEBSVCE_NAME") + suffix.ToString();
                // Positional designer arguments: comments, location property, the default WSDL
                // name, then five nulls described inline.
                object[] designerArgs = { Comments, LocProp,/*Ws enabled*/ DefaultWsdlName, 
                        null /*Invariant name mutated by designer in its settings (keep empty)*/, null /* data related to property sets in 36x*/,
                        null /*original domain connection name*/, null /* toollib datasourceprovider*/,  null /* DataConn proj prop*/  };


                // The GUID selects the designer; the hierarchy is attached after launch so the
                // designer can reach the data view.
                IBMVSDesigner exDesigner = IBMVSDesignerManager.LaunchDesigner("18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC",
                    "Data Web Service Designer" + suffix, webService, connXml, designerArgs, DefaultWsdlName, CodeGeneratorMode.ClassicFramework);
                exDesigner.DataViewHierarchy = hier;

               
            }
            catch (Exception e)
            {
                // Any failure, including a null connection, is shown in a message box with the
                // exception text.
                MessageBox.Show("Click_CreateDeployDWS : Error launching data web services designer. - " + e.Message);
            }
        }
        #endregion
        public override void SignUpFeatureList()
        {
            // The base features are registered first; the three below are then set to NA.
            base.SignUpFeatureList();

            #region CLR stored procedures
            ListOfFeatures.SetFeature(ModelFeature.NewCLRWS, SupportEnum.NA);
            #endregion
            #region Table 

            ListOfFeatures.SetFeature(ModelFeature.NewDB2WS, SupportEnum.NA);
            #endregion
            #region EnableDWS
            ListOfFeatures.SetFeature(ModelFeature.EnableDB, SupportEnum.NA);
            #endregion
        }


        /// <summary>
        /// Builds the table whose columns define the combined listing; every row comes from the
        /// catalog query.
        /// </summary>
        public DataTable EnumerateDWS(
           string typeNameFromHier, VSConnection vsConnection, string typeName, string sort)
        {

            VSCommand vsCommand = null;
            DataTable resultDt = null;
            Byte[] data = null;
            int j;

            // Only the connection is checked; the other parameters are not used here.
            if (vsConnection == null)
            {
                throw new ArgumentException("WebServices Enumerate");
            }

            #region Get list of WebServices into a DataReader object
            {
                string sqlString = "";
                // SVCNAME is repeated under Wsdllocation, Endpoint and depsrvr only to create
                // those columns; each row's values are overwritten from its binary definition
                // below. SVCINFO holds that binary.
                sqlString = "Select ID as Id,SVCNAME as Name,ISDEPLOYED as Deployed,SVCNAME as Wsdllocation,SVCNAME as Endpoint,SVCNAME as depsrvr,SVCINFO from SYSWS.DTWSPRJ95";
                vsCommand = vsConnection.CreateCommand(sqlString, CommandType.Text);

                resultDt = new DataTable();

                // A failed query is reported and leaves an empty table with the query's columns, so
                // enumeration still goes on to the cached services.
                try
                {
                    VSDataReader vsDataReader = vsCommand.ExecuteReader();
                    resultDt.Load(vsDataReader.DbDataReaderInst);
                }
                catch (Exception e)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(e.Message);
                    // These fallback columns carry no type, so they default to string.
                    foreach (string column in new[] { "Id", "Name", "Deployed", "Wsdllocation", "Endpoint", "depsrvr", "SVCINFO" })
                        resultDt.Columns.Add(column);
                }
            }

            #endregion


            data = null;

            // On an empty or failed query the loop is skipped and the table is returned with no
            // rows.
            if (resultDt != null && resultDt.Rows.Count > 0)
            {
                #region Manipulate data from database with binary from files and make them into a DataReader object
                // Each SVCINFO blob goes through a file of its own in the temporary folder because
                // DWSUtility.ReadBinary reads from a file. The file is deleted first, since
                // FileMode.CreateNew throws if it already exists. A failed delete is ignored, and
                // the create then fails.
                for (j = 0; j < resultDt.Rows.Count; j++)
                {
                    // "Svcinfo" finds the SVCINFO column because DataTable column lookup falls
                    // back to a case-insensitive match.
                    data = resultDt.Rows[j]["Svcinfo"] as Byte[];
                    // A random name in the temporary folder gives each row its own file.
                    string binaryFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    try
                    {
                        File.Delete(binaryFile);
                    }
                    catch { }

                    using (FileStream fi = new FileStream(binaryFile, FileMode.CreateNew))
                    {
                        BinaryWriter writer = new BinaryWriter(fi);
                        writer.Write(data);
                        writer.Close();
                    }

                    #region ReadBinary
                    {
                        DataSet serviceDefinition = new DataSet();
                        serviceDefinition = DWSUtility.ReadBinary(binaryFile);


                        try
                        {
                            // The second table of the definition holds the values; in its first
                            // row, item 1 is the WSDL location, item 2 the endpoint and item 3 the
                            // server, copied into the matching columns.
                            resultDt.Rows[j]["Wsdllocation"] = serviceDefinition.Tables[1].Rows[0].ItemArray[1];
                            resultDt.Rows[j]["Endpoint"] = serviceDefinition.Tables[1].Rows[0].ItemArray[2];
                            resultDt.Rows[j]["Depsrvr"] = serviceDefinition.Tables[1].Rows[0].ItemArray[3];
                            // Accepting changes marks the edited rows unchanged, so consumers see
                            // the filled values as the row's original state.
                            resultDt.AcceptChanges();
                        }
                        catch (Exception e)
                        {
                            VSServiceProvider.OutputManagerInst.AddMessage(e.Message);
                            // A definition without a second table, a first row or four items is
                            // logged and then rethrown, which ends the whole enumeration with no
                            // partial result.
                            throw new EnumerateException("", e);

                        }

                    }
                    #endregion
                }
                #endregion
            }

            // The localized message has "%1" replaced by the localized item name before it goes to
            // the output window.
            string message = CNLS.loadString("TaskRetrievedFromDatabase");
            message = message.Replace("%1", CNLS.loadString("WEBSERVICES_ITEM"));
            VSServiceProvider.OutputManagerInst.AddMessage(message);

            return resultDt;
        }


        /// <summary>
        /// Enumerate over .worf file and return DataReader object of all ws items under
        /// the web service node.
        /// </summary>
        /// <param name="combinedDt"></param>
        /// <param name="typeNameFromHier"></param>
        /// <param name="vsConnection"></param>
        /// <param name="typeName"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public DataReader EnumerateWORF(
           DataTable combinedDt, string typeNameFromHier, VSConnection vsConnection, string typeName, string sort)
        {
            DataRow rowDT;
            DataReader returnDataReader = null;
            DataTable resultDt = null;

            int j;
            string returnXML;

            #region Get the list of webservices created by WService designer from Worf
            try
            {

                #region ProcessWSX1099
                // The master model cache returns the web services known for this connection as an
                // XML string.
                VSCache.Model cacheInst = VSCache.Model.createMaster();

                returnXML = cacheInst.GetVSServerObjects(new VSWebService(vsConnection));

                resultDt = new DataTable("WebServices");
                DataColumnCollection columnCollecDt = resultDt.Columns;

                // Name plus two columns named by localized strings; the same strings are used as
                // the XML attribute names below, so the cached XML must use attributes that match
                // that localized text.
                columnCollecDt.Add(new DataColumn("Name", typeof(System.String)));
                columnCollecDt.Add(new DataColumn(CNLS.loadString("WEB_SERVICES_END_PT"), typeof(System.String)));
                columnCollecDt.Add(new DataColumn(CNLS.loadString("WEB_SERVICES_WSDL_LOCN"), typeof(System.String)));

                System.Xml.XmlDocument docXml = new System.Xml.XmlDocument();


                #region  if (VSWorf.loadDocInMem(returnXML, out docXml))
                if (VSWorf.loadDocInMem(returnXML, out docXml))
                {
                    // Each child of the root element becomes one row; an element missing any of
                    // the three attributes throws inside the try and is skipped without a message.
                    foreach (System.Xml.XmlNode element in docXml.DocumentElement.ChildNodes)
                    {
                        try
                        {
                            rowDT = resultDt.NewRow();
                            rowDT["Name"] = element.Attributes["name"].Value;
                            rowDT[CNLS.loadString("WEB_SERVICES_END_PT")] = element.Attributes[CNLS.loadString("WEB_SERVICES_END_PT")].Value;
                            rowDT[CNLS.loadString("WEB_SERVICES_WSDL_LOCN")] = element.Attributes[CNLS.loadString("WEB_SERVICES_WSDL_LOCN")].Value;
                            resultDt.Rows.Add(rowDT);

                            rowDT.AcceptChanges();
                        }
                        catch { }
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception e)
            {
                // Any failure while reading the cache, including a failed load of the master
                // model, becomes a VSConnectionException whose message holds the exception text.
                throw new VSConnectionException("Could not initialize connection name" + e);
            }
            #endregion



            #region Manipulate every Webservice Row to produce a combined DataTable object

            // Combined columns follow the query's order (Id, Name, Deployed, Wsdllocation,
            // Endpoint, depsrvr); for a cached row named "A", Name gets "A", Wsdllocation gets the
            // WSDL location column and Endpoint gets the end point column, while Id, Deployed and
            // depsrvr are empty and SVCINFO is left unset.
            DataRow row = combinedDt.NewRow();

            for (j = 0; j < resultDt.Rows.Count; j++)
            {
                row[0] = "";
                row[1] = resultDt.Rows[j][0];
                row[2] = "";
                row[3] = resultDt.Rows[j][2];
                row[4] = resultDt.Rows[j][1];
                row[5] = "";
                combinedDt.Rows.Add(row);
                // A new row is needed after each add, because adding the same DataRow to a table
                // twice throws.
                row = combinedDt.NewRow();
            }

            // The reader wraps the combined table, so database rows come first and cached services
            // follow.
            returnDataReader = new AdoDotNetDataTableReader(combinedDt);

            if (returnDataReader == null)
            {
                throw new VSConnectionException("Could not initialize connection name");
            }


            #endregion

            return returnDataReader;
        }
        #region Enumeration
        /// <summary>
        /// The node's override that produces the web services listing; the type and sort parameters
        /// are passed on but not used by either step.
        /// </summary>
        public override DataReader Enumerate(
            string typeNameFromHier, VSConnection vsConnection, string typeName, string sort)
        {
            DataReader returnDataReader = null;

            #region Data web services under web services node - enumeration

            // Order matters: the database rows supply the combined table's schema, and
            // EnumerateWORF then appends cached services to it. If the query fails, the table
            // comes back empty with the query's columns.
            DataTable combinedDt = EnumerateDWS(
                typeNameFromHier, vsConnection, typeName, sort);


            // The reader returned covers database and cached services in one list.
            returnDataReader = EnumerateWORF(combinedDt, typeNameFromHier, vsConnection, typeName, sort);


            #endregion


            return returnDataReader;

        }
        #endregion
    }
}
#endregion // WebServices
