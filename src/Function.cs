/*
 * Handles the data-explorer menu actions for database functions: delete, run with results, open
 * definition, clone, show script, deploy as a web service, and the checks that decide whether some
 * of these entries are visible. Each Click_ method takes the connection, the node's names and the
 * hierarchy accessor. It resolves the schema through getSchemaFromModViewString, then branches on
 * whether the provider reports UPDATE_RET_STMT support. In that branch the routine is identified
 * by its SIGNATURE property, and the regenerated DDL is trimmed by findOptionsIndex and
 * removeSpecificClause before a Function3 goes to a designer. Otherwise the specific or unique
 * name is passed straight to the function folder provider. The static counter is shared by the
 * open, clone and data web service actions to label each designer they launch.
 */
namespace IBM.Data.Tools.ModelExtension.DbExtension
{
	using System;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Data;
	using Microsoft.VisualStudio.Shell.Interop;
	using IBM.Data.Tools.ModelExtension.Common;
	using IBM.Data.Tools.Extension.Common;
	using IBM.Data.Tools.GUI.Designers;
    using IBM.Data.Tools.Provider.Package.Common;
    using IBM.Data.Tools.Widgets;
    using IBM.Data.Tools.Provider.Common;
    using IBM.Data.Tools.IBMObjects;
    using IBM.Data.DB2;
    using IBM.Data.Tools.db2vcxml;
    using IBM.Data.Tools.Utilities.Common;

	/// <summary>
	/// Menu-command target for function nodes; each public Click_/Visible_ method receives the node
	/// context from the explorer, and SignUpFeatureList declares which of these commands are
	/// supported.
	/// </summary>
	public class Function : MExtensionBase
		{
			/// <summary>
			/// Static, so one sequence is shared by every Function instance; it is incremented
			/// before each open, clone or data web service designer launch, giving labels such as
			/// "OPEN FUNCTION3".
			/// </summary>
			static int counter = 0;

			public Function()
			{
			}

			/// <summary>
			/// Asks for confirmation, drops the function through the folder provider using one of
			/// three identifiers (signature, node ID or unique name), and only then removes the
			/// tree node.
			/// </summary>
			public void Click_FuncDelete(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
			{
				// Functions inside a module get "schema.module" here, e.g. schema "S1" with Module
				// "M1" becomes "S1.M1", which is what the drop calls below receive.
				schemaName=getSchemaFromModViewString(schemaName.Trim(),hier,itemId);

				if(vsConn==null || schemaName==null || schemaName.Length==0 || nodeID==null || nodeID.Length==0)
					throw new System.ArgumentException ("Click_FunctionDelete");

				// The confirmation text shows the qualified name, e.g. "S1.F1", filled into the
				// localized DeleteWindowMessage template.
				object[] prompts=new string[]{schemaName.Trim()+"."+nodeID.Trim()};
				DialogResult res=System.Windows.Forms.MessageBox.Show(CNLS.loadString("DeleteWindowMessage",prompts),CNLS.loadString("Warning"),MessageBoxButtons.YesNo);
				// Any answer other than Yes leaves both the database and the tree untouched.
				if(res!=  DialogResult.Yes)
				{
					return;
				}

				VSFunc function=vsConn.FuncFolderProvider;
				// Without specific-name support, the drop key is the parameter-type signature from
				// getSignature when UPDATE_RET_STMT is supported, and the plain node ID otherwise.
				if(!function.SupportsSpecificName())
				{
					bool updRetStmt=false;
					if(vsConn.DataConn!=null && vsConn.DataConn.VsConnInst.ListOfFeatures!=null)
					{
						updRetStmt=vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.UPDATE_RET_STMT);
					}
					if(updRetStmt)
					{
						function.ExecuteDropObject(schemaName, getSignature(hier,itemId));
					}
					else
					{
						function.ExecuteDropObject(schemaName, nodeID);
					}
				}
				else
				{
					// With specific names supported, the unique name is used except for module
					// functions on providers with the DB2Functions feature.
					DataConn dataConn=vsConn.DataConn.VsConnInst.DataConn;
					if(dataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DB2Functions))
					{
						string moduleName=null;
						try
						{
							// A failing property lookup is swallowed, leaving moduleName null, so
							// the function is then treated as not being in a module.
							moduleName = (string) hier.GetObjectProperty(itemId,"Module");
						}
						catch
						{
						}
						//Functions inside a module are dropped by name
						if(moduleName!=null && moduleName.Trim().Length>0)
						{
							function.ExecuteDropObject(schemaName, nodeID);
						}
						else
						{
							function.ExecuteDropObject(schemaName, uniqueName);
						}
					}
					else
					{
						function.ExecuteDropObject(schemaName, uniqueName);
					}
				}
				// Runs only after ExecuteDropObject returns; if the drop throws, the node stays in
				// the tree.
				hier.DropObjectNode(itemId);
			}

