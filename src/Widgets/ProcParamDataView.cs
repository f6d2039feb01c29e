using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.Widgets
{
    /// <summary>
    /// The parameters of a routine in a grid (name, type, direction, value) and the run of the
    /// routine with the values entered: a procedure is called, a function selected (the columns
    /// a table function returns are not among its parameters). A procedure's
    /// result sets (its cursor parameters, Result Set0 the first) and OUT values make up the
    /// Result. The run's command carries the routine's parameters but its cursors: their names,
    /// types, directions and the values entered. The grid takes no new rows.
    /// </summary>
    public class ProcParamDataView : UserControl
    {
        public readonly DataTable Parameters = new DataTable("Parameters");
        private readonly VSConnection m_vsConn;
        private readonly string m_schema;
        private readonly string m_name;
        private readonly MODE m_mode;
        private readonly bool m_table;

        /// <summary>The command of the last run.</summary>
        public VSCommand vsCmd;

        /// <summary>The version of a z/OS native procedure a run calls; the active one when null.</summary>
        public string Version;

        /// <param name="key">The routine's specific name, name or signature name(types).</param>
        public ProcParamDataView(MODE mode, VSConnection vsConn, string schemaName, string key, bool table)
        {
            m_mode = mode;
            m_vsConn = vsConn;
            m_table = table;
            m_schema = SQLObjectListBuilder.UnquoteIdentifier(schemaName);
            key = key.IndexOf('(') < 0 ? SQLObjectListBuilder.UnquoteIdentifier(key) : key.Substring(0, key.IndexOf('(')).Trim();
            VSCommand command = vsConn.CreateCommand("SELECT p.PARMNAME, p.TYPENAME, p.ROWTYPE, r.ROUTINENAME FROM SYSCAT.ROUTINES r JOIN SYSCAT.ROUTINEPARMS p " +
                "ON p.ROUTINESCHEMA = r.ROUTINESCHEMA AND p.SPECIFICNAME = r.SPECIFICNAME WHERE r.ROUTINESCHEMA = @p0 AND (r.SPECIFICNAME = @p1 OR r.ROUTINENAME = @p1) " +
                "AND r.ROUTINETYPE = @p2 ORDER BY p.ORDINAL");
            VSDbProviderObjectBase.AddParameters(command, m_schema, key, mode == MODE.VIEW_EDIT ? "F" : "P");
            DataTable parms = command.GetDataTable();
            m_name = parms.Rows.Count > 0 ? (string)parms.Rows[0]["ROUTINENAME"] : key;
            Parameters.Columns.Add("Name", typeof(string)).ReadOnly = true;
            Parameters.Columns.Add("Type", typeof(string)).ReadOnly = true;
            Parameters.Columns.Add("Direction", typeof(string)).ReadOnly = true;
            Parameters.Columns.Add("Value", typeof(string));
            foreach (DataRow parm in parms.Rows)
                if (mode != MODE.VIEW_EDIT || parm["ROWTYPE"].ToString() != "O")
                    Parameters.Rows.Add(parm["PARMNAME"], parm["TYPENAME"], parm["ROWTYPE"].ToString() == "P" ? "IN" : parm["ROWTYPE"].ToString() == "O" ? "OUT" : "INOUT", null);
            Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = Parameters, AllowUserToAddRows = false });
        }

        /// <summary>What the last run returned: a DataSet of the result sets and OUT values, a function's rows, or null.</summary>
        public object Result { get; private set; }

        /// <summary>Runs the routine with the values entered; what the server refuses is thrown with its message.</summary>
        public void Run()
        {
            List<string> arguments = new List<string>();
            foreach (DataRow parm in Parameters.Rows)
            {
                string type = (string)parm["Type"];
                arguments.Add((string)parm["Direction"] == "OUT" || type == "REFCURSOR" ? "NULL" : "CAST(@" + parm["Name"] + " AS " + (type == "CHARACTER" ? "VARCHAR" : type) + ")");
            }
            string routine = SQLIdentifierFormatter.FormatModelIdentifier(m_schema) + "." + SQLIdentifierFormatter.FormatModelIdentifier(m_name) + "(" + string.Join(", ", arguments) + ")";
            string sql = m_mode == MODE.VIEW_EDIT ? (m_table ? "SELECT * FROM " : "SELECT ") + routine : "CALL " + routine;
            vsCmd = m_vsConn.CreateCommand(sql);
            foreach (DataRow parm in Parameters.Rows)
                if ((string)parm["Type"] != "REFCURSOR")
                    VSDbProviderObjectBase.AddParameter(vsCmd, (string)parm["Name"], (string)parm["Type"], (string)parm["Direction"] == "IN" ? ParameterDirection.Input
                        : (string)parm["Direction"] == "OUT" ? ParameterDirection.Output : ParameterDirection.InputOutput, parm["Value"] as string == "" ? null : parm["Value"]);
            if (m_mode == MODE.VIEW_EDIT)
            {
                Result = vsCmd.GetDataTable();
                return;
            }
            using (DbTransaction transaction = m_vsConn.DbConnectionInst.BeginTransaction())
            {
                vsCmd.DbCommandInst.Transaction = transaction;
                if (m_vsConn.DataConn.DbPlatformName == "OS390")
                {
                    VSCommand version = m_vsConn.CreateCommand("SET CURRENT ROUTINE VERSION = @p0");
                    VSDbProviderObjectBase.AddParameters(version, Version ?? "");
                    version.DbCommandInst.Transaction = transaction;
                    version.ExecuteCommand();
                }
                DataTable outputs = vsCmd.GetDataTable();
                DataSet result = new DataSet();
                foreach (DataColumn column in outputs.Columns.Cast<DataColumn>().ToArray())
                {
                    if (column.DataType != typeof(string) || outputs.Rows.Count == 0 || !IsCursor(column.ColumnName))
                        continue;
                    VSCommand fetch = m_vsConn.CreateCommand("FETCH ALL FROM " + SQLIdentifierFormatter.FormatModelIdentifier((string)outputs.Rows[0][column]));
                    fetch.DbCommandInst.Transaction = transaction;
                    DataTable rows = fetch.GetDataTable();
                    rows.TableName = "Result Set" + result.Tables.Count;
                    result.Tables.Add(rows);
                    outputs.Columns.Remove(column);
                }
                transaction.Commit();
                if (outputs.Columns.Count > 0)
                {
                    outputs.TableName = "Output";
                    result.Tables.Add(outputs);
                }
                Result = result.Tables.Count > 0 ? result : null;
            }
        }

        private bool IsCursor(string parameterName)
        {
            foreach (DataRow parm in Parameters.Rows)
                if ((string)parm["Name"] == parameterName)
                    return (string)parm["Type"] == "REFCURSOR";
            return false;
        }

        public enum MODE
        {
            RUN,
            RUN_PROC,
            VIEW_EDIT
        }
    }
}
