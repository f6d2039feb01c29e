/*
 * Provides the result-set node of a stored procedure in the data view, and marks Refresh as
 * unsupported for it. Enumerate first asks the procedures provider to derive the result sets
 * directly. If that throws, it traces the error and falls back to an empty reader. It then opens a
 * modal result-set definition dialog seeded with any existing definition and the procedure's XML
 * details. Unless the user cancels, it derives the result sets again. A failure inside that
 * fallback shows a localized error, and the reader already assigned at that point is returned.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.IBMObjects;

using IDbConnection = System.Data.IDbConnection;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Derived Extension ProcedureRSet
    /// </summary>
    public class ProcedureRSet : MExtensionBase
    {
        #region Constructor
		/// <summary>
		/// Derived Extension Class Constructor.
		/// </summary>
		public ProcedureRSet()
        {
			#region Class_Constructors
			#endregion
        }
        #endregion

        #region Version related extensions

        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            // Refresh is turned off only for this node, after the base list is built.
            this.ListOfFeatures.SetFeature(ModelFeature.Refresh, SupportEnum.NotSupported);
            return;
        }

        #endregion

		#region Obtain details
		/// <summary>
        /// Retrieve metadata.
        /// </summary>
        public override DataReader Enumerate(string typeNameFromHier, IBM.Data.Tools.Provider.Common.VSConnection vsConnection, string typeName, object[] restrictions, string sort)
        {
            DataReader dataReader = null;

            // Index 0 must hold the procedure name and index 1 the schema, and both must be
            // non-empty.
            if (restrictions == null ||
                restrictions.Length < 2 ||
                restrictions[0] == null || String.IsNullOrEmpty(restrictions[0].ToString()) ||
                restrictions[1] == null || String.IsNullOrEmpty(restrictions[1].ToString()) ||
                vsConnection == null)
                throw new System.ArgumentException("ProcedureRSet Enumerate");

            #region METADATA_RETRIEVE
            string procedureName = restrictions[0].ToString();
            string schemaName = restrictions[1].ToString();
            try
            {
                #region CREATE_REFORM_TABLE
                if (vsConnection.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(IBM.Data.Tools.Provider.Common.ProviderFeature.HiddenSchema) == true)
                {
                    // When the provider reports the HiddenSchema feature, this suffix is joined to
                    // the procedure name with a dot. The changed name is then used by the first
                    // derivation and by every call in the fallback path.
                    string hiddenSchemaSuffix = "IGNOR_MODULE_IMPLEMENTATION_4NOW_LID014504";
                    procedureName = procedureName + "." + hiddenSchemaSuffix;
                }
                #endregion

                #region RSET_ENUMERATE_CALL
                // Only the first table of the derived DataSet becomes the reader's source; any
                // further tables are ignored.
                DataSet ds = vsConnection.ProceduresFolderProvider.DeriveResultSetsDS(procedureName, schemaName);
                dataReader = new AdoDotNetDataTableReader(ds.Tables[0]);
                #endregion
            }
            catch (Exception e)
            {
                #region SHOW_RSET_DIALOG_IF_FAILED
                try
                {
                    VSTrace.WriteLineIf(VSTrace.GetTraceSwitch(VSComponent.Obj_Connect).TraceInfo, "Error discovering result set. Now trying to open UI" + e.Message);
                    VsaiDB2Trace.FncData(689, 1, e.StackTrace);
                    // An empty table reader is assigned before the dialog steps. A cancelled
                    // dialog or a later exception then returns an empty result instead of null.
                    dataReader = new AdoDotNetDataTableReader(new DataTable());

                    string connName = vsConnection.DataConn.ConnectionName;
                    if (IBM.Data.Tools.Provider.Package.Common.VSServiceProvider.FixConnNameInVSCache(vsConnection.DataConn.ConnString, vsConnection.DataConn.InvariantName, out connName))
                    {
                        vsConnection.DataConn.ConnectionName = connName;
                    }

                    #region RESULTSET_DEFINITION_DLG_CALL
                    VSProc objectProvider = vsConnection.ProceduresFolderProvider;
                    string vsConnectionXml = vsConnection.GetXml();

                    string xmlString = "";
                    VSCommand cmd = vsConnection.ProceduresFolderProvider.GetDeriveResultSetRoutineCmd(procedureName, schemaName);
                    DataSet ds = new DataSet();
                    #endregion

                    #region Try to start result set designer
					#region PROCEDURES_FOLDER_PROVIDER
					try
					{
						// If the existing definition cannot be read, the exception is dropped and
						// ds stays the empty DataSet made above, so the dialog still opens with
						// nothing filled in.
						ds = vsConnection.ProceduresFolderProvider.getResultSetDefDataset(vsConnection, procedureName, schemaName);
						vsConnection.ProceduresFolderProvider.cleanUpDatasetForMsBug(ref ds);
					}
					catch
					{
					}
					#endregion

					// The procedure's XML details are loaded into an AlterProcedure only to read
					// its Name, which the dialog gets alongside the possibly suffixed
					// procedureName.
					xmlString = objectProvider.GetXmlDbObjectDetails(procedureName, schemaName);
                    AlterProcedure proc = new AlterProcedure(vsConnection.DataConn);
                    proc.SetXML(xmlString);


                    ResultsetDefdlg rsdefn = null;
                    rsdefn = new ResultsetDefdlg();
                    rsdefn.Initialize(ds, cmd, procedureName, proc.Name, schemaName, vsConnection, vsConnectionXml);
                    rsdefn.StartPosition = FormStartPosition.CenterScreen;
                    // This is modal, so Enumerate blocks here until the user closes the dialog.
                    rsdefn.ShowDialog();

                    // On Cancel, the empty reader assigned earlier is kept.
                    if (rsdefn.DialogResult == DialogResult.Cancel)
                    {
                        #region SHOW_DIALOG_IF_CANCEL_PRESSED
                        #endregion
                    }
                    else
                    {
                        // Any other result derives again with the same names; a null DataSet
                        // leaves the empty reader in place.
                        ds = vsConnection.ProceduresFolderProvider.DeriveResultSetsDS(procedureName, schemaName);
                        if (ds != null)
                        {
                            dataReader = new AdoDotNetDataTableReader(ds.Tables[0]);
                        }
                    }
                    // Forms shown with ShowDialog are not disposed on close, so the dialog is
                    // released here.
                    rsdefn.Dispose();
                    #endregion
                }
                catch (Exception ex)
                {
                    VSTrace.WriteLineIf(VSTrace.GetTraceSwitch(VSComponent.Obj_Connect).TraceInfo, "Error showing result set definition UI" + ex.Message);
                    VsaiDB2Trace.FncData(689, 2, ex.StackTrace);

                    // The user sees only the localized message, while the exception text goes to
                    // the trace output above.
                    MessageBox.Show(CNLS.loadString("Error_Rs"));
                }
                #endregion
            }
            #endregion
            #region OTHER_METADATA_RETRIEVE
            #endregion
            // Any failure inside Enumerate is handled there, so callers only see an exception from
            // the argument check at the top.
            return dataReader;
        }
        #endregion

		#region Extension functions
		#endregion

        #region Extension MenuHandlers

        /// <summary>
        /// Open Rset Definition IBM.Data.Tools.Extension.Procedure.Rset.
        /// </summary>
        public void Click_OpenRSDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
			#region OPEN_RSET_DEFN_HANDLER
			#endregion
			
            MessageBox.Show("inside");
            return;
        }
        #endregion
    }
}
