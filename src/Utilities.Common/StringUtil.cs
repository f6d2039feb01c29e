using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class StringUtil
    {
        public static bool hasValue(string s)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
