using System;
using System.Collections.Generic;

namespace IBM.Data.Tools.Provider.Package.Common
{
    /// <summary>
    /// The extension's pane of the output window. The pane is the host's: each message is
    /// written as a line to standard output, and kept.
    /// </summary>
    public class OutputManager
    {
        private readonly List<string> m_messages = new List<string>();

        public IList<string> Messages
        {
            get { return m_messages; }
        }

        public void AddMessage(string message)
        {
            m_messages.Add(message);
            Console.WriteLine(message);
        }

        /// <summary>Brings the pane to the front.</summary>
        public void Activate()
        {
            Console.WriteLine("(output window shown)");
        }
    }
}
