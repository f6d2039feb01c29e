/*
 * Lists every result set a stored procedure returns, one row per derived result-set table. Schema
 * and procedure come from the restrictions or, failing that, from the values ProcedureRSets last
 * stored in ProviderCommon, so that enumerator has to run first in that case. When result-set
 * discovery is off or derivation throws, the code opens the result-set definition dialog and
 * derives again after the user accepts. The returned reader is never null but may have no rows.
 */
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Widgets;
using IBM.Data.Tools.ModelExtension.Common;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
	public class ProcedureRSetsAll:MExtension
	{
		/// <summary>
		/// In the fallback path this is compared with the text after the first dot of the schema
		/// name, to detect that it was appended.
		/// </summary>
		private const string PackageMaintenanceSuffix="IGNOR_MODULE_IMPLEMENTATION_4NOW_LID014504" ;
		public ProcedureRSetsAll():base()
		{
		}

		public override Microsoft.VisualStudio.Data.DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection,
			string typeName, object[] restrictions, string sort)
		{
			Microsoft.VisualStudio.Data.DataReader dataReader=null;
            DataTable outDataTable;
            DataColumnCollection dcCol;
            DataRow outDataRow;
            DataSet resultsetDefDataSet;
            string schemaName = null;
			string procName = null;


			DataConn dataConn;

			if (   vsConnection != null &&
				(restrictions!=null)&&
				(restrictions.Length>1) &&
				(restrictions[0]!=null)&&
				(restrictions[0].ToString()!=null)&&
				(restrictions[0].ToString().Length!=0)&&
				(restrictions[1]!=null)&&
				(restrictions[1].ToString()!=null)&&
				(restrictions[1].ToString().Length!=0)
				)
			{
				schemaName = restrictions[0].ToString();
				procName = restrictions[1].ToString();
				dataConn = vsConnection.DataConn;
				// When the provider supports result sets, the suffix is appended to the schema
				// name for the provider; the rows and the dialog get the name without it.
				if (dataConn.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.ResultSets))
				{
					schemaName += "." + PackageMaintenanceSuffix;
				}
			}
			else
			{
				// Without usable restrictions, the names from the last ProcedureRSets enumeration
				// are used; if either is empty, the call fails before any work.
				if (ProviderCommon.SchemaForRSHack == null ||
					ProviderCommon.SchemaForRSHack.Length == 0 ||
					ProviderCommon.SpNameForRSHack == null ||
					ProviderCommon.SpNameForRSHack.Length == 0)
				{
					throw new ArgumentException("ProcedureRSets Enumerate");
				}
				schemaName = ProviderCommon.SchemaForRSHack;
				procName = ProviderCommon.SpNameForRSHack;
			}

			outDataTable=new DataTable("");

			dcCol=outDataTable.Columns;
			dcCol.Add(new DataColumn("Name",typeof(string)));
			dcCol.Add(new DataColumn("Schema",typeof(string)));
			dcCol.Add(new DataColumn("Routine",typeof(string)));
			dcCol.Add(new DataColumn("MODULENAME",typeof(string)));

			try
			{
				if (vsConnection.ConnFilterInfo == null || !vsConnection.ConnFilterInfo.DiscoverResultSets)
				{
					// Throwing here sends a connection with no filter info, or with discovery
					// turned off, straight to the dialog path in the catch block.
					throw new System.Exception();
				}

				resultsetDefDataSet = vsConnection.ProceduresFolderProvider.DeriveResultSetsDS(schemaName, procName);
				if (resultsetDefDataSet != null)
				{
					for (int rsIndex = 0; rsIndex < resultsetDefDataSet.Tables.Count; rsIndex++)
					{
						outDataRow = outDataTable.NewRow();

						//Give the table a name
						if (rsIndex == 0 && resultsetDefDataSet.Tables.Count == 1)
						{
							outDataRow["Name"] = "RESULTSET";
						}
						else
						{
							outDataRow["Name"] = "RESULTSET" + rsIndex.ToString();
						}

						outDataRow["Schema"] = schemaName.Replace("." + PackageMaintenanceSuffix, "");
						outDataRow["Routine"] = procName;

						// MODULENAME is written only when there are exactly three restrictions, as
						// the third value or as an empty string if that value is null or blank;
						// otherwise it stays DBNull.
						if (restrictions != null && restrictions.Length == 3)
						{
							if (restrictions[2] != null && restrictions[2].ToString().Trim().Length > 0)
							{
								outDataRow["MODULENAME"] = restrictions[2].ToString();
							}
							else
							{
								outDataRow["MODULENAME"] = "";
							}
						}

						outDataTable.Rows.Add(outDataRow);
						outDataRow.AcceptChanges();
					}
				}
			}
			catch
			{
				string connName;
				// When the helper returns true, the connection name it hands back through the out
				// parameter replaces the current one.
				if (VSServiceProvider.FixConnNameInVSCache(vsConnection.DataConn.ConnString, vsConnection.DataConn.InvariantName, out connName))
				{
					vsConnection.DataConn.ConnectionName = connName;
				}

				string xmlString = vsConnection.GetXml();
				VSCommand vsCommand = vsConnection.ProceduresFolderProvider.GetDeriveResultSetRoutineCmd(schemaName, procName);
				resultsetDefDataSet = new System.Data.DataSet();
				// A failure loading the existing definition is ignored and leaves the dialog with
				// an empty data set.
				try
				{
					resultsetDefDataSet = vsConnection.ProceduresFolderProvider.getResultSetDefDataset(vsConnection, schemaName, procName);
					vsConnection.ProceduresFolderProvider.cleanUpDatasetForMsBug(ref resultsetDefDataSet);
				}
				catch
				{
				}

				string XMLStr = vsConnection.ProceduresFolderProvider.GetXmlDbObjectDetails(schemaName, procName);
				AlterProcedure alProcedure = new AlterProcedure(vsConnection.DataConn);
				// The procedure's details XML is loaded so its Name can be passed to the dialog.
				alProcedure.SetXML(XMLStr);

				DataConn dc = null;
				dc = vsConnection.DataConn;

				if (dc.VsConnInst.ListOfFeatures.IsFeatureSupported(ProviderFeature.ResultSets))
				{
					// Undoes the suffix: for schema S, the name S, a dot and the suffix splits
					// into two parts whose second equals the suffix, so the schema is reset to the
					// first restriction.
					string[] schemaParts = schemaName.Split(new char[] { '.' });
					if (schemaParts.Length > 1 && schemaParts[1].Equals(PackageMaintenanceSuffix))
					{
						schemaName = restrictions[0].ToString();
					}
				}

				ResultsetDefdlg rsDialog = null;
				rsDialog = new ResultsetDefdlg();
				rsDialog.Initialize(resultsetDefDataSet, vsCommand, schemaName, alProcedure.Name, procName, vsConnection, xmlString);

				rsDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				rsDialog.ShowDialog();
				// Any result except Cancel re-derives the result sets using the restored schema
				// name; after a cancel the table stays as it was.
				if (rsDialog.DialogResult != System.Windows.Forms.DialogResult.Cancel)
				{
					resultsetDefDataSet = vsConnection.ProceduresFolderProvider.DeriveResultSetsDS(schemaName, procName);
					if (resultsetDefDataSet != null)
					{
						for (int rsIndex = 0; rsIndex < resultsetDefDataSet.Tables.Count; rsIndex++)
						{
							outDataRow = outDataTable.NewRow();

							//Give the table a name
							if (rsIndex == 0 && resultsetDefDataSet.Tables.Count == 1)
							{
								outDataRow["Name"] = "RESULTSET";
							}
							else
							{
								outDataRow["Name"] = "RESULTSET" + rsIndex.ToString();
							}

							// Schema and Routine are the names the dialog was opened for, and
							// MODULENAME is never set.
							outDataRow["Schema"] = schemaName;
							outDataRow["Routine"] = procName;

							outDataTable.Rows.Add(outDataRow);
							outDataRow.AcceptChanges();
						}
					}
				}
				rsDialog.Dispose();
			}

			dataReader = new AdoDotNetDataTableReader(outDataTable);
			return dataReader;
		}
	}
}
