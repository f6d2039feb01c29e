/*
 * Handles context-menu actions for creating tables on a data connection. Click_NewTable updates a
 * changed connection name in the cache, builds an empty table object parented to the connection,
 * and opens a designer in design mode under a numbered default name. Click_NewTableWiz passes the
 * connection to a wizard helper instead. Both handlers catch any exception and show it in a
 * message box rather than rethrowing. SignUpFeatureList starts from the base feature list and then
 * marks table menus, table menu items and the table designer provider feature as unsupported.
 */
using System;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Provider.Package.Common;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class Tables : MExtension
    {
        //** Tables Menu 1 **//	
        static int sTableCount = 0;


        public Tables()
        {
        }


        /**
         * Launch Table Designer in Design Mode 
         * */
        //** menu_handler #1 **// 	
        public void Click_NewTable(IBM.Data.Tools.Provider.Common.VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {

                #region || To Avoid Connection Error After Extension Location Change ||
                string sNewConnectionName;

                // Update Connection Name If Changed
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out sNewConnectionName))
                {
                    vsConn.DataConn.ConnectionName = sNewConnectionName;
                }
                #endregion

                TableObj tableObj = new TableObj();
                tableObj.Parent = vsConn.DataConn;
                // Incremented before use, so the first call yields the loaded prefix followed by
                // "1", the second by "2".
                sTableCount++;
                string connXml = "";
                connXml = vsConn.GetXml();

                
                string sDefaultTableName = IBM.Data.Tools.Utilities.Common.CNLS.loadString("DEFAULT_TABLE_NAME") + sTableCount.ToString();
                // The default name goes in the third slot of the callback parameters, with the
                // first two left null, and is also passed as a separate argument below.
                object[] codeGeneratorCallbackParameters = { 
                    null, 
                    null, 
                    sDefaultTableName 
                };

                IBMVSDesigner newTableDesigner = IBMVSDesignerManager.LaunchDesigner("660CCF19-FB6B-41ab-8EE3-65F76B3F31BF", "Table Designer" + sTableCount, tableObj, connXml, codeGeneratorCallbackParameters, sDefaultTableName, CodeGeneratorMode.Design);
                // Gives the designer the data view hierarchy the menu was invoked from.
                newTableDesigner.DataViewHierarchy = hier;

            }
            catch (Exception e)
            {
                MessageBox.Show("NewTable : Error launching table designer. - " + e.Message);
            }
        }

        /*
         * Enable the Add table context menu
         */
        //** menu_enabler #1 **// 
        public bool Enable_NewTable(IBM.Data.Tools.Provider.Common.VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemId)
        {
            // The menu item is enabled for every node and connection.
            return true;
        }

        /**
         * Launch Table Wizard 
         * */
        //** menu_handler #2 **// 	
        public void Click_NewTableWiz(IBM.Data.Tools.Provider.Common.VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
                ExtensionUtil.createTable_WithWizard(vsConn);

            }
            catch (Exception e)
            {
                MessageBox.Show("NewTable with Wizard : Error launching table wizard. - " + e.Message);
            }
        }

       
        /// <summary>
        /// This will override the feature list of the base class.
        /// This functions lists the features and list if supported or not.
        /// </summary>
        public override void SignUpFeatureList()
        {
            base.SignUpFeatureList();
            // Set after the base call so these values replace whatever the base registered for the
            // same features.
            base.ListOfFeatures.SetFeature(ModelFeature.TABLE_MENUS, Extension.Common.SupportEnum.FALSE);
            base.ListOfFeatures.SetFeature(ModelFeature.TABLE_MENU_ITEMS, Extension.Common.SupportEnum.FALSE);
            base.ListOfProviderFeatures.SetFeature(Provider.Common.ProviderFeature.TABLEDESIGNER, Extension.Common.SupportEnum.FALSE);
        }   
      

    }
}
