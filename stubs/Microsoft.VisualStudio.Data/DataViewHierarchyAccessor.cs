// Stand-in for the host's explorer tree: an in-memory table of nodes and their properties.
// What the explorer would do to its tree is printed, e.g. "node 1 dropped".
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data
{
    public class DataViewHierarchyAccessor
    {
        private readonly Dictionary<int, Dictionary<string, object>> m_nodes = new Dictionary<int, Dictionary<string, object>>();
        private readonly DataConnection m_connection;

        public DataViewHierarchyAccessor(string connectionString)
        {
            m_connection = new DataConnection(connectionString);
        }

        public DataConnection Connection
        {
            get { return m_connection; }
        }

        /// <summary>Adds a node with its properties, as the explorer does when it lists a folder.</summary>
        public void AddNode(int itemId, IDictionary<string, object> properties)
        {
            m_nodes[itemId] = new Dictionary<string, object>(properties, StringComparer.Ordinal);
        }

        public bool Contains(int itemId)
        {
            return m_nodes.ContainsKey(itemId);
        }

        public object GetObjectProperty(int itemId, string propertyName)
        {
            Dictionary<string, object> node;
            object value;
            if (m_nodes.TryGetValue(itemId, out node) && node.TryGetValue(propertyName, out value))
                return value;
            return null;
        }

        /// <summary>Adds a node for a new object under the folder; returns its item id.</summary>
        public int AddObjectNode(string folder, IDictionary<string, object> properties)
        {
            int itemId = 1;
            foreach (int id in m_nodes.Keys)
                itemId = Math.Max(itemId, id + 1);
            AddNode(itemId, properties);
            Console.WriteLine("node " + itemId + " added to " + folder + ": " + string.Join(", ", properties.Values));
            return itemId;
        }

        /// <summary>Lists the folder's children again from the server.</summary>
        public void RefreshFolder(string folder)
        {
            Console.WriteLine("folder " + folder + " refreshed");
        }

        public void DropObjectNode(int itemId)
        {
            m_nodes.Remove(itemId);
            Console.WriteLine("node " + itemId + " dropped");
        }

        public void SetNodePath(int itemId, string nodePath)
        {
            Console.WriteLine("node " + itemId + " path set to " + nodePath);
        }
    }
}
