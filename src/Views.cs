/*
 * Provides data-view extension handlers for view nodes and web service operation nodes. The Views
 * class answers menu commands on a connection: it names a new view from a running count and opens
 * a designer for it, or hands the connection to a wizard. It also registers edit and data-viewing
 * support. The WebServiceOperations class builds the operation list for one service. It queries
 * the service's row, unpacks the stored binary definition through a temporary file into a DataSet,
 * spreads the operations over rows of the result table, and returns that table as a data reader.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Extension.Common; //SupportEnum
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.GUI.Designers;
using static IBM.Data.Tools.GUI.Designers.IBMVSCodeGenerator;
using System.IO;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{ 
   /* Database Extension points for "View" object */	
   public class Views : MExtension
   {
   
       /// <summary>
       /// This count is static, so it is shared by every Views instance; it is only ever
       /// incremented, so each new view in the process gets the next number for its default name.
       /// </summary>
       static int iNoOfViews;
       
	   public void Click_NewView(IBM.Data.Tools.Provider.Common.VSConnection vsConn, 
       	string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, 
       	DataViewHierarchyAccessor hier, int itemId) 
       {
            // Loading The NewView from the designer
           string connName;

           if (vsConn.DataConn.VsConnInst == null)
           {
		          MessageBox.Show(" DataConn is Null");
           }

           // When the cache helper reports a name for this connection string and provider, the
           // connection takes it, so the designer id built below uses that name.
           if (Provider.Package.Common.
               VSServiceProvider.FixConnNameInVSCache(vsConn.DataConn.
                   ConnString, vsConn.DataConn.InvariantName, out connName))
           {
               vsConn.DataConn.ConnectionName = connName;
           }
     
	
		   IV oView = new IV();   
	
		   oView.Parent = vsConn.DataConn;  
		   // For example, the third click in a session sets the count to 3, which makes the name
		   // the localized default text followed by "3".
		   iNoOfViews = iNoOfViews + 1; 

		    // Adding new view object in the DB2 tree
           string ViewName = CNLS.loadString("NEW_VIEW_DEFAULT") + iNoOfViews.ToString();

           // Designer stuff (lagacy)
		   object[] contextData = new object[2];
		   contextData[0] = ViewName;
		   contextData[1] = vsConn;
            
		   string designerId = "";
		   // The id joins the connection, database, node, user and view names as
		   // "//conn/db/node/user/view".
		   designerId = "//" + vsConn.DataConn.ConnectionName + "/" 
               + vsConn.DbConnectionInst.Database + "/" + nodeName + "/" 
               + vsConn.DefaultUserID + "/" + ViewName;
		   string connXml="";
		   connXml =vsConn.GetXml();
		   IBMVSDesigner designer 
                       = IBMVSDesignerManager.LaunchDesigner("B7420DCC-8CB7-4364-8187-47840CB8E8EC", designerId,
			    oView, connXml, contextData, ViewName,
			    CodeGeneratorMode.MODE_VS_NEWDBOBJECT);

		   // The clicked hierarchy is attached only after the designer has been launched, since
		   // the designer object comes from that call.
		   designer.DataViewHierarchy = hier;
         
       }//end Click_NewView

  

		

       // enabling the node independent of whether it's opened or not.
       public bool Enable_NewView(IBM.Data.Tools.Provider.Common.VSConnection vsConn,
       	string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, 
       	DataViewHierarchyAccessor hier, int itemId) 
       {
           return true;
       }
	   public override void SignUpFeatureList()
       {
           base.SignUpFeatureList();
           // The base features are signed up first, and then Edit and ViewData are marked as
           // supported on top of them.
           base.ListOfFeatures.SetFeature(ModelFeature.Edit, SupportEnum.Yes);
           base.ListOfFeatures.SetFeature(ModelFeature.ViewData, SupportEnum.Yes);	
       }

       public void Click_NewViewWiz(IBM.Data.Tools.Provider.Common.VSConnection vsConn,
       	string nodeID, string nodeName, Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy uiHier, 
       	DataViewHierarchyAccessor hier, int itemID) 
       {
           try
           {
               ExtensionUtil.createView_WithWizard(vsConn);
           }
           catch (Exception ex)
           {
               // Any wizard failure is shown to the user instead of being passed on to the caller.
               MessageBox.Show("NewView with Wizard : Error launching view wizard. - " + ex.Message);
           }
       }//end Click_NewViewWiz
   }
   	

   //**********************************************************************
   /* Webservices extension point for 'WebServiceOperations' object */
	public class WebServiceOperations : MExtension
	{
      
		public override DataReader Enumerate(string typeNameFromHier, 
			VSConnection vsConnection, string typeName, object[] restrictions, 
			string sort)
		{
			// Getting restriction values
			if (vsConnection == null)
				throw new System.ArgumentException("XmlSchemas Enumerate");

			string sql = "";
			// Only the first restriction, the service id, is read; single quotes in it are doubled
			// below so the value stays a single SQL literal.
			string serviceId=restrictions[0].ToString();

			// Websvce, Opername and Operation all start out as SVCNAME, and Svcinfo holds the
			// binary definition.
			sql = "Select ID as Id,SVCNAME as Websvce,SVCINFO as Svcinfo,SVCNAME as Opername,SVCNAME as Operation from SYSWS.DTWSPRJ95";

			sql = sql + " WHERE ID = '" + serviceId.Replace("'", "''") +  "'";

			// Executing the command object
			VSCommand objCommand = vsConnection.CreateCommand(sql,
				System.Data.CommandType.Text);
			DataReader datareader=null;
			VSDataReader rdr;   
		
			rdr = objCommand.ExecuteReader();
			DataTable dt = new DataTable();
			dt.Load(rdr.DbDataReaderInst);

			if (dt.Rows.Count > 0)
			{
				byte[] data = dt.Rows[0]["Svcinfo"] as byte[];
				// The definition goes through a file of its own in the temporary folder.
				string binaryFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				try
				{
					// FileMode.CreateNew throws if the file already exists, so any file at that
					// path is removed first; a failed delete is ignored.
					File.Delete(binaryFile);
				}
				catch (Exception)
				{}
				using (FileStream fs = new FileStream(binaryFile,FileMode.CreateNew))
				{
					BinaryWriter w = new BinaryWriter(fs);    
					w.Write(data);
					w.Close();
				}
				DataSet ds = new DataSet();
				ds = DWSUtility.ReadBinary(binaryFile);            

				try
				{
					int i = 0;
					if (dt != null)
					{
						if (dt.Rows.Count > 0)
						{
							// A service without operations lists none.
							if (ds.Tables[0].Rows.Count == 0)
								dt.Rows.Clear();
							i = 0;
							// For example, one service row and three definition rows: rows 1 and 2
							// are added with Id and Websvce copied from row 0, then all three rows
							// get their Opername from column 0 of the definition.
							for (; i < ds.Tables[0].Rows.Count; i++)
							{
								if (dt.Rows.Count <= i)
								{
									DataRow dr = dt.NewRow();
									dr["Id"] = dt.Rows[0]["Id"];
									dr["Websvce"] = dt.Rows[0]["Websvce"];

									dr["Opername"] = dt.Rows[0]["Websvce"];
									dr["Operation"] = dt.Rows[0]["Websvce"];

									dt.Rows.Add(dr);
								}

								dt.Rows[i]["Opername"] = ds.Tables[0].Rows[i].ItemArray[0];
							}

							dt.AcceptChanges();
						}
					}

					// Column index 4 is Operation, and its length limit is raised before operation
					// text is written into it.
					dt.Columns[4].MaxLength = 32000;

					if (dt != null)
					{
						i = 0;
						for (; i < dt.Rows.Count; i++)
						{
							// Each result row reads column 1 of the definition row with the same
							// index, so an index that has no definition row throws into the catch
							// below.
							dt.Rows[i]["Operation"] = ds.Tables[0].Rows[i].ItemArray[1];
						}

						dt.AcceptChanges();
					}
				}
				catch(Exception ex)
				{
					// The message goes to the output window, and the error is then rethrown
					// wrapped in an EnumerateException.
					VSServiceProvider.OutputManagerInst.AddMessage(ex.Message);
					throw new EnumerateException ("" , ex);
				}
			}//if rows found
            
			// When no service row matched, the reader wraps the empty query table.
			datareader = new AdoDotNetDataTableReader(dt);

			return datareader;
		}//end method

      
  }//end class

}//end namespace
