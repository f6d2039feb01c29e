using System.Collections.Generic;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Xml;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.Utilities.Common;
using System.Data;
using IBM.Data.Tools.IBMObjects;
using Microsoft.VisualStudio.Data;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSProc : VSProviderObject<IProcedure>
    {
        public VSProc(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>Routines are named by their specific names on every platform of the server.</summary>
        public bool SupportsSpecificName()
        {
            return true;
        }

        /// <summary>The procedure's definition (see RoutineDetailsXml).</summary>
        public override string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            return RoutineDetailsXml("P", Unmarked(schemaName), objectName.IndexOf('(') < 0 ? Unmarked(objectName) : objectName);
        }

        public string GetXmlDbObjectDetails(string schemaName, string procedureName)
        {
            return GetXmlDbObjectDetailsDeep(schemaName, procedureName);
        }

        /// <summary>Drops the procedure named by its specific name, its name or its signature.</summary>
        public void ExecuteDropObject(string schemaName, string objectName)
        {
            DropRoutine("PROCEDURE", schemaName, objectName);
        }

        /// <summary>The procedure's CREATE statement, ended by the statement separator.</summary>
        public string GenerateShowScript(AlterProcedure proc)
        {
            return proc.CodeGenerator().CreateCreateSpCmd(true);
        }

        /// <summary>The script of the procedure the signature names in the schema, as GenerateShowScript(proc) writes it.</summary>
        public string GenerateShowScript(AlterProcedure proc, string schemaName, string signature)
        {
            return GenerateShowScript(proc);
        }

        /// <summary>
        /// The script of a native procedure, or of the version of it the object holds, as
        /// GenerateShowScript(proc) writes it.
        /// </summary>
        public string GenerateShowScript(AlterProcedure proc, string definer, bool native)
        {
            return GenerateShowScript(proc);
        }


        /// <summary>Deploys the procedure as a Microsoft web service with one method, its call.</summary>
        public void DeployMSWebService(string schemaName, string objectName)
        {
            WriteMSWebService(ServiceName(objectName), new List<WebServiceOperation> { RoutineOperation(schemaName, objectName, true, false) });
        }

        /// <summary>Deploys the procedure as an IBM (WORF) web service with one operation, its call.</summary>
        public void DeployIBMWebService(string schemaName, string objectName)
        {
            WriteIBMWebService(ServiceName(objectName), new List<WebServiceOperation> { RoutineOperation(schemaName, objectName, true, false) }, "PROCEDURE", schemaName, objectName);
        }

        /// <summary>
        /// Routines are debugged on z/OS, where each version of a native procedure has its debug
        /// mode: the procedure is enabled for debug when its active version allows it.
        /// </summary>
        public void QueryStatusDebug(string nodeID, string schemaName, string uniqueName, out bool isSupported, out bool isEnabledForDebug)
        {
            isSupported = m_vsConn.DataConn.DbPlatformName == "OS390";
            isEnabledForDebug = isSupported && DebugMode(schemaName, uniqueName, null) == "ALLOW";
        }

        /// <summary>Debugs the procedure's active version; uniqueName is its specific name or signature.</summary>
        public void LaunchDebugger(string nodeID, string schemaName, string uniqueName)
        {
            LaunchDebugger(nodeID, schemaName, uniqueName, null);
        }

        /// <summary>
        /// Hands the debug session of the version (the active one when versionId is null) to the
        /// host's debugger, when the version is enabled for debug; else says it is not.
        /// </summary>
        public void LaunchDebugger(string procName, string schemaName, string specificName, string versionId)
        {
            string routine = Unmarked(schemaName) + "." + Unmarked(procName) + (versionId == null ? "" : " VERSION " + versionId);
            if (DebugMode(schemaName, specificName, versionId) == "ALLOW")
                VSServiceProvider.DteInst.ExecuteCommand("Debug.StepInto", routine);
            else
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("DebugNotEnabled", new string[] { routine }));
        }

        /// <summary>The debug mode of the version (the active one when versionId is null) of the procedure named by its specific name or signature.</summary>
        private string DebugMode(string schemaName, string uniqueName, string versionId)
        {
            string name = Unmarked(uniqueName.IndexOf('(') < 0 ? uniqueName : uniqueName.Substring(0, uniqueName.IndexOf('(')).Trim());
            DataTable version = Query("SELECT DEBUG_MODE FROM SYSIBM.SYSROUTINEVERSIONS WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND " +
                (versionId == null ? "ACTIVE = 'Y'" : "VERSION = @p2"), versionId == null ? new object[] { Unmarked(schemaName), name } : new object[] { Unmarked(schemaName), name, versionId });
            return version.Rows.Count == 0 ? null : version.Rows[0][0] as string;
        }

        /// <summary>
        /// The procedure's result sets, one table each with a row for each of their columns (NAME,
        /// TYPE), named as the result-set folders name them: RESULTSET when there is one, else
        /// RESULTSET0, RESULTSET1, ...: the definition kept for the procedure, or else what a run
        /// of it with no values returns in its cursor (REFCURSOR) parameters. The run is rolled back.
        /// </summary>
        public DataSet DeriveResultSetsDS(string schemaName, string procedureName)
        {
            DataSet kept = getResultSetDefDataset(m_vsConn, schemaName, procedureName);
            if (kept.Tables.Count > 0)
                return kept;
            DataSet derived = new DataSet();
            VSCommand call = GetDeriveResultSetRoutineCmd(schemaName, procedureName);
            List<string> cursors = Query("SELECT p.PARMNAME FROM SYSCAT.ROUTINES r JOIN SYSCAT.ROUTINEPARMS p ON p.ROUTINESCHEMA = r.ROUTINESCHEMA AND p.SPECIFICNAME = r.SPECIFICNAME " +
                "WHERE r.ROUTINESCHEMA = @p0 AND (r.SPECIFICNAME = @p1 OR r.ROUTINENAME = @p1) AND r.ROUTINETYPE = 'P' AND p.TYPENAME = 'REFCURSOR'",
                Unmarked(schemaName), Unmarked(procedureName)).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
            using (DbTransaction transaction = m_vsConn.DbConnectionInst.BeginTransaction())
            {
                call.DbCommandInst.Transaction = transaction;
                foreach (DataRow cursor in call.GetDataTable().Rows.Cast<DataRow>().Take(1))
                    foreach (DataColumn column in cursor.Table.Columns)
                    {
                        if (!(cursor[column] is string) || !cursors.Contains(column.ColumnName))
                            continue;
                        VSCommand fetch = m_vsConn.CreateCommand("FETCH ALL FROM " + SQLIdentifierFormatter.FormatModelIdentifier((string)cursor[column]));
                        fetch.DbCommandInst.Transaction = transaction;
                        DataTable columns = new DataTable("RESULTSET" + derived.Tables.Count);
                        columns.Columns.Add("NAME", typeof(string));
                        columns.Columns.Add("TYPE", typeof(string));
                        using (DbDataReader reader = fetch.DbCommandInst.ExecuteReader())
                            for (int i = 0; i < reader.FieldCount; i++)
                                columns.Rows.Add(reader.GetName(i), reader.GetDataTypeName(i).ToUpperInvariant());
                        derived.Tables.Add(columns);
                    }
                transaction.Rollback();
            }
            if (derived.Tables.Count == 1)
                derived.Tables[0].TableName = "RESULTSET";
            return derived;
        }

        /// <summary>The CALL of the procedure with no values, which returns its result sets as cursors.</summary>
        public VSCommand GetDeriveResultSetRoutineCmd(string schemaName, string procedureName)
        {
            string schema = Unmarked(schemaName);
            string name = Unmarked(procedureName);
            DataTable routine = Query("SELECT ROUTINENAME, PARM_COUNT FROM SYSCAT.ROUTINES WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND ROUTINETYPE = 'P'", schema, name);
            if (routine.Rows.Count == 0)
                throw new VSCommandException();
            string[] nulls = new string[Convert.ToInt32(routine.Rows[0]["PARM_COUNT"])];
            for (int i = 0; i < nulls.Length; i++)
                nulls[i] = "NULL";
            return m_vsConn.CreateCommand("CALL " + SQLIdentifierFormatter.FormatModelIdentifier(schema) + "." + SQLIdentifierFormatter.FormatModelIdentifier((string)routine.Rows[0]["ROUTINENAME"]) + "(" + string.Join(", ", nulls) + ")");
        }

        /// <summary>A name without the quotes and the module marker the result-set folders add to it.</summary>
        private static string Unmarked(string name)
        {
            return SQLObjectListBuilder.UnquoteIdentifier(name.Replace(".IGNOR_MODULE_IMPLEMENTATION_4NOW_LID014504", ""));
        }

        /// <summary>
        /// Where the result-set definition kept for a procedure of this connection is stored: under
        /// its specific name, whether it is named by that or by its name.
        /// </summary>
        private string DefinitionFile(string schemaName, string procedureName)
        {
            DataTable routine = Query("SELECT SPECIFICNAME FROM SYSCAT.ROUTINES WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND ROUTINETYPE = 'P'",
                Unmarked(schemaName), Unmarked(procedureName));
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DbExtension", "ResultSets", m_vsConn.GetConnGuid(),
                Unmarked(schemaName) + "." + (routine.Rows.Count > 0 ? (string)routine.Rows[0][0] : Unmarked(procedureName)) + ".xsd");
        }

        /// <summary>Keeps the definition of the procedure's result sets for its result-set nodes.</summary>
        public void KeepResultSetDefinition(string schemaName, string procedureName, DataSet definition)
        {
            string file = DefinitionFile(schemaName, procedureName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            definition.WriteXml(file, XmlWriteMode.WriteSchema);
        }

        /// <summary>The definition kept for the procedure's result sets; empty when none is kept.</summary>
        public DataSet getResultSetDefDataset(VSConnection vsConnection, string schemaName, string procedureName)
        {
            DataSet definition = new DataSet();
            string file = DefinitionFile(schemaName, procedureName);
            if (File.Exists(file))
                definition.ReadXml(file, XmlReadMode.ReadSchema);
            return definition;
        }

        /// <summary>
        /// Makes a result-set DataSet fit to show and edit: tables without columns go, and the
        /// constraints and keys the data set brought along are dropped.
        /// </summary>
        public void cleanUpDatasetForMsBug(ref DataSet ds)
        {
            ds.Relations.Clear();
            for (int i = ds.Tables.Count - 1; i >= 0; i--)
            {
                DataTable table = ds.Tables[i];
                table.Constraints.Clear();
                table.PrimaryKey = null;
                if (table.Columns.Count == 0)
                    ds.Tables.RemoveAt(i);
            }
        }

        /// <summary>The columns of the procedure's result set of that name (see DeriveResultSetsDS).</summary>
        public DataReader GetDataReaderRSDetails(string schemaName, string procName, string owner)
        {
            DataSet resultSets = DeriveResultSetsDS(schemaName, procName);
            if (!resultSets.Tables.Contains(owner))
                throw new VSCommandException();
            return new AdoDotNetDataTableReader(resultSets.Tables[owner]);
        }

        /// <summary>The names of the procedure's result sets, separated by commas; empty when it has none or they cannot be derived.</summary>
        public string GetRoutineResultSets(string schemaName, string procName)
        {
            try
            {
                return string.Join(",", DeriveResultSetsDS(schemaName, procName).Tables.Cast<DataTable>().Select(t => t.TableName));
            }
            catch (DbException)
            {
                return "";
            }
        }

        /// <summary>The procedure's catalog row: PROCSCHEMA, PROCNAME, SPECIFICNAME, RESULT_SETS.</summary>
        public DbObject GetDbObject(string schemaName, string procName)
        {
            VSCommand command = m_vsConn.CreateCommand("SELECT ROUTINESCHEMA AS PROCSCHEMA, ROUTINENAME AS PROCNAME, SPECIFICNAME, RESULT_SETS FROM SYSCAT.ROUTINES " +
                "WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND ROUTINETYPE = 'P'");
            AddParameters(command, Unmarked(schemaName), Unmarked(procName));
            return new DbObject(command);
        }

        /// <summary>The versions of the native procedure as XML: NewDataSet/VERSION elements (see DeriveVersionsDS).</summary>
        public string DeriveVersions(string schemaName, string name)
        {
            return DeriveVersionsDS(schemaName, name).GetXml();
        }

        /// <summary>
        /// The versions of the native procedure named by its name or specific name: a table
        /// VERSION with VERSION, Active (Y/N), CREATEDTS, CREATEDBY, SPECIFICNAME, LANGUAGE,
        /// PARM_STYLE, FENCED, PARM_COUNT, ORIGIN, DEBUG_MODE and the version's text, the
        /// procedure's schema and name as attributes.
        /// </summary>
        public DataSet DeriveVersionsDS(string schemaName, string routineName)
        {
            DataTable versions = Query("SELECT VERSION AS \"VERSION\", ACTIVE AS \"Active\", CREATEDTS AS \"CREATEDTS\", CREATEDBY AS \"CREATEDBY\", " +
                "SPECIFICNAME AS \"SPECIFICNAME\", LANGUAGE AS \"LANGUAGE\", PARM_STYLE AS \"PARM_STYLE\", FENCED AS \"FENCED\", PARM_COUNT AS \"PARM_COUNT\", " +
                "ORIGIN AS \"ORIGIN\", DEBUG_MODE AS \"DEBUG_MODE\", TEXT AS \"text\", ROUTINESCHEMA AS \"schema\", ROUTINENAME AS \"name\" FROM SYSIBM.SYSROUTINEVERSIONS " +
                "WHERE ROUTINESCHEMA = @p0 AND (ROUTINENAME = @p1 OR SPECIFICNAME = @p1) ORDER BY VERSION", Unmarked(schemaName), Unmarked(routineName));
            versions.TableName = "VERSION";
            versions.Columns["schema"].ColumnMapping = MappingType.Attribute;
            versions.Columns["name"].ColumnMapping = MappingType.Attribute;
            DataSet result = new DataSet("NewDataSet");
            result.Tables.Add(versions);
            return result;
        }

        /// <summary>Drops a version of the native procedure.</summary>
        public override void ExecuteDropObject(string schemaName, string routineName, string versionId)
        {
            m_vsConn.CreateCommand("ALTER PROCEDURE " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(routineName)
                + " DROP VERSION " + SQLIdentifierFormatter.FormatModelIdentifier(versionId)).ExecuteCommand();
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Procedures");
        }
    }
}
