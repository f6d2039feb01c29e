using System;
using System.Diagnostics;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class VSTrace
    {
        public static void WriteLineIf(bool condition, string message)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public static TraceSwitch GetTraceSwitch(VSComponent component)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
