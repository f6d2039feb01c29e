using System;

namespace IBM.Data.Tools.IBMObjects
{
    public class ProcedureCodeGenerator
    {
        public string CreateCreateSpCmd(bool flag)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getRoutineType()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getWLMRefresh()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getPackageCollection()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getPackageOwner()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
