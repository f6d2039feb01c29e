using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlPathUtil
    {
        public static bool ValidPath(string path)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
