/*
 * Extends a data view with XML schema repository objects. Enumerate builds a catalog query for the
 * connection's platform (OS390, AS400 or any other), appends the user's connection filter from
 * GetSchemaFilter, and returns the rows with their one-letter status codes turned into words. The
 * register and compare click handlers launch designers through IBMVSDesignerManager. Both build a
 * node path from the connection, database, node name and default user, and both number their
 * designer names from the shared static designerCounter. Another handler copies a sample project
 * folder and opens its solution in the development environment. SignUpFeatureList declares which
 * model features this extension supports.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

using System.Runtime.CompilerServices;


using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;


using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.db2vcmui.nongui.utilities;


using EnvDTE;





namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Data view extension for XML schema repository objects.
    /// </summary>
    public class XmlSchemas: MExtension 
    {      
        
        public XmlSchemas()
        {          
        }
        /// <summary>
        /// Static, so one counter is shared by every instance and by both designer launchers and is
        /// never reset. For example, a register click followed by a compare click yields "XML
        /// Schema1" and then "Annotated XML Schema2".
        /// </summary>
        private static int designerCounter = 0;

        /// <summary>
        /// Launches a new designer for the schema, passing the connection XML as objXml and the
        /// name, connection and DTE through userDefValues. Of the parameters, only vsConn, nodeName
        /// and hier are read.
        /// </summary>
        public void Click_RegisterXSR(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn.DataConn.VsConnInst == null)
            {
                MessageBox.Show(" DataConn is Null");
            }
            IBMOpenDB ibmOpenDBInst = new IBMOpenDB();
            ibmOpenDBInst.Parent = vsConn.DataConn;
            // The counter is incremented before the name is built, so the first name ends in 1,
            // not 0.
            designerCounter = designerCounter +1;
            String xsrName = "XML Schema" + designerCounter;
            String designNodeId = "";           
            // For connection "MyConn", database "SAMPLE", node "XML Schemas", user "ADMIN" and
            // name "XML Schema1", the result is "//MyConn/SAMPLE/XML Schemas/ADMIN/XML Schema1".
            designNodeId = "//" + vsConn.DataConn.ConnectionName + "/" + vsConn.DbConnectionInst.Database + "/" + nodeName + "/" + vsConn.DefaultUserID + "/" + xsrName;
            String objXml = "";
            objXml = vsConn.GetXml();

            _DTE dte = VSServiceProvider.DteInst;
            // The positions are name, connection and DTE. Click_CompareXSRs passes the same three
            // and appends objXml as a fourth element.
            object[] userDefValues = { xsrName, vsConn, dte};
            IBMVSDesigner vsDesignerInst = IBMVSDesignerManager.LaunchDesigner("B555C92E-3889-4182-AFA3-C41821E8E356", designNodeId, ibmOpenDBInst, objXml, userDefValues, xsrName, CodeGeneratorMode.GenerateCode);
            // Attaches the caller's hierarchy accessor to the designer instance returned by
            // LaunchDesigner.
            vsDesignerInst.DataViewHierarchy = hier;           
        }

        /// <summary>
        /// Runs two queries. The first finds the object id by name and relational schema. The
        /// second selects the components of that object, keeping only hierarchy type 'P', status
        /// 'C' and object type 'S'. It returns the component table and the id through xsrobjectId.
        /// On a null connection or any exception it shows a message and returns null.
        /// </summary>
        private System.Data.DataTable FetchXSRObjects(string schemaName, string objectName,   VSConnection connToDbInst, out string xsrobjectId)
        {        
            System.Data.DataTable dtXSR = null;
            xsrobjectId = "";
            if (connToDbInst == null)
            {
                MessageBox.Show("Connection is null");  
                return null;
            }
            try
            {
               
                // Single quotes are doubled inside the literals, so O'Brien becomes O''Brien. A
                // null name or schema is treated as an empty string.
                string strSelect = "select XSROBJECTID from sysibm.sysxsrobjects where XSROBJECTNAME='" + (objectName ?? "").Replace("'", "''") + "' and  XSROBJECTSCHEMA ='"+ (schemaName ?? "").Replace("'", "''") + "'";
                VSCommand cmd = connToDbInst.CreateCommand(strSelect, CommandType.Text);
                dtXSR = cmd.GetDataTable(VSTransactionOption.ReUseOpenedConnection);

                // If no object matches, Rows[0] throws. The general catch below then returns null,
                // and xsrobjectId keeps its initial empty value.
                xsrobjectId = dtXSR.Rows[0][0].ToString();


                // The id is appended without quotes, as the value read back from the catalog in
                // the previous query.
                strSelect = @"SELECT SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT FROM " +
  @" SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE " +
  @"       SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND " +
  @"                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND " +
  @"                         (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S') and " +
  @" SYSIBM.SYSXSROBJECTS.XSROBJECTID =" + xsrobjectId;

                cmd = connToDbInst.CreateCommand(strSelect, CommandType.Text);
                dtXSR = cmd.GetDataTable(VSTransactionOption.ReUseOpenedConnection); 

            }
            catch (VSCommandException e)
            {
                // Command failures and all other exceptions are handled the same way: the message
                // is shown under the localized DATA_VIEW_ERROR title and null is returned.
                MessageBox.Show(e.Message, CNLS.loadString("DATA_VIEW_ERROR"));
                return null;
            }          
            catch (Exception e)
            {
                MessageBox.Show(e.Message, CNLS.loadString("DATA_VIEW_ERROR"));
                return null;
            }
            
            return dtXSR;
        }
        /// <summary>
        /// Lists id, name, schema and component for every object matching the same hierarchy,
        /// status and type conditions as the second query in FetchXSRObjects, with no name filter.
        /// It has no exception handling, so query failures reach the caller. It also calls
        /// GetDataTable without a transaction option.
        /// </summary>
        private System.Data.DataTable FetchXSRComponent(VSConnection connToDbInst )
        {
                     
            string strSelect;
            VSCommand cmd;
          
            strSelect = @" SELECT SYSIBM.SYSXSROBJECTS.XSROBJECTID as XSRObjectId,SYSIBM.SYSXSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT " +
  @" FROM " +
  @"            SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS WHERE " +
  @"       SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND " +
  @"                          SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND " +
  @"                          (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S')";
                
            cmd = connToDbInst.CreateCommand(strSelect, CommandType.Text);
            return cmd.GetDataTable();
        }

        /// <summary>
        /// Works like Click_RegisterXSR but uses a different designer GUID, the name prefix
        /// "Annotated XML Schema", and an extra objXml element in userDefValues.
        /// </summary>
        public void Click_CompareXSRs(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId)
        {
            if (vsConn.DataConn.VsConnInst == null)
            {
                MessageBox.Show(" DataConn is Null");
            }
            IBMOpenDB ibmOpenDBInst = new IBMOpenDB();
            ibmOpenDBInst.Parent = vsConn.DataConn;
            designerCounter = designerCounter + 1;
            String xsrName ="Annotated XML Schema" + designerCounter;            
            String designNodeId = "";          
            designNodeId = "//" + vsConn.DataConn.ConnectionName + "/" + vsConn.DbConnectionInst.Database + "/" + nodeName + "/" + vsConn.DefaultUserID + "/" + xsrName;
            String objXml = "";                      
            objXml = vsConn.GetXml();

            _DTE dte = VSServiceProvider.DteInst;

            object[] userDefValues = { xsrName, vsConn,  dte, objXml };
            IBMVSDesigner vsDesignerInst = IBMVSDesignerManager.LaunchDesigner("B8F265F8-7EFD-4bd7-BF31-414A6CF49BA7", designNodeId, ibmOpenDBInst, objXml, userDefValues, xsrName, CodeGeneratorMode.GenerateCode);
            vsDesignerInst.DataViewHierarchy = hier;
        }

        public void Click_cmdGenerateXMLHelperCode(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId)
        {
            cmdOpenXMLHelperSlnAndCopyStubs_Click();
        }

        /// <summary>
        /// Refreshes the fixed folder C:\db2XmlHelperSample from the installed template and opens
        /// its solution in the DTE instance. Failures are reported in message boxes titled "Code
        /// Generation Information" rather than thrown.
        /// </summary>
        private void cmdOpenXMLHelperSlnAndCopyStubs_Click()
        {
            
            _DTE dte = VSServiceProvider.DteInst;

            string tempPath = "C:\\db2XmlHelperSample";
            string helperFilePath = tempPath;
            try
            {
                DirectoryInfo di = new DirectoryInfo(helperFilePath);
                // An existing sample folder is deleted with its contents and recreated so no older
                // files remain. A missing folder is not created here, and any failure ends the
                // command with its message.
                if (di.Exists)
                {
                    di.Delete(true);
                    di.Create();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Code Generation Information");
                return;
            }
            
            string installPath = VSHelperFncs.GetToolsInstallPath();
            // Drops the last path segment. "C:\Prog\SQLLIB\BIN" becomes "C:\Prog\SQLLIB", and the
            // template path is then built beneath that root. A path ending in a backslash only
            // loses that trailing backslash.
            installPath = installPath.Substring(0, installPath.LastIndexOf("\\"));
            // The source is the template folder under the derived root, and the target is the
            // sample folder prepared above.
            Utils.DirCopy(installPath + @"\tools\vsnet\projecttemplates\db2XmlHelperSample", helperFilePath);
            try
            {
                // If opening fails, the files are already in place. The message gives the folder
                // and the exception text and asks the user to load the solution by hand.
                dte.Solution.Open(tempPath + @"\db2XmlHelperSample.sln");

            }
            catch (Exception ex)
            {
                MessageBox.Show("XML helper code is generated in C:\\db2XmlHelperSample but " + ex.Message + "\r\nPlease load C:\\db2XmlHelperSample\\db2XmlHelperSample.sln in Visual Studio 2008 to convert the project", "Code Generation Information");
            }

        }
        
        public void Click_UnRegisterXSR(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId)
        {
            MessageBox.Show("Inside UN register XSR");
        }

        /// <summary>
        /// Registers the features supported by this extension.
        /// </summary>
        public override void SignUpFeatureList()
        {            
			// The base list is set up first, then the three XML schema features are marked
			// supported on top of it.
			base.SignUpFeatureList();
			
            base.ListOfFeatures.SetFeature(ModelFeature.OPENXSRVIEW, SupportEnum.Supported);
            base.ListOfFeatures.SetFeature(ModelFeature.COMPAREXSR, SupportEnum.Supported);

            base.ListOfFeatures.SetFeature(ModelFeature.OPENXSRXSLT, SupportEnum.Supported);
        }
      
        /// <summary>
        /// Returns XML schema filter condition which added by the user in connection filter dialog.
        /// </summary>
        /// <param name="vsConn">VSConnection object</param>
        /// <param name="columnName">schema column name of XSRObjects table</param>
        /// <param name="objectNameColumnName">XML schema name column of XSRObjects table</param>
        /// <returns>filter condition as string</returns>             
        private string GetSchemaFilter(VSConnection vsConn, string columnName, string objectNameColumnName)
        {
            // Quotes are stripped and the list is split on commas, dropping empty entries but not
            // trimming. For example, "'ADMIN', \"SALES\"" gives "ADMIN" and " SALES".
            string retFilter = VSProviderFactory.getSchemaFilter(vsConn.DataConn.ConnString, vsConn.ConnFilterInfo);
            retFilter = retFilter.Replace("\"","");
            retFilter = retFilter.Replace("'","");
            string[] strMultipleSchemasList = retFilter.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

           
            bool isAS400 = false;
            // This compares the platform name case-sensitively, whereas Enumerate compares the
            // upper-cased name.
            if (vsConn.DataConn.DbPlatformName == "AS400")
            {
                isAS400 = true;
            }
            bool excludeSystemSchemas = vsConn.ConnFilterInfo.ExcludeSystemSchemas;
            string strFilterCondition = "";
            // With no schema names, the condition stays empty, so only the XML schema name filter
            // below can add anything.
            if (strMultipleSchemasList.Length > 0)
            {
                strFilterCondition = VSProviderFactory.addMultipleSchFiltering(columnName, strFilterCondition, strMultipleSchemasList, isAS400, excludeSystemSchemas, vsConn.DbConnectionInst);
                
            }

            // strip off the leading WHERE
            int whereIndex = 0;
            whereIndex = strFilterCondition.IndexOf("where", StringComparison.OrdinalIgnoreCase);
            if (whereIndex >= 0)
            {
                // Replaces everything up to and including the first "where" (any case) with " AND
                // ", so the text can follow an existing WHERE clause. For example, " WHERE X IN
                // ('A')" becomes " AND  X IN ('A')".
                strFilterCondition = " AND " + strFilterCondition.Substring(whereIndex + 5, strFilterCondition.Length - whereIndex - 5);
            }

            // A non-blank XML schema filter becomes a prefix match after its quotes are removed.
            // For example, "PO" adds " AND <name column> LIKE 'PO%'".
            if (vsConn.ConnFilterInfo != null && vsConn.ConnFilterInfo.XmlSchemaFilter != null && vsConn.ConnFilterInfo.XmlSchemaFilter.Trim().Length > 0)
            {
                retFilter = vsConn.ConnFilterInfo.XmlSchemaFilter;

                retFilter = retFilter.Replace("\"", "");
                retFilter = retFilter.Replace("'", "");
                strFilterCondition = strFilterCondition + " AND " + objectNameColumnName +
                    " LIKE '" + retFilter.Trim() + "%'";
            }
            return strFilterCondition;
        } // end GetSchemaFilter

        /// <summary>
        /// Overridden Enumerate method of base class
        /// </summary>
        /// <param name="typeNameFromHier">Node type</param>
        /// <param name="vsConnection">VSConnection object</param>
        /// <param name="typeName">Type name</param>
        /// <param name="sort">SortOptions object</param>
        public override Microsoft.VisualStudio.Data.DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, string sort)
        {
            // All three platform queries alias their columns as SqlIdentifier, XmlSchemaName,
            // RelationalSchemaName and Status and keep only hierarchy type 'P'. Only the last
            // branch also requires object type 'S'. A null connection throws ArgumentException.
            string selSQL = "";
            Microsoft.VisualStudio.Data.DataReader dataReader = null;
            if (vsConnection != null)
            {   
                string strDb2platform = vsConnection.DataConn.DbPlatformName;

                // The upper-cased comparison lets "os390" and "OS390" select the same branch.
                if (strDb2platform.ToUpper() == "OS390")
                {
                    selSQL = "SELECT SYSIBM.XSROBJECTS.XSROBJECTID as SqlIdentifier ,SYSIBM.XSROBJECTS.XSROBJECTNAME as XmlSchemaName, SYSIBM.XSROBJECTS.XSROBJECTSCHEMA as RelationalSchemaName,SYSIBM.XSROBJECTS.STATUS as Status  ";
                    selSQL += " FROM SYSIBM.XSROBJECTCOMPONENTS, SYSIBM.XSROBJECTHIERARCHIES, SYSIBM.XSROBJECTS ";
                    selSQL += " WHERE SYSIBM.XSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND ";
                    selSQL += " SYSIBM.XSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.XSROBJECTS.XSROBJECTID AND ";
                    selSQL += " (SYSIBM.XSROBJECTHIERARCHIES.HTYPE = 'P')";

                    // The filter text starts with " AND " when present, so it extends the WHERE
                    // clause built above. When no filter applies, it is an empty string.
                    selSQL += GetSchemaFilter(vsConnection, "SYSIBM.XSROBJECTS.XSROBJECTSCHEMA","SYSIBM.XSROBJECTS.XSROBJECTNAME");
                }
                else if (strDb2platform.ToUpper() == "AS400")
                {
                    selSQL = "SELECT QSYS2.XSROBJECTS.XSROBJECTID as SqlIdentifier ,QSYS2.XSROBJECTS.XSROBJECTNAME as XmlSchemaName, QSYS2.XSROBJECTS.XSROBJECTSCHEMA as RelationalSchemaName,QSYS2.XSROBJECTS.STATUS as Status  ";
                    selSQL += " FROM QSYS2.XSROBJECTCOMPONENTS, QSYS2.XSROBJECTHIERARCHIES, QSYS2.XSROBJECTS ";
                    selSQL += " WHERE QSYS2.XSROBJECTCOMPONENTS.XSRCOMPONENTID = QSYS2.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND ";
                    selSQL += " QSYS2.XSROBJECTHIERARCHIES.XSROBJECTID = QSYS2.XSROBJECTS.XSROBJECTID AND ";
                    selSQL += " (QSYS2.XSROBJECTHIERARCHIES.HTYPE = 'P')";

                    selSQL += GetSchemaFilter(vsConnection, "QSYS2.XSROBJECTS.XSROBJECTSCHEMA","QSYS2.XSROBJECTS.XSROBJECTNAME");
                }
                else
                {
                    selSQL = "SELECT SYSIBM.SYSXSROBJECTS.XSROBJECTID as SqlIdentifier ,SYSIBM.SYSXSROBJECTS.XSROBJECTNAME as XmlSchemaName, SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA as RelationalSchemaName,SYSIBM.SYSXSROBJECTS.STATUS as Status  ";
                    selSQL += " FROM SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS ";
                    selSQL += " WHERE SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND ";
                    selSQL += " SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND ";
                    selSQL += " (SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P')  AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S')";
                    selSQL += GetSchemaFilter(vsConnection, "SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA","SYSIBM.SYSXSROBJECTS.XSROBJECTNAME");
                }

                // The query runs outside the try block, so its failures reach the caller
                // unwrapped, without an output message.
                VSCommand cmDesignTimeMeta = vsConnection.CreateCommand(selSQL, CommandType.Text);
                DataTable dtDesignTimeMeta = cmDesignTimeMeta.GetDataTable(VSTransactionOption.ReUseOpenedConnection);
                
                // The status column is widened so that it can hold the status text.
                int i = 0;
                string strValue = "";
                try
                {

                    if (dtDesignTimeMeta != null)
                    {
                        // Set designated size be 20
                        dtDesignTimeMeta.Columns["Status"].MaxLength =20;
                        i = 0;
                        // Codes are compared upper-cased, so "c" also becomes "Complete". Any
                        // other code is left unchanged; for example, "X" stays "X".
                        while (i < dtDesignTimeMeta.Rows.Count)
                        {
                            strValue = "";
                            strValue = dtDesignTimeMeta.Rows[i]["Status"].ToString();
                            if (strValue.ToUpper() == "I")
                            {
                                // Incomplete
                                dtDesignTimeMeta.Rows[i]["Status"] = "Incomplete";
                            }
                            else if (strValue.ToUpper() == "C")
                            {
                                // Complete
                                dtDesignTimeMeta.Rows[i]["Status"] = "Complete";
                            }
                            else if (strValue.ToUpper() == "T")
                            {
                                //Temporary
                                dtDesignTimeMeta.Rows[i]["Status"] = "Temporary";
                            }

                            else if (strValue.ToUpper() == "R")
                            {
                                // replace
                                dtDesignTimeMeta.Rows[i]["Status"] = "Replace";
                            }
                            i++;
                        }
                        // Commits the status edits so the rows hold them as their current,
                        // unchanged values.
                        dtDesignTimeMeta.AcceptChanges();
                    }
                    dataReader = new AdoDotNetDataTableReader(dtDesignTimeMeta);
                }
                catch (Exception exp)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(exp.Message);
                    // The exception text is written to the output window first. It is then
                    // rethrown as an EnumerateException with an empty message and the original as
                    // its inner exception.
                    throw new EnumerateException("", exp);
                }
            }
            else
                throw new ArgumentException("XmlSchemas Enumerate");
            // Reached only on success. The localized message has its "%1" placeholder replaced by
            // the localized XML schemas item name.
            VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("TaskRetrievedFromDatabase").Replace("%1", CNLS.loadString("XMLSCHEMAS_ITEM")));
        
            return dataReader;     
        }
    } // end of class
} // end of namespace
