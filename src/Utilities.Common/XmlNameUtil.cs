using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlNameUtil
    {
        public static bool IsValidName(string name)
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
