// Part of the DB2 replacement: turns the statements that only DB2 knows into statements the
// PostgreSQL server behind it carries out the same way. Everything else goes through unchanged.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IBM.Data.DB2
{
    public static class DB2Statements
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const string Name = @"((?:""[^""]+""|\w+)(?:\s*\.\s*(?:""[^""]+""|\w+))?)";

        public static string Translate(string sql)
        {
            Match m;
            // DB2 qualifies an index with a schema; PostgreSQL puts it in its table's schema.
            m = Regex.Match(sql, @"^\s*CREATE\s+(UNIQUE\s+)?INDEX\s+(?:""[^""]+""|\w+)\s*\.\s*((?:""[^""]+""|\w+)\s+ON\b.*)$", Options);
            if (m.Success)
                return "CREATE " + m.Groups[1].Value + "INDEX " + m.Groups[2].Value;
            m = Regex.Match(sql, @"^\s*CREATE\s+(?:OR\s+REPLACE\s+)?TRIGGER\s+" + Name + @"\s+(NO\s+CASCADE\s+)?(BEFORE|AFTER|INSTEAD\s+OF)\s+(INSERT|DELETE|UPDATE(?:\s+OF\s+[^O]+?)?)\s+ON\s+" + Name +
                @"\s+(REFERENCING\s+.*?)?FOR\s+EACH\s+(ROW|STATEMENT)\s+(?:MODE\s+DB2SQL\s+)?(.*)$", Options);
            if (m.Success)
                return Trigger(m);
            m = Regex.Match(sql, @"^\s*DROP\s+XSROBJECT\s+" + Name + @"\s*$", Options);
            if (m.Success)
                return DropXsrObject(Schema(m.Groups[1].Value).TrimEnd('.').Trim('"'), Unqualified(m.Groups[1].Value));
            m = Regex.Match(sql, @"^\s*DROP\s+TRIGGER\s+" + Name + @"\s*$", Options);
            if (m.Success)
                return DropTrigger(Schema(m.Groups[1].Value).TrimEnd('.').Trim('"'), Unqualified(m.Groups[1].Value));
            m = Regex.Match(sql, @"^\s*DROP\s+(SPECIFIC\s+)?(PROCEDURE|FUNCTION)\s+" + Name + @"\s*$", Options);
            if (m.Success)
                return DropRoutine(Schema(m.Groups[3].Value).TrimEnd('.').Trim('"'), Unqualified(m.Groups[3].Value));
            // The version of a native procedure that a CALL runs is kept in the session (see DB2Command).
            m = Regex.Match(sql, @"^\s*SET\s+CURRENT\s+ROUTINE\s+VERSION\s*=?\s*(.+?)\s*$", Options);
            if (m.Success)
                return "SELECT set_config('db2.routine_version', CAST(" + m.Groups[1].Value + " AS text), false)";
            m = Regex.Match(sql, @"^\s*ALTER\s+PROCEDURE\s+" + Name + @"\s+(.*)$", Options);
            if (m.Success)
                return AlterVersion(m.Groups[1].Value, m.Groups[2].Value.Trim());
            m = Regex.Match(sql, @"^(?:--db2version\n)?\s*CREATE\s+(OR\s+REPLACE\s+)?(PROCEDURE|FUNCTION)\s+" + Name + @"\s*(\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))?(.*)$", Options);
            if (m.Success)
                return Routine(m);
            return sql;
        }

        /// <summary>
        /// A DB2 trigger becomes a trigger function with the same body and a trigger that runs it;
        /// a function left by a trigger of the same name (dropped with its table) is replaced.
        /// </summary>
        private static string Trigger(Match m)
        {
            // The trigger's own schema is dropped from its name, because PostgreSQL keeps a
            // trigger on its table, while DB2 gives a trigger a schema of its own. The function
            // named after the trigger with _body added goes into the table's schema, and DB2 has
            // no such extra object.
            string name = Unqualified(m.Groups[1].Value);
            string function = Schema(m.Groups[5].Value) + Quote(name + "_body");
            string body = Regex.Replace(m.Groups[8].Value.Trim(), @"^BEGIN\s+ATOMIC\s+(.*)\bEND$", "$1", Options).Trim();
            foreach (Match correlation in Regex.Matches(m.Groups[6].Value, @"\b(NEW|OLD)\s+(?:ROW\s+)?AS\s+(\w+)", RegexOptions.IgnoreCase))
                body = Regex.Replace(body, @"\b" + correlation.Groups[2].Value + @"\.", correlation.Groups[1].Value.ToUpperInvariant() + ".", RegexOptions.IgnoreCase);
            string result = m.Groups[3].Value.ToUpperInvariant() == "BEFORE" && m.Groups[7].Value.ToUpperInvariant() == "ROW"
                ? (m.Groups[4].Value.ToUpperInvariant() == "DELETE" ? "OLD" : "NEW") : "NULL";
            return "CREATE OR REPLACE FUNCTION " + function + "() RETURNS trigger LANGUAGE plpgsql AS $db2$ BEGIN " + body.TrimEnd(';') + "; RETURN " + result + "; END $db2$;\n" +
                "CREATE TRIGGER " + Quote(name) + " " + m.Groups[3].Value + " " + m.Groups[4].Value + " ON " + m.Groups[5].Value +
                " FOR EACH " + m.Groups[7].Value + " EXECUTE FUNCTION " + function + "()";
        }

        /// <summary>
        /// A routine named by its name or specific name: an external one leaves the catalog, any
        /// other is dropped.
        /// </summary>
        private static string DropRoutine(string schema, string name)
        {
            // The SPECIFIC keyword is not used here: a plain DROP and DROP SPECIFIC both match
            // either the specific name or the routine name. DB2 looks only at the specific name
            // after SPECIFIC and only at the routine name otherwise.
            string where = "routineschema = " + (schema.Length > 0 ? Literal(schema) : "current_schema") + " AND (specificname = " + Literal(name) + " OR routinename = " + Literal(name) + ")";
            return "DO $db2$ DECLARE r regprocedure; BEGIN IF EXISTS (SELECT 1 FROM sysibm.sysexternalroutines WHERE " + where + ") THEN " +
                "DELETE FROM sysibm.sysexternalroutines WHERE " + where + "; ELSE SELECT p.oid::regprocedure INTO STRICT r FROM pg_proc p " +
                "JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = " + (schema.Length > 0 ? Literal(schema) : "current_schema") +
                " AND (p.proname || '_' || p.oid = " + Literal(name) + " OR p.proname = " + Literal(name) + "); EXECUTE 'DROP ROUTINE ' || r; END IF; END $db2$";
        }

        /// <summary>The catalog row of a version of a native procedure.</summary>
        private static string RecordVersion(string routine, string version, string text, string pgtext, bool active)
        {
            string schema = Schema(routine).TrimEnd('.').Trim('"');
            string schemaValue = schema.Length > 0 ? Literal(schema) : "current_schema";
            string name = Unqualified(routine);
            return "INSERT INTO sysibm.sysroutineversions (routineschema, routinename, version, specificname, active, parm_count, text, pgtext) " +
                "SELECT " + schemaValue + ", " + Literal(name) + ", " + Literal(version) + ", max(p.proname || '_' || p.oid), " + Literal(active ? "Y" : "N") + ", max(coalesce(array_length(p.proallargtypes, 1), p.pronargs)), " +
                Literal(text) + ", " + Literal(pgtext) + " FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = " + schemaValue + " AND p.proname = " + Literal(name);
        }

        /// <summary>
        /// What z/OS does to the versions of a native procedure: ADD VERSION records one, REPLACE
        /// VERSION changes one (and the procedure that runs, when it is the active one),
        /// ACTIVATE VERSION makes it the procedure that runs, ALTER [ACTIVE] VERSION ... DEBUG MODE
        /// sets its debug mode, DROP VERSION removes one that is not active.
        /// </summary>
        private static string AlterVersion(string routine, string clause)
        {
            string schema = Schema(routine).TrimEnd('.').Trim('"');
            string where = "routineschema = " + (schema.Length > 0 ? Literal(schema) : "current_schema") + " AND routinename = " + Literal(Unqualified(routine));
            Match m = Regex.Match(clause, @"^(ADD|REPLACE)\s+VERSION\s+(\w+)\s*(.*)$", Options);
            if (m.Success)
            {
                string text = "CREATE PROCEDURE " + routine + " " + m.Groups[3].Value.Trim();
                text = Regex.Replace(text, @"^(CREATE PROCEDURE \S+\s*(\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))?)", "$1 VERSION " + m.Groups[2].Value, Options);
                string pgtext = Translate("--db2version\n" + text.Replace("CREATE PROCEDURE", "CREATE OR REPLACE PROCEDURE"));
                if (m.Groups[1].Value.ToUpperInvariant() == "ADD")
                    return RecordVersion(routine, m.Groups[2].Value, text, pgtext, false);
                return "DO $db2v$ DECLARE flag char(1); BEGIN UPDATE sysibm.sysroutineversions SET text = " + Literal(text) + ", pgtext = " + Literal(pgtext) + " WHERE " + where +
                    " AND version = " + Literal(m.Groups[2].Value) + " RETURNING active INTO flag; IF NOT FOUND THEN RAISE EXCEPTION 'No such version of %', " + Literal(routine) +
                    "; ELSIF flag = 'Y' THEN EXECUTE " + Literal(pgtext) + "; END IF; END $db2v$";
            }
            m = Regex.Match(clause, @"^ACTIVATE\s+VERSION\s+(\w+)$", Options);
            if (m.Success)
                return "DO $db2v$ DECLARE statement text; BEGIN SELECT pgtext INTO STRICT statement FROM sysibm.sysroutineversions WHERE " + where +
                    " AND version = " + Literal(m.Groups[1].Value) + "; EXECUTE statement; UPDATE sysibm.sysroutineversions SET active = CASE version WHEN " +
                    Literal(m.Groups[1].Value) + " THEN 'Y' ELSE 'N' END WHERE " + where + "; END $db2v$";
            m = Regex.Match(clause, @"^ALTER\s+(ACTIVE\s+VERSION|VERSION\s+(\w+))\s+(ALLOW|DISALLOW|DISABLE)\s+DEBUG\s+MODE$", Options);
            if (m.Success)
                return "DO $db2v$ BEGIN UPDATE sysibm.sysroutineversions SET debug_mode = " + Literal(m.Groups[3].Value.ToUpperInvariant()) + " WHERE " + where +
                    (m.Groups[2].Success ? " AND version = " + Literal(m.Groups[2].Value) : " AND active = 'Y'") +
                    "; IF NOT FOUND THEN RAISE EXCEPTION 'No such version of %', " + Literal(routine) + "; END IF; END $db2v$";
            m = Regex.Match(clause, @"^DROP\s+VERSION\s+(""[^""]+""|\w+)$", Options);
            if (m.Success)
                return "DO $db2v$ BEGIN DELETE FROM sysibm.sysroutineversions WHERE " + where + " AND version = " + Literal(m.Groups[1].Value.Trim('"')) +
                    " AND active = 'N'; IF NOT FOUND THEN RAISE EXCEPTION 'Version % of % is active or does not exist', " + Literal(m.Groups[1].Value.Trim('"')) + ", " + Literal(routine) + "; END IF; END $db2v$";
            return "ALTER PROCEDURE " + routine + " " + clause;
        }

        /// <summary>An XML schema leaves the repository with its documents.</summary>
        private static string DropXsrObject(string schema, string name)
        {
            string where = "xsrobjectschema = " + (schema.Length > 0 ? Literal(schema) : "current_schema") + " AND xsrobjectname = " + Literal(name);
            return "DO $db2$ BEGIN DELETE FROM sysibm.sysxsrobjectcomponents WHERE xsrcomponentid IN (SELECT h.xsrcomponentid FROM sysibm.sysxsrobjecthierarchies h " +
                "JOIN sysibm.sysxsrobjects o ON o.xsrobjectid = h.xsrobjectid WHERE " + where + "); DELETE FROM sysibm.sysxsrobjects WHERE " + where + "; " +
                "IF NOT FOUND THEN RAISE EXCEPTION 'XML schema %.% is not registered', " + Literal(schema) + ", " + Literal(name) + "; END IF; END $db2$";
        }

        /// <summary>A DB2 trigger is dropped with the trigger function made for it.</summary>
        private static string DropTrigger(string schema, string name)
        {
            return "DO $db2$ DECLARE t record; BEGIN SELECT n.nspname, c.relname INTO STRICT t FROM pg_trigger g JOIN pg_class c ON c.oid = g.tgrelid " +
                "JOIN pg_namespace n ON n.oid = c.relnamespace WHERE g.tgname = " + Literal(name) + (schema.Length > 0 ? " AND n.nspname = " + Literal(schema) : "") + "; " +
                "EXECUTE format('DROP TRIGGER %I ON %I.%I', " + Literal(name) + ", t.nspname, t.relname); " +
                "EXECUTE format('DROP FUNCTION %I.%I()', t.nspname, " + Literal(name + "_body") + "); END $db2$";
        }

        /// <summary>
        /// An SQL procedure becomes a PL/pgSQL procedure, its DECLAREs moved ahead of the body,
        /// its SET assignments made PL/pgSQL ones and its cursors WITH RETURN refcursor parameters;
        /// an SQL function keeps its body without the options PostgreSQL does not know. A routine
        /// written in the replacement's own SQL (AS $...$) goes through as it is.
        /// </summary>
        private static string Routine(Match m)
        {
            string kind = m.Groups[2].Value.ToUpperInvariant();
            string rest = m.Groups[5].Value;
            if (Regex.IsMatch(rest, @"\bAS\s+\$", RegexOptions.IgnoreCase))
                return m.Value;
            Match language = Regex.Match(rest, @"\bLANGUAGE\s+(?!SQL\b|PLPGSQL\b)(\w+)", RegexOptions.IgnoreCase);
            if (language.Success)
                return External(m, kind, language.Groups[1].Value.ToUpperInvariant(), rest);
            Match body = Regex.Match(rest, kind == "PROCEDURE" ? @"\bBEGIN\b.*$" : @"\b(BEGIN\s+ATOMIC|RETURN)\b.*$", Options);
            if (!body.Success)
                return m.Value;
            string header = rest.Substring(0, body.Index);
            string returns = Regex.Match(header, @"\bRETURNS\s+(TABLE\s*\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)|[\w ]+?(?:\s*\([\d, ]+\))?(?=\s+[A-Z]+|\s*$))", Options).Value;
            string head = "CREATE " + m.Groups[1].Value + kind + " " + m.Groups[3].Value + (m.Groups[4].Value.Length > 0 ? m.Groups[4].Value : "()") + " " + returns;
            if (kind == "FUNCTION")
                return head + " LANGUAGE SQL " + Regex.Replace(body.Value.Trim(), @"^RETURN\s+(SELECT\b.*)$", "AS $db2$ $1 $db2$", Options);
            Match version = Regex.Match(header, @"\bVERSION\s+(\w+)", RegexOptions.IgnoreCase);
            if (kind == "PROCEDURE" && version.Success && !m.Value.StartsWith("--db2version"))
            {
                string routine = m.Groups[3].Value;
                string schema = Schema(routine).TrimEnd('.').Trim('"');
                string replace = Translate("--db2version\n" + Regex.Replace(m.Value, @"^\s*CREATE\s+(OR\s+REPLACE\s+)?", "CREATE OR REPLACE ", RegexOptions.IgnoreCase));
                // A procedure that exists already is refused, as DB2 refuses it; its versions are added by ALTER PROCEDURE.
                string refuse = m.Groups[1].Value.Length > 0 ? "" : "DO $db2v$ BEGIN IF EXISTS (SELECT 1 FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = " +
                    (schema.Length > 0 ? Literal(schema) : "current_schema") + " AND p.proname = " + Literal(Unqualified(routine)) + ") THEN RAISE EXCEPTION 'procedure % already exists', " +
                    Literal(routine) + "; END IF; END $db2v$;\n";
                return refuse + replace + ";\n" + RecordVersion(routine, version.Groups[1].Value, m.Value.Trim(), replace, true);
            }
            string block = Regex.Replace(body.Value.Trim(), @"(^|;|\bBEGIN\b|\bTHEN\b|\bELSE\b|\bDO\b)(\s*)SET\s+(\w+)\s*=", "$1$2$3 :=", RegexOptions.IgnoreCase);
            List<string> declarations = new List<string>();
            block = Regex.Replace(block, @"\bDECLARE\s+(\w+)\s+(?!CURSOR\b|CONTINUE\b|EXIT\b)([^;]+);", d =>
            {
                declarations.Add(d.Groups[1].Value + " " + d.Groups[2].Value + ";");
                return "";
            }, RegexOptions.IgnoreCase);
            // A cursor declared WITH RETURN is a result set: an INOUT refcursor parameter, which
            // the cursor's OPEN opens for its select.
            List<string> cursors = new List<string>();
            foreach (Match cursor in Regex.Matches(block, @"\bDECLARE\s+(\w+)\s+CURSOR\s+WITH\s+RETURN\s+(?:TO\s+(?:CALLER|CLIENT)\s+)?FOR\s+([^;]+);", RegexOptions.IgnoreCase))
            {
                // Each cursor WITH RETURN adds a parameter. A procedure declared with two
                // parameters and one such cursor takes three here, unlike DB2, where result sets
                // are not parameters and the procedure keeps two.
                cursors.Add("INOUT " + cursor.Groups[1].Value + " refcursor DEFAULT NULL");
                block = Regex.Replace(block.Replace(cursor.Value, ""), @"\bOPEN\s+" + cursor.Groups[1].Value + @"\s*;",
                    open => "OPEN " + cursor.Groups[1].Value + " FOR " + cursor.Groups[2].Value.Trim() + ";", RegexOptions.IgnoreCase);
            }
            if (cursors.Count > 0)
            {
                string parameters = m.Groups[4].Value.Length > 2 ? m.Groups[4].Value.Substring(0, m.Groups[4].Value.Length - 1) + ", " : "(";
                head = "CREATE " + m.Groups[1].Value + kind + " " + m.Groups[3].Value + parameters + string.Join(", ", cursors) + ") " + returns;
            }
            return head + " LANGUAGE plpgsql AS $db2$ " + (declarations.Count > 0 ? "DECLARE " + string.Join(" ", declarations) + " " : "") + block + " $db2$";
        }

        /// <summary>
        /// An external routine (CLR, C, Java, OLE DB) is only recorded in the catalog, as DB2 does
        /// at CREATE time; nothing of it runs here.
        /// </summary>
        private static string External(Match m, string kind, string language, string rest)
        {
            Match specific = Regex.Match(rest, @"\bSPECIFIC\s+(\S+)", RegexOptions.IgnoreCase);
            Match external = Regex.Match(rest, @"\bEXTERNAL\s+NAME\s+'((?:[^']|'')*)'", RegexOptions.IgnoreCase);
            string schema = Schema(m.Groups[3].Value).TrimEnd('.');
            string parms = m.Groups[4].Value.Length > 1 ? m.Groups[4].Value.Substring(1, m.Groups[4].Value.Length - 2).Trim() : "";
            return "INSERT INTO sysibm.sysexternalroutines (routineschema, routinename, specificname, routinetype, language, externalname, parms, text) VALUES (" +
                (schema.Length == 0 ? "current_schema" : Literal(schema.Trim('"'))) + ", " + Literal(Unqualified(m.Groups[3].Value)) + ", " +
                Literal(specific.Success ? specific.Groups[1].Value.Trim('"') : Unqualified(m.Groups[3].Value)) + ", " + Literal(kind.Substring(0, 1)) + ", " +
                Literal(language) + ", " + Literal(external.Success ? external.Groups[1].Value.Replace("''", "'") : "") + ", " + Literal(parms) + ", " + Literal(m.Value.Trim()) + ")";
        }

        private static string Literal(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        private static string Unqualified(string name)
        {
            int dot = name.LastIndexOf('.');
            return (dot < 0 ? name : name.Substring(dot + 1)).Trim().Trim('"');
        }

        private static string Schema(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(0, dot + 1).Trim();
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
