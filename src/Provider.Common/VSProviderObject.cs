using System;
using System.Collections.Generic;
using System.Data.Common;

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
            WebServiceOperation call = RoutineOperation(schemaName, specificName, true, false);
            VSCommand command = m_vsConn.CreateCommand(call.Statement);
            foreach (KeyValuePair<string, string> parameter in call.Parameters)
            {
                DbParameter value = command.DbCommandInst.CreateParameter();
                value.ParameterName = parameter.Key;
                value.Value = DBNull.Value;
                command.DbCommandInst.Parameters.Add(value);
            }
            return command;
        }
    }
}
