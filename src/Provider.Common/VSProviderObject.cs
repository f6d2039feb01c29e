using System.Data;

namespace IBM.Data.Tools.Provider.Common
{
    public abstract class VSProviderObject<T> : VSProviderObjectBase<T>
    {
        protected VSProviderObject(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>
        /// A CALL of the procedure, named as the server's catalog names it (SYSPROC.XSR_REMOVE),
        /// with a parameter for each of its parameters, in order, for the caller to set.
        /// </summary>
        public VSCommand GetDeriveResultSetRoutineCmd(string schemaName, string procedureName, string specificName)
        {
            DataTable parameters = Query("SELECT p.ORDINAL FROM SYSCAT.ROUTINES r JOIN SYSCAT.ROUTINEPARMS p ON p.ROUTINESCHEMA = r.ROUTINESCHEMA AND p.SPECIFICNAME = r.SPECIFICNAME " +
                "WHERE UPPER(r.ROUTINESCHEMA) = @p0 AND (UPPER(r.SPECIFICNAME) = @p1 OR UPPER(r.ROUTINENAME) = @p1) AND r.ROUTINETYPE = 'P' ORDER BY p.ORDINAL",
                schemaName.ToUpperInvariant(), specificName.ToUpperInvariant());
            string[] markers = new string[parameters.Rows.Count];
            for (int i = 0; i < markers.Length; i++)
                markers[i] = "@p" + i;
            VSCommand command = m_vsConn.CreateCommand("CALL " + schemaName + "." + procedureName + "(" + string.Join(", ", markers) + ")");
            AddParameters(command, new object[markers.Length]);
            return command;
        }
    }
}
