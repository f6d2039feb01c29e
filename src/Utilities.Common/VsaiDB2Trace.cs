using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class VsaiDB2Trace
    {
        public static void FncData(int functionId, int probe, string data)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
