/*
 * Builds a script that reproduces the execute grants on a routine: one query reads the distinct
 * grantees of EXECUTE from the catalog's routine privileges, and each grantee becomes a GRANT
 * EXECUTE ON SPECIFIC FUNCTION statement ended by the statement separator.
 */
using System.Data;
using System.Text;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>The privileges granted on routines.</summary>
    public class VSPrivilege : VSDbProviderObjectBase
    {
        public VSPrivilege(VSConnection vsConn) : base(vsConn)
        {
        }

        /// <summary>The GRANT EXECUTE statements that give the routine's privileges to the users other than its owner.</summary>
        public string GetGrantRevokeStatement(string connectionName, Function3 routine)
        {
            StringBuilder grants = new StringBuilder();
            // DISTINCT gives one statement per grantee however many grantors granted it; rows
            // whose grantee is the grantor are skipped, and PUBLIC is written bare rather than
            // formatted as an identifier.
            foreach (DataRow grant in Query("SELECT DISTINCT GRANTEE FROM INFORMATION_SCHEMA.ROUTINE_PRIVILEGES WHERE SPECIFIC_SCHEMA = @p0 AND SPECIFIC_NAME = @p1 " +
                "AND PRIVILEGE_TYPE = 'EXECUTE' AND GRANTEE <> GRANTOR ORDER BY GRANTEE", routine.Schema, routine.SpecificName).Rows)
                grants.Append("GRANT EXECUTE ON SPECIFIC FUNCTION ").Append(SQLIdentifierFormatter.FormatModelIdentifier(routine.Schema)).Append(".")
                    .Append(SQLIdentifierFormatter.FormatModelIdentifier(routine.SpecificName)).Append(" TO ").Append((string)grant[0] == "PUBLIC" ? "PUBLIC" : SQLIdentifierFormatter.FormatModelIdentifier((string)grant[0]))
                    .Append("\r\n").Append(Core.StatementSeparator).Append("\r\n");
            return grants.ToString();
        }
    }
}
