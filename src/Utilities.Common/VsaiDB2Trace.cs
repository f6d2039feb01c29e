using System.Diagnostics;

namespace IBM.Data.Tools.Utilities.Common
{
    /// <summary>Traces a function's probes for service.</summary>
    public static class VsaiDB2Trace
    {
        public static void FncData(int functionId, int probe, string data)
        {
            // Category "DB2" goes first; for example, (12, 3, "x") writes "DB2: 12.3: x".
            Trace.WriteLine(functionId + "." + probe + ": " + data, "DB2");
        }
    }
}
