using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.IBMObjects
{
    public class AlterProcedure : Core
    {
        public AlterProcedure()
        {
        }

        public AlterProcedure(DataConn dataConn)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public InvocationMenus InvocationMenu { get; set; }

        public ProcedureCodeGenerator CodeGenerator()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string Definer()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getSchema()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getnativeProcName()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public void setSignature(string signature)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getUserName()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getSpecificName()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getVersion()
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public void From_XML(string xml, DesignerOpenMode mode)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public enum InvocationMenus
        {
            ADD_VERSION,
            OPEN_DEFINITION
        }
    }
}
