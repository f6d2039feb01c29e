/*
 * Handles the context-menu commands for one stored-procedure version node in the data explorer
 * hierarchy: activating a version, allowing or disallowing debug mode, dropping it, opening its
 * definition, showing its script, running it, stepping into it and opening the deploy and package
 * dialogs. The node's properties supply the routine and specific names, and nodeID carries the
 * version identifier that the handlers put into generated ALTER statements, drop calls, designer
 * keys and dialogs. The definition and script paths share GetProcInfoForRefresh and GetXmlVersion:
 * they fetch every version of the procedure as XML and keep only the VERSION element that matches
 * nodeID. Missing connection, schema or version arguments mostly raise ArgumentException, while
 * failures during the work are caught and reported as localized messages.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.db2vcxml;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Each public Click_ProcVer handler takes the same arguments: the connection, the version
    /// identifier, the node name, the UI hierarchy, the schema, the hierarchy accessor and the item
    /// id of the clicked node.
    /// </summary>
    public class ProcedureVersion : MExtensionBase
    {
        public ProcedureVersion()
        {
        }

        #region Extension Methods

        /// <summary>
        /// Produces the show-script text for version nodeID so that Click_ProcVerDeploy can hand it
        /// to the deploy form. If any step inside the try throws, the exception is swallowed and
        /// txt is returned while still null, so the caller receives null instead of an error. Only
        /// a null connection or an empty nodeID or schema throws.
        /// </summary>
        private string GetScriptForScroller(VSConnection vsConn, string nodeID, string schemaName, DataViewHierarchyAccessor hier, int itemId, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string nodeName)
        {
            if (vsConn != null && !string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(schemaName))
            {
                string txt = null;
                IBM.Data.Tools.IBMObjects.AlterProcedure procedure;

                try
                {
                    string connName;
                    // FixConnNameInVSCache reports through its return value whether it produced a
                    // corrected connName. The connection is renamed only in that case, and the new
                    // name stays on vsConn.DataConn after this method returns.
                    if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                    {
                        string origConnName = vsConn.DataConn.ConnectionName;
                        vsConn.DataConn.ConnectionName = connName;
                    }
                    string specName, routName;
                    // procedure comes back loaded with only the nodeID version's XML, so
                    // GenerateShowScript works on that one version. The routine and specific names
                    // are also returned but are not used here.
                    GetProcInfoForRefresh(vsConn, nodeID, schemaName, hier, itemId, out procedure, out routName, out specName);
                    txt = vsConn.ProceduresFolderProvider.GenerateShowScript(procedure, nodeID, false);
                }
                catch (Exception)
                {
                    return txt;
                }
                return txt;
            }
            throw new ArgumentException("Click_ProcVerShowScript");
        }

        /// <summary>
        /// Makes version nodeID the active version by running an ALTER PROCEDURE statement. For
        /// example, schema "S", routine "P" and nodeID "V2" give " ALTER PROCEDURE S.P ACTIVATE
        /// VERSION V2", followed by CRLF and the statement separator.
        /// </summary>
        public void Click_ProcVerActivateVersion(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn != null && !string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(schemaName))
            {
                string connName = vsConn.DataConn.ConnectionName;
                // GetObjectName returns null when the node has no ROUTINE property. String
                // concatenation treats null as empty, so the qualified name then ends at "S.".
                string procName = GetObjectName(hier, itemId, "ROUTINE");
                string specName = GetObjectName(hier, itemId, "SpecificName");
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                {
                    vsConn.DataConn.ConnectionName = connName;
                }
                {
                    VSProc pfProvider = vsConn.ProceduresFolderProvider;
                    string xmlConn = vsConn.GetXml();
                    // Core.StatementSeparator is placed after the CRLF so that the native script
                    // runner sees a terminated statement.
                    string delimiter = Core.StatementSeparator;
                    string sqlCmd = "";
                    string actSchema = "";
                    try
                    {
                        if (schemaName != null)
                        {
                            // The schema qualifier is added only when schemaName has
                            // non-whitespace content. The untrimmed value is the one concatenated.
                            if (schemaName.Trim().Length > 0)
                            {
                                actSchema = actSchema + schemaName + ".";
                            }
                        }
                        actSchema = actSchema + procName;
                        sqlCmd = " ALTER PROCEDURE " + actSchema + " ACTIVATE VERSION " + nodeID + "\r\n" + delimiter;
                        // A non-empty return is treated as error text and written to the output
                        // pane, and the method carries on to the node update. An exception instead
                        // goes to the outer catch.
                        string errors = vsConn.ExecuteScriptNative(sqlCmd);

                        if (!string.IsNullOrEmpty(errors))
                        {
                            VSServiceProvider.OutputManagerInst.AddMessage(errors);
                        }
                        try
                        {
                            // The node is set back to the versions path so that the explorer
                            // reflects the change. This call has its own catch, so a failure here
                            // never reaches the outer catch and never reports the ALTER as failed.
                            hier.SetNodePath(itemId, "/Connection/Procedures/Procedure/Versions");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (Exception)
                    {
                        // The order of the message arguments matters to the localized text:
                        // version first, then the qualified routine name.
                        string[] msgStrings = { nodeID, actSchema };
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenActivatingVersion", msgStrings));
                        return;
                    }
                }
                return;
            }
            throw new ArgumentException("Click_ProcVerActivateVersion");
        }

        /// <summary>
        /// Opens a designer on the definition of a single version. The procedure's version list is
        /// looked up by specific name or by routine name, GetXmlVersion narrows it to nodeID, and
        /// the result is loaded into an AlterProcedure marked OPEN_DEFINITION. None of this is
        /// wrapped in a try block, so exceptions propagate to the caller.
        /// </summary>
        public void Click_ProcVerOpenDef(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string connName = vsConn.DataConn.ConnectionName;
            string routName = GetObjectName(hier, itemId, "ROUTINE");
            string specName = GetObjectName(hier, itemId, "SpecificName");
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
            {
                vsConn.DataConn.ConnectionName = connName;
            }
            VSProc pfProvider = vsConn.ProceduresFolderProvider;
            string strVerXml = null;
            // The lookup key follows the provider's capability: the specific name when the
            // provider supports specific names, otherwise the routine name. GetProcInfoForRefresh
            // makes the same choice with the test inverted.
            if (vsConn.ProceduresFolderProvider.SupportsSpecificName())
            {
                strVerXml = vsConn.ProceduresFolderProvider.DeriveVersions(schemaName, specName);
            }
            else
            {
                strVerXml = vsConn.ProceduresFolderProvider.DeriveVersions(schemaName, routName);
            }

            // create a dummy procedure with version as its definition
            strVerXml = GetXmlVersion(strVerXml, nodeID);
            // This procedure object holds only the chosen version's XML and is flagged as opened for its
            // definition, not as the whole procedure.
            IBM.Data.Tools.IBMObjects.AlterProcedure procedure = new IBM.Data.Tools.IBMObjects.AlterProcedure(vsConn.DataConn);
            // The procedure is constructed with the connection, so its Parent does not need to be
            // assigned separately as it is in GetProcInfoForRefresh.
            procedure.SetXML(strVerXml);
            procedure.InvocationMenu = IBM.Data.Tools.IBMObjects.AlterProcedure.InvocationMenus.OPEN_DEFINITION;
            string xmlConn = vsConn.GetXml();

            // A designer is launched only when the connection has a name, because that name forms
            // the start of the document name below.
            if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.ConnectionName != null)
            {
                string verSchema = procedure.getSchema();
                string VersType = procedure.getVersion();
                string procedureNameVer;
                string connType;

                // The document name joins the connection name, procedure.getnativeProcName() and the version, separated
                // by dots, so each version gets its own designer window.
                procedureNameVer = vsConn.DataConn.ConnectionName + "." + procedure.getnativeProcName() + "." + VersType;
                connType = VSProviderUtil.GetConnGuidFromConnStr(vsConn.DbConnectionInst.ConnectionString);
                string invName = vsConn.DataConn.InvariantName;
                // This name is the procedure name and the version separated by a slash; for
                // example, "P" and "V2" give "P/V2". It is passed to LaunchDesigner right after
                // the user data.
                string procedureNameVerMoniker = procedure.Name + "/" + VersType;

                // The moniker combines the SP type, the version identifier, a fixed code, the
                // specific name, the connection GUID, the invariant name, the version's schema and
                // the version. Its string form is the last argument to LaunchDesigner.
                Moniker proMoniker = new Moniker(Moniker.SPType, nodeID, "ADMF001", specName, connType, invName, verSchema, VersType);

                // The designer opens in WritePrivate code-generator mode and is then given the
                // hierarchy so that it can refer back to the explorer node.
                IBMVSScriptDesigner uiCore = IBMVSDesignerManager.LaunchDesigner("D7C2005F-5BD7-4d2d-9186-225EB75A5132", procedureNameVer, procedure, xmlConn, new object[] { null, null }, procedureNameVerMoniker, IBMVSCodeGenerator.CodeGeneratorMode.WritePrivate, proMoniker.ToString()) as IBMVSScriptDesigner;
                (uiCore as IBMVSDesigner).DataViewHierarchy = hier;
                (uiCore as IBMVSDesigner).DataViewHierarchy = hier;
            }
        }

        /// <summary>
        /// Generates the show-script text for version nodeID and opens it in a new script designer
        /// window. Any exception after the argument check is reported with the ErrorScriptDDL
        /// message and is not rethrown.
        /// </summary>
        public void Click_ProcVerShowScript(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn != null && !string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(schemaName))
            {
                try
                {
                    string connName;
                    if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                    {
                        string origConnName = vsConn.DataConn.ConnectionName;
                        vsConn.DataConn.ConnectionName = connName;
                    }
                    AlterProcedure procedure;
                    string specName, routName;
                    GetProcInfoForRefresh(vsConn, nodeID, schemaName, hier, itemId, out procedure, out routName, out specName);
                    string txt = vsConn.ProceduresFolderProvider.GenerateShowScript(procedure, nodeID, false);

                    // Script Designer launch ----------------------------------
                    string scriptKey, scriptMoniker;

                    ScriptObj script = new ScriptObj();
                    script.ScriptText = txt;
                    script.Parent = vsConn.DataConn;
                    // The key has no separator after the prefix. For example, connection "C", node
                    // "N", schema "S", routine "P" and version "V2" give
                    // "//ProcScriptViewC/N/S/P/V2".
                    scriptKey = "//ProcScriptView"
                        + vsConn.DataConn.ConnectionName
                        + "/" + nodeName
                        + "/" + schemaName
                        + "/" + routName
                        + "/" + nodeID;
                    object[] userData = new object[] { "ScriptView Designer " + 0 };
                    string xmlConn = vsConn.GetXml();
                    // The counter moniker is the designer GUID followed by the connection GUID, so
                    // script windows are numbered per connection. AddCounter is called before
                    // IncrementCounter and GetDesignerCounter read the counter.
                    scriptMoniker = "5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70" + vsConn.GetConnGuid();
                    MExtensionFactory.AddCounter(scriptMoniker);
                    // Appending the incremented counter gives each launch a different document
                    // key, so repeated clicks open new windows rather than reusing one.
                    // GetDesignerCounter supplies the number shown in the window title.
                    IBMVSDesigner scriptDesigner = IBMVSDesignerManager.LaunchDesigner("5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70", scriptKey + Convert.ToString(MExtensionFactory.IncrementCounter(scriptMoniker)), script, xmlConn,
                        userData
                        , CNLS.loadString("ScriptDesignerTitle") + MExtensionFactory.GetDesignerCounter(scriptMoniker) + "-" + vsConn.DataConn.ConnectionName
                        );
                    scriptDesigner.DataViewHierarchy = hier;
                }
                catch (Exception)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorScriptDDL"));
                    return;
                }
                return;
            }
            throw new ArgumentException("Click_ProcVerShowScript");
        }

        /// <summary>
        /// Builds a procedure object for a single version: the version list comes from the specific name when
        /// the provider supports it, otherwise from the routine name, and it is then narrowed to
        /// nodeID. Parent is set before SetXML, so the XML is loaded into an object already bound
        /// to the connection.
        /// </summary>
        private void GetProcInfoForRefresh(VSConnection vsConn, string nodeID, string schemaName, DataViewHierarchyAccessor hier, int itemId, out IBM.Data.Tools.IBMObjects.AlterProcedure procedure, out string RoutName, out string specName)
        {
            procedure = new AlterProcedure();
            string strVerXml = null;
            // These outputs go back to the callers; Click_ProcVerShowScript puts the routine name
            // into its script key.
            RoutName = GetObjectName(hier, itemId, "ROUTINE");
            specName = GetObjectName(hier, itemId, "SpecificName");
            if (!vsConn.ProceduresFolderProvider.SupportsSpecificName())
            {
                strVerXml = vsConn.ProceduresFolderProvider.DeriveVersions(schemaName, RoutName);
            }
            else
            {
                strVerXml = vsConn.ProceduresFolderProvider.DeriveVersions(schemaName, specName);
            }
            // GetXmlVersion throws NullReferenceException when no VERSION element matches nodeID,
            // so an unknown version fails here before the procedure is loaded.
            strVerXml = GetXmlVersion(strVerXml, nodeID);
            procedure.Parent = vsConn.DataConn;
            procedure.SetXML(strVerXml);
        }

        /// <summary>
        /// Shows the run-options dialog for one version and displays the result in a results
        /// designer. Each exception, including the ArgumentException below, is caught at the end
        /// and shown in a message box.
        /// </summary>
        public void Click_ProcVerRun(VSConnection vsConn, string version, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            try
            {
                string procName, specName;
                procName = GetObjectName(hier, itemId, "ROUTINE");
                specName = GetObjectName(hier, itemId, "SpecificName");

                // A null schemaName or version fails here with NullReferenceException, which
                // reaches the same catch and shows RoutineExecError. The test below then rejects
                // values that are empty or whitespace-only.
                schemaName = schemaName.Trim();
                version = version.Trim();

                if (vsConn == null || schemaName == null || schemaName.Length == 0 || version == null || version.Length == 0)
                {
                    throw new ArgumentException("Click_ProcVerRun");
                }

                ProcedureRunOptionsDlg dlg = null;
                ProcParamDataView widget;
                VSProc pfProvider = vsConn.ProceduresFolderProvider;
                string displayName = "";

                // Both branches build the same dialog, and only the display name differs. For
                // example, specific name "SQL1" and routine "P" give "SQL1(P)", while equal names
                // give just "SQL1".
                if (!specName.Equals(procName))
                {
                    dlg = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.RUN, vsConn, schemaName, specName, procName, version);
                    displayName = specName + "(" + procName + ")";
                }
                else
                {
                    dlg = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.RUN, vsConn, schemaName, specName, procName, version);
                    displayName = specName;
                }
                dlg.ShowDialog();
                // DoEvents lets pending window messages run after the modal dialog closes and
                // before its widget is read and the dialog is disposed.
                System.Windows.Forms.Application.DoEvents();
                widget = dlg.ProcedureRuntOptionWidget;
                dlg.Dispose();
                if (dlg.DialogResult != System.Windows.Forms.DialogResult.Cancel)
                {
                    object result = widget.Result;
                    VSCommand cmd = widget.vsCmd;
                    // A null result is replaced with an empty DataTable so that the results
                    // designer always gets a non-null first entry.
                    if (result == null)
                    {
                        result = new DataTable();
                    }
                    // This array is the designer's UserData layout: result, the "PROC" tag,
                    // schema, display name, command, connection name, connection, specific name
                    // and version.
                    object[] msgParams = new object[] { result, "PROC",
                        schemaName, displayName,
                        cmd, vsConn.DataConn.Name, vsConn, specName, version
                    };
                    IBMVSDesigner designer = null;
                    // The results window is keyed by "schema.specName" without the version, so
                    // running any version of "S.SQL1" reuses the same open window.
                    designer = IBMVSDesignerManager.FindDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D", schemaName + "." + specName);
                    if (designer != null)
                    {
                        // An open window gets the new UserData, and its first view is then
                        // refreshed and activated. A failure to take focus is ignored.
                        designer.UserData = msgParams;
                        designer.DataViewHierarchy = hier;
                        IBMVSDesignerView viewWidget = null;
                        viewWidget = designer.ListOfDesignerViews[0] as IBMVSDesignerView;
                        viewWidget.RefreshViewData();
                        viewWidget.Activate();
                        designer.Activate();
                        try
                        {
                            viewWidget.Focus();
                        }
                        catch (Exception)
                        { // ignore
                        }
                        return;
                    }
                    // With no window open, a new results designer is launched with a null core
                    // object and empty strings, and it reads everything from msgParams.
                    designer = IBMVSDesignerManager.LaunchDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D", schemaName + "." + specName, (IBMObjects.Core)null, "", msgParams, "");
                    designer.DataViewHierarchy = hier;
                }
                return;
            }
            catch (Exception ex)
            {
                // The localized choice depends only on the message prefix.
                // ArgumentException("Click_ProcVerRun") has a message that starts with "Click", so
                // invalid arguments show RoutineExecError.
                if (ex.Message.StartsWith("Proc") == false )
                {
                    System.Windows.Forms.MessageBox.Show(CNLS.loadString("RoutineExecError"));
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(CNLS.loadString("RoutineExecNotSupp"));
                }
                return;
            }
        }

        /// <summary>
        /// Starts the debugger on this version after checking each required argument in turn. Each
        /// failed check throws ArgumentException naming that argument.
        /// </summary>
        public void Click_ProcVerStepInto(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn == null)
            {
                throw new ArgumentException("vsConn");
            }
            if (nodeID == null || nodeID.Length == 0)
            {
                throw new ArgumentException("nodeId");
            }
            if (schemaName == null || schemaName.Length == 0)
            {
                throw new ArgumentException("schemaName");
            }

            string procName = GetObjectName(hier, itemId, "ROUTINE");
            string specName = GetObjectName(hier, itemId, "SpecificName");
            // The version identifier nodeID is passed as the last LaunchDebugger argument under
            // the local name objConnName.
            string objConnName = nodeID;

            // A node without a SpecificName property cannot be debugged, so it is rejected before
            // the provider is called.
            if (specName == null || specName.Length == 0)
            {
                throw new ArgumentException("uniqueName");
            }

            VSProc p = vsConn.ProceduresFolderProvider;
            p.LaunchDebugger(procName, schemaName, specName, objConnName);
        }

        /// <summary>
        /// Follows the same steps as Click_ProcVerActivateVersion with a different clause. Schema
        /// "S", routine "P" and version "V2" give " ALTER PROCEDURE S.P ALTER VERSION V2 ALLOW
        /// DEBUG MODE", followed by CRLF and the separator.
        /// </summary>
        public void Click_ProcVerEnableDebugging(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn != null && !string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(schemaName))
            {
                string connName = vsConn.DataConn.ConnectionName;
                string procName = GetObjectName(hier, itemId, "ROUTINE");
                string specName = GetObjectName(hier, itemId, "SpecificName");
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                {
                    vsConn.DataConn.ConnectionName = connName;
                }
                {
                    VSProc pfProvider = vsConn.ProceduresFolderProvider;
                    string xmlConn = vsConn.GetXml();
                    string delimiter = Core.StatementSeparator;
                    string sqlCmd = "";
                    string actSchema = "";
                    try
                    {
                        if (schemaName != null)
                        {
                            if (schemaName.Trim().Length > 0)
                            {
                                actSchema = actSchema + schemaName + ".";
                            }
                        }
                        actSchema = actSchema + procName;
                        // The version is written unquoted into the statement, just as in the
                        // activate handler.
                        sqlCmd = " ALTER PROCEDURE " + actSchema + " ALTER VERSION " + nodeID + " ALLOW DEBUG MODE \r\n" + delimiter;
                        string errors = vsConn.ExecuteScriptNative(sqlCmd);

                        if (!string.IsNullOrEmpty(errors))
                        {
                            VSServiceProvider.OutputManagerInst.AddMessage(errors);
                        }
                        try
                        {
                            hier.SetNodePath(itemId, "/Connection/Procedures/Procedure/Versions");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (Exception)
                    {
                        string[] msgStrings = { nodeID, actSchema };
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenEnablingDebugForVersion", msgStrings));
                        return;
                    }
                }
                return;
            }
            throw new ArgumentException("Click_ProcVerEnableDebugging");
        }

        /// <summary>
        /// Mirrors Click_ProcVerEnableDebugging but emits DISALLOW DEBUG MODE. Failures are
        /// reported with the same message key that the enable handler uses.
        /// </summary>
        public void Click_ProcVerDisableDebugging(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn != null && !string.IsNullOrEmpty(nodeID) && !string.IsNullOrEmpty(schemaName))
            {
                string connName = vsConn.DataConn.ConnectionName;
                string procName = GetObjectName(hier, itemId, "ROUTINE");
                string specName = GetObjectName(hier, itemId, "SpecificName");
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                {
                    vsConn.DataConn.ConnectionName = connName;
                }
                {
                    VSProc pfProvider = vsConn.ProceduresFolderProvider;
                    string xmlConn = vsConn.GetXml();
                    string delimiter = Core.StatementSeparator;
                    string sqlCmd = "";
                    string actSchema = "";
                    try
                    {
                        if (schemaName != null)
                        {
                            if (schemaName.Trim().Length > 0)
                            {
                                actSchema = actSchema + schemaName + ".";
                            }
                        }
                        actSchema = actSchema + procName;
                        sqlCmd = " ALTER PROCEDURE " + actSchema + " ALTER VERSION " + nodeID + " DISALLOW DEBUG MODE \r\n" + delimiter;
                        string errors = vsConn.ExecuteScriptNative(sqlCmd);

                        if (!string.IsNullOrEmpty(errors))
                        {
                            VSServiceProvider.OutputManagerInst.AddMessage(errors);
                        }
                        try
                        {
                            hier.SetNodePath(itemId, "/Connection/Procedures/Procedure/Versions");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (Exception)
                    {
                        string[] msgStrings = { nodeID, actSchema };
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenEnablingDebugForVersion", msgStrings));
                        return;
                    }
                }
                return;
            }
            throw new ArgumentException("Click_ProcVerDisableDebugging");
        }

        /// <summary>
        /// Asks for confirmation, drops version nodeID and then removes its node from the
        /// hierarchy. Unlike the other handlers, the argument check sits inside the try, so invalid
        /// arguments are reported through the ErrorCodegenDeletingSPVersion message and are not
        /// thrown to the caller.
        /// </summary>
        public void Click_ProcVerDelete(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            // Declared outside the try so that the catch message can use whatever part of the
            // qualified name was built before the failure, or the empty string.
            string qualifiedRoutineName = "";
            try
            {
                if (vsConn == null || schemaName == null || schemaName.Length == 0 || nodeID == null || nodeID.Length == 0)
                {
                    throw new ArgumentException("Click_ProcVerDelete");
                }
                object oRoutine = hier.GetObjectProperty(itemId, "ROUTINE");
                string RoutineName = null;
                if (oRoutine != null && oRoutine.ToString().Trim().Length > 0)
                {
                    RoutineName = oRoutine.ToString().Trim();
                }
                if (schemaName != null)
                {
                    if (schemaName.Trim().Length > 0)
                    {
                        // The schema is trimmed here; for example, " S " and routine "P" give
                        // "S.P".
                        qualifiedRoutineName = qualifiedRoutineName + schemaName.Trim() + ".";
                    }
                }
                if (RoutineName != null)
                {
                    qualifiedRoutineName = qualifiedRoutineName + RoutineName;
                }
                string[] msgStrings = { nodeID.Trim(), qualifiedRoutineName };
                System.Windows.Forms.DialogResult MResult = System.Windows.Forms.MessageBox.Show(CNLS.loadString("DeleteWindowMessage_SPVersion", msgStrings),CNLS.loadString("Warning"),System.Windows.Forms.MessageBoxButtons.YesNo); 
                // Any answer other than Yes returns before anything is dropped.
                if (MResult != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
                VSProc DfProvider  = vsConn.ProceduresFolderProvider;
                (DfProvider as VSDbProviderObjectBase).ExecuteDropObject(schemaName, RoutineName, nodeID);
                // The node is removed only after ExecuteDropObject returns without throwing, so a
                // failed drop leaves the node in place.
                hier.DropObjectNode(itemId);
            }
            catch (Exception)
            {
                string[] msgParams = { nodeID, qualifiedRoutineName };
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenDeletingSPVersion", msgParams));
            }
        }

        /// <summary>
        /// Opens the deploy dialog for this version after checking the connection, schema and
        /// version. The routine and specific names are read and trimmed, and they stay null when
        /// the node lacks the property.
        /// </summary>
        public void Click_ProcVerDeploy(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string RoutineName = null;
            string SpecificName = null;
            if (vsConn == null)
            {
                throw new ArgumentException("Click_NativeProcDeploy");
            }
            if (schemaName != null && schemaName.Length != 0)
            {
                if (nodeID != null && nodeID.Length != 0)
                {
                    object oRoutine = hier.GetObjectProperty(itemId, "ROUTINE");
                    if (oRoutine != null && oRoutine.ToString().Trim().Length > 0)
                    {
                        RoutineName = oRoutine.ToString().Trim();
                    }
                    object oSpecific = hier.GetObjectProperty(itemId, "SpecificName");
                    if (oSpecific != null && oSpecific.ToString().Trim().Length > 0)
                    {
                        SpecificName = oSpecific.ToString().Trim();
                    }
                    try
                    {
                        // The script comes from GetScriptForScroller, which returns null when
                        // generation fails, so the form can receive a null script.
                        string script = GetScriptForScroller(vsConn, nodeID, schemaName, hier, itemId, uiHier, nodeName);
                        frmdeploy deployForm = new frmdeploy(vsConn, schemaName, RoutineName, SpecificName, nodeID, vsConn.DataConn.ConnectionName, script);
                        deployForm.ShowDialog();
                    }
                    catch
                    {
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorLauchingDeployWiz"));
                    }
                    return;
                }
            }
            throw new ArgumentException("Click_NativeProcDeploy");
        }

        /// <summary>
        /// Follows the same checks and name reading as Click_ProcVerDeploy, but opens the
        /// package-variable dialog with no script and two null trailing arguments.
        /// </summary>
        public void Click_ProcVerDefinePackages(VSConnection vsConn, string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            string RoutineName = null;
            string SpecificName = null;
            if (vsConn == null)
            {
                throw new ArgumentException("Click_NativeProcDefinePackages");
            }
            if (schemaName != null && schemaName.Length != 0)
            {
                if (nodeID != null && nodeID.Length != 0)
                {
                    object oRoutine = hier.GetObjectProperty(itemId, "ROUTINE");
                    if (oRoutine != null && oRoutine.ToString().Trim().Length > 0)
                    {
                        RoutineName = oRoutine.ToString().Trim();
                    }
                    object oSpecific = hier.GetObjectProperty(itemId, "SpecificName");
                    if (oSpecific != null && oSpecific.ToString().Trim().Length > 0)
                    {
                        SpecificName = oSpecific.ToString().Trim();
                    }
                    try
                    {
                        frmPackageVar PackageDefinition = new frmPackageVar(vsConn, schemaName, RoutineName, SpecificName, nodeID, vsConn.DataConn.ConnectionName, null, null);
                        PackageDefinition.ShowDialog();
                    }
                    catch
                    {
                        VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorLauchingPackagesWiz"));
                    }
                    return;
                }
            }
            throw new ArgumentException("Click_NativeProcDefinePackages");
        }
        #endregion

        #region private Methods
        // Ideally this kind of functionality should be in the XML DOM, but for now we can live with this
        private string GetXmlVersion(string xml, string ver)
        {
            // Cuts the XML list of versions down to one element. For version "V2" the XPath is
            // "NewDataSet/VERSION[VERSION='V2']", and the first matching element is returned with
            // its own tags. When nothing matches, verNode is null and reading OuterXml throws
            // NullReferenceException.
            XmlDocument xd = new XmlDocument();
            // Setting XmlResolver to null stops LoadXml from fetching external resources that the
            // XML refers to.
            xd.XmlResolver = null;

            xd.LoadXml(xml);

            string xpath = "NewDataSet/VERSION[VERSION='" + ver + @"']";
            XmlNode verNode = xd.SelectSingleNode(xpath);
            return verNode.OuterXml;
        }
        /// <summary>
        /// Reads one property of the hierarchy node and returns it trimmed, or null when the
        /// property is missing or only whitespace. Callers pass "SpecificName", the property the
        /// versions enumerator sets.
        /// </summary>
        private string GetObjectName(Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId, string propID)
        {
            string objName = null;

            object oSchemaName = hier.GetObjectProperty(itemId, propID);
            // A whitespace-only value counts as missing. For example, "  " yields null, while " P
            // " yields "P".
            if (oSchemaName != null && oSchemaName.ToString().Trim().Length > 0)
            {

                objName = oSchemaName.ToString().Trim();
            }
            return objName;
        }
        #endregion
        #region Signup Feature List
        /// <summary>
        /// Runs the base registration first and then sets each of the ten SP_VER features to
        /// SupportEnum.NOTSUPPORT, so these settings are applied after the base list has been
        /// filled.
        /// </summary>
        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_OPENDEF, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_ACTIVATE_VER, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_SHOWSCRIPT, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_RUN, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_STEPINTO, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_ENABLEDEBUG, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_DISABLEDEBUG, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_DELETE, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_DEPLOY, SupportEnum.NOTSUPPORT);
            base.ListOfFeatures.SetFeature(ModelFeature.SP_VER_DEFINEPACKAGES, SupportEnum.NOTSUPPORT);
        }
        #endregion
    }
}
