/*
 * Handles commands and menu-state checks for stored-procedure nodes in a Visual Studio data view
 * hierarchy. Most handlers take the same node arguments: connection, node ID, schema, hierarchy
 * accessor, item id and a unique or specific name. They usually fold any module name into the
 * schema through getModuleName, choose a lookup key (specific name, debug signature or plain node
 * ID) and then run SQL through the connection, show a dialog or launch a designer. The Visible_
 * and Enable_ methods decide whether a command is shown or usable, mostly by requiring an
 * SQL-language routine, a DTE instance or provider debug support. SignUpFeatureList registers the
 * features this extension offers, and the only shared state is a static counter for data web
 * service designers.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Utilities.Common;

using IBM.Data.Tools.Widgets;
using EnvDTE;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.db2vcxml;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Model extension whose public methods act as command, visibility and enablement handlers for
    /// procedure nodes; it holds no per-instance state, and each handler reads what it needs from
    /// its arguments and the hierarchy properties of the item.
    /// </summary>
    public class Procedure : MExtensionBase
    {
        /// <summary>
        /// Shared by every instance and incremented on each Click_ProcDWS call, so each data web
        /// service designer gets a distinct default service name and document name. For example,
        /// the third call produces the localized default name followed by 3. Nothing in this class
        /// resets it.
        /// </summary>
        private static int webServiceCounter = 0;
        public Procedure()
            : base()
        {
        }

        /// <summary>
        /// Asks for confirmation, then drops the routine and removes its node from the tree. Native
        /// routines are dropped through the provider, with specific name, signature or node ID as
        /// the key. Routines whose ORIGIN is E are instead dropped by a DROP script that carries a
        /// regenerated CREATE statement as configuration. Every exception, including the argument
        /// check, is caught and reported to the output window.
        /// </summary>
        public void Click_ProcDelete(VSConnection vsConn, string nodeID, string nodeName,
                                        IVsUIHierarchy uiHier, string schemaName,
                                        DataViewHierarchyAccessor hier, int itemId, string uniqueName) 
        {
            // Filled in before any database work so that the catch block can name the routine; a
            // failure that happens earlier is reported with an empty name.
            string pstrLogMessage = "";
            try
            {
                // The module is folded in first, so the check below and every later drop call see
                // schema.module. For example, schema S with module M becomes S.M.
                schemaName = getModuleName(schemaName, hier, itemId);
                if (vsConn == null || schemaName == null || schemaName.Length == 0 ||
                    uniqueName == null || uniqueName.Length == 0 ||
                    nodeID == null || nodeID.Length == 0)
                    throw new System.ArgumentException("Click_ProcDelete");   

                // The log text is schema.node, or just the node when the schema is blank after
                // trimming.
                if (schemaName.Trim().Length != 0)
                    pstrLogMessage = pstrLogMessage + schemaName.Trim() + ".";
                pstrLogMessage += nodeID.Trim();
                // The confirmation text shows schema.node[uniqueName], for example
                // S.PROC1[SQL123], as the single format parameter of the localized message.
                string[] msgArr = new string[] { schemaName.Trim() + "." + nodeID.Trim() + "[" + uniqueName + "]" };
                string[] param = msgArr;
                VSProc provider = vsConn.ProceduresFolderProvider;
                // ORIGIN, trimmed and compared case-insensitively, drives two choices. E selects
                // the script-based drop path below, and N requests the all-versions warning. Any
                // other value, or none, keeps the native drop and the standard prompt.
                object objOrigin = hier.GetObjectProperty(itemId, "ORIGIN");
                string origin; 
                bool isOriginNative = true; 
                bool promptAllVersions = false;
    
                if (objOrigin != null)
                {
                    origin = (string)objOrigin;
                    if (origin != null && origin.Length != 0)
                    {
                        if (0 == string.Compare(origin.Trim(), "E", true))
                            isOriginNative = false;
                        if (0 == string.Compare(origin.Trim(), "N", true))
                            promptAllVersions = true;
                    }
                }
               
                DialogResult result;
               
                // The all-versions warning appears only when the platform name is OS390 (compared
                // in upper case) and ORIGIN is N; every other combination gets the standard delete
                // prompt.
                if (vsConn.DataConn.DbPlatformName.ToUpper() == "OS390" && promptAllVersions)
                    result = MessageBox.Show(CNLS.loadString("DeleteWindowMessage_SP_AllVersions", param), 
                                            CNLS.loadString("Warning"), MessageBoxButtons.YesNo);
                else
                    result = MessageBox.Show(CNLS.loadString("DeleteWindowMessage", param), 
                                           CNLS.loadString("Warning"), MessageBoxButtons.YesNo);

                // Any answer other than Yes leaves the routine and its node untouched.
                if (result != DialogResult.Yes)
                    return;

                // Native routines are dropped by a direct provider call whose second argument
                // depends on what the provider and server support.
                if ( isOriginNative )
                {  
                    // With specific-name support the routine is dropped by uniqueName. The
                    // exception is a server that supports modules where the item has a non-blank
                    // Module property; there the node ID is used, with the module already part of
                    // schemaName.
                    if (provider.SupportsSpecificName())
                    {
                        DataConn dataConn = vsConn.DataConn.VsConnInst.DataConn;
                        if (dataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.MODULES))
                        {
                            string moduleName = null;
                            try
                            {  
                                // Reading the Module property may throw; the exception is
                                // swallowed and the item is treated as having no module.
                                moduleName = (string)(hier.GetObjectProperty(itemId, "Module"));
                            }
                            catch
                            {
                            }
                            if (moduleName != null && moduleName.Trim().Length > 0)
                                provider.ExecuteDropObject(schemaName, nodeID);
                            else
                                provider.ExecuteDropObject(schemaName, uniqueName);
                        }
                        else
                            provider.ExecuteDropObject(schemaName, uniqueName);
                    }
                    else
                    {
                        // Without specific-name support, servers with debug-routine support
                        // identify the routine by the signature rewritten by getSignature, and all
                        // others by the node ID alone.
                        bool debugRoutinesSupported = false;
                        if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                            debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);
                        if (debugRoutinesSupported)
                            provider.ExecuteDropObject(schemaName, getSignature(hier, itemId));
                        else
                            provider.ExecuteDropObject(schemaName, nodeID);
                    }
                    // The node is removed only after the drop call returns; if the drop throws,
                    // the catch below reports it and the node stays in the tree.
                    hier.DropObjectNode(itemId);
                }
                else
                {
                    // Non-ORIGIN-E routines never reach this path. The details are fetched by
                    // uniqueName when specific names are supported, otherwise by node ID.
                    string detailsXML;
                    if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                      detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, uniqueName);
                    else
                      detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

                    // An AlterProcedure loaded from the deep XML details supplies the code
                    // generator that produces the CREATE statement passed along with the drop.
                    AlterProcedure AltProcObj = new AlterProcedure(vsConn.DataConn);
                    AltProcObj.SetXML(detailsXML);
                    ProcedureCodeGenerator CodeGenObj = AltProcObj.CodeGenerator();

                    string cmd  = "drop procedure ";
                    // The DROP statement names the routine by schema and uniqueName, each passed
                    // through FormatModelIdentifier.
                    string strdropStmt = cmd + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(uniqueName);

                    // The CREATE text is wrapped in CONFIG tags and given to ExecuteScript as its
                    // second argument. A null or empty return is treated as success, and only then
                    // is the node removed.
                    string errMsg = vsConn.ExecuteScript(strdropStmt, "<CONFIG>" + CodeGenObj.CreateCreateSpCmd(false) + "</CONFIG>");
                    if (errMsg == null || errMsg.Length == 0)
                        hier.DropObjectNode(itemId);
                }
            }
            catch
            {
                // Every failure in the handler ends here, so this method does not rethrow. The
                // message names the routine as far as pstrLogMessage was built.
                string[] str_param = new string[] { pstrLogMessage };
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenDeletingSP", str_param));
            }
        }

        /// <summary>
        /// Maps a DbType name to the C# type used for output-parameter declarations in generated
        /// code. Numeric names map to nullable forms, for example Int32 gives int?. Any other name,
        /// including Date or Binary, falls back to string.
        /// </summary>
        private string GUItoLanguage(string guiType)
        {
            string s;

            if (guiType == "String")
                s = "string";
            else if (guiType == "Float")
                s = "float?";
            else if (guiType == "Decimal")
                s = "decimal?";
            else if (guiType == "Int32")
                s = "int?";
            else if (guiType == "Int16")
                s = "short?";
            else if (guiType == "Int64")
                s = "long?";
            else if (guiType == "Double")
                s = "double?";
            else
                s = "string";

            return s;
        }

        /// <summary>
        /// Runs the routine after asking for parameter values, then shows the result in a designer
        /// keyed by schema.uniqueName. An existing designer for that key is refreshed and brought
        /// forward; otherwise a new one is launched with the result as user data. Exceptions become
        /// message boxes chosen by their message text.
        /// </summary>
        public void Click_ShowProcData(VSConnection vsConn, string nodeID, string nodeName,
                                          IVsUIHierarchy uiHier, string schemaName,
                                          DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            try
            {
                // Trimming before the emptiness check below means a nodeID made only of spaces is
                // rejected.
                schemaName = schemaName.Trim();
                nodeID = nodeID.Trim();
                schemaName = getModuleName(schemaName.Trim(), hier, itemId);

                if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                    throw new System.ArgumentException("Click_ShowProcData");

                // Identifiers are formatted once here. The formatted forms are then used for the
                // dialog, the designer key and the user-data array.
                nodeID = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                schemaName = SQLIdentifierFormatter.FormatModelIdentifier(schemaName);

                string routineName = "";
                ProcedureRunOptionsDlg dlg = null;

                bool debugRoutinesSupported = false;
                if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                   debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);

                // On debug-routine servers uniqueName is replaced by the SIGNATURE property and
                // nodeID is unquoted. The comparison, the dialog and the designer key then use the
                // signature.
                if (debugRoutinesSupported)
                {
                   object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
                   uniqueName = (string)objSignature;
                   nodeID = SQLObjectListBuilder.UnquoteIdentifier(nodeID);
                }

                // Both branches build the same dialog and differ only in routineName. It is
                // uniqueName alone when that equals nodeID, otherwise uniqueName(nodeID), for
                // example SQL123(PROC1).
                if (uniqueName.Equals(nodeID))
                {
                   dlg = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.RUN_PROC, vsConn, schemaName, uniqueName, nodeID);
                   routineName = uniqueName;
                }
                else
                {
                   dlg = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.RUN_PROC, vsConn, schemaName, uniqueName, nodeID);
                   routineName = uniqueName + "(" + nodeID + ")";
                }

                dlg.ShowDialog();
                // Pending window messages are processed after the modal dialog closes and before
                // its widget is read.
                System.Windows.Forms.Application.DoEvents();
                ProcParamDataView optionWidget = dlg.ProcedureRuntOptionWidget;
                // Cancel ends the handler without opening a designer; any other result uses the
                // widget's Result and command wrapper.
                if (dlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                    return;

                object output = optionWidget.Result;
                VSCommand cmdWrapper = optionWidget.vsCmd;

                // A missing result becomes an empty DataTable, so the designer always receives a
                // table in the first slot.
                if (output == null)
                    output = new System.Data.DataTable();

                // The nine user-data slots are positional: result, the kind tag PROC, schema,
                // routineName, command wrapper, connection name, connection, uniqueName and
                // nodeID.
                object[] scriptViewUserArgs = new object[9]{ output, "PROC", schemaName, routineName, 
                                                              cmdWrapper, vsConn.DataConn.Name, vsConn, uniqueName, nodeID};

                // There is one result designer per schema.uniqueName: FindDesigner returns an
                // existing one, so repeated runs of the same routine share its window.
                IBMVSDesigner design = IBMVSDesignerManager.FindDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D", schemaName + "." + uniqueName);
                if (design == null)
                {
                    Core scriptSource = null;
                    // A new designer receives the user data at launch, which is why the method
                    // returns here without the refresh steps below.
                    design = IBMVSDesignerManager.LaunchDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D",
                                                                 schemaName + "." + uniqueName,
                                                                 scriptSource, "", scriptViewUserArgs, "");
                    design.DataViewHierarchy = hier;
                    return;
                }

                // An existing designer gets this run's user data before its first view is
                // refreshed, so the view shows the new result rather than the previous one.
                design.UserData = scriptViewUserArgs;
                design.DataViewHierarchy = hier;

                IBMVSDesignerView view = null;
                view = design.ListOfDesignerViews[0] as IBMVSDesignerView;
                view.RefreshViewData();
                view.Activate();
                design.Activate();
                // A failure to move keyboard focus is ignored, because the view and designer have
                // already been activated.
                try
                {
                    view.Focus();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                // The user message is chosen from the exception text. A message containing the
                // localized unsupported-parameter text gets that text; one starting with Proc gets
                // the not-supported message; anything else gets the generic execution error.
                if (e.Message.Contains(CNLS.loadString("LUWSP_CURPARAM_ININOUT_EXECUTION_NOTSUPP")))
                {
                    MessageBox.Show(CNLS.loadString("LUWSP_CURPARAM_ININOUT_EXECUTION_NOTSUPP"));
                }
                else if (e.Message.StartsWith("Proc"))
                {
                    MessageBox.Show(CNLS.loadString("RoutineExecNotSupp")); 
                }
                else
                {
                    MessageBox.Show(CNLS.loadString("RoutineExecError"));
                }
            }
        }
        
        /// <summary>
        /// Shows the start-debug command only for routines whose LANGUAGE is SQL or blank, and then
        /// only when the provider reports debugging as supported. Whether the command is usable is
        /// decided by Enable_ProcStartDebug from the same provider query.
        /// </summary>
        public bool Visible_ProcStartDebug(VSConnection vsConn, string nodeID, string nodeName,
                                                IVsUIHierarchy uiHier, string schemaName,
                                                DataViewHierarchyAccessor hier, int itemId, 
                                                string uniqueName)
        {
                if (!IsNative_Procedure_SQLLanguage (hier, itemId))
                    return false;
    
                bool Is_Supported        = false;
                bool Is_EnabledForDebug  = false;
                VSProc    provider = vsConn.ProceduresFolderProvider;
                // QueryStatusDebug fills both flags; only the supported flag matters for
                // visibility.
                provider.QueryStatusDebug(nodeID, schemaName, uniqueName, out Is_Supported, out Is_EnabledForDebug);

                return Is_Supported;
        }

        /// <summary>
        /// Visible only when a DTE instance exists and the routine's language is SQL or
        /// unspecified.
        /// </summary>
        public bool Visible_ProcOpenDefn(VSConnection vsConn, string nodeID, string nodeName,
                                             IVsUIHierarchy uiHier, string schemaName,
                                             DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (VSServiceProvider.DteInst == null)
                return false;

            return IsNative_Procedure_SQLLanguage (hier, itemId);
        }

        /// <summary>
        /// Same rule as Visible_ProcOpenDefn: a DTE instance must exist and the routine must be
        /// SQL-language or have no language.
        /// </summary>
        public bool Visible_ShowProcScript(VSConnection vsConn, string nodeID, string nodeName,
                                                IVsUIHierarchy uiHier, string schemaName,
                                                DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (VSServiceProvider.DteInst != null)
            {
                return IsNative_Procedure_SQLLanguage(hier, itemId);
            }
            return false;
        }

        /// <summary>
        /// Cloning follows the same visibility rule as showing the script and opening the
        /// definition.
        /// </summary>
        public bool Visible_ProcClone(VSConnection vsConn, string nodeID, string nodeName,
                                            IVsUIHierarchy uiHier, string schemaName,
                                            DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (VSServiceProvider.DteInst != null)
            {
                return IsNative_Procedure_SQLLanguage(hier, itemId);

            }
            return false;
        }

        /// <summary>
        /// Returns true unless LANGUAGE holds a non-blank value other than SQL, compared
        /// case-insensitively after trimming. A missing or blank LANGUAGE counts as SQL, so JAVA
        /// gives false and sql gives true.
        /// </summary>
        private bool IsNative_Procedure_SQLLanguage (Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, 
                                                     int itemId)
        {
                bool retval = true;
                string Language = null;

                object objLanguage = hier.GetObjectProperty(itemId, "LANGUAGE");
                
                // Only a property whose text is non-blank after trimming is compared; everything
                // else keeps the default of true.
                if (objLanguage != null && objLanguage.ToString().Trim().Length != 0)
                {
                    Language = objLanguage.ToString().Trim();
                    if (Language != null && Language.Length != 0 &&
                        string.Compare(Language.Trim(), "SQL", true) != 0)
                        retval = false;
                }

                return retval;

        }

        /// <summary>
        /// Maps a DbType name to the value written into the ProviderType attribute of each
        /// generated dataset parameter. All integer sizes become Integer, date and time names
        /// become .NET type names, and unknown names fall back to VARCHAR.
        /// </summary>
        private string GUItoLanguageAsBound(string guiType)
        {
            string s;

            if (guiType == "String")
                s = "VARCHAR";
            else if (guiType == "Float")
                s = "Float";
            else if (guiType == "Decimal")
                s = "Decimal";
            else if (guiType == "Int32")
                s = "Integer";
            else if (guiType == "Int16")
                s = "Integer";
            else if (guiType == "Int64")
                s = "Integer";
            else if (guiType == "Double")
                s = "Double";
            else if (guiType == "Time")
                s = "System.DateTime";
            else if (guiType == "DateTime")
                s = "System.DateTime";
            else if (guiType == "DateTimeOffset")
                s = "System.DateTimeOffset";
            else if (guiType == "Single")
                s = "Single";
            else if (guiType == "Date")
                s = "System.DateTime";
            else
                s = "VARCHAR";

            return s;
        }

        /// <summary>
        /// Maps a DbType name to the non-nullable C# type used for casts and in-out declarations in
        /// generated code. For example, Int64 gives long and Int16 gives Int16. Unknown names give
        /// string, unlike GUItoLanguage, which has no date mappings.
        /// </summary>
        private string GUItoLanguageAsDefined(string guiType)
        {
            string s;

            if (guiType == "String")
                s = "string";
            else if (guiType == "Float")
                s = "Float";
            else if (guiType == "Decimal")
                s = "Decimal";
            else if (guiType == "Int32")
                s = "int";
            else if (guiType == "Int16")
                s = "Int16";
            else if (guiType == "Int64")
                s = "long";
            else if (guiType == "Double")
                s = "Double";
            else if (guiType == "Time")
                s = "System.DateTime";
            else if (guiType == "DateTime")
                s = "System.DateTime";
            else if (guiType == "DateTimeOffset")
                s = "System.DateTimeOffset";
            else if (guiType == "Single")
                s = "Single";
            else if (guiType == "Date")
                s = "System.DateTime";
            else
                s = "string";

            return s;
        }

        /// <summary>
        /// Runs the procedure with user-supplied parameters and uses its first matching result
        /// table to generate a XAML sample project. A template is copied from the tools install
        /// folder, and its dataset schema, config, settings and window files are rewritten by
        /// replacing placeholder text. The solution is then opened in the IDE. The result must have
        /// at least one row and one column; otherwise a message is shown and nothing is written.
        /// </summary>
        public void Click_ProcNewXaml(  VSConnection vsConn, string nodeID, string nodeName,
                                          IVsUIHierarchy uiHier, string schemaName,
                                          DataViewHierarchyAccessor hier, int itemId, 
                                          string uniqueName)
        {
            // A null schemaName or nodeID fails on these Trim calls before the argument check.
            // This method has no catch, so the exception reaches the caller.
            schemaName = schemaName.Trim();
            nodeID = nodeID.Trim();

            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_ShowProcData");

            ProcedureRunOptionsDlg dlg = null;
            schemaName = getModuleName(schemaName, hier, itemId);

            bool debugRoutinesSupported = false;
            if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
               debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);

            if (debugRoutinesSupported)
            {
                object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
                uniqueName = (string)objSignature;
            }

            dlg = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.RUN_PROC, vsConn, schemaName,
                                             uniqueName, nodeID);
            dlg.ShowDialog();
            System.Windows.Forms.Application.DoEvents();
            ProcParamDataView optionWidget = dlg.ProcedureRuntOptionWidget;
            if (dlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                return;

            object   output       = optionWidget.Result;
            VSCommand cmdWrapper  = optionWidget.vsCmd;

            // Parameter XML template whose attribute values String, Output, P_ERRORMSG and VarChar
            // act as placeholders that the loop replaces for each parameter.
            string definition = @"<Parameter AllowDbNull=""True"" AutogeneratedName="""" DataSourceName="""" DbType=""String"" Direction=""Output"" ParameterName=""P_ERRORMSG"" Precision=""255"" ProviderType=""VarChar"" Scale=""255"" Size=""2147483647"" SourceColumnNullMapping=""False"" SourceVersion=""Current""/>";
            string definitionset = "";
            // Argument template for non-string inputs. The word decimal is replaced by the C# type
            // and the text-box reference by the quoted value. For example, an Int32 value 5 gives
            // new System.Nullable<int>(((int)(System.Convert.ChangeType("5", typeof(int))))).
            string argumentTemplate = "new System.Nullable<decimal>(((decimal)(System.Convert.ChangeType(p_BONUSFACTORToolStripTextBox.Text, typeof(decimal)))))";
            string proccall = "";
            string fillArguments = "";
            string declarations = "";

            // Each command parameter adds one XML definition line to definitionset. Depending on
            // its direction, it also adds an argument for the Fill call and possibly a variable
            // declaration.
            foreach (System.Data.Common.DbParameter prm in cmdWrapper.DbCommandInst.Parameters)
            {
                string pname = prm.ParameterName;
                string ptype = prm.DbType.ToString();
                string pdirection = prm.Direction.ToString();
                string guitype = GUItoLanguageAsBound(ptype);
                // The replacements run on a fresh copy of the template each time. For example, an
                // Int32 Input parameter P1 yields DbType Int32, Direction Input, ParameterName P1
                // and ProviderType Integer.
                string definition2 = definition.Replace("String", ptype);
                definition2 = definition2.Replace("Output", pdirection);
                definition2 = definition2.Replace("P_ERRORMSG", pname);
                definition2 = definition2.Replace("VarChar", guitype);
                definitionset = definitionset + definition2 + "\r\n";

                // Input, Output and InputOutput parameters are handled below; a parameter with any
                // other direction, such as a return value, contributes only its XML definition.
                if (prm.Direction == System.Data.ParameterDirection.Input)
                {
                    // inValue starts as a quoted placeholder. Replacing True with the value yields
                    // a quoted literal such as "42", and a null value yields the bare word null.
                    string inValue = "\"True\"";
                    if (ptype.ToUpper() != "STRING")
                    {
                        proccall = argumentTemplate.Replace("decimal", GUItoLanguageAsDefined(ptype));
                        // A null input skips the typed conversion template and passes the literal
                        // null.
                        if (prm.Value == null)
                        {
                            inValue = inValue.Replace(inValue, "null");
                            proccall = inValue;
                        }
                        else
                        {
                            inValue = inValue.Replace("True", prm.Value.ToString());

                            // Binary values are emitted as a UnicodeEncoding GetBytes call on a
                            // string literal. The bytes are decoded as UTF-16 and re-encoded as
                            // ASCII, and when that produces a run of six question marks, the
                            // direct ASCII decoding of the raw bytes is used instead.
                            if (ptype == "Binary" || ptype == "VarBinary" || ptype == "Blob" || ptype == "LongVarBinary")
                            {
                                System.Text.UnicodeEncoding encod = new UnicodeEncoding();
                                System.String m_String1 = encod.GetString((byte[])prm.Value);
                                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding(); 
                                byte[] bytArray;
                                bytArray = encoding.GetBytes(m_String1);

                                string rawText = encoding.GetString((byte[])prm.Value);
                                string convertedText = encoding.GetString(bytArray);
                                // Each CRLF inside the text becomes a closing quote, a plus sign
                                // and a new opening quote, so the generated literal continues
                                // across lines as a concatenation.
                                rawText = rawText.Replace("\r\n", "\" + \r\n\"");
                                convertedText = convertedText.Replace("\r\n", "\" + \r\n\"");

                                if (convertedText.LastIndexOf("??????") > -1)
                                    proccall = " new System.Text.UnicodeEncoding().GetBytes(\"" + rawText;
                                else
                                    proccall = " new System.Text.UnicodeEncoding().GetBytes(\"" + convertedText;

                                // A trailing carriage return is trimmed off before the closing
                                // quote and parenthesis are appended.
                                if (proccall.EndsWith("\r"))
                                    proccall = proccall.Trim();
                                proccall = " " + proccall + "\")";
                            }
                            else
                                proccall = proccall.Replace("p_BONUSFACTORToolStripTextBox.Text", inValue);
                        }
                    }
                    else
                    {
                        // String inputs are passed as a quoted literal of the value, or as null
                        // when the value is null, without the conversion template.
                        if (prm.Value == null)
                            inValue = inValue.Replace(inValue, "null");
                        else
                            inValue = inValue.Replace("True", prm.Value.ToString());
                        proccall = inValue;
                    }
                    // Every argument is followed by a comma; the final comma is cut off after the
                    // loop.
                    fillArguments = fillArguments + proccall + ",";
                }
                else if (prm.Direction == System.Data.ParameterDirection.Output)
                {
                    // Output parameters are declared with the nullable type from GUItoLanguage and
                    // passed with out. For example, an Int32 parameter P2 gives the declaration
                    // int? P2; and the argument out P2.
                    declarations = declarations + GUItoLanguage(ptype) + " " + prm.ParameterName + ";\r\n";
                    fillArguments = fillArguments + "out " + prm.ParameterName + ",";
                }
                else if (prm.Direction == System.Data.ParameterDirection.InputOutput)
                {
                    // InputOutput parameters are declared with the type from
                    // GUItoLanguageAsDefined, initialized, and passed with ref. Non-string values
                    // are written as a quoted literal, an empty pair of quotes for null, and
                    // string ones are always initialized to null.
                    string inOutValue = "\"True\"";
                    if (ptype.ToUpper() != "STRING")
                    {
                        if (prm.Value == null)
                            inOutValue = inOutValue.Replace("True", "");
                        else
                            inOutValue = inOutValue.Replace("True", prm.Value.ToString());
                    }
                    else
                    {
                        inOutValue = "null";
                    }
                    declarations = declarations + GUItoLanguageAsDefined(ptype) + " " + prm.ParameterName + " = " + inOutValue + ";\r\n";
                    fillArguments = fillArguments + "ref " + prm.ParameterName + ",";
                }
            }

            // The template's Fill call is the anchor text. Its closing parenthesis is replaced by
            // the argument list, so arguments 1,out P2 give
            // .Fill(this.smplDataSet.DEPARTMENT,1,out P2).
            string fillCall = ".Fill(this.smplDataSet.DEPARTMENT)";
            // When any comma exists, the last character is dropped; that is the trailing comma
            // added by the loop.
            if (fillArguments.IndexOf(",") >= 0)
                fillArguments = fillArguments.Substring(0, fillArguments.Length - 1);
            string fillCallWithArgs = "";
            if (fillArguments.Trim().Length > 0)
                fillCallWithArgs = fillCall.Replace(")", "," + fillArguments + ")");
            // Only the final character is removed, which is the line feed of the last declaration,
            // so the text ends with a carriage return.
            if (declarations.Length > 0 && declarations.IndexOf(";") >= 0)
                declarations = declarations.Substring(0, declarations.Length - 1);

            // The result must be a DataSet or DataTable with at least one row and one column. Each
            // failed check shows a message and returns before anything touches the disk.
            if (output == null)
            {
                System.Windows.Forms.MessageBox.Show("XAML application can not be generated for procedure with no result.");
                return;
            }

            System.Data.DataTable currentDataTable = null;
            // A DataSet is searched for its table; any other result is used directly only if it is
            // a DataTable.
            System.Data.DataSet ds = output as System.Data.DataSet;
            if (ds != null)
            {
                if (ds.Tables.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show("XAML application can not be generated for procedure with no result.");
                    return;
                }
                // Searches for a table named RESULT SET0, ignoring case. If none matches, the loop
                // ends with the last table still in currentDataTable, and that table is used.
                int dataSetIndex = 0;
                while (dataSetIndex < ds.Tables.Count)
                {
                    currentDataTable = ds.Tables[dataSetIndex];
                    if (currentDataTable.TableName.ToUpper() == "RESULT SET0")
                        break;
                    dataSetIndex++;
                }
            }
            else
            {
                currentDataTable = output as System.Data.DataTable;
                if (currentDataTable == null)
                {
                    System.Windows.Forms.MessageBox.Show("XAML application can not be generated for procedure with no result.");
                    return;
                }
            }

            if (currentDataTable.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("XAML application can not be generated for procedure with no result.");
                return;
            }

            if (currentDataTable.Columns.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("XAML application can not be generated for procedure result with no column.");
                return;
            }

            _DTE dte = VSServiceProvider.DteInst;

            // The output folder is fixed and suffixed with the procedure name, its path separators
            // made underscores so that it stays in the drive root. An existing folder is deleted
            // and recreated, so earlier generated output for the same procedure is lost.
            string samplePath = @"C:\db2XamlHelperSample" + nodeID.Replace('\\', '_').Replace('/', '_');
            // These are the template project's data-binding folder and its properties subfolder;
            // every file edited below lives in one of them.
            string databindingpath = samplePath + "\\IBMwpfddatabinding";
            string propertiespath = samplePath + "\\IBMwpfddatabinding" + "\\properties";

            try
            {
                // An existing output folder is deleted with its contents and recreated empty. Any
                // failure aborts with the XAML_SOLN_OPEN message before the template is copied.
                DirectoryInfo info = new DirectoryInfo(samplePath);
                if (info.Exists)
                {
                    info.Delete(true);
                    info.Create();
                }
            }
            catch (Exception )
            {
               MessageBox.Show(CNLS.loadString("XAML_SOLN_OPEN"), "XAML Code Generator");
               return;
            }

            // The template is found relative to the tools install path with its last segment
            // removed, so A\B becomes A. The template folder is then copied whole into the output
            // folder.
            string path = VSHelperFncs.GetToolsInstallPath();
            path = path.Substring(0, path.LastIndexOf("\\"));
            Utils.DirCopy(path + "\\tools\\vsnet\\projecttemplates\\IBMWPFSampleApp", samplePath);

            // A RichTextBox in plain-text mode reads and writes every template file below; its
            // text is cleared between files and the control is disposed at the end.
            RichTextBox rtf = new RichTextBox();
            rtf.LoadFile(databindingpath + "\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);
            string strBuf = rtf.Text;
            // The sample query must be replaced before the general DEPARTMENT replacement, which
            // would otherwise change it so it no longer matches. Parameter definitions go right
            // after the opening Parameters tag, and command types of Text become StoredProcedure.
            strBuf = strBuf.Replace("<Parameters>", "<Parameters>\r\n" + definitionset);
            strBuf = strBuf.Replace("SELECT DEPTNO FROM DEPARTMENT", schemaName + "." + nodeID);
            strBuf = strBuf.Replace("DEPARTMENT", nodeID);
            strBuf = strBuf.Replace("=\"Text\"", "=\"StoredProcedure\"");

            // The single template column mapping is replaced by one mapping per result column, so
            // columns ID and NAME give two Mapping lines.
            string mappingTemplate = "<Mapping SourceColumn=\"DEPTNO\" DataSetColumn=\"DEPTNO\" />";
            string elements = "";
            int i = 0;
            for ( ; i < currentDataTable.Columns.Count; i++)
            {
                elements = elements + mappingTemplate.Replace("DEPTNO", currentDataTable.Columns[i].ColumnName.ToString()) + "\r\n";
            }

            strBuf = strBuf.Replace(mappingTemplate, elements);
            // Element template for one dataset column. Each result column gets a copy with its
            // name in every attribute, and the length limit of 3 is then raised to 255 for all of
            // them.
            string elementTemplate = "<xs:element name=\"DEPTNO\" msprop:Generator_UserColumnName=\"DEPTNO\" msprop:Generator_ColumnVarNameInTable=\"columnDEPTNO\" msprop:Generator_ColumnPropNameInRow=\"DEPTNO\" msprop:Generator_ColumnPropNameInTable=\"DEPTNOColumn\">";
            elementTemplate += "<xs:simpleType>";
            elementTemplate += "<xs:restriction base=\"xs:string\">";
            elementTemplate += "<xs:maxLength value=\"3\" />";
            elementTemplate += "</xs:restriction>";
            elementTemplate += "</xs:simpleType>";
            elementTemplate += "</xs:element>";
            elements = "";

            string element;
            int j = 0;
            for (; j < currentDataTable.Columns.Count; j++)
            {
                element = elementTemplate.Replace("DEPTNO", currentDataTable.Columns[j].ColumnName.ToString()) + "\r\n";
                elements = elements + element;
            }
            elements = elements.Replace("<xs:maxLength value=\"3\" />", "<xs:maxLength value=\"255\" />");
            // [ELEMENTS] and [KEYS] are placeholders in the template schema; no keys are
            // generated, so [KEYS] becomes empty.
            strBuf = strBuf.Replace("[ELEMENTS]", elements);

            strBuf = strBuf.Replace("[KEYS]", "");
            rtf.Text = strBuf;
            rtf.SaveFile(databindingpath + "\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);


            //<EditConnectionStringConfig>
            string strConnProp = vsConn.DbConnectionInst.ConnectionString;
            // The placeholder Database=SAMPLE in app.config is replaced by the current
            // connection's full connection string. The same replacement is applied to the two
            // settings files below.
            rtf.Text = ""; strBuf = "";
            rtf.LoadFile(databindingpath + "\\app.config", RichTextBoxStreamType.PlainText);
            strBuf = rtf.Text;
            strBuf = strBuf.Replace("Database=SAMPLE", strConnProp);
            rtf.Text = strBuf;
            rtf.SaveFile(databindingpath + "\\app.config", RichTextBoxStreamType.PlainText);


            //<EditConnectionStringSettingsDesigner>
            rtf.Text = ""; strBuf = "";
            // The settings designer file gets the same connection-string replacement as
            // app.config.
            rtf.LoadFile(propertiespath + "\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);
            strBuf = rtf.Text;
            strBuf = strBuf.Replace("Database=SAMPLE", strConnProp);
            rtf.Text = strBuf;
            rtf.SaveFile(propertiespath + "\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);


            //<EditConnectionStringSettings>
            rtf.Text = ""; strBuf = "";
            rtf.LoadFile(propertiespath + "\\Settings.settings", RichTextBoxStreamType.PlainText);
            strBuf = rtf.Text;
            strBuf = strBuf.Replace("Database=SAMPLE", strConnProp);
            rtf.Text = strBuf;
            rtf.SaveFile(propertiespath + "\\Settings.settings", RichTextBoxStreamType.PlainText);


            //<EditWindow1cs>
            rtf.Text = ""; strBuf = "";
            // Edits the window code-behind. The Fill call receives its arguments, the anchor
            // comment is replaced by the declarations, and all DEPARTMENT and
            // <REPLACEWITHOBJECTNAME> placeholders become the procedure name. This includes the
            // DEPARTMENT inside the Fill call that was just rewritten.
            rtf.LoadFile(databindingpath + "\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);
            strBuf = rtf.Text;
            // With no arguments or no declarations, the corresponding template text is left as it
            // is.
            if (fillCallWithArgs.Trim().Length > 0)
                strBuf = strBuf.Replace(fillCall, fillCallWithArgs);
            if (declarations.Trim().Length > 0)
                strBuf = strBuf.Replace("// Fill the Customers table adapter with data.", declarations + "\r\n");
            strBuf = strBuf.Replace("DEPARTMENT", nodeID);
            strBuf = strBuf.Replace("<REPLACEWITHOBJECTNAME>", nodeID);
            rtf.Text = strBuf;
            rtf.SaveFile(databindingpath + "\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);
            rtf.Text = ""; strBuf = "";
            // The window markup binds only the first result column: DEPTNO, LBL2 and LBL1 all
            // become its name.
            rtf.LoadFile(databindingpath + "\\Window1.xaml", RichTextBoxStreamType.PlainText);
            strBuf = rtf.Text;
            strBuf = strBuf.Replace("DEPTNO", currentDataTable.Columns[0].ColumnName.ToString());

            strBuf = strBuf.Replace("LBL2", currentDataTable.Columns[0].ColumnName.ToString());
            strBuf = strBuf.Replace("LBL1", currentDataTable.Columns[0].ColumnName.ToString());
            rtf.Text = strBuf;
            rtf.SaveFile(databindingpath + "\\Window1.xaml", RichTextBoxStreamType.PlainText);
            rtf.Dispose();
            try
            {
                // If the solution cannot be opened, the generated files stay in place and the
                // message tells the user where they are.
                dte.Solution.Open(samplePath + "\\IBMWPFSampleApp.sln");
            }
            catch (Exception exp)
            {
                MessageBox.Show("XAML helper code is generated in C:\\db2XamlHelperSample but " + exp.Message + "\r\nPlease load C:\\db2XamlHelperSample\\IBMWPFSampleApp.sln in Visual Studio 2008", "XAML Code Generation Information");
            }

            // The schema file is opened in its designer and the custom tool is run on it; any
            // failure in these two steps is ignored.
            try
            {
                dte.ItemOperations.OpenFile(databindingpath + "\\SampleDataSet.xsd", EnvDTE.Constants.vsViewKindDesigner);
                dte.ExecuteCommand("Project.RunCustomTool", "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a new script designer showing the routine's DDL. ORIGIN N uses the definer-aware
        /// script, debug-routine servers use schema and signature, and others use the plain script,
        /// with a WLM refresh option added for external routines. With no ORIGIN the script text
        /// stays null. Each call launches a separate designer numbered by a per-connection counter.
        /// </summary>
        public void Click_ShowProcScript(VSConnection vsConn, string nodeID, string nodeName,
                                            IVsUIHierarchy uiHier, string schemaName,
                                            DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_ShowViewScript");   

            try
            {
                string connname = vsConn.DataConn.ConnectionName;

                // FixConnNameInVSCache may return a corrected connection name. It is written back
                // so the document name and title below use it.
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                    vsConn.DataConn.ConnectionName = connname;

                AlterProcedure From_IBMObj = new AlterProcedure(vsConn.DataConn);
                string detailsXML = null;
                bool debugRoutinesSupported = false;
                if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                    debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);

                // SIGNATURE is read whether or not debug routines are supported, and it stays
                // empty when the property is missing or blank.
                string signature = "";
                object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
                if (objSignature != null)
                {
                    string strSignature = (string)objSignature;
                    if (strSignature != null && strSignature.Length != 0)
                        signature = strSignature.ToString();
                }

                schemaName = getModuleName(schemaName, hier, itemId);

                // The lookup key follows a fixed priority: specific name when the provider
                // supports it, then the signature on debug-routine servers, then the node ID.
                // Click_ProcOpenDefn and Click_ProcClone use the same order.
                if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                    detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, uniqueName);
                else if (debugRoutinesSupported)
                    detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, signature);
                else
                    detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

                From_IBMObj.Parent = vsConn.DataConn;
                From_IBMObj.SetXML(detailsXML);
                string definition = null;
                object objOrigin = hier.GetObjectProperty(itemId, "ORIGIN");
                string origin; 
                if (objOrigin != null)
                {
                    origin = (string)objOrigin;
                    if (origin != null && origin.Length != 0)
                    {
                        // ORIGIN N passes the definer with true. The debug branch passes schema
                        // and signature, both formatted as identifiers.
                        if (0 == string.Compare(origin.Trim(), "N", true))
                            definition = vsConn.ProceduresFolderProvider.GenerateShowScript(From_IBMObj, From_IBMObj.Definer(), true);
                        else if (debugRoutinesSupported)
                            definition = vsConn.ProceduresFolderProvider.GenerateShowScript(From_IBMObj,
                                                                                               SQLIdentifierFormatter.FormatModelIdentifier(schemaName),
                                                                                               SQLIdentifierFormatter.FormatModelIdentifier(signature));
                        else
                        {
                            definition = vsConn.ProceduresFolderProvider.GenerateShowScript(From_IBMObj);
                            // External routines get a trailing script-options comment carrying the
                            // WLM refresh setting, placed between statement separators. The
                            // separator defaults to @ when none is set, giving the definition, a
                            // line with @, the options comment, then @.
                            if (From_IBMObj.CodeGenerator() != null && From_IBMObj.CodeGenerator().getRoutineType().Equals("External"))
                            {
                                string separator = Core.StatementSeparator;
                                if (separator == null || separator.Trim().Length == 0)
                                    separator = "@";
                                definition = definition + "\r\n" + separator + "\r\n-- <ScriptOptions WLMRefresh=\"" +
                                             From_IBMObj.CodeGenerator().getWLMRefresh() + "\" />\r\n" + separator;
                            }
                        }
                    }
                }

                ScriptObj script = new ScriptObj();
                script.ScriptText = definition;
                script.Parent = vsConn.DataConn;
                // The document name is //ProcScriptView followed by
                // connection/nodeName/schema/nodeID. On debug-routine servers the routine's own
                // schema is inserted before schemaName.
                string[] s = new string[8];
                s[0] = "//ProcScriptView";
                s[1] = vsConn.DataConn.ConnectionName;
                s[2] = "/";
                s[3] = nodeName;
                s[4] = "/";
                s[5] = schemaName;
                s[6] = "/";
                s[7] = nodeID;
                string name = String.Concat(s);

                object[] scriptViewUserArgs;
                string designertitle;
                string vsConnXml = vsConn.GetXml();
                // The counter key joins the designer type GUID with the connection GUID, so
                // numbering is kept separately for each connection.
                string counterKey = "5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70" + vsConn.GetConnGuid();
                object[] args = new object[] { String.Concat("ScriptView Designer ", 0) };
                scriptViewUserArgs = args;
                // AddCounter is called on the key before IncrementCounter. The user data is a
                // single entry, the text ScriptView Designer 0.
                MExtensionFactory.AddCounter(counterKey);

                if (debugRoutinesSupported)
                {
                    string[] debugName = new string[10];
                    debugName[0] = "//ProcScriptView";
                    debugName[1] = vsConn.DataConn.ConnectionName;
                    debugName[2] = "/";
                    debugName[3] = nodeName;
                    debugName[4] = "/";
                    debugName[5] = From_IBMObj.getSchema();
                    debugName[6] = "/";
                    debugName[7] = schemaName;
                    debugName[8] = "/";
                    debugName[9] = nodeID;
                    name = String.Concat(debugName);
                }

                // The incremented value is appended to the document name, so repeated calls for
                // the same routine produce different names.
                int counter = MExtensionFactory.IncrementCounter(counterKey);

                // The title is the localized script-designer title, the value from
                // GetDesignerCounter, a dash and the connection name.
                designertitle = CNLS.loadString("ScriptDesignerTitle") + 
                         MExtensionFactory.GetDesignerCounter(counterKey) + "-" + vsConn.DataConn.ConnectionName;

                IBMVSDesigner design = IBMVSDesignerManager.LaunchDesigner("5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70", 
                                                                           name + counter.ToString(), 
                                                                           script, 
                                                                           vsConnXml, 
                                                                           scriptViewUserArgs, 
                                                                           designertitle);
                design.DataViewHierarchy = hier;
            }
            catch
            {
                // Failures after the argument check, from the lookup to the launch, are reported
                // to the output window and the method returns normally.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorScriptDDL"));
                return;
            }
        }

        /// <summary>
        /// Opens a create-procedure designer in add-version mode, preloaded with the existing
        /// routine's details. The document name gets a random 24-letter lowercase suffix from
        /// makeRandomString, so each invocation has its own name.
        /// </summary>
        public void Click_NativeProcAddVersion(VSConnection vsConn, string nodeID, string nodeName,
                                                    IVsUIHierarchy uiHier, string schemaName,
                                                    DataViewHierarchyAccessor hier, int itemId, 
                                                    string specificName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_NativeProcAddVersions");   

            string connname = vsConn.DataConn.ConnectionName;
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            string detailsXML = null;

            // Details are looked up by specific name when the provider supports it, otherwise by
            // node ID; no module lookup is done here.
            if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, specificName);
            else
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

            AlterProcedure CreateProc_IBMObj = new AlterProcedure(vsConn.DataConn);

            CreateProc_IBMObj.SetXML(detailsXML);
            // InvocationMenu marks the object as opened from the add-version command.
            CreateProc_IBMObj.InvocationMenu = AlterProcedure.InvocationMenus.ADD_VERSION;

            string definition = null;
            string definition1 = null;

            object[] args = new object[] { definition, definition1 };
            object[] scriptViewUserArgs = args;
            string DesignerTitle;

            string vsConnXml = vsConn.GetXml();

            // Without a connection name, no designer is launched.
            if (vsConn.DataConn.ConnectionName == null)
                return;

            string name = vsConn.DataConn.ConnectionName + "." + CreateProc_IBMObj.getnativeProcName(); 

            // The random suffix is used only in the document name. The designer title is the
            // procedure object's Name.
            DesignerTitle  = makeRandomString(24, true);
            name = name + DesignerTitle;

            IBMVSScriptDesigner design = IBMVSDesignerManager.LaunchDesigner("D7C2005F-5BD7-4d2d-9186-225EB75A5132",
                                                                             "CreateSpDesigner" + name,
                                                                             CreateProc_IBMObj,
                                                                             vsConnXml,
                                                                             scriptViewUserArgs,
                                                                             CreateProc_IBMObj.Name,
                                                                             IBMVSCodeGenerator.CodeGeneratorMode.CreateVersion) as IBMVSScriptDesigner;

            if (design != null)
                design.DataViewHierarchy = hier;
        }

        /// <summary>
        /// Enables debugging on the active version. For schema S and node P, it runs ALTER
        /// PROCEDURE S.P ALTER ACTIVE VERSION ALLOW DEBUG MODE followed by the statement separator
        /// through ExecuteScriptNative. Any returned message goes to the output window, and the
        /// node path is then set to the procedure path.
        /// </summary>
        public void Click_NativeProcEnableDebugging(VSConnection vsConn, string nodeID, string nodeName,
                                                            IVsUIHierarchy uiHier, string schemaName,
                                                            DataViewHierarchyAccessor hier, int itemId, 
                                                            string specificName)
        {
            if (vsConn == null || nodeID == null || nodeID.Length == 0 || schemaName == null || schemaName.Length == 0)
                throw new System.ArgumentException("Click_NativeProcEnableDebugging");   

            string connname = "";
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            // The statement is terminated with the current statement separator exactly as Core
            // reports it.
            string statementSep = Core.StatementSeparator;
            string script = "";
            string msg = "";
            string procedureName = "";

            try
            {
                if (schemaName != null && schemaName.Trim().Length != 0) 
                    procedureName = procedureName + schemaName +".";
                procedureName = procedureName + nodeID;

                // The schema prefix is left out when the schema is blank, which cannot happen
                // after the argument check above.
                script = " ALTER PROCEDURE " + procedureName + " ALTER ACTIVE VERSION " +
                         " ALLOW DEBUG MODE \r\n" + statementSep;

                msg = vsConn.ExecuteScriptNative(script);

                // A non-empty return from the native execution is shown as is, and the node path
                // update still runs afterwards.
                if (msg != null && msg.Length != 0)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(msg);
                }

                try
                {
                    hier.SetNodePath(itemId, "/Connection/Procedures/Procedure");
                }
                catch
                {
                }
            }
            catch
            {
                string[] str_param = new string[] { procedureName };
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenEnablingDebugging", str_param));
            }
        }

        /// <summary>
        /// Counterpart of the enable handler: the same statement with DISALLOW DEBUG MODE, the same
        /// reporting, and the same localized error key on failure.
        /// </summary>
        public void Click_NativeProcDisableDebugging(VSConnection vsConn, string nodeID, string nodeName,
                                                            IVsUIHierarchy uiHier, string schemaName,
                                                            DataViewHierarchyAccessor hier, int itemId, 
                                                            string specificName)
        {
            if (vsConn == null || nodeID == null || nodeID.Length == 0 || schemaName == null || schemaName.Length == 0)
                throw new System.ArgumentException("Click_NativeProcDisableDebugging");   

            string connname = "";
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            string statementSep = Core.StatementSeparator;
            string script = "";
            string msg = "";
            string procedureName = "";

            try
            {
                if (schemaName != null && schemaName.Trim().Length != 0) 
                    procedureName = procedureName + schemaName +".";
                procedureName = procedureName + nodeID;

                script = " ALTER PROCEDURE " + procedureName + " ALTER ACTIVE VERSION " +
                         " DISALLOW DEBUG MODE \r\n" + statementSep;

                msg = vsConn.ExecuteScriptNative(script);

                if (msg != null && msg.Length != 0)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(msg);
                }

                try
                {
                    hier.SetNodePath(itemId, "/Connection/Procedures/Procedure");
                }
                catch
                {
                }
            }
            catch
            {
                string[] str_param = new string[] { procedureName };
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenEnablingDebugging", str_param));
            }
        }

        /// <summary>
        /// Returns the routine's create script, or null when ORIGIN is missing or empty or any step
        /// inside the try throws. ORIGIN N uses the definer-aware script, and every other value
        /// uses the plain script. Only the argument check can throw out of this method.
        /// </summary>
        private string getProcCreateScript ( VSConnection vsConn, string nodeID, string nodeName,
                                                  IVsUIHierarchy uiHier, string schemaName,
                                                  DataViewHierarchyAccessor hier, int itemId, 
                                                  string specificName)
        {
            string script = null;

            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                    throw new System.ArgumentException("Click_ShowViewScript");
            try
            {
                string connname = "";
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                    vsConn.DataConn.ConnectionName = connname;

                // The object is built without a connection and gets one through Parent before
                // SetXML loads the details.
                AlterProcedure CreateProc_IBMObj = new AlterProcedure();
                string detailsXML = null;

                if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                    detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, specificName);
                else
                    detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

                CreateProc_IBMObj.Parent = vsConn.DataConn;
                CreateProc_IBMObj.SetXML(detailsXML);

                object objOrigin = hier.GetObjectProperty(itemId, "ORIGIN");
                if (objOrigin != null)
                {
                    string origin = (string)objOrigin;
                    if (origin != null && origin.Length != 0)
                    {
                        // The N comparison ignores case and surrounding spaces, as in
                        // Click_ShowProcScript.
                        if (string.Compare(origin.Trim(), "N", true) == 0)
                            script = vsConn.ProceduresFolderProvider.GenerateShowScript(CreateProc_IBMObj, CreateProc_IBMObj.Definer(), true);
                        else
                            script = vsConn.ProceduresFolderProvider.GenerateShowScript(CreateProc_IBMObj);
                    }
                }
            }
            catch
            {
            }
            // The caller passes this value to the deploy form even when it is null.
            return script;
        }
        
        /// <summary>
        /// Opens the deploy form with the routine's trimmed version, or null when VERSION is
        /// missing or blank, together with its create script. Errors while building or showing the
        /// form go to the output window.
        /// </summary>
        public void Click_NativeProcDeploy(VSConnection vsConn, string nodeID, string nodeName,
                                              IVsUIHierarchy uiHier, string schemaName,
                                              DataViewHierarchyAccessor hier, int itemId, 
                                              string specificName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_NativeProcDeploy");
            string version=null;
            // VERSION is read before the try, so an exception from this lookup is not caught here.
            object objVersion = hier.GetObjectProperty(itemId, "VERSION");
            if(objVersion != null && ((objVersion).ToString().Trim().Length != 0))
            {
                version = objVersion.ToString().Trim();
            }
            try
            {
                // The script is built from the schema as given, without the module lookup that
                // other handlers apply.
                string script = getProcCreateScript ( vsConn, nodeID, nodeName, uiHier, schemaName, hier, itemId, specificName);
                frmdeploy form = new frmdeploy(vsConn,schemaName,nodeID, specificName,version,vsConn.DataConn.ConnectionName, script);
                form.ShowDialog();
            }
            catch
            {
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorLauchingDeployWiz"));
            }
          
        }

        /// <summary>
        /// Opens the package-variation form. Package collection and owner come from the routine's
        /// code generator only when VERSION is missing or blank; otherwise, or when no collection
        /// is found, both are passed as empty strings.
        /// </summary>
        public void Click_NativeProcDefinePackages(VSConnection vsConn, string nodeID, string nodeName,
                                                      IVsUIHierarchy uiHier, string schemaName,
                                                      DataViewHierarchyAccessor hier, int itemId, 
                                                      string specificName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_NativeProcDefinePackages");   
            string connname = "";
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;
            string detailsXML = null;
            if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, specificName);
            else
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

            AlterProcedure AltProcObj = new AlterProcedure(vsConn.DataConn);

            AltProcObj.SetXML(detailsXML);
            object objVersion = hier.GetObjectProperty(itemId, "VERSION");
            string version = null;
            if (objVersion != null)
                version = objVersion.ToString().Trim();

            string packageCollection = "";
            string packageOwner = "";
            // A non-empty version skips the code generator entirely.
            if (version == null || version.Length == 0)
            {
                ProcedureCodeGenerator CodeGenObj = AltProcObj.CodeGenerator();
                if (CodeGenObj != null && CodeGenObj.getPackageCollection() != null)
                {
                    packageCollection = CodeGenObj.getPackageCollection();
                    packageOwner = CodeGenObj.getPackageOwner();
                }
            }

            try
            {
                frmPackageVar form = new frmPackageVar(vsConn, schemaName, nodeID, specificName, version,
                                                       vsConn.DataConn.ConnectionName, packageCollection, packageOwner);
                form.ShowDialog();
            }
            catch
            {
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorLauchingPackagesWiz"));
            }
        }

        /// <summary>
        /// Deploys the routine as a web service through DeployMSWebService, using the
        /// module-adjusted schema and node ID, both formatted as identifiers. Failures are reported
        /// to the output window.
        /// </summary>
        public void Click_ProcMSWS(VSConnection vsConn, string nodeID, string nodeName,
                                        IVsUIHierarchy uiHier, string schemaName, 
                                        DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_ProcMSWS");   
            schemaName = getModuleName(schemaName.Trim(), hier, itemId);
            try
            {
                nodeID = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                schemaName = SQLIdentifierFormatter.FormatModelIdentifier(schemaName);
                VSProc provider = vsConn.ProceduresFolderProvider;
                provider.DeployMSWebService(schemaName, nodeID);
            }
            catch
            {
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }
        }

        /// <summary>
        /// Like Click_ProcMSWS, but it hands the schema and node ID to the provider's other deploy
        /// method unchanged, with no module lookup or identifier formatting, and reports failures
        /// with the same message key.
        /// </summary>
        public void Click_ProcIBMWS(VSConnection vsConn, string nodeID, string nodeName,
                                        IVsUIHierarchy uiHier, string schemaName, 
                                        DataViewHierarchyAccessor hier, int itemId, string uniqueName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_ProcMSWS");

            try
            {
                VSProc provider = vsConn.ProceduresFolderProvider;
                provider.DeployIBMWebService(schemaName, nodeID);
            }
            catch
            {
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));
            }
        }

        /// <summary>
        /// Registers the features this extension offers: the node types for procedures, functions
        /// and constraints, and each procedure command handled here. The base class list is
        /// populated first, then these entries are set to YES.
        /// </summary>
        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            base.ListOfFeatures.SetFeature(ModelFeature.PROCEDURES_NODE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.FUNCTIONS_NODE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.CONSTRAINTS_NODE, SupportEnum.YES);

            base.ListOfFeatures.SetFeature(ModelFeature.PROCEDURES_NODE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROCEDURE_NODE_MISC1, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_START_DEBUGGER, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_SHOW_SCRIPT, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_DELETE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_SHOWDATA, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_OPENDEFN, SupportEnum.YES);

            base.ListOfFeatures.SetFeature(ModelFeature.PROC_CLONE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.NATIVE_PROC_ADDVERSION, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.NATIVE_PROC_ENABLEDEBUG, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.NATIVE_PROC_DISABLEDEBUG, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.NATIVE_PROC_DEPLOY, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.NATIVE_PROC_DEFINEPACKAGE, SupportEnum.YES);
            base.ListOfFeatures.SetFeature(ModelFeature.PROC_MSWS, SupportEnum.YES);
        }

        /// <summary>
        /// Shows the result-set definition dialog for the routine identified by specificName. It
        /// passes the derived result sets, which stay empty if derivation throws, plus the derive
        /// command, the names and the connection XML.
        /// </summary>
        public void Click_OpenRSDefn(VSConnection vsConn, string nodeID, string nodeName,
                                        IVsUIHierarchy uiHier, string schemaName, 
                                        DataViewHierarchyAccessor hier, int itemId, 
                                        string specificName)
        {
            if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_ShowProcData");
            string connname = "";
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            VSProc provider = vsConn.ProceduresFolderProvider;
            string xml = vsConn.GetXml();
            string definition = "";

            schemaName = getModuleName(schemaName, hier, itemId);

            // The derive command is built before the result sets are derived, outside the try, so
            // failures here are not caught.
            VSCommand cmdWrapper = provider.GetDeriveResultSetRoutineCmd(schemaName, specificName);
            System.Data.DataSet ds= new System.Data.DataSet();

            try
            {
                ds = provider.DeriveResultSetsDS(schemaName, specificName);
                // The derived DataSet is passed by reference to the provider's cleanup before it
                // reaches the dialog.
                provider.cleanUpDatasetForMsBug(ref ds);
            }
            catch
            {
            }
            definition = provider.GetXmlDbObjectDetails(schemaName, specificName);
            AlterProcedure From_IBMObj = new AlterProcedure(vsConn.DataConn);
            From_IBMObj.SetXML(definition);

            ResultsetDefdlg dlg = null;
            dlg = new ResultsetDefdlg();
            dlg.Initialize(ds, cmdWrapper,schemaName, nodeID, specificName, vsConn, xml);
            dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Open SP definition UIHandler.
        /// </summary>
        public void Click_ProcOpenDefn(VSConnection vsConn, string nodeID, string nodeName,
                                        IVsUIHierarchy uiHier, string schemaName, 
                                        DataViewHierarchyAccessor hier, int itemId, string specificName)
        {
            // Opens the routine's definition in a script designer in create-version mode. The
            // designer is named connection.procedure, or connection.schema.procedure on
            // debug-routine servers. A moniker built from the routine's identity is passed as
            // validation text unless it reaches 248 characters, in which case the designer name is
            // passed.
            string connname = vsConn.DataConn.ConnectionName;

            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            string definition = null;
            schemaName = getModuleName(schemaName.Trim(), hier, itemId);

            bool debugRoutinesSupported = false;
            if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);

            string signature = "";
            object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
            if (objSignature != null)
            {
                string strSignature = (string)objSignature;
                if (strSignature != null && strSignature.Length != 0)
                    signature = strSignature.ToString();
            }

            if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                definition = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, specificName);
            else if (debugRoutinesSupported)
                definition = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, signature);
            else
                definition = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

            AlterProcedure From_IBMObj = new AlterProcedure(vsConn.DataConn);
            From_IBMObj.SetXML(definition);
            From_IBMObj.InvocationMenu = AlterProcedure.InvocationMenus.OPEN_DEFINITION;

            // On debug-routine servers the signature is also set on the loaded object.
            if (debugRoutinesSupported)
            {
                object objDebugSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
                if (objDebugSignature != null)
                    From_IBMObj.setSignature((string)objDebugSignature);
            }

            string definition1 = null;
            string definition2 = null;
            object[] args = new object[] { definition1, definition2 };
            string xml = vsConn.GetXml();

            if (vsConn.DataConn.ConnectionName == null)
                return;

            string designerName = vsConn.DataConn.ConnectionName + "." + From_IBMObj.getnativeProcName().Replace("\"", "").Trim();
            string connGuid = VSProviderUtil.GetConnGuidFromConnStr(vsConn.DbConnectionInst.ConnectionString);
            string invariantName = vsConn.DataConn.InvariantName;
            string user = From_IBMObj.getUserName();
            string owner = From_IBMObj.Definer();
            // Without a definer, the owner falls back to the routine's schema.
            if (owner == null && From_IBMObj.getSchema() != null)
                owner = From_IBMObj.getSchema();

            // Quotes become spaces and the result is trimmed before the moniker is built, so "MY
            // PROC" becomes MY PROC.
            if (nodeID != null)
                nodeID = nodeID.Replace("\"", " ").Trim();
            if (schemaName != null)
                schemaName = schemaName.Replace("\"", " ").Trim();
            if (user != null)
                user = user.Replace("\"", " ").Trim();

            // On debug-routine servers the specific name is taken from the loaded object, or set
            // to empty, rather than from the argument.
            if (debugRoutinesSupported)
            {
                if (From_IBMObj.getSpecificName() != null)
                    specificName = From_IBMObj.getSpecificName();
                else
                    specificName = "";

                designerName = vsConn.DataConn.ConnectionName + "." + From_IBMObj.getSchema().Trim() + "." +
                               From_IBMObj.getnativeProcName().Replace("\"", "").Trim();
            }

            Moniker docMk = new Moniker(Moniker.SPType, nodeID, schemaName, specificName, connGuid, invariantName, user, owner);

            string validationXML = null;
            // The moniker text is used only while it is shorter than 248 characters; otherwise the
            // designer name is passed as the validation string.
            if (docMk.ToString().Length >= 248)
                validationXML = designerName;
            else
                validationXML = docMk.ToString();

            IBMVSScriptDesigner design = IBMVSDesignerManager.LaunchDesigner("D7C2005F-5BD7-4d2d-9186-225EB75A5132",
                                                                             designerName,
                                                                             From_IBMObj,
                                                                             xml,
                                                                             args,
                                                                             From_IBMObj.Name, 
                                                                             IBMVSCodeGenerator.CodeGeneratorMode.CreateVersion,
                                                                             validationXML) as IBMVSScriptDesigner;

            design.DataViewHierarchy = hier;
            design.DataViewHierarchy = hier;
        }

        /// <summary>
        /// Builds a string of length uppercase letters A to Z and lowercases it when useLowercase
        /// is true; for example, length 3 might give qxa. A length of zero or less gives an empty
        /// string.
        /// </summary>
        private string makeRandomString(int length, bool useLowercase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();

            int i = 0;
            while (i < length)
            {
                // 26 times a value in [0,1) plus 65 is floored to a character code from 65 to 90,
                // which is A through Z.
                char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));

                builder.Append(ch);

                i++;
            }

            if (useLowercase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        /// <summary>
        /// Tests connectivity with the hierarchy connection's encrypted connection string. It first
        /// resolves the provider service GUID for the connection's invariant name; if that
        /// succeeds, it returns the connectivity test result, which can set msg. Otherwise it
        /// returns false with msg null.
        /// </summary>
        private static bool GetConnection(VSConnection vsConnInst, DataViewHierarchyAccessor hier, out string msg)
        {
            msg = null;
            Guid providerSvcGuid = Guid.Empty;
            string dbProviderInvariantName = vsConnInst.DataConn.InvariantName;
            string connStr = hier.Connection.EncryptedConnectionString;
            // Both data services are obtained from the service provider by type GUID and cast to
            // their interfaces.
            if (MVSDataHelpers.GetServiceGuidForDbProvider((Microsoft.VisualStudio.Data.DataProviderManager)(VSServiceProvider.GetService(typeof(Microsoft.VisualStudio.Data.DataProviderManager).GUID)), dbProviderInvariantName, out providerSvcGuid))
                return MVSDataHelpers.Test_DB_Connectivity((Microsoft.VisualStudio.Data.DataConnectionFactory)(VSServiceProvider.GetService(typeof(Microsoft.VisualStudio.Data.DataConnectionFactory).GUID)), providerSvcGuid, connStr, ref msg);
            return false;
        }

        /// <summary>
        /// Rewrites the SIGNATURE property for provider drop calls. For each comma-separated
        /// parameter, everything up to and including its first space is removed unless the word
        /// references appears before that space. For example, P(X INTEGER) becomes P(INTEGER), and
        /// P(INTEGER, VARCHAR(10)) becomes P(INTEGER,VARCHAR(10)). It returns null when the
        /// property is missing.
        /// </summary>
        public string getSignature(DataViewHierarchyAccessor hier, int itemId)
        {
            string Signature = null;
            string procName;
            object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
            if (objSignature == null)
                return null;

            Signature = ((string)objSignature);
            procName = "";
            string parametersSig = "";

            // Without an opening parenthesis the signature is returned unchanged, so P stays P.
            int index = Signature.IndexOf("(");
            if (index == -1)
                return Signature;

            // The head keeps the name and the opening parenthesis; only the text after it is split
            // on commas.
            string head = Signature.Substring(0, index + 1);
            procName += head;
            parametersSig += procName;
            Signature = Signature.Substring(head.Length);
            string[] strParams = Signature.Split(',');

            int i;
            for (i = 0; i < strParams.Length; i++)
            {
                int referencesIndex = strParams[i].IndexOf("references");
                int blankIndex = strParams[i].IndexOf(" ");

                // A leading space, as after a comma, has index 0, so only that space is dropped.
                // The references check is case-sensitive.
                if (blankIndex > -1 && (referencesIndex == -1 || blankIndex < referencesIndex))
                {
                    strParams[i] = strParams[i].Substring(blankIndex + 1);
                }

                parametersSig += strParams[i] + ",";
            }

            // Removes the comma appended after the last parameter.
            parametersSig = parametersSig.Remove(parametersSig.Length - 1);
            return parametersSig;
        }


        /// <summary>
        /// Launches a data web service designer in clone-package mode for the node. The service is
        /// named with the localized default name plus the incremented static counter, and the same
        /// number is appended to the document name. Launch errors are shown in a message box.
        /// </summary>
        public void Click_ProcDWS(IBM.Data.Tools.Provider.Common.VSConnection vsConn,
            string nodeID, string nodeName,
            Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier,
            string schemaName, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier,
            int itemID, string specificName)
        {
            try
            {
                string connname = vsConn.DataConn.ConnectionName;
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                    vsConn.DataConn.ConnectionName = connname;

                DataWebService From_IBMObj = new DataWebService(vsConn.DataConn);
                From_IBMObj.Parent = vsConn.DataConn;

                // The counter is incremented before the name is built, so the first service gets
                // number 1.
                webServiceCounter++;

                object[] args;
                string definition1 = null;
                string definition = null;
                string definitionXML = "";

                definitionXML = vsConn.GetXml();

                schemaName = getModuleName(schemaName.Trim(), hier, itemID);
                string nativeProcName = CNLS.loadString("DEFAULT_WEBSVCE_NAME") + webServiceCounter.ToString();

                // The user data is positional: two null script slots, service name, nodeName,
                // module-adjusted schema, nodeID and two trailing nulls.
                args = new object[8] { definition1, definition, nativeProcName, nodeName, schemaName, nodeID, null, null };
                object[] serviceUserArgs = args;

                IBMVSDesigner Design = IBMVSDesignerManager.LaunchDesigner("18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC", "Data Web Service Designer" + nodeName + webServiceCounter, From_IBMObj, definitionXML, serviceUserArgs, nativeProcName, IBMVSCodeGenerator.CodeGeneratorMode.ClonePackage);
                Design.DataViewHierarchy = hier;
            }
            catch (Exception e)
            {
                MessageBox.Show("Click_CreateDeployDWS : Error launching data web services designer. - " + e.Message);
            }

            if (vsConn == null || nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("Click_Table_Add_As_Web_Service");
        }

        /// <summary>
        /// Appends a non-blank Module property to the schema and trims the result, so schema S with
        /// module M gives S.M and schema S with no module gives S. Errors reading the property are
        /// ignored, and a missing property means no module.
        /// </summary>
        private string getModuleName(string schemaName, DataViewHierarchyAccessor hier, int itemID)
        {
            string moduleName = null;

            try
            {
                moduleName = (string)(hier.GetObjectProperty(itemID, "Module"));
            }
            catch
            {
            }
            // The module is trimmed before it is appended; a null schema fails in the Trim on
            // return.
            if (moduleName != null && moduleName.Trim().Length > 0)
            {
                schemaName = schemaName + "." + moduleName.Trim();
            }
            return schemaName.Trim();
        }

        /// <summary>
        /// Enabled only when a DTE instance exists and its debugger is in design mode, so running
        /// the procedure is unavailable during a debug session or at a break.
        /// </summary>
        public bool Enable_ShowProcData(IBM.Data.Tools.Provider.Common.VSConnection vsConn,
        string nodeID, string nodeName,
        Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier,
        string schemaName, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier,
        int itemId, string uniqueName)
        {
            if (VSServiceProvider.DteInst == null) return false;
            bool isDebugging = VSServiceProvider.DteInst.Debugger.CurrentMode != EnvDTE.dbgDebugMode.dbgDesignMode;

            return (!isDebugging);
        }

        /// <summary>
        /// Enabled for SQL-language routines that the provider reports as enabled for debugging;
        /// Visible_ProcStartDebug uses the supported flag from the same query.
        /// </summary>
        public bool Enable_ProcStartDebug(VSConnection vsConn, string nodeID, string nodeName,
                                                    IVsUIHierarchy uiHier, string schemaName,
                                                    DataViewHierarchyAccessor hier, int itemId, 
                                                    string uniqueName)
        {
                if (!IsNative_Procedure_SQLLanguage (hier, itemId))
                   return false;
    
            bool Is_Supported       = false;
            bool Is_EnabledForDebug = false;
    
            VSProc provider = vsConn.ProceduresFolderProvider;
            
            provider.QueryStatusDebug(nodeID, schemaName, uniqueName, out Is_Supported, out Is_EnabledForDebug);


            return Is_EnabledForDebug;
        }

        /// <summary>
        /// Validates each argument separately, naming the bad one in the exception. It then starts
        /// the debugger through the provider with the module-adjusted schema.
        /// </summary>
        public void Click_ProcStartDebug(VSConnection vsConn, string nodeID, string nodeName,
                                                    IVsUIHierarchy uiHier, string schemaName,
                                                    DataViewHierarchyAccessor hier, int itemId, 
                                                    string uniqueName)
        {
            if (vsConn == null)
                throw new System.ArgumentException("vsConn");

            if (nodeID == null || nodeID.Length == 0)
                throw new System.ArgumentException("nodeId");
            if (schemaName == null || schemaName.Length == 0)
                throw new System.ArgumentException("schemaName");
            if (uniqueName == null || uniqueName.Length == 0)
                throw new System.ArgumentException("uniqueName");

            VSProc provider = vsConn.ProceduresFolderProvider;
            schemaName = getModuleName(schemaName, hier, itemId);
            bool debugRoutinesSupported = false;
            if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);            

            // A non-blank SIGNATURE replaces uniqueName only on debug-routine servers; otherwise
            // the passed unique name is kept.
            object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
            if (objSignature != null)
            {
                string Signature = (string)objSignature;
                if (Signature != null && Signature.Trim().Length > 0 && debugRoutinesSupported)
                    uniqueName = Signature.ToString();
            }
            provider.LaunchDebugger(nodeID, schemaName, uniqueName);
         }

        /// <summary>
        /// Opens a script designer in clone-package mode with the routine's details loaded through
        /// From_XML in clone mode. The routine's name without quotes is the designer's document
        /// name and title, and it is also the third user-data slot.
        /// </summary>
        public void Click_ProcClone(VSConnection vsConn, string nodeID, string nodeName,
                                                      IVsUIHierarchy uiHier, string schemaName,
                                                      DataViewHierarchyAccessor hier, int itemId, 
                                                      string specificName)
        {
            string connname = vsConn.DataConn.ConnectionName;
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connname))
                vsConn.DataConn.ConnectionName = connname;

            string definition = null;
            string definition1 = null;

            string detailsXML = null;
            bool debugRoutinesSupported = false;
            if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                debugRoutinesSupported = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DEBUG_ROUTINES);

            string signature = "";
            object objSignature = hier.GetObjectProperty(itemId, "SIGNATURE");
            if (objSignature != null)
            {
                string strSignature = (string)objSignature;
                if (strSignature != null && strSignature.Length != 0)
                    signature = strSignature.ToString();
            }

            if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, specificName);
            else if (debugRoutinesSupported)
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, signature);
            else
                detailsXML = vsConn.ProceduresFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

            AlterProcedure From_IBMObj = new AlterProcedure(vsConn.DataConn);
            // From_XML with MODE_CLONE loads the details here, where the other handlers call
            // SetXML.
            From_IBMObj.From_XML(detailsXML, Core.DesignerOpenMode.MODE_CLONE);
            string vsConnXml = vsConn.GetXml();

            if (vsConn.DataConn.ConnectionName == null)
                return;

            // Quotes are stripped and the name trimmed, so "P1" becomes P1.
            string cloneName = From_IBMObj.Name.Replace("\"", "").Trim();
            object[] args = new object[] { definition1, definition, cloneName };
            object[] serviceUserArgs = args;

            IBMVSScriptDesigner design = IBMVSDesignerManager.LaunchDesigner("D7C2005F-5BD7-4d2d-9186-225EB75A5132",
                                                                             cloneName,
                                                                             From_IBMObj,
                                                                             vsConnXml,
                                                                             serviceUserArgs,
                                                                             cloneName,
                                                                             IBMVSCodeGenerator.CodeGeneratorMode.ClonePackage) as IBMVSScriptDesigner;

            design.DataViewHierarchy = hier;
        }
    }
}
