using System.Collections.Generic;

namespace IBM.Data.Tools.ModelExtension.Common
{
    /// <summary>
    /// Counters that number the designer windows opened under one key (a designer and a connection).
    /// </summary>
    public static class MExtensionFactory
    {
        private static readonly Dictionary<string, int> m_counters = new Dictionary<string, int>();

        /// <summary>Starts a counter at 0 unless the key already has one.</summary>
        public static void AddCounter(string key)
        {
            if (!m_counters.ContainsKey(key))
                m_counters[key] = 0;
        }

        public static int IncrementCounter(string key)
        {
            AddCounter(key);
            return ++m_counters[key];
        }

        public static int GetDesignerCounter(string key)
        {
            int count;
            return m_counters.TryGetValue(key, out count) ? count : 0;
        }
    }
}
