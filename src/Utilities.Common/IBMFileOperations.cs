using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class IBMFileOperations
    {
        public static void CopyDir(string source, string destination)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
