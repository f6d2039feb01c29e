/*
 * Adds the commands on a table node in the Visual Studio data explorer: drop, show data, show DDL
 * script, open or clone the definition, create a trigger or index, generate a WPF sample, and
 * deploy or design web services. Each Click_ handler gets the connection, the node's schema and
 * table names and the hierarchy item. Most fetch the table's XML details from the connection's
 * TablesFolderProvider and pass the results to IBMVSDesignerManager.LaunchDesigner, then attach
 * the hierarchy to the designer. The Visible_ handlers use IsNodeValidForFeature to decide whether
 * a command shows. The static designerCounter is shared by OpenDefn, Clone and DWS to number their
 * designers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
//IBM Extensions
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.GUI.Designers;
using IBM.Data.Tools.Provider.Common;


using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Package.Common;
using System.Data;
using System.Xml;
using IBM.Data.DB2;

using System.Data.Common;
using IBM.Data.Tools.db2vcxml;
using IBM.Data.Tools.db2vcmui.nongui.utilities;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Model extension for table nodes; its Click_/Visible_ methods all take the same
    /// seven-argument shape, and SignUpFeatureList declares which model features it supports.
    /// </summary>
    public class Table:MExtensionBase
    {
        /// <summary>
        /// Static, so one count is shared by Click_TableOpenDefn, Click_TableClone and
        /// Click_TableDWS across all instances; each call bumps it before building designer labels,
        /// so two calls never reuse a number within a process.
        /// </summary>
        private static int designerCounter;
		
		public Table()
		{
		}

		//WebDev Creation
     		public bool Visible_TableDelete(
			VSConnection 		vsConn, 
			string 				nodeID,
			string				nodeName,
			IVsUIHierarchy		uiHier,
			string				schemaName, 
			DataViewHierarchyAccessor	hier,
			int					itemId )
		{
			// Hidden only when the node's TYPE property is "N"; nodes with no TYPE property show
			// the command.
			return IsNodeValidForFeature( hier, itemId );
		}

    		/// <summary>
    		/// Asks for confirmation, then drops the table in the database and only after that
    		/// removes its node, so a failed drop leaves the tree unchanged and logs an error
    		/// instead.
    		/// </summary>
    		public void Click_TableDelete( 
			VSConnection 		vsConn, 
			string 				nodeID,
			string				nodeName,
			IVsUIHierarchy		uiHier,
			string				schemaName,
			DataViewHierarchyAccessor	hier,
			int					itemId )
		{
            // Declared outside the try so the catch can reuse the qualified name in its error
            // message.
            string[] names = null;
            DialogResult result;
     		//Validate the parameters
	   		if( null == vsConn								|| 
				null == nodeID								||
				null == schemaName							||
				0 == nodeID.Length							||
				0 == schemaName.Length )
			    	 throw new ArgumentException( "Click_TableDelete" );

            try
            {
                // The name shown to the user is "schema.table" with surrounding blanks removed,
                // e.g. " S " and "T " give "S.T".
                names = new string[] { schemaName.Trim() + "." + nodeID.Trim() };
                // Any answer other than Yes ends the method with nothing changed and no message
                // logged.
                result = MessageBox.Show(CNLS.loadString("DeleteWindowMessage", names), CNLS.loadString("Warning"), MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // The drop runs first; if it throws, the catch runs and DropObjectNode is
                    // skipped, so the tree still shows a table that was not dropped.
                    VSTable t = vsConn.TablesFolderProvider;
                    t.ExecuteDropObject(schemaName, nodeID);

                    // Only the tree node for itemId is removed; the hierarchy is not refreshed.
                    hier.DropObjectNode(itemId);

                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("executedSuccessfully"));
				}
				
			}
			catch 
			{
                // Every failure in the try, including the drop or the node removal, ends up here
                // and is only logged to the output window; no exception reaches the caller.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenDeletingTable", names));
				//Inform the user
				return;				
			}
		}


        //Display Table
        public void Click_TableShowData(
			VSConnection 		vsConn, 
			string 				nodeID,
			string				nodeName,
			IVsUIHierarchy		uiHier,
			string				schemaName,
			DataViewHierarchyAccessor	hier,
			int					itemId )
        {
            // Show Data: fetches the rows, adds column metadata (read-only, identity, unique) from
            // several catalog queries, optionally loads XML schema repository entries, and opens
            // the data view designer with all of it.
            VSTable t = null;
            TableObj tableObj;
            VSCommand comm = null;
            // Both limits start at -1, which means "all rows"; they are overwritten by
            // DataViewOptions.GetMaxRows in whichever branch runs.
            int maxRows = -1; //by default all rows will be displayed;
            int linesToDisplay = -1;
            DataTable dataTable = null;

            DataSet ds = null;
            DataTable qualStmt = null;
            DataTable refStmt = null;

            string msg = "";
            try
            {
                bool bSelectFirst = false;
                // A missing connection, data connection or feature list leaves bSelectFirst false,
                // so the query falls back to the provider's max-rows SQL suffix.
                if (vsConn != null && vsConn.DataConn != null && vsConn.DataConn.VsConnInst.ListOfFeatures != null)
                {
                    bSelectFirst = vsConn.DataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.PROVIDER_FEATURE_SELECT_FIRST);
                }

                msg = CNLS.loadString("MSG_GETDATA_TABLE");
                // "%1" in the localized message is replaced by the qualified table name.
                msg = msg.Replace("%1", Utils.GetQualifiedName(schemaName, nodeID, null));
                VSServiceProvider.OutputManagerInst.AddMessage(msg);

                t = vsConn.TablesFolderProvider;
                // The deep XML details are loaded into tableObj, but tableObj is not read again in
                // this method.
                string xml = t.GetXmlDbObjectDetailsDeep(schemaName, nodeID);

                tableObj = new TableObj();
                tableObj.SetXML(xml);
                comm = null;

                if (bSelectFirst)
                {
                    DataViewOptions.GetMaxRows(out linesToDisplay);
                    // Negative limits other than -1 fall back to 100 rows. The value -1 (all rows)
                    // selects without FIRST.
                    if (linesToDisplay < 0 && linesToDisplay != -1)
                        linesToDisplay = 100;
                    // Example: a limit of 50 gives "Select first 50 * from S.T"; -1 gives "Select
                    // * from S.T". Both identifiers pass through FormatModelIdentifier.
                    comm = vsConn.CreateCommand("Select " + (linesToDisplay == -1 ? "" : "first " + linesToDisplay.ToString() + " ") + "* from " +  SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID), System.Data.CommandType.Text);                        
                }
                else
                {
                    // Same -1/100 rule as the select-first branch, but the limit is applied
                    // through the provider's GetSQLForMaxRowsSQL suffix instead of FIRST.
                    DataViewOptions.GetMaxRows(out maxRows);
                    if (maxRows < 0 && maxRows != -1)
                        maxRows = 100;
                    if (maxRows != -1)
                    {
                        // The suffix comes from the tables provider and is appended after the
                        // table name with one separating space.
                        comm = vsConn.CreateCommand("Select * from " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID) + " " + t.GetSQLForMaxRowsSQL(maxRows), System.Data.CommandType.Text);
                    }
                    else
                    {
                        comm = vsConn.CreateCommand("Select * from " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID), System.Data.CommandType.Text);
                    }
                }

                // dataTable holds the rows the designer shows; every metadata step below changes
                // its columns in place.
                dataTable = comm.GetDataTable();
                VSDataAdapter adapter = null;
                DbDataAdapter dadapter = null;
                // The adapter is built from the same select command, so FillSchema below reads the
                // same column set.
                adapter = vsConn.CreateDataAdapter(comm);
                dadapter = adapter.DbDataAdapterInst;

                // ds goes to the designer in slot 7 of the input array, which the designer uses to
                // refetch data.
                ds = new DataSet();

                //the extended properties should be prefetched along with the resultset as they get lost otherwise
                try
                {
                    // FillSchema brings in the source column metadata (ReadOnly, AutoIncrement)
                    // that the plain result table lacks. If it fails, dataTable itself becomes
                    // ds.Tables[0], so the loop below copies dataTable's flags onto itself.
                    dadapter.FillSchema(ds, SchemaType.Source, SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID));
                }
                catch
                {
                    // Adding dataTable to ds makes ds.Tables[0] the result table itself; this only
                    // works while dataTable is not yet in another DataSet.
                    ds.Tables.Add(dataTable);
                }

                // This assumes ds.Tables[0] has the same columns in the same order as dataTable. Both
                // come from the same schema.table, so the indexes line up.
                for (int counter = 0; counter < dataTable.Columns.Count; counter++)
                {
                    dataTable.Columns[counter].ReadOnly = ds.Tables[0].Columns[counter].ReadOnly;
                    if (ds.Tables[0].Columns[counter].AutoIncrement)
                        dataTable.Columns[counter].AutoIncrement = true;
                }

                // Catalog pass: for each catalog row, identity columns get AutoIncrement, step and
                // seed, and key columns get Unique; any failure ends the whole pass silently,
                // leaving the columns processed so far.
                try
                {
                    // The result is also kept as qualStmt and passed to the designer in slot 9,
                    // even if the loop below stops partway.
                    DataTable result = t.GetDataTableDbObjectDetails( SQLIdentifierFormatter.FormatModelIdentifier( schemaName ),
                                                                      SQLIdentifierFormatter.FormatModelIdentifier( nodeID ) );
                    qualStmt = result;
                    for( int i = 0; i < result.Rows.Count; i++ )
                    {
                        // The identity flag value depends on the platform: "I" on OS390 and "Y"
                        // elsewhere.
                        string identity = "Y";
                        if (vsConn.DataConn.DbPlatformName.ToUpper() == "OS390")
                            identity = "I";

                        // A column is treated as identity only if the flag matches and INCREMENT
                        // is present and not blank.
                        if (result.Rows[i]["IDENTITY"] != null &&
                            identity == result.Rows[i]["IDENTITY"].ToString().ToUpper() &&
                            result.Rows[i]["INCREMENT"] != null &&
                            result.Rows[i]["INCREMENT"].ToString().Trim().Length != 0)
                        {
                            // Columns are looked up by COLNAME, so a catalog name that isn't in
                            // the result table throws and ends the pass.
                            dataTable.Columns[result.Rows[i]["COLNAME"].ToString()].AutoIncrement = true;
                            long increment = long.Parse(result.Rows[i]["INCREMENT"].ToString());
                            dataTable.Columns[result.Rows[i]["COLNAME"].ToString()].AutoIncrementStep = increment;
                            long start = long.Parse(result.Rows[i]["START"].ToString());

                            // With rows present the seed is continued from the current maximum;
                            // with none it is derived from the declared START.
                            if (dataTable.Rows.Count != 0)
                            {
                                try
                                {
                                    // MAX of the identity column over the whole table, not just
                                    // the fetched rows.
                                    comm = vsConn.CreateCommand("Select MAX(" + SQLIdentifierFormatter.FormatModelIdentifier(result.Rows[i]["COLNAME"].ToString()) + ") from " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID), System.Data.CommandType.Text);
                                    DataTable dt = comm.GetDataTable();
                                    string max = dt.Rows[0][0].ToString();
                                    // Example: MAX 41 with INCREMENT 1 gives seed 42. A null MAX
                                    // or a non-integer value fails the parse, and the seed stays
                                    // at START.
                                    start = long.Parse(max);
                                    start += increment;
                                }
                                catch
                                {
                                    //bad casting most probably, so keep the start value
                                }
                                dataTable.Columns[result.Rows[i]["COLNAME"].ToString()].AutoIncrementSeed = start;
                            }
                            else
                            {
                                // Example: START 1 with INCREMENT 1 gives seed 0 on an empty
                                // table.
                                dataTable.Columns[result.Rows[i]["COLNAME"].ToString()].AutoIncrementSeed = start - increment;
                            }
                        }

                        // On OS390 the KEYSEQ check is skipped for every row; unique keys there
                        // come only from GetPrimaryKeys below.
                        if (vsConn.DataConn.DbPlatformName.ToUpper().Equals("OS390"))
                            continue;

                        if (result.Rows[i]["KEYSEQ"] != null)
                        {
                            try
                            {
                                // KEYSEQ greater than zero marks the column Unique; a value that
                                // fails to parse is ignored for that row only.
                                long keySeq = long.Parse(result.Rows[i]["KEYSEQ"].ToString());
                                if (keySeq > 0)
                                {
                                    dataTable.Columns[result.Rows[i]["COLNAME"].ToString()].Unique = true;
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch
                {
                }

                // Starts empty so the designer gets a non-null table in slot 8 even when XML
                // schema support is off or the lookup fails.
                refStmt = new DataTable();
                bool bXsrOn = false;
                //XmlSchema support
                try
                {
                    // XML schema repository lookup: pick the catalog query for the platform, run
                    // it, and add the extra columns the designer expects.
                    if (vsConn.IsFeatureSupported(ProviderFeature.PROVIDER_FEATURE_XSR))
                    {
                        string xsrSql = "";
                        // version is not read again, but a server version whose first two
                        // characters don't parse as a number throws here, ending the XSR block
                        // with refStmt left empty.
                        float version = float.Parse(vsConn.DataConn.ServerVersion.Substring(0, 2));

                        if (vsConn.DataConn.DbPlatformName.ToUpper() == "OS390")
                        {
                            // bXsrOn is set only on OS390, and only when this DB2 connection
                            // reports XML schema support; every other platform goes to one of the
                            // branches below.
                            if (VSProviderFactory.isZOSFeatureSupported((DB2Connection)vsConn.DbConnectionInst, ProviderFeature.PROVIDER_FEATURE_XML_SCHEMA.ToString().ToUpper()))
                                bXsrOn = true;
                        }

                        // Registered ('C') objects joined through their primary ('P') hierarchy
                        // components, read from the SYSIBM.XSR* catalog.
                        if (bXsrOn)
                        {//V9 unicode tables
                            xsrSql = "SELECT  SYSIBM.XSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.XSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.XSROBJECTS.XSROBJECTID as XSRObjectId, SYSIBM.XSROBJECTCOMPONENTS.COMPONENT " +
                                  "FROM SYSIBM.XSROBJECTCOMPONENTS, SYSIBM.XSROBJECTHIERARCHIES, SYSIBM.XSROBJECTS " +
                                  "WHERE        SYSIBM.XSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND " +
                                                    "SYSIBM.XSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.XSROBJECTS.XSROBJECTID AND " +
                                                    "(SYSIBM.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.XSROBJECTS.STATUS = 'C')";
                        }
                        else if (vsConn.DataConn.DbPlatformName.ToUpper() == "AS400")
                        {
                            // AS400 uses the QSYS2 catalog, with optional schema and object-name
                            // filters added from the connection's filter settings.
                            xsrSql = "SELECT  QSYS2.XSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, QSYS2.XSROBJECTS.XSROBJECTNAME xsrobjectname, QSYS2.XSROBJECTS.XSROBJECTID as XSRObjectId, QSYS2.XSROBJECTCOMPONENTS.COMPONENT " +
                                  "FROM QSYS2.XSROBJECTCOMPONENTS, QSYS2.XSROBJECTHIERARCHIES, QSYS2.XSROBJECTS " +
                                  "WHERE        QSYS2.XSROBJECTCOMPONENTS.XSRCOMPONENTID = QSYS2.XSROBJECTHIERARCHIES.XSRCOMPONENTID AND " +
                                                    "QSYS2.XSROBJECTHIERARCHIES.XSROBJECTID = QSYS2.XSROBJECTS.XSROBJECTID AND " +
                                                    "(QSYS2.XSROBJECTHIERARCHIES.HTYPE = 'P') AND (QSYS2.XSROBJECTS.STATUS = 'C')";

                            // getPredicate returns "" when there is no schema filter, leaving the
                            // query unfiltered by schema.
                            xsrSql += getPredicate(vsConn, "QSYS2.XSROBJECTS.XSROBJECTSCHEMA"); //schemaFetchBuilder

                            if (vsConn.ConnFilterInfo != null && vsConn.ConnFilterInfo.XmlSchemaFilter != null && vsConn.ConnFilterInfo.XmlSchemaFilter.Trim().Length > 0)
                            {
                                // Single quotes are doubled so the filter stays inside the
                                // literal; it is used as a name prefix, e.g. filter "PO" gives
                                // LIKE 'PO%'.
                                xsrSql = xsrSql + " AND QSYS2.XSROBJECTS.XSROBJECTNAME LIKE '" + vsConn.ConnFilterInfo.XmlSchemaFilter.Replace("'", "''") + "%'";
                            }
                        }
                        else
                        {//V8 table
                            // Other platforms use the SYSIBM.SYSXSR* catalog and keep only
                            // OBJECTTYPE 'S' rows.
                            xsrSql = "SELECT  SYSIBM.SYSXSROBJECTS.XSROBJECTSCHEMA as xsrobjectschema, SYSIBM.SYSXSROBJECTS.XSROBJECTNAME xsrobjectname, SYSIBM.SYSXSROBJECTS.XSROBJECTID as XSRObjectId, SYSIBM.SYSXSROBJECTCOMPONENTS.COMPONENT " +
                                  "FROM SYSIBM.SYSXSROBJECTCOMPONENTS, SYSIBM.SYSXSROBJECTHIERARCHIES, SYSIBM.SYSXSROBJECTS " +
                                  "WHERE        SYSIBM.SYSXSROBJECTCOMPONENTS.XSRCOMPONENTID = SYSIBM.SYSXSROBJECTHIERARCHIES.XSRCOMPONENTID AND " +
                                                    "SYSIBM.SYSXSROBJECTHIERARCHIES.XSROBJECTID = SYSIBM.SYSXSROBJECTS.XSROBJECTID AND " +
                                                    "(SYSIBM.SYSXSROBJECTHIERARCHIES.HTYPE = 'P') AND (SYSIBM.SYSXSROBJECTS.STATUS = 'C') AND (SYSIBM.SYSXSROBJECTS.OBJECTTYPE = 'S')";
                        }
                        // comm now points at this query; whatever command was created last is what
                        // goes to the designer in slot 4.
                        comm = vsConn.CreateCommand(xsrSql, System.Data.CommandType.Text);
                        refStmt = comm.GetDataTable();
                        if (refStmt != null)
                        {
                            // Two localized boolean columns are added and set to false for every
                            // fetched row, so the designer never sees nulls in them.
                            refStmt.Columns.Add(new DataColumn(CNLS.loadString("XSR_VALID"), typeof(bool)));
                            refStmt.Columns.Add(new DataColumn(CNLS.loadString("XSR_REF"), typeof(bool)));
                            for (int i = 0; i < refStmt.Rows.Count; i++)
                            {
                                refStmt.Rows[i][CNLS.loadString("XSR_VALID")] = false;
                                refStmt.Rows[i][CNLS.loadString("XSR_REF")] = false;
                            }
                            // The NAMESPACES string column is added after the loop and stays null
                            // in every row.
                            refStmt.Columns.Add(new DataColumn(CNLS.loadString("NAMESPACES"), System.Type.GetType("System.String")));
                        }
                    }

                }
                catch
                {
                }


                //Unique keys retrieval begin
                try
                {
                    // Primary key columns come back as XML with one COLNAME element per column;
                    // each match is marked Unique, even on OS390.
                    string uniqueColumns = t.GetPrimaryKeys(schemaName, nodeID);
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // An empty string means no primary key and skips the parse.
                    if (uniqueColumns.Length > 0)
                    {// this will come sorted so no extra sorting is required
                        doc.LoadXml(uniqueColumns);
                        for (int counter = 0; counter < doc.SelectNodes("//COLNAME").Count; counter++)
                        {
                            // A COLNAME not present in dataTable throws and ends the pass; columns
                            // marked before that stay Unique.
                            dataTable.Columns[doc.SelectNodes("//COLNAME")[counter].InnerText].Unique = true;
                        }
                    }

                }
                catch
                {
                }
                //Unique key retrieval ends


                object[] objectArray = new object[10];
                // The designer reads this array by position: rows, object kind, schema, table,
                // command, connection name, connection, schema DataSet, XSR rows and catalog rows.
                // The order must not change.
                objectArray[0] = dataTable;
                objectArray[1] = "TABLE";
                objectArray[2] = schemaName;
                objectArray[3] = nodeID;
                // comm is the last command created above, which may be the MAX or XSR query
                // instead of the row select.
                objectArray[4] = comm;
                objectArray[5] = vsConn.DataConn.Name;
                objectArray[6] = vsConn;
                objectArray[7] = ds; //we need it to refetch data
                objectArray[8] = refStmt;
                objectArray[9] = qualStmt;

                string title = schemaName + "." + nodeID + "[" + CNLS.loadString("DATA_VIEW_TITLE") + "]";
                string window_name = "";
                // The window name joins connection string, database, node name, schema and table,
                // so opening the same table again yields the same name.
                window_name = "//" + vsConn.DataConn.ConnString + "/" + t.DbConnection.Database + "/" + nodeName + "/" + schemaName + "/" + nodeID + ":" + CNLS.loadString("DATA_VIEW_TITLE");
                // Launches the data view designer, passing the ten-slot array as its input and
                // "schema.table[title]" as the caption.
                IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("68E2DA2F-D1D4-48f3-9DA5-A4660DBD9B9D", window_name, null, "", objectArray, title);

                msg = CNLS.loadString("MSG_GETDATA_TABLE_SUCCESS");
                msg = msg.Replace("%1", Utils.GetQualifiedName(schemaName, nodeID, null));
                // The hierarchy is attached after the launch; if the launch throws, this line
                // never runs and the catch reports the error.
                designer.DataViewHierarchy = hier;

                VSServiceProvider.OutputManagerInst.AddMessage(msg);
            }
            catch (Exception ex)
            {
                // Prefers the inner exception's message when there is one, logs it to the output
                // window and shows it in a message box; otherwise the outer message is used.
                if (ex.InnerException != null && ex.InnerException.Message != null)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.InnerException.Message);
                    MessageBox.Show(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.InnerException.Message, CNLS.loadString("DATA_VIEW_ERROR_CAPTION"));
                    return;
                }
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.Message);
                MessageBox.Show(CNLS.loadString("DATA_VIEW_ERROR_CAPTION") + "\n\r" + ex.Message, CNLS.loadString("DATA_VIEW_ERROR_CAPTION"));
            }
            return;
        }

        /// <summary>
        /// Builds an SQL OR-group of LIKE prefix tests, one per blank-separated schema filter
        /// entry, e.g. filter "AB CD" on column C gives "AND (C LIKE 'AB%' OR C LIKE 'CD%')".
        /// Returns "" when there is no connection, filter info or non-blank filter.
        /// </summary>
        private string getPredicate(VSConnection vsConn, string columnname)
        {
            if ((vsConn == null) || (vsConn.ConnFilterInfo == null)) return "";

            if ((vsConn.ConnFilterInfo.SchemaFilter == null) || (vsConn.ConnFilterInfo.SchemaFilter.Trim().Length == 0)) return "";

            // Split() with no arguments splits on whitespace, so runs of blanks give empty
            // entries; those are skipped below.
            string[] schemaFilterList = vsConn.ConnFilterInfo.SchemaFilter.Split();

            if (schemaFilterList == null) return "";

            string ret = "AND (";

            string pred = "";

            for (int i = 0; i < schemaFilterList.Length; i++)
            {
                if (schemaFilterList[i].ToString().Length > 0)
                {
                    // Quotes in an entry are doubled to keep it inside the SQL literal.
                    pred = pred + columnname + " LIKE '" + schemaFilterList[i].Replace("'", "''") + "%' OR ";
                }

            }
            // Removes the trailing " OR " (four characters) left by the last entry; the non-blank
            // filter check above ensures at least one entry was added.
            pred = pred.Substring(0, pred.Length - 4);
            ret = ret + pred + ")"; //selecting all the schemas

            return ret;
        }
        //WebDev Display script
		public bool Visible_TableShowScript( 
			VSConnection 		vsConn, 
			string 				nodeID,
			string				nodeName,
			IVsUIHierarchy		uiHier,
			string				schemaName,
			DataViewHierarchyAccessor	hier,
			int					itemId )
		{
			// Same TYPE "N" rule as the other Visible_ handlers.
			return IsNodeValidForFeature( hier, itemId );
		}
		
		
	
				
      
        /// <summary>
        /// Generates the DDL script for the table and shows it in a new script designer window,
        /// numbered per connection.
        /// </summary>
        public void Click_TableShowScript(
            VSConnection vsConn,
            string nodeID,
            string nodeName,
            IVsUIHierarchy uiHier,
            string schemaName,
            DataViewHierarchyAccessor hier,
            int itemId)
        {
            //Validate the parameters

            if (null == vsConn ||
                null == nodeID ||
                null == schemaName ||
                0 == nodeID.Length ||
                0 == schemaName.Length)
                throw new ArgumentException("Click_TableShowScript");
            try
            {
                string connName;
                // When the connection's name in the Visual Studio cache differs, the corrected
                // name is stored first, since the window name and title below use it.
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                {
                    vsConn.DataConn.ConnectionName = connName;
                }
                TableObj obj = new TableObj();
                // Parent is set before SetXML, the same order used by OpenDefn and Clone.
                string xml = vsConn.TablesFolderProvider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
                obj.Parent = vsConn.DataConn;
                obj.SetXML(xml);

                // The provider turns the loaded table object into script text, which is wrapped in
                // a ScriptObj for the designer.
                string script = vsConn.TablesFolderProvider.GenerateShowScript(obj);
                ScriptObj scriptObj = new ScriptObj();
                scriptObj.ScriptText = script;
                scriptObj.Parent = vsConn.DataConn;
                // The base window name; a per-connection counter is appended below so each script
                // window is distinct.
                string window_name = "//TableScriptView" + vsConn.DataConn.ConnectionName + "/" + nodeName + "/" + schemaName + "/" + nodeID;


                // The label is built from a constant 0, so it reads "ScriptView Designer 0" on
                // every call.
                object[] input = new object[] { "ScriptView Designer " + 0 };

                string connXml = vsConn.GetXml();

                // The counter key is the script designer GUID plus the connection GUID, so
                // numbering is tracked separately per connection.
                string counterKey = "5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70" + vsConn.GetConnGuid();
                MExtensionFactory.AddCounter(counterKey);
                // AddCounter registers the key, IncrementCounter produces the suffix for the
                // window name, and GetDesignerCounter supplies the number in the title.
                IBMVSDesigner desig = IBMVSDesignerManager.LaunchDesigner("5046E7F5-3C2E-4a2c-AB1A-ACB2B2B77D70",
                    window_name + MExtensionFactory.IncrementCounter(counterKey),
                scriptObj, connXml, input, CNLS.loadString("ScriptDesignerTitle") + MExtensionFactory.GetDesignerCounter(counterKey) + "-" + vsConn.DataConn.ConnectionName);
                // If the launch throws, the catch runs instead and the hierarchy is never set.
                desig.DataViewHierarchy = hier;

            }
            catch
            {
                // Any failure, including XML loading or script generation, is only logged as a DDL
                // script error.
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorScriptDDL"));	//Inform the user
                return;
            }
        }

		//WebDev DeployMSWS
        public void Click_TableMSWS(  VSConnection vsConn, 
                                        String nodeID, 
                                        String nodeName,
                                        IVsUIHierarchy uiHier, 
                                        String schemaName, 
										DataViewHierarchyAccessor hier, 
                                        int itemId )
        { 
			//Validate the parameters
			if( null == vsConn								|| 
				null == nodeID								||
				null == schemaName							||
				0 == nodeID.Length							||
				0 == schemaName.Length )
					throw new ArgumentException( "Click_TableShowScript" );
	    	try
			{
                // Both identifiers are formatted before deployment; Click_TableIBMWS passes them
                // unformatted.
                nodeID = SQLIdentifierFormatter.FormatModelIdentifier( nodeID );
                schemaName = SQLIdentifierFormatter.FormatModelIdentifier( schemaName );

                // Deployment is entirely inside the provider; a failure is logged with the MSWS
                // error text.
                vsConn.TablesFolderProvider.DeployMSWebService( schemaName, nodeID );
			}
			catch
			{
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));	//Inform the user
				return;				
			}
        }

        /// <summary>
        /// After validation it only shows a fixed message box; the catch covers a failure of that
        /// call.
        /// </summary>
        public void Click_TableDSWS(VSConnection vsConn, 
                                        String nodeID, 
                                        String nodeName,
                                        IVsUIHierarchy uiHier, 
                                        String schemaName,
										DataViewHierarchyAccessor	hier,
                                        int itemId )
		{
			//Validate the parameters
			if( null == vsConn								|| 
				null == nodeID								||
				null == schemaName							||
				0 == nodeID.Length							||
				0 == schemaName.Length )
					throw new ArgumentException( "Click_Table_Add_As_Web_Service" );
	    	try
			{
				 MessageBox.Show( " Clicked Table - Add As Web Service" );
			}
			catch
			{
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenDSWS"));	//Inform the user
				return;				
			}
		}

        //WebDev Show Table Visible
		public bool Visible_TableDSWS( 
			VSConnection 		vsConn, 
			string 				nodeID,
			string				nodeName,
			IVsUIHierarchy		uiHier,
			string				schemaName, 
			DataViewHierarchyAccessor	hier,
			int					itemId )
		{
			// Shown for every node, without the TYPE check the other Visible_ handlers use.
			return true;
		}

        /// <summary>
        /// Same validation as the other web service handlers, then deployment through the provider
        /// with the raw schema and table names.
        /// </summary>
        public void Click_TableIBMWS(VSConnection vsConn, 
                                        String nodeID, 
                                        String nodeName,
                                        IVsUIHierarchy uiHier, 
                                        String schemaName, 
										DataViewHierarchyAccessor	hier,
                                        int itemId )
        { 
			//Validate the parameters
			if( null == vsConn								|| 
				null == nodeID								||
				null == schemaName							||
				0 == nodeID.Length							||
				0 == schemaName.Length )
					throw new ArgumentException( "Click_TableIBMWS" );
	    	try
			{
				// A failure is logged with the same message key as Click_TableMSWS.
				vsConn.TablesFolderProvider.DeployIBMWebService(schemaName, nodeID );
			}
			catch
			{
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("ErrorCodegenMSWS"));	//Inform the user
				return;				
			}
        }



        /// <summary>
        /// Hands off to the trigger wizard; any exception is shown in a message box and not
        /// rethrown.
        /// </summary>
        public void Click_TableNewTrigger(VSConnection vsConn,
             string nodeID,
             string nodeName,
             IVsUIHierarchy uiHier,
             string schemaName,
             DataViewHierarchyAccessor hier,
             int itemId)
        {
            try
            {
                // Only the connection, table and schema are passed; the hierarchy and item id are
                // unused.
                ExtensionUtil.createTrigger_WithWizard(vsConn, nodeID, schemaName);
            }
            catch (System.Exception e)
            {
                MessageBox.Show("NewTrigger with Wizard : Error launching trigger wizard. - " + e.Message);
            }
            return;
        }

        /**
        * The method called when user invokes 'Create XAML ' menu option. This method
        * copies the sample WPF project to c:\db2XamlHelperSample followed by the table name,
        * edits the XSD file under the IBMwpfddatabinding folder and the configuration
        * and window files to match the selected table, and opens the sample solution.
        */
        public void Click_TableNewXaml(VSConnection vsConn, string nodeID, 
                                         string nodeName, IVsUIHierarchy uiHier,
                                         string schemaName, DataViewHierarchyAccessor    hier, int itemId)
        {
            // The DTE instance is used to check, open and drive the sample solution.
            EnvDTE._DTE vsIDE = VSServiceProvider.DteInst;
            // The target folder is the fixed folder name with the table name appended (its path
            // separators made underscores), so each table gets its own sample copy.
            string srcpath = "C:\\db2XamlHelperSample" + nodeID.Replace('\\', '_').Replace('/', '_');
            string elementTemplate, tempStr;

            try
            {
                // Refuses to continue when the open solution is this table's sample solution
                // (compared case-insensitively), since its folder is about to be deleted.
                if (vsIDE.Solution.IsOpen)
                {
                    if (vsIDE.Solution.FullName.ToLower().Equals((srcpath + "\\IBMWPFSampleApp.sln".ToString()).ToLower()))
                    {
                        MessageBox.Show(CNLS.loadString("XAML_SOLN_OPEN"), "XAML Code Generator");
                        return;
                    }
                }
                //clear the target directory
                DirectoryInfo direc = new DirectoryInfo(srcpath);
                // An existing folder is deleted recursively and recreated empty; a missing folder
                // is left to DirCopy.
                if (direc.Exists)
                {
                    direc.Delete(true);
                    direc.Create();
                }
            }
            catch (Exception)
            {
                // Any failure in the open check or the delete, such as files still in use, shows
                // the same message and stops.
                MessageBox.Show(CNLS.loadString("XAML_SOLN_OPEN"), "XAML Code Generator");
                return;
            }

            string dirItemTemplate = VSHelperFncs.GetToolsInstallPath();
            // Drops the last path segment from the tools install path, giving the parent directory
            // that holds the project templates.
            dirItemTemplate = dirItemTemplate.Substring(0, dirItemTemplate.LastIndexOf("\\"));
            //Copy the \\tools\\vsnet\\projecttemplates\\IBMWPFSampleApp directory to C:\db2XamlHelperSample + nodeID
            Utils.DirCopy(dirItemTemplate + "\\tools\\vsnet\\projecttemplates\\IBMWPFSampleApp", srcpath);
            VSTable table = vsConn.TablesFolderProvider;

            // Slots 1 and 2 hold the schema and formatted table name as restrictions for
            // GetSchema("Columns"); slots 0 and 3 stay null.
            string[] lbl = new string[4];
            lbl[1] = schemaName;
            lbl[2] = SQLIdentifierFormatter.FormatModelIdentifier(nodeID);
            //modify the database to match selected table
            RichTextBox rtbDatabase = new RichTextBox();
            // RichTextBox is used in plain-text mode to load and save each template file; the same
            // box is reused for every file and disposed at the end.
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);
            string strText = rtbDatabase.Text;

            // This replacement must run before the plain "DEPARTMENT" one, or the select text
            // would no longer match.
            strText = strText.Replace("SELECT DEPTNO FROM DEPARTMENT", "SELECT * FROM " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(nodeID));
            // Every remaining occurrence of the template's table name becomes the raw node id.
            strText = strText.Replace("DEPARTMENT", nodeID);

            //Find mapping for first column
            string mappingTemplate = @"<Mapping SourceColumn=""DEPTNO"" DataSetColumn=""DEPTNO"" />";
            //Get the table description for the selected table
            
            System.Data.DataTable dataTable = vsConn.DbConnectionInst.GetSchema("Columns",lbl);
            tempStr = "";
            //Modify the database to suit the table columns
            foreach (DataRow row in dataTable.Rows)
            {
                // One mapping line per column, e.g. columns ID and NAME produce two Mapping
                // elements with SourceColumn and DataSetColumn set to each name.
                tempStr = tempStr + mappingTemplate.Replace("DEPTNO", row["COLUMN_NAME"].ToString()) + "\r\n";
            }
            strText = strText.Replace(mappingTemplate, tempStr);
            // Element template for one column; "DEPTNO" is replaced by each column name below.
            elementTemplate = @"<xs:element name=""DEPTNO"" msprop:Generator_UserColumnName=""DEPTNO"" msprop:Generator_ColumnVarNameInTable=""columnDEPTNO"" msprop:Generator_ColumnPropNameInRow=""DEPTNO"" msprop:Generator_ColumnPropNameInTable=""DEPTNOColumn"">";
            elementTemplate += @"<xs:simpleType>";
            elementTemplate += @"<xs:restriction base=""xs:string"">";
            elementTemplate += @"<xs:maxLength value=""3"" />";
            elementTemplate += "</xs:restriction>";
            elementTemplate += "</xs:simpleType>";
            elementTemplate += "</xs:element>";

            //Get the table description for the selected table
            tempStr = "";
            foreach (DataRow row in dataTable.Rows)
            {
                tempStr = tempStr + elementTemplate.Replace("DEPTNO", row["COLUMN_NAME"].ToString()) + "\r\n";
                // The length limit is raised from 3 to 255 for every generated element; the
                // replace runs over the whole accumulated text each pass.
                tempStr = tempStr.Replace("xs:maxLength value=\"3\"", "xs:maxLength value=\"255\"");
            }

            // [ELEMENTS] gets one element per column, and [KEYS] is removed so the schema declares
            // no keys.
            strText = strText.Replace("[ELEMENTS]", tempStr);
            strText = strText.Replace("[KEYS]", "");

            //Commit the XSD changes
            rtbDatabase.Text = strText;
            // The XSD is saved back in place before the configuration files are edited.
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", RichTextBoxStreamType.PlainText);

            //Obtain the connection string
            string connectionProperties = vsConn.DbConnectionInst.ConnectionString;

            //Modify app.config for fetching the database from the database specified.
            rtbDatabase.Text = "";
            strText = "";
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\app.config", RichTextBoxStreamType.PlainText);
            strText = rtbDatabase.Text;
            // The template's "Database=SAMPLE" is replaced by the live connection string in
            // app.config, Settings.Designer.cs and Settings.settings alike.
            strText = strText.Replace(@"Database=SAMPLE", connectionProperties);
            rtbDatabase.Text = strText;
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\app.config", RichTextBoxStreamType.PlainText);

            //Modify Settings.Designer.cs for fetching the database from the database specified.
            rtbDatabase.Text = "";
            strText = "";
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\properties\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);
            strText = rtbDatabase.Text;
            strText = strText.Replace(@"Database=SAMPLE", connectionProperties);
            rtbDatabase.Text = strText;
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\properties\\Settings.Designer.cs", RichTextBoxStreamType.PlainText);

            //Modify Settings.settings for fetching the database from the database specified.
            rtbDatabase.Text = "";
            strText = "";
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\properties\\Settings.settings", RichTextBoxStreamType.PlainText);
            strText = rtbDatabase.Text;
            strText = strText.Replace(@"Database=SAMPLE", connectionProperties);
            rtbDatabase.Text = strText;
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\properties\\Settings.settings", RichTextBoxStreamType.PlainText);

            //Modify Window1.xaml.cs to query the selected table
            rtbDatabase.Text = "";
            strText = "";
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);
            strText = rtbDatabase.Text;
            // The code-behind gets the table name in two places: the template's table name and the
            // <REPLACEWITHOBJECTNAME> marker.
            strText = strText.Replace("DEPARTMENT", nodeID);
            strText = strText.Replace("<REPLACEWITHOBJECTNAME>", nodeID);
            rtbDatabase.Text = strText;
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\Window1.xaml.cs", RichTextBoxStreamType.PlainText);

            //Modify Window1.xaml to bind the first column of the selected table
            rtbDatabase.Text = "";
            strText = "";
            rtbDatabase.LoadFile(srcpath + "\\IBMwpfddatabinding\\Window1.xaml", RichTextBoxStreamType.PlainText);
            strText = rtbDatabase.Text;
            // Only the first column is bound. If the column query returns no rows, Rows[0] throws
            // outside any try and the exception reaches the caller.
            strText = strText.Replace("DEPTNO", dataTable.Rows[0]["COLUMN_NAME"].ToString());
            strText = strText.Replace("LBL2", dataTable.Rows[0]["COLUMN_NAME"].ToString());
            strText = strText.Replace("LBL1", dataTable.Rows[0]["COLUMN_NAME"].ToString());
            rtbDatabase.Text = strText;
            rtbDatabase.SaveFile(srcpath + "\\IBMwpfddatabinding\\Window1.xaml", RichTextBoxStreamType.PlainText);
            // The RichTextBox was only used for file I/O and is released after the last save.
            rtbDatabase.Dispose();

            try
            {
                //Open the default Solution
                vsIDE.Solution.Open(srcpath + "\\IBMWPFSampleApp.sln");
            }
            catch (Exception e)
            {
                // If the solution can't be opened, the user is told where the files were
                // generated.
                MessageBox.Show("XAML helper code is generated in " + srcpath + " but " + e.Message + "\r\nPlease load " + srcpath + "\\IBMWPFSampleApp.sln in Visual Studio 2008", "XAML Code Generation Information");
            }

            //Open the file in Solution Explorer
            try
            {
                // Opens the XSD in designer view and runs its custom tool; failures here are
                // ignored, since the files already exist.
                vsIDE.ItemOperations.OpenFile(srcpath + "\\IBMwpfddatabinding\\SampleDataSet.xsd", EnvDTE.Constants.vsViewKindDesigner);
                vsIDE.ExecuteCommand("Project.RunCustomTool", "");
            }
            catch 
            {
            }
            return;

        }




		/// <summary>
		/// Hands off to the index wizard; any exception is shown in a message box and not rethrown.
		/// </summary>
		public void Click_TableNewIdx( VSConnection vsConn, 
						String nodeID, 
						String nodeName,IVsUIHierarchy uiHier, 
						String schemaName, 
						DataViewHierarchyAccessor	hier,
						int itemId )
		{
			try
			{
				ExtensionUtil.createIndex_WithWizard( vsConn, nodeID, schemaName);
			}
			catch( System.Exception e )
			{
				MessageBox.Show( "NewIndex with Wizard : Error launching index wizard. - " + e.Message );
			}
			return;
		}

        //Mark Support status
        public override void SignUpFeatureList()
		{
			//The base method should be called to get the 
			//   - calls registered for this extension
			//   - delegate calls from other extensions
            base.SignUpFeatureList();  
            // Declares the data editing, web service and definition features after the base call,
            // overwriting any values the base set for these features.
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_INSERT_DATA, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_UPDATE_DATA, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_DELETE_DATA, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_TRUNCATE_DATA, SupportEnum.SUPPORT );

            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_CREATE_MS_WEBSVCE, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_DEPLOY_ASMS_WEBSVCE, SupportEnum.SUPPORT );

            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_CREATE_DWS, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_DEPLOY_DWS, SupportEnum.SUPPORT );

            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_OPEN_DEFINITION, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_CLONE_DEFINITION, SupportEnum.SUPPORT );
            base.ListOfFeatures.SetFeature( ModelFeature.MODEL_FEATURE_DISABLE_DEPENDENTS, SupportEnum.SUPPORT );
        }

        public bool Visible_TableOpenDefn(VSConnection vsConn,
            string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName,
            DataViewHierarchyAccessor hier, int itemId)
        {
            // Same TYPE "N" rule as the other Visible_ handlers.
            return IsNodeValidForFeature(hier, itemId);
        }

        /// <summary>
        /// Opens the existing table definition in the table designer in execute mode, labelled with
        /// the shared designer counter.
        /// </summary>
        public void Click_TableOpenDefn( VSConnection vsConn, 
            string nodeID, string nodeName,IVsUIHierarchy uiHier, string schemaName,
            DataViewHierarchyAccessor hier, int itemId )
        {
            string connName;
            // The corrected cache name is applied first so the designer name below uses it.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
            {
                vsConn.DataConn.ConnectionName = connName;
            }

            VSTable provider = vsConn.TablesFolderProvider;
            string xml = provider.GetXmlDbObjectDetailsDeep( schemaName, nodeID );
            TableObj obj = new TableObj();
            obj.Parent = vsConn.DataConn;
            obj.SetXML(xml);

            // Returns with no designer when the connection name is missing; this check comes after
            // the XML has already been loaded.
            if (vsConn == null || vsConn.DataConn == null || vsConn.DataConn.ConnectionName == null)
            {
                return;
            }
            string name = vsConn.DataConn.ConnectionName;
            // Example: connection "C1", schema "S", table "T" gives "C1.S.T"; with an invalid
            // schema the name is just "T".
            if (Utility.IsValid(schemaName))
            {
                name = vsConn.DataConn.ConnectionName + "." + schemaName + ".";
            }
            else
            {
                name = "";
            }
            if (Utility.IsValid(nodeID))
            {
                name += nodeID;
            }
            
            
            // designerCounter is static, so this number rises across all Table instances and keeps designer
            // labels distinct for the life of the process.
            designerCounter++;
            // Slot 0 is a unique label, slot 1 the connection and slot 2 null; Clone uses slot 2
            // for the source table name.
            object[] inputObjArray = new object[] { "OPEN TABLE" + designerCounter, vsConn, null };
            string connXml = "";
            connXml = vsConn.GetXml();

            // obj.Name, set by SetXML, is used as the designer title; the same designer GUID as
            // Clone, but in EXEC mode.
            IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("660CCF19-FB6B-41ab-8EE3-65F76B3F31BF", name, 
                obj, connXml, inputObjArray, obj.Name, IBMVSCodeGenerator.CodeGeneratorMode.CODEGENMODE_EXEC);
          
            

            designer.DataViewHierarchy = hier;
            return;
        }

        /// <summary>
        /// Same TYPE "N" rule as the other Visible_ handlers.
        /// </summary>
        public bool Visible_TableClone( VSConnection vsConn,
            string nodeID, string nodeName, IVsUIHierarchy uiHier, string schemaName,
            DataViewHierarchyAccessor hier, int itemId)
        {
            return IsNodeValidForFeature(hier, itemId);
        }


        //table designer for TABLE clone
        public void Click_TableClone( VSConnection vsConn,
            string nodeID, string nodeName,IVsUIHierarchy uiHier, string schemaName,
            DataViewHierarchyAccessor hier, int itemId )
        {
            string connName;
            // The corrected cache name is applied first so the designer name below uses it.
            if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
            {
                vsConn.DataConn.ConnectionName = connName;
            }

            VSTable provider = vsConn.TablesFolderProvider;
            string xml = provider.GetXmlDbObjectDetailsDeep(schemaName, nodeID);
            TableObj obj = new TableObj();
            obj.Parent = vsConn.DataConn;
            // The XML is loaded in CLONE mode, unlike OpenDefn, so the designer receives a copy of
            // the definition.
            obj.SetXML(xml, Core.DesignerOpenMode.CLONE);

            if (vsConn == null || vsConn.DataConn == null || vsConn.DataConn.ConnectionName == null)
            {
                return;
            }

            string name = "";

            // On OS390 the copy's schema is cleared.
            if (vsConn.DataConn.DbPlatformName != null && vsConn.DataConn.DbPlatformName.ToUpper() == "OS390")
            {
                obj.SetSchema("");
            }

            name = "";
            if (Utility.IsValid(schemaName))
            {
                name = vsConn.DataConn.ConnectionName + "." + schemaName + ".";
            }
            if (Utility.IsValid(obj.Name))
            {
                name += obj.Name;
            }

                            
            designerCounter++;
            // The source table name is kept in slot 2 before obj.Name is cleared on the next line.
            object[] inputObjArray = new object[] { "OPEN TABLE" + designerCounter, vsConn, obj.Name };
            // Clearing the name means the launch below gets an empty title and the copy has no
            // name, while the window name still uses the source name built above.
            obj.Name = "";
            string connXml = "";
            connXml = vsConn.GetXml();

            // Same designer GUID as OpenDefn, in INSERT mode, so saving creates a new table.
            IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("660CCF19-FB6B-41ab-8EE3-65F76B3F31BF", name , 
                obj, connXml, inputObjArray, obj.Name, IBMVSCodeGenerator.CodeGeneratorMode.CODEGENMODE_INSERT);
          
            

            designer.DataViewHierarchy = hier;
            return;
        }


        //filter
        private bool IsNodeValidForFeature(Microsoft.VisualStudio.Data.DataViewHierarchyAccessor hier, int itemId)
		{
			bool bRetVal = true;
			// Reads the node's TYPE property; a missing property keeps the default true.
			object objType = hier.GetObjectProperty( itemId, "TYPE" );
			if( null == objType )
				return bRetVal;
			string type = (string)objType;
			// Example: " n " trims and upper-cases to "N" and returns false; any other value
			// returns true.
			if( type.Trim().ToUpper().CompareTo( "N" ) == 0 )
				bRetVal = false;
			return bRetVal;
		}
       //WebDev 



        public void Click_TableDWS(VSConnection vsConn, 
                                        String nodeID,
                                     String nodeName,
                                        IVsUIHierarchy uiHier, 
                                        String schemaName,
										 DataViewHierarchyAccessor	hier,
                                        int itemID)
        {
            // Opens the data web service designer for a new service seeded from this table.
            try
            {
                string connName;
                if (VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.ConnString, vsConn.DataConn.InvariantName, out connName))
                {
                    vsConn.DataConn.ConnectionName = connName;
                }
                DataWebService obj = new DataWebService(vsConn.DataConn);
                obj.Parent = vsConn.DataConn;
                designerCounter++;
                String name = null;
              String prefix = null;
                // Default service name is the localized prefix plus the shared counter, e.g.
                // counter 3 gives prefix + "3".
                String nameForDeployment = CNLS.loadString("DEFAULT_WEBSVCE_NAME") + designerCounter.ToString();

                
   				// The designer reads this eight-slot array by position; name and prefix are null,
   				// slots 6 and 7 are null, and slots 3 to 5 carry node name, schema and table.
   				object[] objectLabelArray = new object[] { name, prefix, nameForDeployment, nodeName, schemaName, nodeID, null, null };
   
				string connXml = "";
                connXml = vsConn.GetXml();
                // The window name adds node name and counter so each launch opens a separate
                // window.
                IBMVSDesigner designer = IBMVSDesignerManager.LaunchDesigner("18A6DB3F-3FEB-46ba-BFD2-CA45F8E862BC",
                        "Data Web Service Designer" + nodeName + designerCounter, obj, connXml, objectLabelArray, nameForDeployment, IBMVSCodeGenerator.CodeGeneratorMode.CODEGENMODE_INSERT);

                designer.DataViewHierarchy = hier;
               
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Click_CreateDeployDWS : Error launching data web services designer. - " + e.Message);
            }

            // This check runs only after the designer launch, so it throws on a null connection or
            // empty node id even though the launch was already attempted.
            if (null == vsConn ||
                 null == nodeID ||
                 0 == nodeID.Length)
                throw new ArgumentException("Click_Table_Add_As_Web_Service");
            return;
        }

    }
}
