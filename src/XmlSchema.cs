/*
 * Handles the context-menu actions for registered XML schema objects in a Visual Studio data
 * connection tree: opening a schema in a read-only designer, dropping it, generating sample XML,
 * comparing or cloning it, generating a web method, and viewing its document. Most actions first
 * read the node's Status property and go on only when it is missing or COMPLETE. They fetch the
 * schema's primary document as bytes from the platform-specific schema catalog through
 * GetSchemaBinaryValue, decode it, and write it as an .xsd file. WriteSchemaFile writes under
 * TEMPDIR and, through SaveIncludedSchemas and SaveSchemaDocument, also writes any included
 * documents; compare and clone write to their own folder instead. Catalog queries change with
 * DbPlatformName, and OS390 and AS400 each get their own tables or a stored procedure.
 */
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
    /// <summary>
    /// Model extension for XML schema nodes; each public Click_ method receives the same node
    /// context (connection, node id and name, hierarchy accessor, item id) and reads further node
    /// properties through hier.GetObjectProperty.
    /// </summary>
    public class XmlSchema : MExtensionBase
    {
        /// <summary>
        /// Convert.ToChar(34) is the double quote, so these hold the literal text encoding="utf-16"
        /// and encoding="utf-8". WriteSchemaFile swaps one for the other in serialized schema text.
        /// </summary>
        string utf16Declaration = "encoding=" + Convert.ToChar(34) + "utf-16" + Convert.ToChar(34);
        string utf8Declaration = "encoding=" + Convert.ToChar(34) + "utf-8" + Convert.ToChar(34);
        /// <summary>
        /// Folder that WriteSchemaFile and SaveSchemaDocument write .xsd files into.
        /// SaveSchemaDocument refuses any target path that resolves outside it.
        /// </summary>
        String TEMPDIR = "C:\\VSNETTEMPDIR";
        /// <summary>
        /// Returns the current user's temporary folder as given by Path.GetTempPath.
        /// </summary>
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

            // A null Status is treated like COMPLETE, so nodes without that property can still be
            // opened.
            Status = (string)hier.GetObjectProperty(itemId, "Status");

            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xsrobjectid = (string)hier.GetObjectProperty(itemId, "SqlIdentifier");
                // The out argument replaces the SqlIdentifier value read just above with the
                // XSROBJECTID found by the catalog lookup; if that lookup fails, it comes back as
                // an empty string.
                xmldata = WriteSchemaFile(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);

                XSRTable = null;

                try
                {
                    platFormName = vsConn.DataConn.DbPlatformName;
                    // Fetches remarks, schema location and decomposition flag for the object id.
                    // Any failure is swallowed and leaves XSRTable null, so the defaults set below
                    // are used.
                    VSCommand cmd = vsConn.CreateCommand("Select Remarks,schemalocation,DECOMPOSITION from SYSCAT.XSROBJECTS where objectid =" + xsrobjectid);
                    XSRTable = cmd.GetDataTable();
                }

                catch
                {
                }

                xsrObjectId = xsrobjectid;
                subTitle = "";
                // Builds the designer subtitle, e.g. connection "Conn1", database "SAMPLE", node
                // "PO", user "ADMIN", id "42" gives "//Conn1/SAMPLE/PO/ADMIN/42".
                string[] data = { "//", vsConn.DataConn.ConnectionName, "/", vsConn.DbConnectionInst.Database, "/", nodeName, "/", vsConn.DefaultUserID, "/", xsrobjectid };
                subTitle = String.Concat(data);

                ibmCoreInst = new XsrSchemaObject();
                ibmCoreInst.Parent = vsConn.DataConn;

                Remarks = "";
                Schemalocation = "";
                DcompFlag = "False";

                // Merges all returned rows. Remarks from every row are appended, the schema
                // location of the last non-null row wins, and DcompFlag becomes "True" if any row
                // has DECOMPOSITION = Y, case-insensitively.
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
                // The XsrSchemaObject carries comment, name and relational schema into the
                // designer as its core object; its parent is the connection set above.
                ibmCoreInst.SetSchemaName(relationalSchemaName);
                string subXML = "";

                // The connection's XML description goes to the designer alongside the object.
                subXML = vsConn.GetXml();

                try
                {
                    // Positional argument array handed to the designer. The order (schema file
                    // path, connection, name, schema, remarks, "false", id, location,
                    // decomposition flag) must match what the designer reads; the flags are passed
                    // as strings.
                    object[] param1 = { xmldata, vsConn, nodeID, relationalSchemaName, Remarks, "false", xsrObjectId, Schemalocation, DcompFlag };
                    xsrobjectid = "XML Schema " + nodeID;
                    // Launches the designer identified by this GUID in read-only code-generation
                    // mode. The returned designer is given the hierarchy accessor so it can work
                    // with the data view tree.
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
                // Reached when Status is present and is anything other than COMPLETE.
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
            String xsrObjectName;
            VSCommand cmdInstance = null;
            string tableXSR;
            DialogResult answer;
            string dbPlatformName;

            // The relational schema comes from the node, while the schemaName argument is used
            // only in the OS390/AS400 branch below.
            schemaname = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");

            // Requires a connection, a non-empty relational schema and a non-empty node id;
            // otherwise an ArgumentException is thrown with no prompt shown.
            if (vsConn != null && schemaname != null && schemaname.Length != 0 && nodeID != null && nodeID.Length != 0)
            {
                // The confirmation text gets one parameter in SCHEMA.NAME form, e.g. " ADMIN " and
                // "PO" become "ADMIN.PO".
                String[] resourceMessageParameters = new String[] { schemaname.Trim() + "." + nodeID.Trim() };

                answer = MessageBox.Show(CNLS.loadString("DeleteWindowMessage", resourceMessageParameters), CNLS.loadString("Warning"), MessageBoxButtons.YesNo);

                if (answer == DialogResult.Yes)
                {
                    cmdInstance = null;

                    tableXSR = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                    // Each part is passed through FormatModelIdentifier before being joined with a
                    // dot into the DROP target name.
                    xsrObjectName = SQLIdentifierFormatter.FormatModelIdentifier(tableXSR) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                    dbPlatformName = vsConn.DataConn.DbPlatformName;
                    // On OS390 and AS400 removal goes through the SYSPROC.XSR_REMOVE routine,
                    // whose first two parameters are filled positionally with the schemaName
                    // argument and the node id. Other platforms use a DROP XSROBJECT statement.
                    if (dbPlatformName.ToUpper() == "OS390" || dbPlatformName.ToUpper() == "AS400")
                    {
                        cmdInstance = ((VSProviderObject<IProcedure>)vsConn.ProceduresFolderProvider).GetDeriveResultSetRoutineCmd("SYSPROC", "XSR_REMOVE", "XSR_REMOVE");
                        cmdInstance.DbCommandInst.Parameters[0].Value = schemaName;
                        cmdInstance.DbCommandInst.Parameters[1].Value = nodeID;
                    }
                    else
                    {
                        cmdInstance = vsConn.CreateCommand("Drop XSROBJECT " + xsrObjectName);
                    }

                    try
                    {
                        cmdInstance.ExecuteCommand();

                        // The tree node is removed only after the command runs without throwing,
                        // so a failed drop leaves the node in place.
                        hier.DropObjectNode(itemId);
                    }
                    catch (Exception ex)
                    {
                        // The inner exception's message is preferred, since provider errors may
                        // arrive wrapped.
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
                    // WriteSchemaFile returns null when no component rows were found or the lookup
                    // failed; in that case nothing is generated.
                    xmldata = WriteSchemaFile(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);
                    if (xmldata != null)
                    {
                        // GenerateSampleXml takes the written .xsd path and returns the path of
                        // the generated sample file, which is then opened in any suitable editor
                        // view.
                        tempFile = IBMVSDesgnr.XML.DB2XSRControl.GenerateSampleXml(xmldata);
                        try
                        {
                            EnvDTE._DTE dte = VSServiceProvider.DteInst;
                            // Failures while opening the file are ignored.
                            dte.ItemOperations.OpenFile(tempFile, EnvDTE.Constants.vsViewKindAny);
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
            string originalFile;
            string schemaText;
            byte[] schemaBytes = new byte[0];
            string platFormName = "";
            // OS390 connections are rejected before anything is read. AS400 and other platforms go
            // on to the status check.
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
                // The compare dialog gets the source object as SCHEMA.NAME plus its separate
                // parts.
                xc.OriginalXsrObjectName = relationalSchemaName + "." + nodeID;
                xc.OriginalName = nodeID;
                xc.OriginalSchemaName = relationalSchemaName;

                // Gives the dialog every completed schema in the catalog, with id, name, schema
                // and component columns, so another one can be chosen to compare against.
                XSRTable = GetXSRTable(vsConn);
                xc.XsrTable = XSRTable;

                string xsrObjectId = "";
                // An empty or null result, which includes a failed lookup already reported by
                // GetSchemaBinaryValue, ends the action without opening the dialog.
                DataTable dt = GetSchemaBinaryValue(relationalSchemaName, nodeID, vsConn, out xsrObjectId);

                if (dt != null && dt.Rows.Count > 0)
                {
                    schemaBytes = dt.Rows[0][0] as byte[];
                    schemaBytes.GetUpperBound(0);
                }
                else
                {
                    return;
                }

                try
                {
                    // Errors creating the folder are ignored; the Save below then throws if the
                    // folder is still missing.
                    if (!Directory.Exists("C:\\temp"))
                    {
                        Directory.CreateDirectory("C:\\temp");
                    }
                }
                catch
                {
                }
                // The file is named after the node id, so comparing the same name again overwrites
                // the earlier file.
                originalFile = "C:\\temp\\" + nodeID + ".xsd";

                ASCIIEncoding encoding = new ASCIIEncoding();
                // The bytes are decoded as UTF-8. ASCIIEncoding turns every byte above 127 into
                // '?', so when the first three bytes all fall outside ASCII the test below is true
                // and those three bytes are skipped before decoding.
                schemaText = Encoding.UTF8.GetString(schemaBytes);
                XmlDocument doc = new XmlDocument();

                if (encoding.GetString(schemaBytes).IndexOf("???") == 0) //test for old DB2 version
                {
                    schemaText = Encoding.UTF8.GetString(schemaBytes, 3, schemaBytes.Length - 3);
                }

                // LoadXml throws on malformed text, and the exception is not caught here, so it
                // reaches the caller.
                doc.LoadXml(schemaText);
                doc.Save(originalFile);

                xc.vsConn = vsConn;
                xc.XdiffOrigFileName = originalFile;
                xc.XdiffFileName = "";
                // Modal dialog. It is expected to set XdiffFileName when it produces a comparison
                // result; it stays empty when nothing is produced.
                xc.ShowDialog();

                // When a result file exists, the web browser window is opened and command 207 of
                // the given command group is raised with the file path as its input value.
                if (xc.XdiffFileName != null && xc.XdiffFileName.Length != 0)
                {
                    object value = xc.XdiffFileName;
                    EnvDTE._DTE dte = VSServiceProvider.DteInst;
                    object customOut = null;
                    dte.ExecuteCommand("View.WebBrowser", "");
                    dte.Commands.Raise("{E8B06F44-6D01-11D2-AA7D-00C04F990343}", 207, ref value, ref customOut);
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
            // Writes the text of a new CodeTemplate's rich text box to a fixed file path and opens
            // it in the editor. Any existing file is deleted first, and delete errors are ignored.
            String utilityFile = "C:\\XMLUtil.cs";
            CodeTemplate code = new CodeTemplate();  // CodeTemplate is a pre-created richtextbox that just holds the text

            // Lets open the file that is to be overwritten.
            StreamWriter writer;

            // For good measure, lets delete the utility file (if it already exists).
            try
            {
                System.IO.File.Delete(utilityFile);
            }
            catch
            {
                // nothing we can do here...error will be encountered later on
            }

            // StreamWriter overwrites the file. If the path cannot be written, the exception
            // reaches the caller.
            writer = new System.IO.StreamWriter(utilityFile);

            // Write text to file
            writer.Write(code.richTextBox1.Text);

            writer.Close();

            // Lets pending window messages run before the file is opened in the IDE.
            System.Windows.Forms.Application.DoEvents();

            // open the generated code file
            EnvDTE._DTE dte = VSServiceProvider.DteInst;
            dte.ItemOperations.OpenFile(utilityFile, EnvDTE.Constants.vsViewKindAny);

        }

        // Copies one stream into another and closes both
        private void CopyStream(Stream source, Stream destination)
        {
            // Copies in 256-byte chunks until Read returns 0. For example, a 600-byte source is
            // written as 256, 256 and 88 bytes. Both streams are closed afterwards, so callers
            // must not use them again.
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
            // A null connection throws ArgumentException; an incomplete status only shows a
            // message.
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

                        // Called for its side effect of writing the .xsd and any included files.
                        // Its return value and out id are not used here.
                        this.WriteSchemaFile(nodeID, nodeName, relationalSchemaName, vsConn, out xsrObjectName);

                        // Arguments are packed as one caret-separated string, e.g. schema ADMIN
                        // and node PO give "ADMIN^PO".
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
            string originalFile;
            byte[] schemaBytes = new byte[0];
            Status = (string)hier.GetObjectProperty(itemId, "Status");

            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                // Same flow as the compare action, but the dialog is built through its string
                // constructor and gets only the source object name, not its separate parts.
                xc = new XmlCompare("");
                xc.OriginalXsrObjectName = relationalSchemaName + "." + nodeID;
                XSRTable = GetXSRTable(vsConn);
                xc.XsrTable = XSRTable;

                string xsrObjectId = "";
                DataTable dt = GetSchemaBinaryValue(relationalSchemaName, nodeID, vsConn, out xsrObjectId);
                // No component rows, or a failed lookup, ends the clone without a dialog.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return;
                }
                schemaBytes = dt.Rows[0][0] as byte[];
                schemaBytes.GetUpperBound(0);

                // CreateDirectory does nothing if the folder exists. Unlike the compare action,
                // any error here is not caught and reaches the caller.
                Directory.CreateDirectory("C:\\temp");
                originalFile = "C:\\temp\\" + nodeID + ".xsd";

                ASCIIEncoding encoding = new ASCIIEncoding();
                String schemaText = Encoding.UTF8.GetString(schemaBytes);

                // Same three-byte skip as in the compare action, based on ASCIIEncoding mapping
                // non-ASCII bytes to '?'.
                if (encoding.GetString(schemaBytes).IndexOf("???") == 0) //test for old DB2 version
                {
                    schemaText = Encoding.UTF8.GetString(schemaBytes, 3, schemaBytes.Length - 3);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(schemaText);
                doc.Save(originalFile);

                xc.vsConn = vsConn;
                xc.XdiffOrigFileName = originalFile;
                xc.XdiffFileName = "";
                // The dialog runs modally, and its XdiffFileName drives the browser step below
                // just as in the compare action.
                xc.ShowDialog();

                if (xc.XdiffFileName != null && xc.XdiffFileName.Length != 0)
                {
                    object value = xc.XdiffFileName;
                    EnvDTE._DTE dte = VSServiceProvider.DteInst;
                    object customOut = null;
                    dte.ExecuteCommand("View.WebBrowser", "");
                    dte.Commands.Raise("{E8B06F44-6D01-11D2-AA7D-00C04F990343}", 207, ref value, ref customOut);
                }
            }
            else
            {
                MessageBox.Show(CNLS.loadString("XSRErrorMessage"), CNLS.loadString("XSRError"));
            }
        }

        #endregion

        #region User Defined Function

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal, e.g. O'Brien
        /// becomes O''Brien. Null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Two-step catalog lookup. The first query finds XSROBJECTID by name and schema in the
        /// platform's catalog and returns it through xsrObjectId. The second query selects the
        /// COMPONENT bytes of the primary hierarchy entries (HTYPE 'P') of that object when its
        /// status is 'C'. Callers use row 0, column 0 of the returned table. On any error a message
        /// box is shown and null is returned.
        /// </summary>
        private DataTable GetSchemaBinaryValue(string schemaName, string xsrObjectName, VSConnection vsConn, out string xsrObjectId)
        {
            string sql = "";
            DataTable schemaComponents;

            xsrObjectId = "";
            try
            {
                if (vsConn != null)
                {
                    string dbPlatform = vsConn.DataConn.DbPlatformName;
                    if (dbPlatform.ToUpper() == "OS390")
                    {
                        sql = "select XSROBJECTID from sysibm.xsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(xsrObjectName) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }
                    else if (dbPlatform.ToUpper() == "AS400")
                    {
                        sql = "select XSROBJECTID from QSYS2.xsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(xsrObjectName) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }
                    else
                    {
                        sql = "select XSROBJECTID from sysibm.sysxsrobjects where XSROBJECTNAME='" + EscapeSqlLiteral(xsrObjectName) + "' and  XSROBJECTSCHEMA ='" + EscapeSqlLiteral(schemaName) + "'";
                    }

                    VSCommand cmd = vsConn.CreateCommand(sql, CommandType.Text);
                    DataTable dt = cmd.GetDataTable(VSTransactionOption.SupportedReadOnly);
                    // Rows[0] throws when the name/schema pair is not found; the catch below then
                    // shows the error and returns null, while xsrObjectId stays empty.
                    xsrObjectId = dt.Rows[0][0].ToString();

                    if (dbPlatform.ToUpper() == "OS390")
                    {
                        sql = "SELECT SYSIBM.XSROBJECTCOMPONENTS.COMPONENT FROM  SYSIBM.XSROBJECTCOMPONENTS, SYSIBM.XSROBJECTHIERARCHIES, SYSIBM.XSROBJECTS WHERE" +
                                        "        SYSIBM.XSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                                    "                          SYSIBM.XSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.XSROBJECTS.XSROBJECTID AND" +
                                    "                          (SYSIBM.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.XSROBJECTS.STATUS = 'C') AND " +
                                    " SYSIBM.XSROBJECTS.XSROBJECTID =" + xsrObjectId;
                    }
                    else if (dbPlatform.ToUpper() == "AS400")
                    {
                        sql = "SELECT QSYS2.XSROBJECTCOMPONENTS.COMPONENT FROM  QSYS2.XSROBJECTCOMPONENTS, QSYS2.XSROBJECTHIERARCHIES, QSYS2.XSROBJECTS WHERE" +
                       "        QSYS2.XSROBJECTCOMPONENTS.XSRCOMPONENTID = QSYS2.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                       "                          QSYS2.XSROBJECTHIERARCHIES.XSROBJECTID = QSYS2.XSROBJECTS.XSROBJECTID AND" +
                       "                          (QSYS2.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (QSYS2.XSROBJECTS.STATUS = 'C') AND " + 
                       " QSYS2.XSROBJECTS.XSROBJECTID =" + xsrObjectId;
                    }
                    else
                    {
                        // On platforms other than OS390 and AS400, the catalog rows are further
                        // limited to OBJECTTYPE 'S'.
                        sql = "SELECT SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT FROM  SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE" +
                        "        SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND" +
                    "                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND" +
                    "                          (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S') and " +
                    " SYSIBM.SYSXSROBJECTS.XSROBJECTID =" + xsrObjectId;
                    }
                }
                else
                {
                    // A null connection returns null after a message, with xsrObjectId left empty.
                    MessageBox.Show("Connection is null");
                    return null;
                }
                VSCommand cmd1 = vsConn.CreateCommand(sql, CommandType.Text);
                schemaComponents = cmd1.GetDataTable(VSTransactionOption.SupportedReadOnly);    // sid 112334
                return schemaComponents;
            }
            catch (Exception ex)
            {
                // The inner exception's message is shown when present, otherwise the exception's
                // own.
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

        /// <summary>
        /// Lists every completed registered schema with its primary component, aliased as
        /// XSRObjectId, xsrobjectname, xsrobjectschema and COMPONENT. AS400 reads the QSYS2 tables;
        /// every other platform, OS390 included, reads the SYSIBM.SYSXSROBJECTS family. Exceptions
        /// from the query reach the caller.
        /// </summary>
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
        private string WriteSchemaFile(string xsrObjectName, string nodeName, string relationalSchemaName, VSConnection vsConn, out string xsrObjectId)
        {
            byte[] schemaBytes = new byte[0];
            DataTable schemaComponents = GetSchemaBinaryValue(relationalSchemaName, xsrObjectName, vsConn, out xsrObjectId);
            string schemaFile = null;
            String schemaText;
            XmlDocument xdoc;
            System.Xml.Schema.XmlSchema schema;

            if (schemaComponents != null && schemaComponents.Rows.Count > 0)
            {
                schemaBytes = schemaComponents.Rows[0][0] as byte[];
                schemaBytes.GetUpperBound(0);

                try
                {
                    // Directory creation errors are ignored; a missing folder then makes the Save
                    // below throw.
                    if (!Directory.Exists(TEMPDIR))
                    {
                        Directory.CreateDirectory(TEMPDIR);
                    }
                }
                catch
                {
                }

                schemaFile = TEMPDIR + "\\" + xsrObjectName + ".xsd";
                FileInfo fi = new FileInfo(schemaFile);

                // Click_ViewXMLSchema marks this file read-only after writing it, so the flag is
                // cleared first or the next Save into the same path would fail.
                if (File.Exists(schemaFile))
                {
                    fi.IsReadOnly = false;
                }

                ASCIIEncoding encoding = new ASCIIEncoding();
                schemaText = Encoding.UTF8.GetString(schemaBytes);
                xdoc = new XmlDocument();

                // Three leading bytes that ASCII-decode to "???" (any byte above 127 becomes '?')
                // are skipped before UTF-8 decoding.
                if (encoding.GetString(schemaBytes).IndexOf("???") == 0) //test for old DB2 version
                {
                    schemaText = Encoding.UTF8.GetString(schemaBytes, 3, schemaBytes.Length - 3);
                }

                // Malformed schema text throws here, and the exception reaches the caller.
                xdoc.LoadXml(schemaText);

                try
                {
                    //if target namespace is http://posample.org, the document is rewritten through UTF-16
                    if (xdoc.DocumentElement.SelectSingleNode("@targetNamespace").InnerText == "http://posample.org")
                    {
                        // The document is written as UTF-16 into memory, read back as an XmlSchema
                        // (validation messages go to Schema_Validate), given an extra "foo" prefix
                        // for the target namespace, and serialized again.
                        MemoryStream stream1 = new MemoryStream();
                        XmlTextWriter writer = new XmlTextWriter(stream1, System.Text.Encoding.Unicode);
                        xdoc.WriteContentTo(writer);
                        writer.Flush();
                        stream1.Flush();
                        // The stream must be rewound after writing, or the reader would start at
                        // the end and find no data.
                        stream1.Position = 0;
                        StreamReader sr = new StreamReader(stream1);
                        schema = System.Xml.Schema.XmlSchema.Read(sr, new ValidationEventHandler(Schema_Validate));
                        schema.Namespaces.Add("foo", "http://posample.org");
                        StringWriter w = new StringWriter();
                        schema.Write(w);
                        schemaText = w.ToString();
                        XmlDocument converted = new XmlDocument();
                        // StringWriter reports UTF-16, so the serialized text declares utf-16.
                        // Replacing that declaration makes the reloaded document carry a utf-8
                        // declaration, which the Save below follows.
                        schemaText = schemaText.Replace(utf16Declaration, utf8Declaration);
                        converted.LoadXml(schemaText);
                        // xdoc is replaced only as the last step, so any exception in this block
                        // is swallowed and leaves the document as first loaded.
                        xdoc.LoadXml(converted.InnerXml);
                    }
                }
                catch
                {
                }

                xdoc.Save(schemaFile);
                // The saved file is read back as an XmlSchema only to inspect its includes. With a
                // null handler, schema errors throw instead of being reported.
                using (XmlTextReader reader = new XmlTextReader(schemaFile))
                {
                    schema = System.Xml.Schema.XmlSchema.Read(reader, null);
                }

                if (schema.Includes.Count > 0)
                {
                    // Included documents are fetched by the catalog object id returned from
                    // GetSchemaBinaryValue.
                    SaveIncludedSchemas(xsrObjectId, vsConn);
                }
            }
            return schemaFile;
        }

        /// <summary>
        /// Validation callback used while reading the rewritten schema; it only writes each message
        /// to the console.
        /// </summary>
        private void Schema_Validate(Object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
        /// <summary>
        /// Saves the schema documents included by a registered XML schema to the temporary directory
        /// </summary>
        /// <param name="xsrObjectId">XML schema object identifier</param>
        /// <param name="vsConn">VSConnection</param>
        private void SaveIncludedSchemas(String xsrObjectId, VSConnection vsConn)
        {
            DataTable schemaComponents;
            string query = "";
            string includedFile = "";
            string schemaLocation;
            string id;
            byte[] component;
            int index;
            string dbPlatform = vsConn.DataConn.DbPlatformName;

            if (dbPlatform.ToUpper() == "OS390" || dbPlatform.ToUpper() == "AS400")
            {
                return;
            }

            query = "SELECT   XSROBJECTID, OBJECTINFO FROM SYSIBM.SYSXSROBJECTS WHERE (XSROBJECTID =" + xsrObjectId + ")";
            VSCommand cmdInstance = vsConn.CreateCommand(query);
            schemaComponents = cmdInstance.GetDataTable();
            // Rows[0] throws if the object id matches no row. An empty or null OBJECTINFO means
            // there is nothing to save.
            string objectInfo = schemaComponents.Rows[0][1] as string;
            if (objectInfo == null || objectInfo.Length == 0)
            {
                return;
            }

            component = new byte[0];
            XmlDocument infoDoc = new XmlDocument();
            infoDoc.LoadXml(objectInfo);
            index = 0;

            // The node list is selected again on every pass and the count is rechecked each time;
            // index walks the matches in document order.
            while (index < infoDoc.SelectNodes("//schemaLocation").Count)
            {
                if (infoDoc.SelectNodes("//schemaLocation")[index].ParentNode.SelectSingleNode("@docID") != null)
                {
                    schemaLocation = infoDoc.SelectNodes("//schemaLocation")[index].InnerText;
                    id = infoDoc.SelectNodes("//schemaLocation")[index].ParentNode.SelectSingleNode("@docID").InnerText;
                    if (schemaLocation.Length > 0)
                    {
                        cmdInstance = vsConn.CreateCommand("SELECT  COMPONENT FROM  SYSIBM.SYSXSROBJECTCOMPONENTS  WHERE  (XSRCOMPONENTID = " + id + ")");
                        schemaComponents = cmdInstance.GetDataTable();
                        // The component row for the docID is taken as row 0; no matching row makes
                        // the indexer throw.
                        component = schemaComponents.Rows[0][0] as byte[];
                        SaveSchemaDocument(out includedFile, component, schemaLocation);
                        // An empty path means SaveSchemaDocument did not write the file, so only
                        // files actually written are marked read-only.
                        if (includedFile.Length > 0)
                        {
                            FileInfo fi = new FileInfo(includedFile);
                            fi.IsReadOnly = true;
                        }
                    }
                }
                index = index + 1;
            }
        }

        // Saves the binary schema document to a file in the temporary directory; the file path is returned in path.
        private XmlDocument SaveSchemaDocument(out string path, byte[] instanceObject, string filename)
        {
            string xmlDeclaration = "<?xml version=" + Convert.ToChar(34) + "1.0" + Convert.ToChar(34) + " encoding=" + Convert.ToChar(34) + "utf-8" + Convert.ToChar(34) + " ?>";

            XmlDocument doc = new XmlDocument();

            path = "";
            try
            {
                string schemaText;
                instanceObject.GetUpperBound(0);
                ASCIIEncoding encoding = new ASCIIEncoding();
                schemaText = Encoding.UTF8.GetString(instanceObject);

                // Substring(0, 3) throws for fewer than three characters; the outer catch then
                // returns an empty document with an empty path.
                if (encoding.GetString(instanceObject).Substring(0, 3) == "???") //test for old DB2 version
                {
                    schemaText = Encoding.UTF8.GetString(instanceObject, 3, instanceObject.Length - 3);
                }

                doc.PreserveWhitespace = true;

                // The declaration is added only when the text contains no "<?xml version="
                // anywhere, so a document that already has one is not given a second.
                if (schemaText.IndexOf("<?xml version=") == -1)
                {
                    schemaText = xmlDeclaration + schemaText;
                }
                doc.LoadXml(schemaText);
                // Resolves the target inside TEMPDIR and rejects anything outside it. For example,
                // with baseDir "C:\VSNETTEMPDIR\", "sub\a.xsd" resolves to
                // "C:\VSNETTEMPDIR\sub\a.xsd" and passes, while "..\a.xsd" or a rooted path
                // resolves elsewhere and returns without writing.
                string baseDir = Path.GetFullPath(TEMPDIR).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fileName = Path.GetFullPath(Path.Combine(baseDir, filename));
                if (!fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return doc;
                }
                try
                {
                    // Clears read-only and deletes any earlier copy so the Save can replace it.
                    // Errors, such as the file not existing yet, are ignored.
                    FileInfo fi = new FileInfo(fileName);
                    fi.IsReadOnly = false;
                    File.Delete(fileName);
                }
                catch
                { }
                // A subfolder named in filename is not created; if it is missing, Save throws and
                // the outer catch leaves path empty.
                doc.Save(fileName);
                path = fileName;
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
            EnvDTE._DTE dte;
            string schemaFile = null;

            Status = (string)hier.GetObjectProperty(itemId, "Status");
            if (Status == null || Status.ToUpper().Equals("COMPLETE"))
            {
                relationalSchemaName = (string)hier.GetObjectProperty(itemId, "RelationalSchemaName");
                xsrobjectid = (string)hier.GetObjectProperty(itemId, "SqlIdentifier");

                schemaFile = WriteSchemaFile(nodeID, nodeName, relationalSchemaName, vsConn, out xsrobjectid);

                try
                {
                    if (schemaFile != null)
                    {
                        FileInfo fi = new FileInfo(schemaFile);
                        if (System.IO.File.Exists(schemaFile))
                        {
                            // The read-only flag keeps edits in the editor from being saved back
                            // over the catalog copy.
                            fi.IsReadOnly = true;
                        }

                        dte = VSServiceProvider.DteInst;
                        dte.ItemOperations.OpenFile(schemaFile, EnvDTE.Constants.vsViewKindAny);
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
            // The base registration runs first; each SetFeature call after it marks one model
            // feature as fully supported for XML schema nodes.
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
