/*
 * Lists the stored versions of one procedure as a data reader with a fixed set of columns.
 * Enumerate takes the schema and routine names from the first two restrictions and asks the
 * connection's procedures folder provider for a version DataSet. It copies each row of that set's
 * first table into a local table, adding the schema and routine names to each row. Any failure
 * along the way is rethrown as an EnumerateException that wraps the original error.
 */
#region Using directives
using System;
using System.Data;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.ModelExtension.Common;
#endregion

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class ProcedureVersions : MExtension
    {
        public ProcedureVersions() { }

        /// <summary>
        /// Creates and gets a data reader object containing the enumerated procedure versions
        /// </summary>
        /// <param name="typeNameFromHier">The input type node name</param>
        /// <param name="vsConnection">The VSConnection object reference</param>
        /// <param name="typeName">The type name</param>
        /// <param name="restrictions">The Restriction object array</param>
        /// <param name="sort">The Sort object</param>
        /// <returns>The output data reader object.</returns>
        public override DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection,
            string typeName, System.Object[] restrictions, string sort)
        {
            DataReader reader = null;
            string schemaName;
            string routineName;
            DataSet versionDS;
            int i;
            try
            {
                // The table's shape is fixed before any input is checked, so a reader with these
                // thirteen columns and no rows comes back whenever the restrictions are missing or
                // empty, or the provider returns null.
                DataTable derivingProcedureVersions = new DataTable("");
                DataColumnCollection columns = derivingProcedureVersions.Columns;
                columns.Add(new DataColumn("VERSION", typeof(string)));
                columns.Add(new DataColumn("Schema", typeof(string)));
                columns.Add(new DataColumn("Routine", typeof(string)));
                columns.Add(new DataColumn("Active", typeof(string)));
                columns.Add(new DataColumn("Createdts", typeof(string)));
                columns.Add(new DataColumn("CreatedBy", typeof(string)));
                columns.Add(new DataColumn("SPECIFICNAME", typeof(string)));
                columns.Add(new DataColumn("LANGUAGE", typeof(string)));
                columns.Add(new DataColumn("PARM_STYLE", typeof(string)));
                columns.Add(new DataColumn("FENCED", typeof(string)));
                columns.Add(new DataColumn("PARM_COUNT", typeof(int)));
                columns.Add(new DataColumn("ORIGIN", typeof(string)));
                columns.Add(new DataColumn("DEBUG_MODE", typeof(string)));

                // The schema name is taken from restrictions[0] and the routine name from
                // restrictions[1]. Each must be non-null and have non-empty text, or the lookup is
                // skipped.
                if((null != vsConnection) && (null != restrictions) && (0 < restrictions.Length) && (null != restrictions[0]) 
                    && (null != restrictions[0].ToString()) && (restrictions[0].ToString().Length != 0) 
                    && (null != restrictions[1]) && (null != restrictions[1].ToString()) 
                    && (restrictions[1].ToString().Length != 0))
                {
                    #region Deriving all procedure versions
                    schemaName = restrictions[0].ToString();
                    routineName = restrictions[1].ToString();
                    versionDS = vsConnection.ProceduresFolderProvider.DeriveVersionsDS(schemaName,routineName);

                    if (null != versionDS)
                    {
                        // Only the first table of the returned DataSet is read.
                        for (i = 0; i < versionDS.Tables[0].Rows.Count; i++)
                        {
                            DataRow row = derivingProcedureVersions.NewRow();

                            // Every source value goes through ToString, so a DBNull value is
                            // stored as an empty string rather than as a null.
                            row["VERSION"] = versionDS.Tables[0].Rows[i]["VERSION"].ToString();   
                            row["Schema"] = schemaName;
                            row["Routine"] = routineName;
                            row["Active"] = versionDS.Tables[0].Rows[i]["Active"].ToString();
                            row["Createdts"] = versionDS.Tables[0].Rows[i]["CREATEDTS"].ToString();
                            row["CreatedBy"] = versionDS.Tables[0].Rows[i]["CREATEDBY"].ToString();
                            // "SpecificName", "Language", "Fenced" and "Origin" still resolve to
                            // the upper-case columns, because DataColumnCollection falls back to a
                            // case-insensitive match when no exact name exists.
                            row["SpecificName"] = versionDS.Tables[0].Rows[i]["SPECIFICNAME"].ToString();
                            row["Language"] = versionDS.Tables[0].Rows[i]["LANGUAGE"].ToString();
                            row["PARM_STYLE"] = versionDS.Tables[0].Rows[i]["PARM_STYLE"].ToString();
                            row["Fenced"] = versionDS.Tables[0].Rows[i]["FENCED"].ToString();
                            // The text is converted to int because PARM_COUNT is an int column.
                            // Text that is not a number throws here, and the catch below wraps
                            // that error.
                            row["PARM_COUNT"] = versionDS.Tables[0].Rows[i]["PARM_COUNT"].ToString();
                            row["Origin"] = versionDS.Tables[0].Rows[i]["ORIGIN"].ToString();
                            row["DEBUG_MODE"] = versionDS.Tables[0].Rows[i]["DEBUG_MODE"].ToString();

                            // add the row ...
                            derivingProcedureVersions.Rows.Add(row);
                            // This moves the new row from the Added state to Unchanged.
                            row.AcceptChanges();
                        }
                    }
                    #endregion
                }

                // The reader wraps the local table, which may be empty.
                reader = new AdoDotNetDataTableReader(derivingProcedureVersions);
            }
            catch(Exception ex)
            {
                throw new EnumerateException("Could not enumerate ProcedureRSets", ex);
            }

            return reader;
        }
    }
}