			/// <summary>
			/// Collects parameter values in ProcedureRunOptionsDlg, which runs the routine, and
			/// shows the result in the results designer, reusing an open one for the same
			/// schema.uniqueName. Any exception ends in a message box rather than propagating.
			/// </summary>
			public void Click_ShowFuncData(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
			{
                try
                {

                    schemaName = schemaName.Trim();
                    nodeID = nodeID.Trim();
                    // The module is appended before the quoting decision below, so a module
                    // function's schema "S1.M1" is passed to the dialog unquoted.
                    schemaName = getSchemaFromModViewString(schemaName.Trim(), hier, itemId);
                    string moduleName = null;
                    try
                    {
                        moduleName = (string)hier.GetObjectProperty(itemId, "Module");
                    }
                    catch
                    {
                    }
                    if (moduleName == null || moduleName.Trim().Length == 0)
                    {
                        //since we dont encloed the name within doublequotes while formating the modeidntifier, we need to explicitly enclose it within
                        //double quotes since the name might have spaces etc.
                        nodeID = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
                        schemaName = SQLIdentifierFormatter.FormatModelIdentifier(schemaName);
                    }
                    string strfunctionType = null;
                    // string.Compare with a null FunctionType returns non-zero, so a missing type
                    // takes the first branch; only exactly "T" swaps the two boolean dialog flags
                    // to false, true.
                    strfunctionType = (string)hier.GetObjectProperty(itemId, "FunctionType");
                    ProcedureRunOptionsDlg updPrompt = null;
                    bool updRetProc = false;
                    if (vsConn != null && vsConn.DataConn != null)
                    {
                        if (vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                        {
                            updRetProc = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.UPDATE_RET_STMT);
                        }
                    }
                    // With UPDATE_RET_STMT the routine is identified by its SIGNATURE property
                    // instead of the unique name passed in.
                    if (updRetProc)
                    {
                        uniqueName = (string)hier.GetObjectProperty(itemId, "SIGNATURE");
                    }
                    // routineName gets the node ID in parentheses only when it differs, e.g.
                    // uniqueName "SQL1" with nodeID "F1" gives "SQL1(F1)"; if they are equal it
                    // stays "SQL1".
                    string routineName = uniqueName;
                    if (!uniqueName.Equals(nodeID))
                    {
                        routineName = routineName + "(" + nodeID + ")";
                    }
                    if (string.Compare(strfunctionType, "T") != 0)
                    {
                        updPrompt = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.VIEW_EDIT, vsConn, schemaName, uniqueName, true, false, nodeID);
                    }
                    else
                    {
                        updPrompt = new ProcedureRunOptionsDlg(ProcParamDataView.MODE.VIEW_EDIT, vsConn, schemaName, uniqueName, false, true, nodeID);
                    }
                    ProcParamDataView paramView = updPrompt.ProcedureRuntOptionWidget;
                    updPrompt.ShowDialog();
                    // Cancel skips everything below; any other dialog result uses the Result and
                    // command the widget left behind.
                    if (updPrompt.DialogResult != DialogResult.Cancel)
                    {

                        // Obtain the options from the explorer and Run the procedure

                        object result = paramView.Result;
                        VSCommand vsCmd = paramView.vsCmd;
                        // A null result becomes an empty DataTable, so the designer always
                        // receives a table object in the first user-data slot.
                        if (result == null)
                        {
                            result = new DataTable();
                        }

                        // The designer reads this array positionally, so the order of result,
                        // "PROC", schema, names, command and connection must stay as it is.
                        object[] userData = new object[] { result, "PROC", schemaName, routineName, vsCmd, vsConn.DataConn.Name, vsConn, uniqueName, nodeID };
                        IBMVSDesigner vsd = null;
                        // The lookup key is the designer GUID plus "schema.uniqueName", not
                        // routineName, so rerunning the same routine reuses its existing window.
                        vsd = IBMVSDesignerManager.FindDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D", schemaName + "." + uniqueName);
                        if (vsd == null)
                        {
                            vsd = IBMVSDesignerManager.LaunchDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D",
                                schemaName + "." + uniqueName, null, "", userData, "");
                            vsd.DataViewHierarchy = hier;
                        }
                        else
                        {
                            // For a reused designer the new user data replaces the old, and the
                            // first view is refreshed to show the new result before activation.
                            vsd.UserData = userData;
                            vsd.DataViewHierarchy = hier;
                            IBMVSDesignerView designerView = null;
                            designerView = vsd.ListOfDesignerViews[0] as IBMVSDesignerView;
                            designerView.RefreshViewData();
                            designerView.Activate();
                            vsd.Activate();
                            //Set focus to resutls/output tab.
                            try
                            {
                                // A focus failure is ignored so that it does not reach the outer
                                // catch and show an execution error after a successful run.
                                designerView.Focus();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exception messages starting with "Proc" are reported as unsupported routine
                    // execution; all others get the generic execution error.
                    if (ex.Message.StartsWith("Proc"))
                        MessageBox.Show(CNLS.loadString("RoutineExecNotSupp"));
                    else
                        MessageBox.Show(CNLS.loadString("RoutineExecError"));
                }
			}

		/// <summary>
		/// Hidden when there is no DTE instance; otherwise visible only for SQL routines or
		/// routines without a LANGUAGE value.
		/// </summary>
		public bool Visible_FuncOpenDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
		{
			if(VSServiceProvider.DteInst!=null)
			{
				return getVisibleSharedCheck(hier,itemId);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Builds a Function3 from the catalog details and opens it in the function designer in
		/// OPEN mode, with a body rebuilt from generated DDL when UPDATE_RET_STMT is supported.
		/// </summary>
		public void Click_FuncOpenDefn(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId,String specificName)
		{
			string savedConnName;
			// Aligns the connection name with the one Visual Studio has cached for the same
			// connection string and provider, so the designer name and user data below use it.
			if(VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString,vsConn.DataConn.InvariantName, out savedConnName))
			{
				vsConn.DataConn.ConnectionName=savedConnName;
			}

			VSFunc function=vsConn.FuncFolderProvider;
			// An empty or missing SIGNATURE leaves csparams as "", which is then used as the
			// lookup key in the UPDATE_RET_STMT branch.
			object rtnValue = hier.GetObjectProperty(itemId,"SIGNATURE");
			string csparams="";
			if(rtnValue!=null && ((string)rtnValue).Length!=0)
			{
				csparams=rtnValue.ToString();
			}

			bool updRetStmt=false;
			if(vsConn.DataConn!=null && vsConn.DataConn.VsConnInst.ListOfFeatures!=null)
			{
				updRetStmt=vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.UPDATE_RET_STMT);
			}

			schemaName=getSchemaFromModViewString(schemaName.Trim(),hier,itemId);

			Function3 func3=new Function3();

			func3.Parent=vsConn.DataConn;

			// Without UPDATE_RET_STMT the details XML is fetched by specific name and loaded
			// as-is; no body, return clause or signature is rebuilt.
			if(!updRetStmt)
			{
				string strXml=function.GetXmlDbObjectDetailsDeep(schemaName,specificName);
				func3.SetXML(strXml);
			}
			else
			{
				string name="";
				string schema="";
				string lang="";
				string returnColumns="";
				string detailsXml=function.GetXmlDbObjectDetailsDeep(schemaName,csparams);
				func3.LoadDetailsXml(detailsXml, Core.DesignerOpenMode.OPEN);
				// Name, schema and language are saved here and set back after SetRoutineBody, so
				// the designer gets the values loaded from the details XML.
				name=func3.Name;
				schema=func3.GetSchemaName();
				lang=func3.GetLanguage();
				string vsFuncFormattedDDL="";
				vsFuncFormattedDDL=function.GenerateShowScript(func3,SQLIdentifierFormatter.FormatModelIdentifier(schemaName),SQLIdentifierFormatter.FormatModelIdentifier(csparams));
				// The generated script must contain "CREATE" in some letter case; if it does not,
				// IndexOf gives -1 and Substring throws ArgumentOutOfRangeException, which this
				// method does not catch.
				vsFuncFormattedDDL = vsFuncFormattedDDL.Substring(vsFuncFormattedDDL.IndexOf("CREATE",StringComparison.CurrentCultureIgnoreCase));
				int optionsIndex = findOptionsIndex(vsFuncFormattedDDL);
				if(optionsIndex>-1)
				{
					// The body keeps everything from the first option or body marker onward,
					// dropping the CREATE header and parameter list.
					vsFuncFormattedDDL = vsFuncFormattedDDL.Substring(optionsIndex, vsFuncFormattedDDL.Length - optionsIndex);
					vsFuncFormattedDDL = removeSpecificClause(func3, vsFuncFormattedDDL);
					// Replace is case-sensitive, so only all-upper and all-lower END FUNCTION/END
					// PROCEDURE forms are removed, and every "@" in the body is deleted.
					vsFuncFormattedDDL = vsFuncFormattedDDL.Replace("END FUNCTION","");
					vsFuncFormattedDDL = vsFuncFormattedDDL.Replace("END PROCEDURE","");
					vsFuncFormattedDDL = vsFuncFormattedDDL.Replace("end function","");
					vsFuncFormattedDDL = vsFuncFormattedDDL.Replace("end procedure","");
					vsFuncFormattedDDL = vsFuncFormattedDDL.Replace("@","");
				}
				else
				{
					// When no option or body marker is found, the designer gets an empty body
					// rather than the full script.
					vsFuncFormattedDDL="";
				}
				func3.SetRoutineBody(vsFuncFormattedDDL);
				func3.Name=name;
				func3.SetSchemaName(schema);
				func3.SetLanguage(lang);
				// The return columns are reduced to their types, e.g. "C1 INT, C2 CHAR(3)" becomes
				// "RETURNING INT, CHAR(3)".
				func3.ReturnClause="RETURNING "+getParsedRtnClause(func3.GetReturnColumns(vsConn,out returnColumns)).Trim();
				object signature=hier.GetObjectProperty(itemId,"SIGNATURE");
				if(signature!=null)
				{
					func3.SetSignature((string)signature);
				}
			}

			// This check runs after the Function3 has been built; without a connection name no
			// designer is opened.
			if(vsConn==null || vsConn.DataConn==null || vsConn.DataConn.ConnectionName==null)
			{
				return;
			}

			// Each part is added only if XmlNameUtil accepts it, e.g. "CONN.S1.F1"; an invalid
			// schema leaves just the node ID, and an invalid node ID leaves "CONN.S1.".
			string pname="";
			if(XmlNameUtil.IsValidName(schemaName))
			{
				pname = vsConn.DataConn.ConnectionName+"."+schemaName+".";
			}
			if(XmlNameUtil.IsValidName(nodeID))
			{
				pname += nodeID;
			}

			counter++;
			//open new designer
			object[] instance=new object[]{"OPEN FUNCTION"+counter, vsConn};
			string userData="";
			userData=vsConn.GetXml();

			// Launched in OPEN mode with the connection XML as user data and the counter-labelled
			// instance array.
			IBMVSDesigner desinst=IBMVSDesignerManager.LaunchDesigner("B6C55FCB-23E8-4a26-9B7E-C65459C0DE91",pname,func3,userData,instance,func3.Name,IBMVSCodeGenerator.CodeGeneratorMode.OPEN);

			desinst.DataViewHierarchy = hier;
		}
		
		/// <summary>
		/// Returns the index in a CREATE statement where the routine options or body begin: the
		/// earliest "--", DEFINE, ON EXCEPTION, EXECUTE or BEGIN after the parameter list, or -1 if
		/// none is found. Example: "CREATE FUNCTION f (a INT) RETURNS INT BEGIN ..." stops the
		/// paren walk at ")" and returns the index of BEGIN; RETURNS is not a marker.
		/// </summary>
		private int findOptionsIndex(string ddlTobeAnaylzd)
                {
                        int option_Start_index=-1,DEFINE_Clause_index,on_ExceptionIndex,exec_index,begin_index;
                        bool isConsecuetiveRparenth=false;
                        int rprn_Start_index,lprn_Start_index,rprn_end_index,tempindex;
                        // The DDL needs a ")": with none, rprn_Start_index stays -1 and the
                        // IndexOf calls below throw ArgumentOutOfRangeException for the negative
                        // start index.
                        lprn_Start_index=ddlTobeAnaylzd.IndexOf("(");
                        rprn_Start_index=ddlTobeAnaylzd.IndexOf(")");
                        tempindex=lprn_Start_index;
                        rprn_end_index=rprn_Start_index;

                        //Walk past the parameter list, including embedded parenthesis
                        //eg:  function f (col1 char(3),col2 int)
                        while(lprn_Start_index>0 && !isConsecuetiveRparenth)
                        {
                                // The walk stops when no further "(" exists or the next ")" does
                                // not come after the current "(".
                                if(tempindex<=-1 || rprn_end_index<=lprn_Start_index || rprn_end_index<=tempindex)
                                {
                                        isConsecuetiveRparenth=true;
                                }
                                else if(rprn_end_index<ddlTobeAnaylzd.IndexOf("DEFINE ",StringComparison.CurrentCultureIgnoreCase)
                                        || rprn_end_index<ddlTobeAnaylzd.IndexOf("ON EXCEPTION ",StringComparison.CurrentCultureIgnoreCase)
                                        || rprn_end_index<ddlTobeAnaylzd.IndexOf("EXECUTE ",StringComparison.CurrentCultureIgnoreCase)
                                        || rprn_end_index<ddlTobeAnaylzd.IndexOf("BEGIN ",StringComparison.CurrentCultureIgnoreCase))
                                {
                                        // A ")" that still lies before some DEFINE/ON
                                        // EXCEPTION/EXECUTE/BEGIN marker is accepted as the new
                                        // search start, and the walk moves to the next "(" and the
                                        // ")" after it.
                                        rprn_Start_index=rprn_end_index;
                                        tempindex=ddlTobeAnaylzd.IndexOf("(",tempindex+1);
                                        rprn_end_index=ddlTobeAnaylzd.IndexOf(")",tempindex+1);
                                }
                                else
                                {
                                        isConsecuetiveRparenth=true;
                                }
                        }

                        //The options start at the earliest of a comment, DEFINE,
                        //ON EXCEPTION, EXECUTE or BEGIN that follows the parameter list
                        option_Start_index=ddlTobeAnaylzd.IndexOf("--",rprn_Start_index);

                        DEFINE_Clause_index=ddlTobeAnaylzd.IndexOf("DEFINE ",rprn_Start_index,StringComparison.CurrentCultureIgnoreCase);
                        // Each marker replaces the current candidate only if it was found and lies
                        // earlier, so the smallest index among all markers wins.
                        if(DEFINE_Clause_index>-1 && (option_Start_index==-1 || option_Start_index>DEFINE_Clause_index))
                        {
                                option_Start_index=DEFINE_Clause_index;
                        }

                        on_ExceptionIndex=ddlTobeAnaylzd.IndexOf("ON EXCEPTION",rprn_Start_index,StringComparison.CurrentCultureIgnoreCase);
                        if(on_ExceptionIndex>-1 && (option_Start_index==-1 || option_Start_index>on_ExceptionIndex))
                        {
                                option_Start_index=on_ExceptionIndex;
                        }

                        exec_index=ddlTobeAnaylzd.IndexOf("EXECUTE ",rprn_Start_index,StringComparison.CurrentCultureIgnoreCase);
                        if(exec_index>-1 && (option_Start_index==-1 || option_Start_index>exec_index))
                        {
                                option_Start_index=exec_index;
                        }

                        // Unlike the other searches this one has no trailing blank, so "BEGIN"
                        // also matches inside longer words of the body.
                        begin_index=ddlTobeAnaylzd.IndexOf("BEGIN",rprn_Start_index,StringComparison.CurrentCultureIgnoreCase);
                        if(begin_index>-1 && (option_Start_index==-1 || option_Start_index>begin_index))
                        {
                                option_Start_index=begin_index;
                        }

                        // -1 means no marker was found after the parameter list; both callers then
                        // use an empty routine body.
                        return option_Start_index;
                }

		/// <summary>
		/// Splits a column list on commas and drops each entry's first word (the column name),
		/// keeping the rest. Example: "C1 INT, C2 CHAR(3)" gives " INT, CHAR(3)", with a leading
		/// blank that callers trim. Null returns "", and an entry without a blank is kept whole
		/// because Remove(0, 0) removes nothing.
		/// </summary>
		public string getParsedRtnClause(string returnClause)
		{
			string parsed="";
			if(returnClause==null)
			{
				return parsed;
			}
			int start=0;
			string column="";
			int comma=0;
			while(comma!=-1)
			{
				comma=returnClause.IndexOf(",",start);
				if(comma!=-1)
				{
					// The trailing comma is included in the slice, so it stays attached to the
					// type, as in "INT,".
					column=returnClause.Substring(start,comma+1-start).Trim();
				}
				else
				{
					column=returnClause.Substring(start).Trim();
				}
				//drop the leading name, keep what follows it
				column=column.Remove(0,column.IndexOf(" ")+1);
				parsed=parsed+" "+column;
				// After the last entry comma is -1, so start becomes 0 but the loop ends on the
				// while test first.
				start=comma+1;
			}
			return parsed;
		}

		/// <summary>
		/// Same visibility rule as opening a definition: a DTE instance and an SQL or empty
		/// language are required.
		/// </summary>
		public bool Visible_FuncClone(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId)
		{
			if(VSServiceProvider.DteInst != null)
			{
				return getVisibleSharedCheck(hier,itemId);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Cuts the DDL just past a "SPECIFIC &lt;name&gt;" clause, trying five spellings in turn:
		/// the bare upper-cased name, then the schema-qualified name unquoted, as stored, and with
		/// only the name or only the schema unquoted. Each match drops all text before and
		/// including the clause; 9 is the length of "SPECIFIC ". Example: "x SPECIFIC F1 BEGIN"
		/// with name F1 gives " BEGIN". A match at index 0 is not cut because of the &gt; 0 test.
		/// </summary>
		private string removeSpecificClause(Function3 function, string ddl)
		{
			string name =function.Name.Replace("\"","");
			name = name.ToUpper();
			string schema =function.GetSchemaName().Replace("\"","");
			schema = schema.ToUpper();
			int index = 0;
			// This first search is case-sensitive against the original DDL, while the upper-cased
			// searches below compare against ddl.ToUpper().
			index = ddl.IndexOf("SPECIFIC " + name);
			if (index > 0)
			{
				index = index + 9 + name.Length;
				ddl = ddl.Substring(index, ddl.Length - index);
			}
			index = 0;
			string qualifiedName = schema + "." + name;
			index = ddl.ToUpper().IndexOf("SPECIFIC " + qualifiedName);
			if (index > 0)
			{
				index = index + 9 + qualifiedName.Length;
				ddl = ddl.Substring(index, ddl.Length - index);
			}
			index = 0;
			qualifiedName = function.GetSchemaName() + "." + function.Name;
			index = ddl.IndexOf("SPECIFIC " + qualifiedName);
			if (index > 0)
			{
				index = index + 9 + qualifiedName.Length;
				ddl = ddl.Substring(index, ddl.Length - index);
			}
			index = 0;
			qualifiedName = function.GetSchemaName() + "." + function.Name.Replace("\"","");
			index = ddl.ToUpper().IndexOf("SPECIFIC " + qualifiedName.ToUpper());
			if (index > 0)
			{
				index = index + 9 + qualifiedName.Length;
				ddl = ddl.Substring(index, ddl.Length - index);
			}
			index = 0;
			qualifiedName = function.GetSchemaName().Replace("\"","") + "." + function.Name;
			index = ddl.ToUpper().IndexOf("SPECIFIC " + qualifiedName.ToUpper());
			if (index > 0)
			{
				index = index + 9 + qualifiedName.Length;
				ddl = ddl.Substring(index, ddl.Length - index);
			}
			return ddl;
		}

		/// <summary>
		/// Same flow as opening a definition but in CLONE mode: the Function3 is filled from the
		/// catalog, and in the UPDATE_RET_STMT branch its body is rebuilt from generated DDL. No
		/// return clause or signature is set here.
		/// </summary>
		public void Click_FuncClone(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId,string specificName)
		{
			string savedConnName;
			if(VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString,vsConn.DataConn.InvariantName, out savedConnName))
			{
				vsConn.DataConn.ConnectionName=savedConnName;
			}

			VSFunc function=vsConn.FuncFolderProvider;
			object rtnValue=hier.GetObjectProperty(itemId,"SIGNATURE");
			string csparams="";
			if(rtnValue!=null && ((string)rtnValue).Length!=0)
			{
				csparams=rtnValue.ToString();
			}

			bool updRetStmt=false;
			if(vsConn.DataConn!=null && vsConn.DataConn.VsConnInst.ListOfFeatures!=null)
			{
				updRetStmt=vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.UPDATE_RET_STMT);
			}

			Function3 func3=new Function3();

			func3.Parent=vsConn.DataConn;

			schemaName=getSchemaFromModViewString(schemaName.Trim(),hier,itemId);

			// As in open, the module is added to the schema before fetching details.
			if(updRetStmt)
			{
				string name="";
				string schema="";
				string lang="";
				string xml=function.GetXmlDbObjectDetailsDeep(schemaName,csparams);
				func3.LoadDetailsXml(xml, Core.DesignerOpenMode.CLONE);
				name=func3.Name;
				schema=func3.GetSchemaName();
				lang=func3.GetLanguage();

				string vsFuncFormattedDDL="";
				vsFuncFormattedDDL= function.GenerateShowScript
					(func3, SQLIdentifierFormatter.FormatModelIdentifier(schemaName), 
					SQLIdentifierFormatter.FormatModelIdentifier(csparams));
				// As in open, the generated script must contain "CREATE" in some case or Substring
				// throws; the trimming steps that follow match Click_FuncOpenDefn.
				vsFuncFormattedDDL = vsFuncFormattedDDL.Substring(vsFuncFormattedDDL.IndexOf("CREATE",StringComparison.CurrentCultureIgnoreCase));
				int optionsIndex=findOptionsIndex(vsFuncFormattedDDL);
				if(optionsIndex>-1)
				{
					vsFuncFormattedDDL = vsFuncFormattedDDL.Substring(optionsIndex,vsFuncFormattedDDL.Length-optionsIndex);
					vsFuncFormattedDDL = removeSpecificClause(func3,vsFuncFormattedDDL);
					vsFuncFormattedDDL=vsFuncFormattedDDL.Replace("END FUNCTION",""); 
					vsFuncFormattedDDL=vsFuncFormattedDDL.Replace("END PROCEDURE",""); 
					vsFuncFormattedDDL=vsFuncFormattedDDL.Replace("end function",""); 
					vsFuncFormattedDDL=vsFuncFormattedDDL.Replace("end procedure",""); 
					vsFuncFormattedDDL=vsFuncFormattedDDL.Replace("@",""); 
				}
				else
				{
					vsFuncFormattedDDL="";
				}
				func3.SetRoutineBody(vsFuncFormattedDDL);
				func3.Name=name;
				func3.SetSchemaName(schema);
				func3.SetLanguage(lang);
			}
			else
			{
				string xml=function.GetXmlDbObjectDetailsDeep(schemaName,specificName);
				// Unlike open, SetXML is given the CLONE mode along with the details fetched by
				// specific name.
				func3.SetXML(xml, Core.DesignerOpenMode.CLONE);
			}

			if(vsConn==null || vsConn.DataConn==null || vsConn.DataConn.ConnectionName==null)
			{
				return;
			}

			string pname="";
			if(XmlNameUtil.IsValidName(schemaName))
			{
				pname = vsConn.DataConn.ConnectionName + "." + schemaName.Trim() + ".";
			}
			// Here the designer name ends with the loaded function name with quotes removed, not
			// the node ID as in open.
			if(XmlNameUtil.IsValidName(func3.Name))
			{
				pname += func3.Name.Replace("\"","").Trim();
			}
                        counter++;
			object[] instance=new object[]{"OPEN FUNCTION"+ counter, vsConn};
			string userData="";
			userData=vsConn.GetXml();


			IBMVSDesigner desinst=IBMVSDesignerManager.LaunchDesigner("B6C55FCB-23E8-4a26-9B7E-C65459C0DE91",
				pname,func3,userData,instance, func3.Name, IBMVSCodeGenerator.CodeGeneratorMode.CLONE);

			desinst.DataViewHierarchy = hier;
		}

		/// <summary>
		/// Uses only the language rule; unlike open and clone it does not require a DTE instance.
		/// </summary>
		public bool Visible_ShowFuncScript(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
		{
			return getVisibleSharedCheck(hier,itemId);
		}

/// <summary>
/// Builds a DDL script for the function and opens it in a new script-view designer. Any exception
/// writes ErrorScriptDDL to the output window and no designer opens.
/// </summary>
public void Click_ShowFuncScript(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, 
		string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
{
	try 
	{
		string savedConnName;
		if(VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString,vsConn.DataConn.InvariantName, out savedConnName))
		{
			vsConn.DataConn.ConnectionName=savedConnName;
		}

		string result = "";
		bool updRetStmt=false;
		if(vsConn.DataConn!=null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
		{
			updRetStmt=vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.UPDATE_RET_STMT);
		}

		object rtnValue=hier.GetObjectProperty(itemId,"SIGNATURE");
		string csparams="";
		if(rtnValue!=null && ((string)rtnValue).Length!=0)
		{
			csparams=rtnValue.ToString();
		}

		schemaName=getSchemaFromModViewString(schemaName.Trim(),hier,itemId);

		// With UPDATE_RET_STMT the script comes entirely from GenerateShowScript keyed by the
		// signature; the grant/revoke text below is appended only in the other branch.
		if(updRetStmt)
		{
			Function3 f3=new Function3();
			string xmlDeep=vsConn.FuncFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, csparams);
			f3.Parent=vsConn.DataConn;
			f3.SetXML(xmlDeep);
			result=vsConn.FuncFolderProvider.GenerateShowScript(f3,SQLIdentifierFormatter.FormatModelIdentifier(schemaName),SQLIdentifierFormatter.FormatModelIdentifier(csparams));
		}
		else
		{
			Function2 f2=new Function2();
			string xml=vsConn.FuncFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, uniqueName);
			// The platform name is compared upper-cased, so any letter case of AS400 takes this
			// branch.
			if(vsConn.DataConn.DbPlatformName.ToUpper()=="AS400")
			{
				result=VSProviderUtil.GenerateSeparatorStatement();
				result+=VSProviderUtil.GenerateDrop("-- DROP SPECIFIC FUNCTION " + schemaName.Trim() + "." + uniqueName);
				Function3 f3=new Function3();
				f3.Parent=vsConn.DataConn;
				f3.SetXML(xml);
				result=vsConn.FuncFolderProvider.GenerateShowScript(f3);
			}
			else
			{
				// Reads the language with plain string search: 9 skips "LANGUAGE>". E.g.
				// "<LANGUAGE>OLEDB</LANGUAGE>" gives start 10 and length 5, yielding "OLEDB". If
				// either tag is missing, Substring throws and the outer catch reports
				// ErrorScriptDDL.
				int langStart=xml.IndexOf("LANGUAGE");
				langStart=langStart+9;
				int langLength=xml.IndexOf("</LANGUAGE");
				langLength-=langStart;
				// OLEDB routines are scripted through Function2; all other languages are scripted
				// from the routine source below.
				if(xml.Substring(langStart,langLength).Trim().Equals("OLEDB"))
				{
					f2.Parent=vsConn.DataConn;
					f2.SetXML(xml);
					f2.Parent=vsConn.DataConn;
					result=vsConn.FuncFolderProvider.GenerateShowScript(f2);
				}
				else
				{
					string moduleName=null;
					try
					{
						moduleName = (string) hier.GetObjectProperty(itemId,"Module");
					}
					catch{}
					// As in Click_ShowFuncData, names are quoted only for functions outside a
					// module.
					if(moduleName==null || moduleName.Trim().Length==0)
					{
						schemaName=SQLIdentifierFormatter.FormatModelIdentifier(schemaName);
						uniqueName=SQLIdentifierFormatter.FormatModelIdentifier(uniqueName);
					}
					result=VSProviderUtil.GenerateSeparatorStatement();
					result+=VSProviderUtil.GenerateDrop("-- DROP SPECIFIC FUNCTION " + schemaName.Trim() + "." + uniqueName);
					if(vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DB2Functions))
					{
						// A module function's schema is "schema.module", so a split into more than
						// one part replaces the DROP SPECIFIC header with a commented ALTER MODULE
						// ... DROP FUNCTION, e.g. "-- ALTER MODULE S1.M1" followed by "--   DROP
						// FUNCTION F1".
						string[] schemaParts=schemaName.Split('.');
						if(schemaParts.Length>1)
						{
							result=VSProviderUtil.GenerateSeparatorStatement();
							string alterModule="-- ALTER MODULE " + schemaName + "\r\n";
							alterModule=alterModule + "--   DROP FUNCTION " + nodeID + "\r\n";
							result+=VSProviderUtil.GenerateDrop(alterModule);
						}
					}

					string source="";
					// Only for OS390 is the extra true argument passed when fetching the routine
					// source.
					if(vsConn.DataConn.DbPlatformName.ToUpper()=="OS390")
					{
						source=vsConn.FuncFolderProvider.GetRoutineSource(schemaName, uniqueName, nodeID, true);
					}
					else
					{
						source=vsConn.FuncFolderProvider.GetRoutineSource(schemaName, uniqueName, nodeID);
					}

					// The source is first read as a file path; if reading fails, the header is
					// rebuilt and the returned string itself is appended as the script text. A
					// null source leaves only the header built above.
					try
					{
						result+=File.ReadAllText(source);
					}
					catch
					{
						if(source!=null)
						{
							result=VSProviderUtil.GenerateSeparatorStatement();
							result+=VSProviderUtil.GenerateDrop("-- DROP SPECIFIC FUNCTION " + schemaName.Trim() + "." + uniqueName);
							if(vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.DB2Functions))
							{
								string[] moduleParts=schemaName.Split('.');
								if(moduleParts.Length>1)
								{
									result=VSProviderUtil.GenerateSeparatorStatement();
									string alterModule="-- ALTER MODULE " + schemaName + "\r\n";
									alterModule=alterModule + "--   DROP FUNCTION " + nodeID + "\r\n";
									result+=VSProviderUtil.GenerateDrop(alterModule);
								}
							}
							result+=source;
						}
					}
				}
			}

			//Append the grant/revoke statements of the routine
			Function3 grantFunc=new Function3();
			grantFunc.Parent=vsConn.DataConn;
			grantFunc.SetXML(xml);
			// Grants are appended only when the Parent reads back as a DataConn that has a
			// connection instance and a privilege provider.
			DataConn grantConn=grantFunc.Parent as DataConn;
			if(grantConn!=null && grantConn.VsConnInst!=null)
			{
				VSPrivilege pr=grantConn.VsConnInst.PrivilegeRoutineObjectProvider;
				if(pr!=null)
				{
					result+=pr.GetGrantRevokeStatement(grantFunc.GetConnectionName(), grantFunc);
				}
			}
		}

		// The finished text is wrapped in a ScriptObj tied to the connection, and that object is
		// what the script designer opens.
		ScriptObj objForScriptGen = new ScriptObj();
		objForScriptGen.ScriptText = result;
		objForScriptGen.Parent = vsConn.DataConn;

		object[] instance=new object[]{"ScriptView Designer "+0};
		// The per-connection counter is appended to this name, e.g.
		// "//FunctionScriptViewCONN/F1/S1/F12", so each invocation gets a new designer rather than
		// reusing one.
		string designerName="//FunctionScriptView" + vsConn.DataConn.ConnectionName + "/" + nodeName+ "/" + schemaName + "/" + nodeID;
		string userData="";
		userData=vsConn.GetXml();
		// The key combines the script designer GUID with the connection GUID, so numbering of
		// script windows is per connection.
		string counterKey="5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70"+vsConn.GetConnGuid();
		MExtensionFactory.AddCounter(counterKey);
		int designerCount=MExtensionFactory.IncrementCounter(counterKey);

		IBMVSDesigner desinst=IBMVSDesignerManager.LaunchDesigner("5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70",
			designerName + designerCount.ToString(),
			objForScriptGen,userData,instance, CNLS.loadString("ScriptDesignerTitle")
			+ MExtensionFactory.GetDesignerCounter(counterKey) + "-" + vsConn.DataConn.ConnectionName
			);
		desinst.DataViewHierarchy = hier;
	}
	catch
	{
		VSServiceProvider.OutputManagerInst.AddMessage (IBM.Data.Tools.Utilities.Common.CNLS.loadString("ErrorScriptDDL"));
	}
}
#region extension support

		/// <summary>
		/// Calls the base registration first, then marks the ten function commands handled in this
		/// class and its siblings as supported.
		/// </summary>
		public override void SignUpFeatureList()
		{
			base.SignUpFeatureList();

			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_DELETE, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_SHOWSCRIPT, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_OPEN_DEFN, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_REGEN, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_CLONE, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_RUN, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_TESTPROC, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_CREATE_WS, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_DEPLOY_MSWS, SupportEnum.SUPPORTED);
			base.ListOfFeatures.SetFeature(ModelFeature.FUNCTION_DEPLOY_IBMWS, SupportEnum.SUPPORTED);
		}

		#endregion extension support

		/// <summary>
		/// Deploys the function as a Microsoft web service through the folder provider. Schema
		/// (with any module appended) and node ID are quoted whether or not a module is present,
		/// and any failure is logged as ErrorCodegenMSWS.
		/// </summary>
		public void Click_FuncMSWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
		{
			try
			{
				schemaName = schemaName.Trim();
				schemaName = getSchemaFromModViewString(schemaName.Trim(),hier,itemId);
				string routineType=(string)hier.GetObjectProperty(itemId,"FunctionType");
                string specificName=(string)hier.GetObjectProperty(itemId,"Specificname");

				nodeID = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
				schemaName=SQLIdentifierFormatter.FormatModelIdentifier(schemaName);

				vsConn.FuncFolderProvider.DeployMSWebService(schemaName, nodeID, specificName, routineType);
			}
			catch
			{
				VSServiceProvider.OutputManagerInst.AddMessage (IBM.Data.Tools.Utilities.Common.CNLS.loadString("ErrorCodegenMSWS"));
			}
		}

		/// <summary>
		/// Same as the Microsoft web service deployment but passes the unquoted schema and node ID
		/// and no specific name; failures log the same ErrorCodegenMSWS message.
		/// </summary>
		public void Click_FuncIBMWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName, DataViewHierarchyAccessor hier, int itemId, string uniqueName)
		{
			try
			{
				schemaName = schemaName.Trim();
				schemaName = getSchemaFromModViewString(schemaName.Trim(),hier,itemId);
				string routineType=(string)hier.GetObjectProperty(itemId,"FunctionType");

				vsConn.FuncFolderProvider.DeployIBMWebService(schemaName, nodeID, routineType);
			}
			catch
			{
				VSServiceProvider.OutputManagerInst.AddMessage (IBM.Data.Tools.Utilities.Common.CNLS.loadString("ErrorCodegenMSWS"));
			}
		}

		/// <summary>
		/// Returns true when LANGUAGE is missing or blank, or equals "SQL" ignoring case and
		/// surrounding blanks; "C" or "JAVA" give false.
		/// </summary>
		bool getVisibleSharedCheck(DataViewHierarchyAccessor hier,int itemId)
		{
			bool supported=true;
			object obj=hier.GetObjectProperty(itemId,"LANGUAGE");
			if(obj!=null && obj.ToString().Trim().Length!=0)
			{
				string lang;
				lang=obj.ToString().Trim();

				//only SQL routines (or routines without a language) are supported
				if(string.Compare(lang.Trim(),"SQL",true) != 0)
					supported=false;
			}
			return supported;
		}
		/// <summary>
		/// Turns the SIGNATURE property into a parameter-type list by dropping each argument's
		/// first word. Example: "F1(A INTEGER,B CHAR(3))" gives "F1(INTEGER,CHAR(3))". Returns null
		/// when there is no signature and the string unchanged when it has no "(".
		/// </summary>
		public string getSignature(DataViewHierarchyAccessor hier, int itemId)
		{
			object rtnValue=hier.GetObjectProperty(itemId,"SIGNATURE");
			if(rtnValue==null)
			{
				return null;
			}
			string orgSig=(string)rtnValue;
			string head="";
			string sig="";
			int parenIndex=0;
			parenIndex=orgSig.IndexOf("(");
			if(parenIndex==-1)
			{
				return orgSig;
			}
			//keep the name up to and including the left paren
			head=orgSig.Substring(0,parenIndex+1);
			sig+=head;
			//pull the right
			orgSig=orgSig.Substring(head.Length);
			//load up args
			string[] args=orgSig.Split(',');
			for(int i=0;i<args.Length;i++)
			{
				int referencesIndex=args[i].IndexOf("references");
				int blankIndex=args[i].IndexOf(" ");
				// An argument whose case-sensitive "references" text comes before its first blank
				// is kept whole.
				if(blankIndex>-1 && (referencesIndex==-1 || blankIndex<referencesIndex))
				{
					//chop off everything up to the first blank
					args[i]=args[i].Substring(++blankIndex);
				}
				//append to return val
				sig=sig+args[i]+",";
			}
			//remove final comma that was appended by the loop
			sig=sig.Remove(sig.Length-1);
			return sig;
		}

		/// <summary>
		/// Creates a DataWebService for the connection and launches the data web service designer
		/// in CLONE mode with the routine's names in the instance array; launch errors are shown in
		/// a message box with the exception text.
		/// </summary>
		public void Click_FuncDWS(VSConnection vsConn, string nodeID, string nodeName, IVsUIHierarchy uiHier, 
		string schemaName, DataViewHierarchyAccessor hier, int itemID,String specificName)
		{
            try
            {
			string routineType = (string) hier.GetObjectProperty(itemID, "FunctionType");
			string savedConnName;
			if(VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString,vsConn.DataConn.InvariantName, out savedConnName))
			{
				vsConn.DataConn.ConnectionName=savedConnName;
			}

			DataWebService webService = new DataWebService(vsConn.DataConn);
			webService.Parent = vsConn.DataConn;
			counter++;

			string userdata = "";
			userdata = vsConn.GetXml();

			schemaName = getSchemaFromModViewString(schemaName.Trim(), hier, itemID);
			// The default name is the localized DEFAULT_WEBSVCE_NAME text plus the shared counter,
			// so successive launches get distinct names.
			string name=IBM.Data.Tools.Utilities.Common.CNLS.loadString("DEFAULT_WEBSVCE_NAME")+ counter;

			// The designer reads these eight slots by position; slots 0 and 1 are left null, and
			// the others hold the name, node name, schema, node ID, specific name and function
			// type.
			object[] instance=new object[8];
			
			instance[0]=null;
			instance[1]=null;
			instance[2]=name;
			instance[3]=nodeName;
			instance[4]= schemaName;
			instance[5]=nodeID;
			instance[6]=specificName;
			instance[7] = routineType;

			IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC",
				"Data Web Service Designer" + nodeName + counter,webService,userdata,instance,name,IBMVSCodeGenerator.CodeGeneratorMode.CLONE);
			designer.DataViewHierarchy=hier;
			
		}
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Click_CreateDeployDWS : Error launching data web services designer. - " + ex.Message);
            }
			if(vsConn==null || nodeID==null || nodeID.Length==0)
			{
				throw new System.ArgumentException("Click_Table_Add_As_Web_Service");
			}
}

		/// <summary>
		/// Appends the node's Module property to the schema and trims the result, e.g. " S1 " with
		/// Module "M1 " gives "S1.M1"; without a module it returns the trimmed schema.
		/// </summary>
		private string getSchemaFromModViewString(string schemaName, DataViewHierarchyAccessor hier, int itemId)
		{
		string moduleName=null;
		try
		{
		// Any exception from the property lookup is swallowed, so a failing lookup behaves like a
		// function with no module.
		moduleName=(string)hier.GetObjectProperty(itemId,"Module");
		}
		catch
		{
		}

		if (moduleName!=null && moduleName.Trim().Length > 0)
		{
			schemaName=schemaName+"."+moduleName.Trim();
		}

		return schemaName.Trim();

		}
	}
}
