using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.IBMObjects
{
    public class IBMCore : Core
    {
        public IBMCore(DataConn dataConn)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public string getDbType()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
