using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data;
using EnvDTE;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Widgets.Xml;
using System.Text;
using System.Data;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class XmlSchema : MExtensionBase
    {
        string nameSpace = "encoding=" + Convert.ToChar(34) + "utf-16" + Convert.ToChar(34);
        string newns = "encoding=" + Convert.ToChar(34) + "utf-8" + Convert.ToChar(34);
        String TEMPDIR = "C:\\VSNETTEMPDIR";
        static String tempdir()
        {
            return System.IO.Path.GetTempPath();
        }

        #region General Functions

        #region Click XML Schema Functions --Events
        /// <summary>
        /// Opens an existing XML Schema definition in the Relational Schema Designer
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_OpenXSRDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string relationalSchemaName, xsrObjectId, xsrobjectid, Status;
            DataTable XSRTable;
            string xmldata, subTitle;
            string platFormName = "";
            XsrSchemaObject ibmCoreInst;

            string Remarks, Schemalocation, DcompFlag;
            int i;

            Status = (string)hier.GetObjectProperty(itemId, "Status");

            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xsrobjectid = (string)hier.GetObjectProperty(itemId, "SqlIdentifier");
                xmldata = GetxsrObjectId(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);

                XSRTable = null;

                try
                {
                    platFormName = vsConn.DataConn.DbPlatformName;
                    VSCommand cmd = vsConn.CreateCommand("Select Remarks,schemalocation,DECOMPOSITION from SYSCAT.XSROBJECTS where objectid =" + xsrobjectid);
                    XSRTable = cmd.GetDataTable();
                }

                catch
                {
                }

                xsrObjectId = xsrobjectid;
                subTitle = "";
                string[] data = { "//", vsConn.DataConn.ConnectionName, "/", vsConn.DbConnectionInst.Database, "/", nodeName, "/", vsConn.DefaultUserID, "/", xsrobjectid };
                subTitle = String.Concat(data);

                ibmCoreInst = new XsrSchemaObject();
                ibmCoreInst.Parent = (Core)vsConn.DataConn;

                Remarks = "";
                Schemalocation = "";
                DcompFlag = "False";

                if (XSRTable != null)
                {
                    for (i = 0; i < XSRTable.Rows.Count; i++)
                    {
                        if (XSRTable.Rows[i]["Remarks"] != DBNull.Value)
                        {
                            Remarks = Remarks + XSRTable.Rows[i]["Remarks"];
                        }

                        if (XSRTable.Rows[i]["schemalocation"] != DBNull.Value)
                        {
                            Schemalocation = XSRTable.Rows[i]["schemalocation"].ToString();
                        }

                        if (XSRTable.Rows[i]["DECOMPOSITION"] != DBNull.Value && XSRTable.Rows[i]["DECOMPOSITION"].ToString().ToUpper().Equals("Y"))
                        {
                            DcompFlag = "True";
                        }
                    }
                }

                ibmCoreInst.Comment = Remarks;
                ibmCoreInst.Name = nodeID;
                ibmCoreInst.SetSchemaName(relationalSchemaName);
                string subXML = "";

                subXML = vsConn.GetXml();

                try
                {
                    object[] param1 = { xmldata, vsConn, nodeID, relationalSchemaName, Remarks, "false", xsrObjectId, Schemalocation, DcompFlag };
                    xsrobjectid = "XML Schema " + nodeID;
                    IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("B555C92E-3889-4182-AFA3-C41821E8E356", subTitle, ibmCoreInst, subXML, param1, null, CodeGeneratorMode.ReadOnly);
                    designer.DataViewHierarchy = hier;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, CNLS.loadString("XSRError"));
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRM1"), CNLS.loadString("DATA_VIEW_ERROR"));
            }

        }
        /// <summary>
        /// UnRegisters an existing XML Schema definition
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_UnRegisterXSR(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string schemaname;
            String databaseName;
            VSCommand cmdInstance = null;
            string tableXSR;
            DialogResult dr;
            string dbPlatformName;

            schemaname = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");

            if (vsConn != null && schemaname != null && schemaname.Length != 0 && nodeID != null && nodeID.Length != 0)
            {
                String[] resourceMessageParameters = new String[] { schemaname.Trim() + "." + nodeID.Trim() };

                dr = MessageBox.Show(CNLS.loadString("DeleteWindowMessage", resourceMessageParameters), CNLS.loadString("Warning"), MessageBoxButtons.YesNo);

                if (dr == DialogResult.Yes)
                {
                    cmdInstance = null;

                    tableXSR = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                    databaseName = SQLIdentifierFormatter.FormatModelIdentifier(tableXSR) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                    dbPlatformName = vsConn.DataConn.DbPlatformName;
                    if (dbPlatformName.ToUpper() == "OS390" || dbPlatformName.ToUpper() == "AS400")
                    {
                        cmdInstance = ((VSProviderObject<IProcedure>)vsConn.ProceduresFolderProvider).GetDeriveResultSetRoutineCmd("SYSPROC", "XSR_REMOVE", "XSR_REMOVE");
                        cmdInstance.DbCommandInst.Parameters[0].Value = schemaName;
                        cmdInstance.DbCommandInst.Parameters[1].Value = nodeID;
                    }
                    else
                    {
                        cmdInstance = vsConn.CreateCommand("Drop XSROBJECT " + databaseName);
                    }

                    try
                    {
                        cmdInstance.ExecuteCommand();

                        hier.DropObjectNode(itemId);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show((ex.InnerException ?? ex).Message, "Error");
                    }
                }
            }
            else
            {
                throw new ArgumentException("Click_XMLSchemaDelete");
            }
        }
        /// <summary>
        /// Generates sample XML for an existing XML Schema defination
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_GenSample(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string relationalSchemaName, xsrobjectid;
            string Status;
            string xmldata;
            string tempFile = null;
            string xmlStatus = "";

            Status = (string)hier.GetObjectProperty(itemId, "Status");
            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xsrobjectid = (string)hier.GetObjectProperty(itemId, "SqlIdentifier");
                xmlStatus = (string)hier.GetObjectProperty(itemId, "Status");

                if (xmlStatus == null || xmlStatus.ToUpper().Equals("COMPLETE"))
                {
                    xmldata = GetxsrObjectId(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);
                    if (xmldata != null)
                    {
                        tempFile = IBMVSDesgnr.XML.DB2XSRControl.GenerateSampleXml(xmldata);
                        try
                        {
                            EnvDTE._DTE _DTE = VSServiceProvider.DteInst;
                            _DTE.ItemOperations.OpenFile(tempFile, "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    MessageBox.Show(CNLS.loadString("XSRGenXMLInCompleteSchemas"));
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
            }
        }
        /// <summary>
        ///Comapres  two XML Schemas
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_CompareXMLSchemas(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string relationalSchemaName;
            string Status;
            XmlCompare xc;
            DataTable XSRTable;
            string port;
            string sql;
            byte[] b = new byte[0];
            string platFormName = "";
            platFormName = vsConn.DataConn.DbPlatformName;
            if (platFormName.ToUpper() == "OS390")
            {
                MessageBox.Show("Compare XML schema is only supported in IBM DB2 (LUW).", "Compare XML Schema");
                return;
            }
            Status = (string)hier.GetObjectProperty(itemId, "Status");

            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xc = new XmlCompare();
                xc.OriginalXsrObjectName = relationalSchemaName + "." + nodeID;
                xc.OriginalName = nodeID;
                xc.OriginalSchemaName = relationalSchemaName;

                XSRTable = GetXSRTable(vsConn);
                xc.XsrTable = XSRTable;

                string xsridorig = "";
                DataTable dt = GetSchemaBinaryValue(relationalSchemaName, nodeID, vsConn, out xsridorig);

                if (dt != null && dt.Rows.Count > 0)
                {
                    b = dt.Rows[0][0] as byte[];
                    b.GetUpperBound(0);
                }
                else
                {
                    return;
                }

                try
                {
                    if (!Directory.Exists("C:\\temp"))
                    {
                        Directory.CreateDirectory("C:\\temp");
                    }
                }
                catch
                {
                }
                port = "C:\\temp\\" + nodeID + ".xsd";

                ASCIIEncoding encoding = new ASCIIEncoding();
                sql = Encoding.UTF8.GetString(b);
                XmlDocument doc = new XmlDocument();

                if (encoding.GetString(b).IndexOf("???") == 0) //test for old DB2 version
                {
                    sql = Encoding.UTF8.GetString(b, 3, b.Length - 3);
                }

                doc.LoadXml(sql);
                doc.Save(port);

                xc.vsConn = vsConn;
                xc.XdiffOrigFileName = port;
                xc.XdiffFileName = "";
                xc.ShowDialog();

                if (xc.XdiffFileName != null && xc.XdiffFileName.Length != 0)
                {
                    object value = xc.XdiffFileName;
                    EnvDTE._DTE _DTE1 = VSServiceProvider.DteInst;
                    object obj2 = null;
                    _DTE1.ExecuteCommand("View.WebBrowser", "");
                    _DTE1.Commands.Raise("{E8B06F44-6D01-11D2-AA7D-00C04F990343}", 207, ref value, ref obj2);
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
            }
        }



        // Inserts a xml schema in a file and opens it in Visual Studio
        private void insertCode()
        {
            String p = "C:\\XMLUtil.cs";
            CodeTemplate code = new CodeTemplate();  // CodeTemplate is a pre-created richtextbox that just holds the text

            // Lets open the file that is to be overwritten.
            StreamWriter breader;

            // For good measure, lets delete the utility file (if it already exists).
            try
            {
                System.IO.File.Delete(p);
            }
            catch
            {
                // nothing we can do here...error will be encountered later on
            }

            breader = new System.IO.StreamWriter(p);

            // Write text to file
            breader.Write(code.richTextBox1.Text);

            breader.Close();

            System.Windows.Forms.Application.DoEvents();

            // open the generated code file
            EnvDTE._DTE _DTE = VSServiceProvider.DteInst;
            _DTE.ItemOperations.OpenFile(p, "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");

        }

        // Copies one stream into another and closes both
        private void CopyStream(Stream source, Stream destination)
        {
            int bufferSize = 256;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = source.Read(buffer, 0, bufferSize);

            while (bytesRead > 0)
            {
                destination.Write(buffer, 0, bytesRead);
                bytesRead = source.Read(buffer, 0, bufferSize);
            }

            source.Close();
            destination.Close();
        }


        /// <summary>
        /// Generates  Web Method in Visual Studio Project
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_GenerateWebMethod(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn != null)
            {
                string Status = (string)hier.GetObjectProperty(itemId, "Status");
                if (Status == null || Status.ToUpper().Equals("COMPLETE"))
                {
                    try
                    {
                        //args will be relationalSchemaName ,xsrObjectName

                        string relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                        string xsrObjectName = "";

                        this.GetxsrObjectId(nodeID, nodeName, relationalSchemaName, vsConn, out xsrObjectName);

                        String args = relationalSchemaName + "^" + nodeID;

                        ((VSProviderObjectBase<IProcedure>)vsConn.ProceduresFolderProvider).DeployXSRWebService("SYSPROC", "XDBDECOMPXML", args, nodeID);
                    }
                    catch
                    {
                        // add message in output window
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
                    }
                }
                else
                {
                    MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
                }
            }
            else
            {
                throw new ArgumentException("Click_ProcMSWS");
            }
        }

        /// <summary>
        ///Clone XML Schema in the form of new schema
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_XSRClone(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string relationalSchemaName;
            string Status;
            XmlCompare xc;
            DataTable XSRTable;
            string port;
            byte[] b = new byte[0];
            Status = (string)hier.GetObjectProperty(itemId, "Status");

            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xc = new XmlCompare("");
                xc.OriginalXsrObjectName = relationalSchemaName + "." + nodeID;
                XSRTable = GetXSRTable(vsConn);
                xc.XsrTable = XSRTable;

                string xsridorig = "";
                DataTable dt = GetSchemaBinaryValue(relationalSchemaName, nodeID, vsConn, out xsridorig);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return;
                }
                b = dt.Rows[0][0] as byte[];
                b.GetUpperBound(0);

                Directory.CreateDirectory("C:\\temp");
                port = "C:\\temp\\" + nodeID + ".xsd";

                ASCIIEncoding encoding = new ASCIIEncoding();
                String sql = Encoding.UTF8.GetString(b);

                if (encoding.GetString(b).IndexOf("???") == 0) //test for old DB2 version
                {
                    sql = Encoding.UTF8.GetString(b, 3, b.Length - 3);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sql);
                doc.Save(port);

                xc.vsConn = vsConn;
                xc.XdiffOrigFileName = port;
                xc.XdiffFileName = "";
                xc.ShowDialog();

                if (xc.XdiffFileName != null && xc.XdiffFileName.Length != 0)
                {
                    object value = xc.XdiffFileName;
                    EnvDTE._DTE _DTE1 = VSServiceProvider.DteInst;
                    object obj2 = null;
                    _DTE1.ExecuteCommand("View.WebBrowser", "");
                    _DTE1.Commands.Raise("{E8B06F44-6D01-11D2-AA7D-00C04F990343}", 207, ref value, ref obj2);
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
            }
        }

        #endregion

        #region User Defined Function

        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private DataTable GetSchemaBinaryValue(string schemaName, string XsrObject, VSConnection vsConn, out string xsridorig)
        {
            string sql = "";
            DataTable shemaComponents;

            xsridorig = "";
            try
            {
                if (vsConn != null)
                {
                    string dbPlatform = vsConn.DataConn.DbPlatformName;
                    if (dbPlatform.ToUpper() == "OS390")
                    {
                        sql = "select XSROBJECTID from sysibm.xsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(XsrObject) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }
                    else if (dbPlatform.ToUpper() == "AS400")
                    {
                        sql = "select XSROBJECTID from QSYS2.xsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(XsrObject) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }
                    else
                    {
                        sql = "select XSROBJECTID from sysibm.sysxsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(XsrObject) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }

                    VSCommand cmd = vsConn.CreateCommand(sql, CommandType.Text);
                    DataTable dt = cmd.GetDataTable(VSTransactionOption.SupportedReadOnly);
                    xsridorig = dt.Rows[0][0].ToString();

                    if (dbPlatform.ToUpper() == "OS390")
                    {
                        sql = "SELECT SYSIBM.XSROBJECTCOMPONENTS.COMPONENT FROM  SYSIBM.XSROBJECTCOMPONENTS, SYSIBM.XSROBJECTHIERARCHIES, SYSIBM.XSROBJECTS WHERE" +
                                        "        SYSIBM.XSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                                    "                          SYSIBM.XSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.XSROBJECTS.XSROBJECTID AND" +
                                    "                          (SYSIBM.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.XSROBJECTS.STATUS = 'C') AND " +
                                    " SYSIBM.XSROBJECTS.XSROBJECTID =" + xsridorig;
                    }
                    else if (dbPlatform.ToUpper() == "AS400")
                    {
                        sql = "SELECT QSYS2.XSROBJECTCOMPONENTS.COMPONENT FROM  QSYS2.XSROBJECTCOMPONENTS, QSYS2.XSROBJECTHIERARCHIES, QSYS2.XSROBJECTS WHERE" +
                       "        QSYS2.XSROBJECTCOMPONENTS.XSRCOMPONENTID = QSYS2.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                       "                          QSYS2.XSROBJECTHIERARCHIES.XSROBJECTID = QSYS2.XSROBJECTS.XSROBJECTID AND" +
                       "                          (QSYS2.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (QSYS2.XSROBJECTS.STATUS = 'C') AND " + 
                       " QSYS2.XSROBJECTS.XSROBJECTID =" + xsridorig;
                    }
                    else
                    {
                        sql = "SELECT SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT FROM  SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE" +
                        "        SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                    "                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND" +
                    "                          (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S') and " +
                    " SYSIBM.SYSXSROBJECTS.XSROBJECTID =" + xsridorig;
                    }
                }
                else
                {
                    MessageBox.Show("Connection is null");
                    return null;
                }
                VSCommand cmd1 = vsConn.CreateCommand(sql, CommandType.Text);
                shemaComponents = cmd1.GetDataTable(VSTransactionOption.SupportedReadOnly);    // sid 112334
                return shemaComponents;
            }
            catch (Exception ex)
            {
                string errorMessage = "";
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }
                else
                {
                    errorMessage = ex.Message;
                }
                MessageBox.Show(errorMessage, CNLS.loadString("DATA_VIEW_ERROR"));
                return null;
            }
        }

        private DataTable GetXSRTable(VSConnection vsConn)
        {
            string platFormName = "";
            VSCommand cmdInstance = null;
            platFormName = vsConn.DataConn.DbPlatformName;
            string xsrSysTable = null;
            if (platFormName.ToUpper() == "AS400")
            {
                xsrSysTable = "SELECT QSYS2.XSROBJECTS.XSROBJECTID as XSRObjectId,QSYS2.XSROBJECTS.XSROBJECTNAME xsrobjectname, QSYS2.XSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, QSYS2.XSROBJECTCOMPONENTS.COMPONENT FROM" +
                            "            QSYS2.XSROBJECTCOMPONENTS, QSYS2.XSROBJECTHIERARCHIES, QSYS2.XSROBJECTS WHERE" +
                    "        QSYS2.XSROBJECTCOMPONENTS.XSRCOMPONENTID = QSYS2.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                    "                          QSYS2.XSROBJECTHIERARCHIES.XSROBJECTID = QSYS2.XSROBJECTS.XSROBJECTID AND" +
                    "                          (QSYS2.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (QSYS2.XSROBJECTS.STATUS = 'C')";
            }
            else
            {
                xsrSysTable = "SELECT SYSIBM.SYSXSROBJECTS.XSROBJECTID as XSRObjectId,SYSIBM.SYSXSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT FROM" +
                            "            SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE" +
                    "        SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                    "                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND" +
                    "                          (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S')";
            }
            cmdInstance = vsConn.CreateCommand(xsrSysTable, CommandType.Text);
            return cmdInstance.GetDataTable();
        }

        // Writes the XML schema document to the temporary directory and returns the file path.
        private string GetxsrObjectId(string XsrObject, string nodeName, string relationalSchemaName, VSConnection vsConn, out string retString)
        {
            byte[] c1 = new byte[0];
            DataTable schemaComponents = GetSchemaBinaryValue(relationalSchemaName, XsrObject, vsConn, out retString);
            string port = null;
            String sql;
            XmlDocument xdoc;
            System.Xml.Schema.XmlSchema schema;

            if (schemaComponents != null && schemaComponents.Rows.Count > 0)
            {
                c1 = schemaComponents.Rows[0][0] as byte[];
                c1.GetUpperBound(0);

                try
                {
                    if (!Directory.Exists(TEMPDIR))
                    {
                        Directory.CreateDirectory(TEMPDIR);
                    }
                }
                catch
                {
                }

                port = TEMPDIR + "\\" + XsrObject + ".xsd";
                FileInfo fi = new FileInfo(port);

                if (File.Exists(port))
                {
                    fi.IsReadOnly = false;
                }

                ASCIIEncoding encoding = new ASCIIEncoding();
                sql = Encoding.UTF8.GetString(c1);
                xdoc = new XmlDocument();

                if (encoding.GetString(c1).IndexOf("???") == 0) //test for old DB2 version
                {
                    sql = Encoding.UTF8.GetString(c1, 3, c1.Length - 3);
                }

                xdoc.LoadXml(sql);

                try
                {
                    //if target namespace is http://posample.org, the document is rewritten through UTF-16
                    if (xdoc.DocumentElement.SelectSingleNode("@targetNamespace").InnerText == "http://posample.org")
                    {
                        MemoryStream stream1 = new MemoryStream();
                        XmlTextWriter writer = new XmlTextWriter(stream1, System.Text.Encoding.Unicode);
                        xdoc.WriteContentTo(writer);
                        writer.Flush();
                        stream1.Flush();
                        stream1.Position = 0;
                        StreamReader sr = new StreamReader(stream1);
                        schema = System.Xml.Schema.XmlSchema.Read(sr, new ValidationEventHandler(Schema_Validate));
                        schema.Namespaces.Add("foo", "http://posample.org");
                        StringWriter w = new StringWriter();
                        schema.Write(w);
                        sql = w.ToString();
                        XmlDocument converted = new XmlDocument();
                        sql = sql.Replace(nameSpace, newns);
                        converted.LoadXml(sql);
                        xdoc.LoadXml(converted.InnerXml);
                    }
                }
                catch
                {
                }

                xdoc.Save(port);
                using (XmlTextReader reader = new XmlTextReader(port))
                {
                    schema = System.Xml.Schema.XmlSchema.Read(reader, null);
                }

                if (schema.Includes.Count > 0)
                {
                    escape(retString, vsConn);
                }
            }
            return port;
        }

        private void Schema_Validate(Object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
        /// <summary>
        /// Saves the schema documents included by a registered XML schema to the temporary directory
        /// </summary>
        /// <param name="zost">XML schema object identifier</param>
        /// <param name="vsConn">VSConnection</param>
        private void escape(String zost, VSConnection vsConn)
        {
            DataTable shemaComponents;
            string query = "";
            string port = "";
            string schemaLocation;
            string id;
            byte[] b;
            int param;
            string dbPlatform = vsConn.DataConn.DbPlatformName;

            if (dbPlatform.ToUpper() == "OS390" || dbPlatform.ToUpper() == "AS400")
            {
                return;
            }

            query = "SELECT   XSROBJECTID, OBJECTINFO FROM SYSIBM.SYSXSROBJECTS WHERE (XSROBJECTID =" + zost + ")";
            VSCommand cmdInstance = vsConn.CreateCommand(query);
            shemaComponents = cmdInstance.GetDataTable();
            string objectInfo = shemaComponents.Rows[0][1] as string;
            if (objectInfo == null || objectInfo.Length == 0)
            {
                return;
            }

            b = new byte[0];
            XmlDocument infoDoc = new XmlDocument();
            infoDoc.LoadXml(objectInfo);
            param = 0;

            while (param < infoDoc.SelectNodes("//schemaLocation").Count)
            {
                if (infoDoc.SelectNodes("//schemaLocation")[param].ParentNode.SelectSingleNode("@docID") != null)
                {
                    schemaLocation = infoDoc.SelectNodes("//schemaLocation")[param].InnerText;
                    id = infoDoc.SelectNodes("//schemaLocation")[param].ParentNode.SelectSingleNode("@docID").InnerText;
                    if (schemaLocation.Length > 0)
                    {
                        cmdInstance = vsConn.CreateCommand("SELECT  COMPONENT FROM  SYSIBM.SYSXSROBJECTCOMPONENTS  WHERE  (XSRCOMPONENTID = " + id + ")");
                        shemaComponents = cmdInstance.GetDataTable();
                        b = shemaComponents.Rows[0][0] as byte[];
                        escape(out port, b, schemaLocation);
                        if (port.Length > 0)
                        {
                            FileInfo fi = new FileInfo(port);
                            fi.IsReadOnly = true;
                        }
                    }
                }
                param = param + 1;
            }
        }

        // Saves the binary schema document to a file in the temporary directory; the file path is returned in port.
        private XmlDocument escape(out string port, byte[] instanceObject, string filename)
        {
            string tempString = "<?xml version=" + Convert.ToChar(34) + "1.0" + Convert.ToChar(34) + " encoding=" + Convert.ToChar(34) + "utf-8" + Convert.ToChar(34) + " ?>";

            XmlDocument doc = new XmlDocument();

            port = "";
            try
            {
                string sql;
                instanceObject.GetUpperBound(0);
                ASCIIEncoding encoding = new ASCIIEncoding();
                sql = Encoding.UTF8.GetString(instanceObject);

                if (encoding.GetString(instanceObject).Substring(0, 3) == "???") //test for old DB2 version
                {
                    sql = Encoding.UTF8.GetString(instanceObject, 3, instanceObject.Length - 3);
                }

                doc.PreserveWhitespace = true;

                if (sql.IndexOf("<?xml version=") == -1)
                {
                    sql = tempString + sql;
                }
                doc.LoadXml(sql);
                string baseDir = Path.GetFullPath(TEMPDIR).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fileName = Path.GetFullPath(Path.Combine(baseDir, filename));
                if (!fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return doc;
                }
                try
                {
                    FileInfo fi = new FileInfo(fileName);
                    fi.IsReadOnly = false;
                    File.Delete(fileName);
                }
                catch
                { }
                doc.Save(fileName);
                port = fileName;
                return doc;
            }
            catch
            {
            }
            return doc;

        }

        /// <summary>
        /// Opens the document of an existing XML Schema definition in Visual Studio
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        /// <param name="nodeID">Node Identifier</param>
        /// <param name="nodeName">Node Name</param>
        /// <param name="uiHier">UIHierarchyItem</param>
        /// <param name="schemaName">Schema Name</param>
        /// <param name="hier">DataViewHierarchyAccessor</param>
        /// <param name="itemId">Item Id</param>
        public void Click_ViewXMLSchema(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string relationalSchemaName, xsrobjectid;
            string Status;
            EnvDTE._DTE _DTE;
            string zost = null;

            Status = (string)hier.GetObjectProperty(itemId, "Status");
            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xsrobjectid = (string)hier.GetObjectProperty(itemId, "SqlIdentifier");

                zost = GetxsrObjectId(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);

                try
                {
                    if (zost != null)
                    {
                        FileInfo fi = new FileInfo(zost);
                        if (System.IO.File.Exists(zost))
                        {
                            fi.IsReadOnly = true;
                        }

                        _DTE = VSServiceProvider.DteInst;
                        _DTE.ItemOperations.OpenFile(zost, "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
                    }
                }
                catch
                {
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
            }
        }
        #endregion

        /// <summary>
        /// SignUpFeatures to the extension manager
        /// </summary>

        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            ListOfFeatures.SetFeature(ModelFeature.ViewXML, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.GenerateWebOperation, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.DevCenXSRGenerateSampleXml, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.ViewXML, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.CompareXSRs, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.CloneXSR, SupportEnum.Full);
            ListOfFeatures.SetFeature(ModelFeature.CheckStatus, SupportEnum.Full);
        }

        #endregion
    }
}
