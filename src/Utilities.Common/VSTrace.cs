using System.Collections.Generic;
using System.Diagnostics;

namespace IBM.Data.Tools.Utilities.Common
{
    /// <summary>Traces by component, each with its switch (set in the application's configuration).</summary>
    public static class VSTrace
    {
        /// <summary>
        /// One switch is kept per component, so its level is read once.
        /// </summary>
        private static readonly Dictionary<VSComponent, TraceSwitch> m_switches = new Dictionary<VSComponent, TraceSwitch>();

        public static void WriteLineIf(bool condition, string message)
        {
            Trace.WriteLineIf(condition, message);
        }

        public static TraceSwitch GetTraceSwitch(VSComponent component)
        {
            TraceSwitch traceSwitch;
            if (!m_switches.TryGetValue(component, out traceSwitch))
                m_switches[component] = traceSwitch = new TraceSwitch(component.ToString(), component.ToString());
            return traceSwitch;
        }
    }
}
