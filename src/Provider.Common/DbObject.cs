using System;
using System.Data;

namespace IBM.Data.Tools.Provider.Common
{
    public class DbObject
    {
        public DataTable GetDataTable()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
