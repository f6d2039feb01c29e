using System;

namespace IBM.Data.Tools.Provider.Package.Common
{
    public static class DataViewOptions
    {
        public static void GetMaxRows(out int maxRows)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
