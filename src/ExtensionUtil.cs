/*
 * Runs the DB2 object-creation wizards (table, view, function, procedure, CLR procedure, index,
 * trigger) for a VSConnection and applies what they produce. Each create*_WithWizard method builds
 * a wizard from the connection's XML and shows it. On OK, it passes the text of the wizard's
 * XFORMS element as SQL, along with the wizard's DOM, to processWizard. processWizard calls
 * processCreateWizard to build a CONFIG/CREATEINFO document that names the new object, then
 * processXmlFromWizard, which runs the SQL and adds the object to the matching tree folder.
 * Non-empty error text goes to the output window and a message box, and the wizard is shown again;
 * the class keeps no state of its own.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.db2vcxml;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.db2vwiz.ctable.gui;
using IBM.Data.Tools.db2vwiz.view.gui;
using IBM.Data.Tools.db2vwiz.clrsp.gui;
using IBM.Data.Tools.db2vwiz.cindx.gui;
using IBM.Data.Tools.db2vwiz.trigger.gui;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    ///SP Script extension's common utility class
    /// </summary>
    public class ExtensionUtil
    {
        /// <summary>
        /// Shows the table wizard and repeats the create step until a pass returns no error text or
        /// the wizard is closed without OK. A null connection returns at once, without showing
        /// anything.
        /// </summary>
        public static void createTable_WithWizard(VSConnection vsConn)
        {
            if (null == vsConn)
            {
                return;
            }

            string xmlFromWizard = vsConn.GetXml();
            string schemaName = null;
            string tableName = null;
            string returnFromWizard = "";
            string title = CNLS.loadString("TABLE_WIZ_TITLEBAR");
            TableCreateWizard cfrm = new TableCreateWizard(xmlFromWizard, false);
            cfrm.showWizard();

            // Each pass reads the DialogResult of the most recent showing. If it is not OK,
            // returnFromWizard is still empty, so the else branch closes the wizard and leaves the
            // loop.
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    tableName = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    System.Xml.XmlDocument tableDom = cfrm.getXml();
                    // The XFORMS element's inner text is the SQL that gets executed. The whole DOM
                    // goes along so processCreateWizard can read its TYPE attribute and locate the
                    // same XFORMS node.
                    returnFromWizard = processWizard(tableDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, tableDom, ObjectType.TABLE, vsConn);
                }

                // Any non-empty status here is error text from processXmlFromWizard, i.e. the
                // result of ExecuteScript.
                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    // Clearing the status matters: if the reshown wizard is cancelled, the next
                    // pass sees an empty status and exits instead of reporting the same error
                    // again.
                    returnFromWizard = "";
                    // ShowDialog blocks until the wizard closes again and sets a new DialogResult
                    // for the next pass of the loop.
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }
            
        }//End CreateTable_withWizard

        /// <summary>
        /// Returns the error text from running the SQL. It returns "" when nothing ran because
        /// processCreateWizard produced no create info (no XFORMS node, or the create flag is not
        /// TRUE), and also when the script succeeded.
        /// </summary>
        public static string processWizard(string sql, string xmlFromWizard, XmlDocument masterDom, IBM.Data.Tools.db2vcxml.ObjectType invocationObjType, VSConnection vsConn)
        {
            try
            {
                // A NullReferenceException while activating the output window is swallowed, so
                // creation goes ahead even when that window cannot be activated.
                IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.OutputManagerInst.Activate();
            }
            catch (NullReferenceException)
            { }

            string overallStatus;
            overallStatus = "";
            string outputlines = null;

            outputlines = processCreateWizard(sql, xmlFromWizard, masterDom, invocationObjType, vsConn);

            // Both null and empty create info skip execution, leaving overallStatus as "".
            if (outputlines != null)
            {
                if (outputlines.Length > 0)
                {
                    overallStatus = processXmlFromWizard(outputlines, vsConn, sql);
                }
            }

            return overallStatus;


        }//End ProcessWizard


        /// <summary>
        /// Reads the wizard's master DOM through XmlProcessor and returns the OuterXml of a new
        /// CONFIG document describing the object to create. It returns "" when the DOM has no
        /// XFORMS node or the wizard's create flag is not TRUE (ignoring case). The connection's
        /// name and server platform are copied onto the object element.
        /// </summary>
        public static string processCreateWizard(string sql, string xmlFromWizard, XmlDocument masterDom, IBM.Data.Tools.db2vcxml.ObjectType invocationObjType, VSConnection vsConn)
        {
            string returnString = "";
            XmlDocument putInfoDom;
            # region Variables
            string objTypeString;
            IBM.Data.Tools.db2vcxml.ObjectType objType;
            string projectName = null;
            string createObject = null;
            string schemaName = null;
            string objectName = null;
            string specificName = null;
            string invObjSchema = null;
            string invObjName = null;
            string returnedValue;
            string connName;
            string serverPlatform;
            returnString = "";
            # endregion Variables

            // Now read the transformed XML generated based on wizard selections 
            XmlNode XFormRouteNode = masterDom.DocumentElement.SelectSingleNode(CacheElem.XFORMS.ToString());
            // Returning "" here makes processWizard skip processXmlFromWizard, so no SQL is
            // executed.
            if (XFormRouteNode == null)
            {
                return returnString;
            }

            objTypeString = masterDom.DocumentElement.GetAttribute("TYPE");
            // A TYPE of "CLR" (any case) is treated as a procedure, so the CLR wizard's DOM
            // resolves to ObjectType.PROCEDURE.
            if (string.Compare(objTypeString, "CLR", true) == 0)
            {
                objTypeString = ObjectType.PROCEDURE.ToString();
            }

            objType = ObjectTypeUtil.getObjectType(objTypeString);

            // The out parameters come back filled from the master DOM, and the returned string is
            // handed to DB2Utility below together with the SQL.
            returnedValue = XmlProcessor.processXmlFromWizard(masterDom, objType, XFormRouteNode,
                out projectName, out createObject, out schemaName, out objectName,
                out specificName, out invObjSchema, out invObjName);

            // A null projectName also compares as unequal to "NO_PROJECT", so processRawString
            // runs in that case as well.
            if (string.Compare(projectName, "NO_PROJECT", true) != 0)
            {
                int rc = -1;
                string message = "";
                DB2Utility.processRawString(returnedValue, sql, out rc, out message);
                // A non-zero rc is only logged with its message. Building the create info
                // continues either way.
                if (rc != 0)
                {
                    string[] strparm = new string[2];
                    strparm[0] = message;
                    strparm[1] = "";
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                }
            }

            connName = vsConn.DataConn.Name;
            serverPlatform = vsConn.DataConn.ServerPlatform;

            // A null createObject also fails this case-insensitive test, so only an explicit TRUE
            // leads to a create-info document.
            if (string.Compare(createObject, "TRUE", true) != 0)
            {
                return returnString;
            }

            // The resulting shape is CONFIG > CREATEINFO > one element named after objType,
            // carrying name, schema, DBCONNNAME and DBPLATFORMNAME attributes.
            putInfoDom = new XmlDocument();

            XmlNode configNode = putInfoDom.CreateElement("CONFIG");
            XmlNode createInfoNode = putInfoDom.CreateElement("CREATEINFO");
            // The element name is objType.ToString(). processXmlFromWizard maps it back through
            // ObjectTypeUtil.getObjectType to decide what to run and which folder to refresh.
            XmlNode objectNode = putInfoDom.CreateElement(objType.ToString());
            XmlAttribute nameAttr = putInfoDom.CreateAttribute("name");

            // For procedures and functions on AS400 or OS390, only objectName is used. On other
            // platforms specificName wins when it has a value. For example, specificName "S1" with
            // objectName "P1" gives name="S1", while an empty specificName gives "P1". If neither
            // has a value, the attribute is left without a value.
            if (objType == ObjectType.PROCEDURE || objType == ObjectType.FUNCTION)
            {
                // The platform names are compared case-sensitively against the enum names, so a
                // platform string that differs only in case takes the other branches.
                if (string.Compare(serverPlatform, DbPlatformName.AS400.ToString(), false) == 0 ||
                    string.Compare(serverPlatform, DbPlatformName.OS390.ToString(), false) == 0)
                {
                    if (StringUtil.hasValue(objectName))
                    {
                        nameAttr.Value = objectName;
                    }
                }
                else if (StringUtil.hasValue(specificName))
                {
                    nameAttr.Value = specificName;
                }
                else if (StringUtil.hasValue(objectName))
                {
                    nameAttr.Value = objectName;
                }
            }
            else
            {
                // Other object types take objectName directly, with no hasValue check.
                nameAttr.Value = objectName;
            }

            objectNode.Attributes.Append(nameAttr);
            XmlAttribute schemaAttr = putInfoDom.CreateAttribute("schema");
            schemaAttr.Value = schemaName;
            objectNode.Attributes.Append(schemaAttr);
            XmlAttribute attr = putInfoDom.CreateAttribute("DBCONNNAME");
            attr.Value = connName;
            objectNode.Attributes.Append(attr);
            attr = putInfoDom.CreateAttribute("DBPLATFORMNAME");
            attr.Value = serverPlatform;
            objectNode.Attributes.Append(attr);

            createInfoNode.AppendChild(objectNode);           
            configNode.AppendChild(createInfoNode);
            putInfoDom.AppendChild(configNode);

            // Indexes and triggers also record the invoking object's type, schema and name.
            // Attributes can still be appended after objectNode has been attached to the document.
            if (objType == ObjectType.INDEX || objType == ObjectType.TRIGGER)
            {
                attr = putInfoDom.CreateAttribute("INV_OBJTYPE");
                attr.Value = invocationObjType.ToString();
                objectNode.Attributes.Append(attr);

                attr = putInfoDom.CreateAttribute("INV_OBJSCHEMA");
                attr.Value = invObjSchema;
                objectNode.Attributes.Append(attr);

                attr = putInfoDom.CreateAttribute("INV_OBJNAME");
                attr.Value = invObjName;
                objectNode.Attributes.Append(attr);
            }

            // Only AS400 procedures copy the wizard's SP_SPECIFIC_DESCRIPTION option node into the
            // create info, as a child of CONFIG beside CREATEINFO.
            if (objType == ObjectType.PROCEDURE &&
                string.Compare(serverPlatform, DbPlatformName.AS400.ToString(), false) == 0)
            {
                string optionsPath = "SP_SPECIFIC_DESCRIPTION/" +
                    Options390.QueryFromView.ToString();
                XmlNode optionsNode = masterDom.DocumentElement.SelectSingleNode(optionsPath);
                if (optionsNode != null)
                {
                    // ImportNode with deep=true is required because a node owned by masterDom
                    // cannot be appended to putInfoDom directly; XmlDocument rejects nodes from
                    // another document.
                    XmlNode importedOptions = putInfoDom.ImportNode(optionsNode, true);
                    if (importedOptions != null)
                    {
                        configNode.AppendChild(importedOptions);
                    }
                }
            }

            returnString = putInfoDom.OuterXml;
            return returnString;
        }//End ProcessCreateWizard

        /// <summary>
        /// process the XML returned from wizard
        /// </summary>
        internal static string processXmlFromWizard(string createInfoXml, VSConnection vsConn, string sql)
        {
            // Parses the create info from processCreateWizard, finds the object type, runs the SQL
            // on the connection and, on success, adds the new object to the matching folder
            // provider. It returns the script's error text, or "" when the input is empty or names
            // no known type.
            string objectName = "";
            string objectSchema = "";
            string errorText = "";

            XmlNode createInfoNode = null;
            XmlNode objectNode = null;
            XmlNode current = null;
            ObjectType objType = ObjectType.NONE;
            XmlDocument createInfoDom;
            createInfoDom = new XmlDocument();
            // With no resolver set, LoadXml does not fetch external resources referenced by the
            // create-info markup.
            createInfoDom.XmlResolver = null;

            if (!StringUtil.hasValue(createInfoXml))
            {
                return errorText;
            }

            createInfoDom.LoadXml(createInfoXml);
            // CREATEINFO is looked up as a direct child of the CONFIG root element.
            createInfoNode = createInfoDom.DocumentElement.SelectSingleNode("CREATEINFO");

            if (createInfoNode == null || createInfoNode.FirstChild == null)
            {
                return errorText;
            }

            current = createInfoNode.FirstChild;
            // In create info built by processCreateWizard, the only child of CREATEINFO is the
            // object element, so the first pass finds a known type and breaks.
            while (null != current)
            {
                objType = ObjectTypeUtil.getObjectType(current.Name.ToString());
                if (objType != ObjectType.NONE)
                {
                    objectNode = current;
                    break;
                }

                current = createInfoNode.NextSibling;
            }//End while (null != current)

            // Without a recognised element type, nothing is executed and "" is returned.
            if (objType == ObjectType.NONE)
            {
                return errorText;
            }

            if (null != objectNode)
            {
                // The schema and name attributes are read from the element's serialized markup
                // through XmlUtil.ReadAttr.
                objectSchema = XmlUtil.ReadAttr(objectNode.OuterXml, "schema");
                objectName = XmlUtil.ReadAttr(objectNode.OuterXml, "name");
            }

            // Only one of the branches below can match, because objType is set once.
            if (objType == ObjectType.TABLE)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSTable vschemaTable = vsConn.DataConn.VsConnInst.TablesFolderProvider;
                    // A blank schema falls back to the connection's current schema, so the node
                    // can still be placed under a schema.
                    if (null == objectSchema || objectSchema.Trim().Length == 0)
                    {
                        objectSchema = vsConn.CurrentSchema;
                    }
                    // The object is first added by schema and name. If that throws for any reason,
                    // the parameterless AddNodeToTree is used instead, so a failure here never
                    // reaches the caller.
                    try
                    {
                        vschemaTable.AddNodeToTree(objectSchema, objectName);
                    }
                    catch
                    {
                        vschemaTable.AddNodeToTree();
                    }
                }

            }//End if (objType == ObjectType.TABLE)

            // Views follow the same steps as tables: blank schema falls back to the current
            // schema, and the add falls back to the parameterless form on any exception.
            if (objType == ObjectType.VIEW)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSView vschemaView = vsConn.DataConn.VsConnInst.ViewsFolderProvider;
                    if (null == objectSchema || objectSchema.Trim().Length == 0)
                    {
                        objectSchema = vsConn.CurrentSchema;
                    }
                    try
                    {
                        vschemaView.AddNodeToTree(objectSchema, objectName);
                    }
                    catch
                    {
                        vschemaView.AddNodeToTree();
                    }
                }

            }//End if (objType == ObjectType.VIEW)

            // Functions, procedures, triggers and indexes use only the parameterless
            // AddNodeToTree, without schema or name.
            if (objType == ObjectType.FUNCTION)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSFunc vschemaFunc = vsConn.DataConn.VsConnInst.FuncFolderProvider;
                    vschemaFunc.AddNodeToTree();
                }

            }//End if (objType == ObjectType.FUNCTION)

            if (objType == ObjectType.PROCEDURE)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSProc vschemaProc = vsConn.DataConn.VsConnInst.ProceduresFolderProvider;
                    vschemaProc.AddNodeToTree();
                }

            }//End if (objType == ObjectType.PROCEDURE)

            if (objType == ObjectType.TRIGGER)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSTrigger vschemaTrig = vsConn.DataConn.VsConnInst.TriggerObjectProvider;
                    vschemaTrig.AddNodeToTree();
                }

            }//End if (objType == ObjectType.TRIGGER)

            if (objType == ObjectType.INDEX)
            {
                errorText = vsConn.ExecuteScript(sql);

                if (null == errorText || errorText.Length == 0)
                {
                    Provider.Common.VSIndex vschemaIndx = vsConn.DataConn.VsConnInst.IndexObjectProvider;
                    vschemaIndx.AddNodeToTree();
                }

            }//End if (objType == ObjectType.INDEX)

            // This is the status that the create*_WithWizard loops test to decide whether to show
            // the wizard again.
            return errorText;
        }//ProcessXmlFromWizard


        #region Open Wizards

        /// <summary>
        /// Instantiate and activate View CreateWizard based on given VSConnection object
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        public static void createView_WithWizard(VSConnection vsConn)
        {
            // Same flow as createTable_WithWizard, using the view wizard and ObjectType.VIEW.
            string sqlPerWizard;
            #region Variables declaration
            string returnFromWizard;
            string schemaName;
            string viewName;
            XmlDocument viewDom;
            #endregion
            if (null == vsConn)
            {
                return;
            }
            // returnFromWizard first carries the connection XML into the wizard constructor.
            returnFromWizard = vsConn.GetXml();
            schemaName = null;
            viewName = null;
            sqlPerWizard = "";

            ViewCreateWizard cfrm = new ViewCreateWizard(returnFromWizard, false);
            cfrm.showWizard();

            // Resetting returnFromWizard to "" means a cancelled first showing exits the loop
            // without reporting anything.
            returnFromWizard = sqlPerWizard;
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    viewName = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    viewDom = cfrm.getXml();
                    // The view's SQL is the XFORMS inner text of the DOM returned by the wizard.
                    returnFromWizard = processWizard(viewDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, viewDom, ObjectType.VIEW, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }
           
        }//End CreateView_withWizard

        /// <summary>
        /// Same flow as createView_WithWizard, but with the UDF wizard and ObjectType.FUNCTION.
        /// </summary>
        public static void createUDF_WithWizard(VSConnection vsConn)
        {
            string sqlPerWizard;
            XmlDocument tableDom;
            #region Variables declaration
            string returnFromWizard;
            string schemaName;
            string udfname;
            #endregion
            if (null == vsConn)
            {
                return;
            }
            returnFromWizard = vsConn.GetXml();
            schemaName = null;
            udfname = null;
            sqlPerWizard = "";

            IBM.Data.Tools.db2vwiz.udf.gui.UDFCreateWizard cfrm = new IBM.Data.Tools.db2vwiz.udf.gui.UDFCreateWizard(returnFromWizard, false);
            cfrm.showWizard();

            // Clears the connection XML out of returnFromWizard so the loop begins with an empty
            // status.
            returnFromWizard = sqlPerWizard;
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    udfname = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    tableDom = cfrm.getXml();
                    returnFromWizard = processWizard(tableDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, tableDom, ObjectType.FUNCTION, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }
           
        }//End CreateUDF_withWizard

        /// <summary>
        /// Same flow as the UDF method, using the SP wizard and ObjectType.PROCEDURE.
        /// </summary>
        public static void createSP_WithWizard(VSConnection vsConn)
        {
            string sqlPerWizard;
            XmlDocument tableDom;
            #region Variables declaration
            string returnFromWizard;
            string schemaName;
            string spname;
            #endregion
            if (null == vsConn)
            {
                return;
            }
            returnFromWizard = vsConn.GetXml();
            schemaName = null;
            spname = null;
            sqlPerWizard = "";

            IBM.Data.Tools.db2vwiz.sp.gui.SPCreateWizard cfrm = new IBM.Data.Tools.db2vwiz.sp.gui.SPCreateWizard(returnFromWizard, false);
            cfrm.showWizard();

            // Starts the loop with an empty status, as in the other wizard methods.
            returnFromWizard = sqlPerWizard;
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    spname = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    tableDom = cfrm.getXml();
                    returnFromWizard = processWizard(tableDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, tableDom, ObjectType.PROCEDURE, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }
            
        }//End CreateSP_withWizard

        /// <summary>
        /// Shows the CLR procedure wizard. Unlike the others, its constructor takes the flag first
        /// and it is opened with ShowDialog instead of showWizard. Its DOM is processed as
        /// ObjectType.PROCEDURE, and processCreateWizard maps a TYPE of CLR to a procedure.
        /// </summary>
        public static void createCLRSP_WithWizard(VSConnection vsConn)
        {
            string sqlPerWizard;
            XmlDocument tableDom;
            #region Variables declaration
            string returnFromWizard;
            string schemaName;
            string spname;
            #endregion
            if (null == vsConn)
            {
                return;
            }
            returnFromWizard = vsConn.GetXml();
            schemaName = null;
            spname = null;
            sqlPerWizard = "";

            CLRSPWIZ cfrm = new CLRSPWIZ(false, returnFromWizard);            
            cfrm.ShowDialog();

            returnFromWizard = sqlPerWizard;
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    spname = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    tableDom = cfrm.getXml();
                    // On each OK, the CLR wizard's XFORMS text is run as a procedure create.
                    returnFromWizard = processWizard(tableDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, tableDom, ObjectType.PROCEDURE, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }
            
        }//End CreateCLRSP_withWizard

        /// <summary>
        /// Instantiate and activate Index CreateWizard based on given VSConnection object
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        public static void createIndex_WithWizard(VSConnection vsConn, string preSelectedTableName, string preSelectedSchemaName)
        {
            if (null == vsConn)
            {
                return;
            }

            string returnFromWizard = vsConn.GetXml();
            string schemaName = null;
            string tableName = null;
            CreateIndexWiz cfrm = new CreateIndexWiz(returnFromWizard, false, preSelectedTableName, preSelectedSchemaName);
            // SetConnection must run before showWizard so the wizard already holds the connection
            // when it opens.
            cfrm.DataListAssistant.SetConnection(vsConn);
                 
            cfrm.showWizard();

            // The connection XML has already been used by the constructor, so the status is
            // cleared before the loop.
            returnFromWizard = "";
            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    tableName = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    XmlDocument indexDom = cfrm.getXml();
                    // Passing ObjectType.INDEX makes processCreateWizard write INDEX into the
                    // INV_OBJTYPE attribute.
                    returnFromWizard = processWizard(indexDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, indexDom, ObjectType.INDEX, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }

        }//End CreateIndex_WithWizard

        /// <summary>
        /// Instantiate and activate trigger createWizard based on given VSConnection object
        /// </summary>
        /// <param name="vsConn">VSConnection</param>
        public static void createTrigger_WithWizard(VSConnection vsConn, string preSelectedTableName, string preSelectedSchemaName)
        {
            // check for null first
            if (null == vsConn)
            {
                return;
            }

            string xmlFromWizard = vsConn.GetXml();
            string schemaName = null;
            string tableName = null;
            string returnFromWizard = "";
            TriggerCreateWizard cfrm = new TriggerCreateWizard(xmlFromWizard, false, preSelectedTableName, preSelectedSchemaName);
            // As with indexes, the connection goes to the DataListAssistant before the wizard is
            // shown.
            cfrm.DataListAssistant.SetConnection(vsConn);          
            cfrm.showWizard();

            while (true)
            {
                if (DialogResult.OK == cfrm.DialogResult)
                {
                    tableName = cfrm.getName();
                    schemaName = cfrm.getSchema();
                    XmlDocument tableDom = cfrm.getXml();
                    // ObjectType.TRIGGER is written as INV_OBJTYPE beside the invoking object's
                    // schema and name.
                    returnFromWizard = processWizard(tableDom.DocumentElement[CacheElem.XFORMS.ToString()].InnerText, schemaName, tableDom, ObjectType.TRIGGER, vsConn);
                }

                if (null != returnFromWizard && returnFromWizard.Length != 0)
                {
                    string[] strparm = new string[1];
                    strparm[0] = returnFromWizard;
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DB2_GENERAL_ERROR", strparm));
                    MessageBox.Show(strparm[0], CNLS.loadString("DB2_GENERAL_ERROR"), MessageBoxButtons.OK);
                    returnFromWizard = "";
                    // The status is cleared before the trigger wizard is reshown, so cancelling it
                    // ends the loop.
                    cfrm.ShowDialog();
                }
                else
                {
                    cfrm.Close();
                    break;
                }
            }

        }//End CreateTrigger_Wizard
        #endregion
    }//End Class ExtensionUtil
   
}//End namespace IBM.Data.Tools.ModelExtension.DbExtension
