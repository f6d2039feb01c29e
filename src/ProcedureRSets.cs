/*
 * Produces the single placeholder row that stands for a procedure's result-set folder in the
 * data-view hierarchy. The row carries the schema, routine and module name taken from the
 * restrictions. The schema and routine are also stored in ProviderCommon.SchemaForRSHack and
 * SpNameForRSHack, which ProcedureRSetsAll reads when it is later called without usable
 * restrictions. Any exception is wrapped in an EnumerateException.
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
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Widgets;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class ProcedureRSets : MExtension
    {
        public ProcedureRSets()
        {

        }

        public override Microsoft.VisualStudio.Data.DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection,
                                    string typeName, object[] restrictions, string sort)
        {
            Microsoft.VisualStudio.Data.DataReader dataReader = null;
            DataTable outDataTable;
            DataColumnCollection dcCol;
            DataRow outDataRow;

            try
            {

                outDataTable = new DataTable("");

                dcCol = outDataTable.Columns;
                dcCol.Add(new DataColumn("Name", typeof(System.String)));
                dcCol.Add(new DataColumn("Schema", typeof(System.String)));
                dcCol.Add(new DataColumn("Routine", typeof(System.String)));
                dcCol.Add(new DataColumn("MODULENAME", typeof(System.String)));

                // Exactly one row is returned whatever the restrictions; if they are missing or
                // the first two are empty, only Name is set and the other columns stay DBNull.
                outDataRow = outDataTable.NewRow();
                outDataRow["Name"] = "ResultSet";

                if (vsConnection != null &&
                    (restrictions != null) &&
                    (restrictions.Length > 1) &&
                    (restrictions[0] != null) &&
                    (restrictions[0].ToString() != null) &&
                    (restrictions[0].ToString().Length != 0) &&
                    (restrictions[1] != null) &&
                    (restrictions[1].ToString() != null) &&
                    (restrictions[1].ToString().Length != 0)
                    )
                {
                    outDataRow["Schema"] = restrictions[0].ToString();
                    outDataRow["Routine"] = restrictions[1].ToString();

                    // MODULENAME comes from a third restriction only when there are exactly three
                    // and the third is non-null; otherwise it is an empty string.
                    if (restrictions.Length == 3 && restrictions[2] != null)
                    {
                        outDataRow["MODULENAME"] = restrictions[2].ToString();
                    }
                    else
                    {
                        outDataRow["MODULENAME"] = "";
                    }

                    // Shared static state: these values outlive this call and are overwritten by
                    // each enumeration that has valid restrictions.
                    ProviderCommon.SchemaForRSHack = restrictions[0].ToString();
                    ProviderCommon.SpNameForRSHack = restrictions[1].ToString();
                }

                outDataTable.Rows.Add(outDataRow);
                // Marks the new row Unchanged before the table is wrapped in the reader.
                outDataRow.AcceptChanges();
                dataReader = new AdoDotNetDataTableReader(outDataTable);
            }
            catch (Exception e)
            {
                VsaiDB2Trace.FncData(690, 1, e.StackTrace);
             throw new EnumerateException("Could not enumerate ProcedureRSets", e);
            }
            return dataReader;
        }
    }
}
