using System.Collections.Generic;
using System.Linq;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using Microsoft.VisualStudio.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DbExtension.Tests
{
    /// <summary>
    /// What the tests share: the DB2 replacement's connection string, a connection made as the
    /// start makes it, and a node of the explorer.
    /// </summary>
    public static class Explorer
    {
        public const string ConnectionString = "Server=localhost:50000;Database=SAMPLE;UID=db2admin;PWD=db2admin";

        private static VSConnection m_connection;

        /// <summary>The one connection the tests share, as the explorer keeps one.</summary>
        public static VSConnection Connect()
        {
            VSServiceProvider.DteInst = VSServiceProvider.DteInst ?? DteStandIn.Create();
            return m_connection ?? (m_connection = new VSProviderFactory().CreateConnection(ConnectionString, "IBM.Data.DB2"));
        }

        /// <summary>The rows a folder's Enumerate returned, each as its values joined by blanks.</summary>
        public static List<string> Rows(DataReader reader)
        {
            List<string> rows = new List<string>();
            while (reader.Read())
                rows.Add(string.Join(" ", System.Linq.Enumerable.Range(0, reader.ItemCount).Select(i => reader.GetItem(i).ToString())));
            return rows;
        }

        public static DataViewHierarchyAccessor Node(IDictionary<string, object> properties)
        {
            DataViewHierarchyAccessor hier = new DataViewHierarchyAccessor(ConnectionString);
            hier.AddNode(DbExplorer.Program.ItemId, properties);
            return hier;
        }
    }
}
