/*
 * Enumerates the result-set details of one stored procedure, identified by schema, procedure and
 * owner restrictions, for the data-view hierarchy. It first asks the procedures folder provider
 * for a ready-made reader. If that throws, it falls back to a path that opens the result-set
 * definition dialog when the routine has no recorded result sets, then derives the result sets
 * again. Failures on that fallback path are traced and shown in a message box rather than thrown.
 * It also registers object support as extension-supported in the feature list.
 */
using Microsoft.VisualStudio.Data.AdoDotNet;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Extension.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.ModelExtension.Common;


namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class ProcedureRSetSE : MExtensionBase
    {
        public ProcedureRSetSE()
        {
        }

        public override DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection,
                                    string typeName, object[] restrictions, string sort)
        {
            DataReader dataReader = null;
            string sSchemaName = null;
            string sProcName = null;
            string sOwner = null;
            VSCommand vsCmd;
            DataSet resultsetDefDataSet = null;
            string routineName = null;
            // Three restrictions are required here (schema, procedure, owner), unlike the sibling
            // enumerators, which need only two.
            if (vsConnection == null ||

                restrictions == null ||

                restrictions.Length < 3 ||

                restrictions[0] == null ||
                restrictions[0].ToString() == null ||
                restrictions[0].ToString().Length == 0 ||

                restrictions[1] == null ||
                restrictions[1].ToString() == null ||
                restrictions[1].ToString().Length == 0 ||

                restrictions[2] == null ||
                restrictions[2].ToString() == null ||
                restrictions[2].ToString().Length == 0)
            {
                // Any missing or empty restriction fails here, before any provider call is made.
                throw new ArgumentException("ProcedureRSet Enumerate");
            }

            sSchemaName = restrictions[0].ToString();
            sProcName = restrictions[1].ToString();
            sOwner = restrictions[2].ToString();

            try
            {
                // Primary path: the provider builds the reader directly from schema, procedure and
                // owner, and any exception switches to the dialog fallback below.
                dataReader = vsConnection.ProceduresFolderProvider.GetDataReaderRSDetails(sSchemaName, sProcName, sOwner);
            }
            catch (Exception e)
            {
                VSTrace.WriteLineIf(VSTrace.GetTraceSwitch(VSComponent.DataConnection).TraceInfo, "Error discovering result set. Now trying to open UI" + e.Message);
                VsaiDB2Trace.FncData(688, 1, e.StackTrace);
                //Launch old UI for editing RS cases
                try
                {
                    // Assigned first on the fallback path, so the method returns an empty,
                    // non-null reader if the routine already has result sets, if the dialog is
                    // cancelled, or if a later step throws.
                    dataReader = new AdoDotNetDataTableReader(new DataTable());
                    routineName = vsConnection.ProceduresFolderProvider.GetRoutineResultSets(sSchemaName, sProcName);
                    // The dialog is offered only when the provider reports no result-set name for
                    // the routine; otherwise the empty reader is returned.
                    if (routineName == null || routineName.Length == 0)
                    {
                        DataTable atrTable;
                        ResultsetDefdlg resultsetDefDialog;

                        vsCmd = vsConnection.ProceduresFolderProvider.GetDeriveResultSetRoutineCmd(sSchemaName, sProcName);
                        resultsetDefDataSet = new System.Data.DataSet();

                        // A failure while loading the existing definition is ignored, so the
                        // dialog opens on an empty data set.
                        try
                        {
                            resultsetDefDataSet = vsConnection.ProceduresFolderProvider.getResultSetDefDataset(vsConnection, sSchemaName, sProcName);
                            vsConnection.ProceduresFolderProvider.cleanUpDatasetForMsBug(ref resultsetDefDataSet);
                        }
                        catch
                        {
                        }

                        // Reset so the dialog receives null unless the object lookup returns at
                        // least one row, in which case the first row's PROCNAME is used.
                        routineName = null;
                        atrTable = vsConnection.ProceduresFolderProvider.GetDbObject(sSchemaName, sProcName).GetDataTable();
                        if (atrTable != null && atrTable.Rows != null && atrTable.Rows.Count != 0)
                        {
                            routineName = atrTable.Rows[0]["PROCNAME"].ToString();
                        }

                        resultsetDefDialog = null;
                        resultsetDefDialog = new ResultsetDefdlg();
                        resultsetDefDialog.Initialize(resultsetDefDataSet, vsCmd, sSchemaName, routineName, sProcName, vsConnection, vsConnection.GetXml());
                        resultsetDefDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                        resultsetDefDialog.ShowDialog();

                        // Any outcome other than Cancel counts as accepted. Only the first table
                        // of the newly derived set becomes the reader, and a null set leaves the
                        // empty reader in place.
                        if (resultsetDefDialog.DialogResult != System.Windows.Forms.DialogResult.Cancel)
                        {
                            resultsetDefDataSet = vsConnection.ProceduresFolderProvider.DeriveResultSetsDS(sSchemaName, sProcName);
                            if (resultsetDefDataSet != null)
                            {
                                dataReader = new AdoDotNetDataTableReader(resultsetDefDataSet.Tables[0]);
                            }
                        }
                        resultsetDefDialog.Dispose();
                    }
                }
                catch (Exception e2)
                {
                    VSTrace.WriteLineIf(VSTrace.GetTraceSwitch(VSComponent.DataConnection).TraceInfo, "Error showing result set definition UI" + e2.Message);
                    VsaiDB2Trace.FncData(688, 2, e2.StackTrace);
                    // Errors on the fallback path end here with a localized message, and the
                    // method still returns whatever reader was assigned so far.
                    MessageBox.Show(CNLS.loadString("Error_Rs"));
                }
            }
            return dataReader;
        }

        public void Click_OpenRSDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
        {
            MessageBox.Show("inside");
        }

        public override void SignUpFeatureList()
        {
            // Base features are registered first, then object support is marked as
            // extension-supported.
            base.SignUpFeatureList();
            base.ListOfFeatures.SetFeature(ModelFeature.ObjectSupport, SupportEnum.ExtensionSupported);
        }
    }
}
