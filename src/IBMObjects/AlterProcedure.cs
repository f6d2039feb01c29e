using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A procedure as the procedure designer, the script views and the result-set dialogs work
    /// on it, loaded from the procedure's XML (VSProc.GetXmlDbObjectDetailsDeep).
    /// </summary>
    public class AlterProcedure : RoutineObject
    {
        public AlterProcedure()
        {
        }

        public AlterProcedure(DataConn dataConn)
        {
            Parent = dataConn;
        }

        /// <summary>Why the procedure was opened.</summary>
        public InvocationMenus InvocationMenu { get; set; }

        public void From_XML(string xml, DesignerOpenMode mode)
        {
            SetXML(xml, mode);
        }

        public ProcedureCodeGenerator CodeGenerator()
        {
            return new ProcedureCodeGenerator(this);
        }

        public string Definer()
        {
            return m_definer;
        }

        public string getSchema()
        {
            return Schema;
        }

        /// <summary>The procedure's name qualified by its schema, each part an SQL identifier.</summary>
        public string getnativeProcName()
        {
            return SQLIdentifierFormatter.FormatModelIdentifier(Schema) + "." + SQLIdentifierFormatter.FormatModelIdentifier(Name);
        }

        public void setSignature(string signature)
        {
            m_signature = signature;
        }

        /// <summary>The user of the connection the procedure was read through.</summary>
        public string getUserName()
        {
            return ((DataConn)Parent).UserName;
        }

        public string getSpecificName()
        {
            return SpecificName;
        }

        /// <summary>The version of a z/OS native procedure the object holds.</summary>
        public string getVersion()
        {
            return m_version;
        }

        public enum InvocationMenus
        {
            OPEN_DEFINITION,
            ADD_VERSION
        }
    }

    /// <summary>
    /// What the procedure's deployment is made of: its CREATE statement and, for z/OS, its
    /// package options as the statement gives them.
    /// </summary>
    public class ProcedureCodeGenerator
    {
        private readonly AlterProcedure m_procedure;

        public ProcedureCodeGenerator(AlterProcedure procedure)
        {
            m_procedure = procedure;
        }

        /// <summary>The CREATE statement, ended by the statement separator when asked.</summary>
        public string CreateCreateSpCmd(bool withSeparator)
        {
            return m_procedure.Text + (withSeparator ? "\r\n" + Core.StatementSeparator : "");
        }

        /// <summary>"External" for an external procedure, else "SQL".</summary>
        public string getRoutineType()
        {
            return m_procedure.IsExternal ? "External" : "SQL";
        }

        /// <summary>Whether deployment refreshes the WLM environment: the statement's WLM ENVIRONMENT option, "false" without it.</summary>
        public string getWLMRefresh()
        {
            return Regex.IsMatch(m_procedure.Text, @"\bWLM\s+ENVIRONMENT\b", RegexOptions.IgnoreCase) ? "true" : "false";
        }

        /// <summary>The package collection: the statement's COLLID, else the procedure's schema.</summary>
        public string getPackageCollection()
        {
            Match collid = Regex.Match(m_procedure.Text, @"\bCOLLID\s+(\S+)", RegexOptions.IgnoreCase);
            return collid.Success ? collid.Groups[1].Value : m_procedure.getSchema();
        }

        /// <summary>The package owner: the statement's PACKAGE OWNER, else the definer.</summary>
        public string getPackageOwner()
        {
            Match owner = Regex.Match(m_procedure.Text, @"\bPACKAGE\s+OWNER\s+(\S+)", RegexOptions.IgnoreCase);
            return owner.Success ? owner.Groups[1].Value : m_procedure.Definer();
        }
    }
}
