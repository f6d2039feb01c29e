/*
 * Handles stored-procedure menu commands on a DB2 data connection: each Click_ method runs a
 * command, and each Enable_ or Visible_ method decides whether its menu item is usable or shown. A
 * new procedure is created either by opening a script designer directly, seeded from the
 * connection, or by passing the connection to a wizard helper. Visibility checks read the
 * connection's feature list, and SignUpFeatureList registers the procedure features this extension
 * reports. A static counter shared by all instances gives each designer it opens a distinct name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;



using EnvDTE;
using Microsoft.VisualStudio.Data;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.GUI.Designers;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.DB2;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;

using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class Procedures : MExtension
    {
        /// <summary>
        /// Incremented on each Click_NewProc call, so successive designers are named
        /// CreateSpDesigner0, CreateSpDesigner1 and so on; being static, the count is shared across
        /// instances.
        /// </summary>
        static int designCount_SP = 0;

        #region Menu_Actions
        public Procedures()
        {
        }

        //Implemented (Version 9.1 Plugin : SP)
        #region ActionsForNewProcedureWizard
        public void Click_NewProc(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            IBMVSScriptDesigner scriptDesign = null;

            //FixConnNameInVSCache
            string connName = vsConn.DataConn.ConnectionName;
            // When the helper reports a corrected name for this connection string and provider,
            // that name is stored on the connection before serialization.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString,
                vsConn.DataConn.InvariantName, out connName))
            {
                vsConn.DataConn.ConnectionName = connName;
            }

            // Must run after the name correction so the XML given to the designer carries the
            // corrected connection name.
            string connXml = vsConn.GetXml();

            string schemaName = null;
            string procName = null;
            IBMCore core = new IBMCore(vsConn.DataConn);
            string dbType = core.getDbType();
            string procSmt = dbType;
            // The designer parameters are positional: schema and name stay null for a new
            // procedure, and the statement slot carries the database type string.
            List<Object> objList = new List<object>();
            objList.Add(schemaName);
            objList.Add(procName);
            objList.Add(procSmt);

            Object[] param = objList.ToArray();
            // The as cast yields null if the launched designer is not a script designer, in which
            // case the method returns without further setup.
            scriptDesign =
                IBMVSDesignerManager.LaunchDesigner(
                    "D7C2005F-5BD7-4d2d-9186-225EB75A5132",
                    "CreateSpDesigner" + designCount_SP++, core, connXml,
                    param, dbType, IBMVSCodeGenerator.CodeGeneratorMode.Create)
                    as IBMVSScriptDesigner;

            if (scriptDesign == null)
                return;
            // The data view hierarchy is attached only after a script designer has been obtained.
            scriptDesign.DataViewHierarchy = hier;
        }

        public bool Enable_NewProc(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            // Enabled for every connection, with no feature check.
            return true;
        }
    
        //Stored Procedure - Changing IDM_zOSOptions Menu's visibility to show according to the connection. 
        public void Click_zOSOptions(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
                MessageBox.Show("Jordan");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        public bool Visible_zOSOptions(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            // Shown only when the connection's feature list reports support for DB2_08.01.
            if (vsConn.ListOfFeatures.IsFeatureSupported("DB2_08.01"))
                return true;
            return false;
        }


        #endregion
        #region ActionsForCreateProcWizard

        public override void SignUpFeatureList()
        {
            // The base call runs first so its registered features are kept, and the four procedure
            // features are then added, each with a new SupportEnum.
            base.SignUpFeatureList();
            this.ListOfFeatures.SetFeature(ModelFeature.NewProcWizard, new SupportEnum());
            this.ListOfFeatures.SetFeature(ModelFeature.NewProc, new SupportEnum());
            this.ListOfFeatures.SetFeature(ModelFeature.NewProcCLRWizard, new SupportEnum());
            this.ListOfFeatures.SetFeature(ModelFeature.ModifyProc, new SupportEnum());
        }
       

        public void Click_NewProcWiz(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
                // Any exception from the wizard helper is shown to the user and its stack trace is
                // traced under code 692, so it does not propagate to the menu caller.
                ExtensionUtil.createSP_WithWizard(vsConn);
            }
            catch (Exception e)
            {
                MessageBox.Show("New SP with Wizard : Error launching procedure wizard. - " + e.Message);
                VsaiDB2Trace.FncData(692, 1, e.StackTrace);
                return;
            }
        }
        #endregion
        #region ActionForCreateProcCLR_Wizard
        public void Click_NewProcCLRWiz(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
                // Same handling as the SQL wizard, but failures are traced under code 691.
                ExtensionUtil.createCLRSP_WithWizard(vsConn);
            }
            catch (Exception e)
            {
                MessageBox.Show("New CLR SP with Wizard : Error launching CLR SP wizard. - " + e.Message);
                VsaiDB2Trace.FncData(691, 1, e.StackTrace);
                return;
            }
        }
        
        public bool Visible_NewProcCLRWiz(VSConnection vsConn, string nodeID, string nodeName,
            IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            // Shown only when the connection reports the provider's MS4_3 beta-support feature.
            if (vsConn.ListOfFeatures.IsFeatureSupported(
                    ProviderFeature.Feature_MS4_3_BetaSupport))//version 9.1
                return true;
            return false;
        }

        #endregion
        #endregion
	}
}
