/*
 * Declares three model extensions. FunctionColumn and FunctionRSet accept any state, because their
 * Validate returns true. Functions marks Help, Delete, ExtractDDL and Alter as unsupported and
 * supplies four menu handlers for creating functions. Three of the handlers follow one path: they
 * refresh the connection name from the Visual Studio cache, create a model object whose Parent is
 * the connection, and advance the shared static counter. They then serialize the connection to
 * XML, build a default name from a localized prefix and the counter, launch a designer in NEW mode
 * and attach the data view hierarchy to it. The wizard handler hands the connection to
 * ExtensionUtil instead, and every handler reports exceptions in a message box rather than
 * rethrowing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;
 

using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.IBMObjects;

using IDbConnection = System.Data.IDbConnection;

using IBM.Data.Tools.GUI.Designers;
namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Derived Extension FunctionColumn - Created for supporting table functions.
    /// </summary>
    public class FunctionColumn : MExtensionBase
    {
        #region Constructor
		/// <summary>
		/// Derived Extension Class Constructor.
		/// </summary>
		public FunctionColumn()
        {
			#region Class_Constructors
			#endregion
        }
        #endregion

		#region Obtain details
		#endregion
		
		#region Extension functions
		/// <summary>
        /// Validate MExtensionBase. 
        /// </summary>        
        public override bool Validate()
        {
			#region FUNCTION_Validate
			#endregion
			
            // No checks are made, so every instance of this column extension validates
            // successfully.
            return true;
        }
		#endregion
    }

    /// <summary>
    /// Derived Extension FunctionRSet UDF Rset new.
    /// </summary>
    public class FunctionRSet : MExtensionBase
    {
        #region Constructor
		/// <summary>
		/// Derived Extension Class Constructor.
		/// </summary>
		public FunctionRSet()
        {
			#region Class_Constructors
			#endregion
        }
        #endregion

		#region Obtain details
		#endregion

		#region Extension functions
		/// <summary>
        /// Validate MExtensionBase. 
        /// </summary>        
        public override bool Validate()
        {
			#region FUNCTION_Validate
			#endregion
			
            // As with FunctionColumn, validation always succeeds here.
            return true;
        }
		#endregion
    }

    /// <summary>
    /// Derived Extension Class Functions.
    /// </summary>
    public class Functions : MExtension
    {
        /// <summary>
        /// Static, so one sequence is shared by every Functions instance and by all three designer
        /// handlers. For example, a new OLE DB table function followed by a new web service
        /// function gets suffix 1 and then 2, never 1 twice. The counter is incremented before the
        /// designer launches, so a launch that throws still uses up a number.
        /// </summary>
        private static int functionCounter;

        #region Version related extensions

        public override void SignUpFeatureList()
        {
            // The base list is built first, and the four entries below then override it so these
            // actions are switched off for the functions folder.
            base.SignUpFeatureList();
            this.ListOfFeatures.SetFeature(ModelFeature.Help, SupportEnum.NotSupported);
            this.ListOfFeatures.SetFeature(ModelFeature.Delete, SupportEnum.NotSupported);
            this.ListOfFeatures.SetFeature(ModelFeature.ExtractDDL, SupportEnum.NotSupported);
            this.ListOfFeatures.SetFeature(ModelFeature.Alter, SupportEnum.NotSupported);
            #region FUNCTION_SignUpFeatureList
            #endregion
            return;
        }

        #endregion


        #region Extension MenuHandlers

		#region New OLEDB TableFunction

		/// <summary>
		/// New OLEDB TableFunction.
		/// </summary>
		public void Click_NewOLEDBTableFunc(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
		{
			try
			{
				string connName = vsConn.DataConn.ConnectionName;
				#region NEW_OLEDB_FUNC_UI_LAUNCH

				// connName is an out value, and the connection's name is replaced only when the
				// cache call returns true; otherwise the stored name is kept.
				if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
				{
					vsConn.DataConn.ConnectionName = connName;
				}
				TableFunction tbFunc = new TableFunction();
				tbFunc.Parent = vsConn.DataConn;
				functionCounter++;
			
				String xmlstr = "";
			
				// The serialized connection goes to the designer along with the model object,
				// giving it both the live object and an XML form of the connection.
				xmlstr = vsConn.GetXml();

				// The name comes from a localized resource plus the counter, and is also the
				// designer's object name argument.
				string udfName = CNLS.loadString("DEFAULT_OLEDBFN_NAME") + functionCounter.ToString();
				object[] args = new object[] { udfName };
				// The designer caption also carries the counter, so each open designer window gets
				// a distinct name.
				string designerName = "OLE DB Table Function Designer" + functionCounter.ToString();

				IBMVSDesigner dlg = IBMVSDesignerManager.LaunchDesigner("B1ED73B1-6094-4355-9071-4E175046CA11", designerName, tbFunc, xmlstr, args, udfName, IBMVSCodeGenerator.CodeGeneratorMode.NEW);
				// The hierarchy is attached after launch, so the designer can reach the data view
				// tree it was opened from.
				dlg.DataViewHierarchy=hier;
				#endregion
			}
			catch (Exception e)
			{
				// The handler name is prefixed so the message shows which menu command failed.
				// Execution then falls through to the normal return.
				System.Windows.Forms.MessageBox.Show("Click_NewOLEDBTableFunc : Error launching ole db function designer. - " + e.Message);
			}

			#region NEW_OLEDBTABLE_FUNC_PREFIX_POSTFIX
			#endregion

			return;
		}

		#endregion

        #region New WS Function

        /// <summary>
        /// New WS Function.
        /// </summary>
        public void Click_NewWSFunc(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
				#region NEW_NWSUDF
				string connName = vsConn.DataConn.ConnectionName;
				if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
				{
					vsConn.DataConn.ConnectionName = connName;
				}
				WSFunction wsFunc = new WSFunction();
				wsFunc.Parent = vsConn.DataConn;

				functionCounter++;
			
				String xmlstr = "";
			
				xmlstr = vsConn.GetXml();
				string udfName = CNLS.loadString("default_func_name") + functionCounter.ToString();
				// Unlike the other two designer handlers, this one also writes the generated name
				// onto the model object before launch.
				wsFunc.Name = udfName;
				object[] args = new object[] { udfName };
				string designerName = "IBM Web Service Function Designer" + functionCounter.ToString();

				IBMVSDesigner dlg;			
				dlg= IBMVSDesignerManager.LaunchDesigner("EC1137DA-FD41-4f09-83CD-BBC62EF64EE5", designerName, wsFunc, xmlstr,  args, udfName, IBMVSCodeGenerator.CodeGeneratorMode.NEW);
				#endregion
				dlg.DataViewHierarchy=hier;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Click_NewWSFunc: Error launching function wizard. - " + e.Message);
            }

            #region NEWWS_FUNC_PREFIX_POSTFIX
            #endregion

            return;
        }
        #endregion

        #region New Function with Wizard
        /// <summary>
        /// New Function with Legacy Wizard.
        /// </summary>
        public void Click_NewFuncWiz(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
				#region NEW_WIZARD_FUNC    
				// This path reads neither the cache nor the counter; naming and connection
				// handling are left entirely to the wizard helper.
				ExtensionUtil.createUDF_WithWizard(vsConn);
                #region NEWWIZ_FUNC_PREFIX_POSTFIX
                #endregion
				#endregion
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("New Function with Wizard : Error launching function wizard. - " + e.Message);
            }

            #region NEWFUNC_WIZ_PREFIX_POSTFIX
            #endregion

            return;
        }
        #endregion

        #region New Function
        /// <summary>
        /// New Function.
        /// </summary>
        public void Click_NewFunc(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, DataViewHierarchyAccessor hier, int itemID)
        {
            try
            {
				#region NEW_Extension_FUNC
				string connName = vsConn.DataConn.ConnectionName;

				if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
				{
					vsConn.DataConn.ConnectionName = connName;
				}
				// The connection is passed to the constructor and also assigned as Parent on the
				// next line.
				IBM.Data.Tools.IBMObjects.Function3 udfObj = new IBM.Data.Tools.IBMObjects.Function3(vsConn.DataConn);

				udfObj.Parent = vsConn.DataConn;
				functionCounter++;
			
                string udfName = null;                
                string prefix = null;
                string postfix = null;
				String xmlstr = "";
			
				xmlstr = vsConn.GetXml();

                udfName = CNLS.loadString("default_func_name") + functionCounter.ToString();
                // The designer gets a three-element argument array, prefix, postfix and name, with
                // both affixes null here. The OLE DB and web service handlers pass only the name.
                object[] args = new object[] { prefix, postfix, udfName };

                string designerName = "Function Designer" + functionCounter.ToString();

				IBMVSDesigner dlg;			
				dlg= IBMVSDesignerManager.LaunchDesigner("B6C55FCB-23E8-4a26-9B7E-C65459C0DE91", designerName, udfObj, xmlstr,  args, udfName, IBMVSCodeGenerator.CodeGeneratorMode.NEW);

				#endregion

				dlg.DataViewHierarchy=hier;
			}
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Click_NewFunc : Error launching function designer. - " + e.Message);
            }

            #region NEWFUNC_PREFIX_POSTFIX
            #endregion

            return;
        }
        #endregion

        #endregion
    }
}
