using System;
using System.Collections.Generic;
using EnvDTE;

namespace IBM.Data.Tools.Provider.Package.Common
{
    /// <summary>
    /// The host's services as the extension reaches them: the automation object, the output
    /// window and the explorer's list of connections.
    /// </summary>
    public static class VSServiceProvider
    {
        private static readonly OutputManager m_outputManager = new OutputManager();
        private static readonly Dictionary<string, string> m_connectionNames = new Dictionary<string, string>();
        private static readonly Dictionary<Guid, object> m_services = new Dictionary<Guid, object>();

        /// <summary>Handed in by the host when it loads the extension.</summary>
        public static _DTE DteInst { get; set; }

        public static OutputManager OutputManagerInst
        {
            get { return m_outputManager; }
        }

        internal static void AddToVSCache(string connString, string invariantName, string connectionName)
        {
            m_connectionNames[invariantName + "|" + connString] = connectionName;
        }

        /// <summary>
        /// Finds the name under which the explorer lists the connection.
        /// </summary>
        /// <returns>Whether the explorer lists it.</returns>
        public static bool FixConnNameInVSCache(string connString, string invariantName, out string connectionName)
        {
            return m_connectionNames.TryGetValue(invariantName + "|" + connString, out connectionName);
        }

        /// <summary>Handed in by the host when it loads the extension: one of its services.</summary>
        public static void AddService(Guid serviceGuid, object service)
        {
            m_services[serviceGuid] = service;
        }

        /// <summary>The host's service of that GUID, null when the host has none.</summary>
        public static object GetService(Guid serviceGuid)
        {
            object service;
            return m_services.TryGetValue(serviceGuid, out service) ? service : null;
        }
    }
}
