// The start: does for one click what the host's database explorer does. It connects through the
// extension's provider factory, builds one node of the explorer from the name=value pairs, hands
// the automation stand-in to the extension, creates the extension class, signs up its features,
// asks Visible_/Enable_ and runs Click_ (or Enumerate), then keeps the windows it opened alive.
//
// DbExplorer <connection string> <Class> <Command> [name=value ...]
//   nodeID, nodeName, schemaName, uniqueName: the node; any other pair is a node property;
//   restrictions=a,b,...: the restrictions handed to Enumerate.
// The command SignUpFeatureList prints the features the class signs up for.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using Microsoft.VisualStudio.Data;

namespace DbExplorer
{
    public static class Program
    {
        public const int ItemId = 1;

        /// <summary>The GUID under which the host registers the extension's data provider.</summary>
        private static readonly Guid DB2ProviderGuid = new Guid("6c2a4d1e-3b8f-4e57-9a0d-2f61c5b7e903");

        /// <summary>The explorer's connections: one for each connection string, kept open.</summary>
        private static readonly Dictionary<string, VSConnection> m_connections = new Dictionary<string, VSConnection>();

        /// <summary>The browser the handlers start (IExplore.exe) is the stand-in beside the start.</summary>
        static Program()
        {
            // Puts the "browser" folder beside the executable at the front of PATH, so any program
            // the handlers start by name is looked up there before anywhere else; the static
            // constructor runs before Main.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        [STAThread]
        public static int Main(string[] args)
        {
            // The first three arguments are required: connection string, class name and command.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: DbExplorer <connection string> <Class> <Command> [name=value ...]");
                return 2;
            }
            // Keys compare case-insensitively, so "NodeName=x" fills nodeName, and a later pair
            // with the same key replaces an earlier one.
            Dictionary<string, string> pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in args.Skip(3))
            {
                int eq = pair.IndexOf('=');
                pairs[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            try
            {
                Run(args[0], args[1], args[2], pairs);
                // Pumps window messages every 20 ms while any form the click opened is still open,
                // and returns only after the user has closed them all.
                while (Application.OpenForms.Count > 0)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                return 0;
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps what the extension throws in a TargetInvocationException, so
                // the inner exception is the one worth printing; other exceptions are not caught
                // here.
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        /// <summary>One click on a node of the explorer; returns what Click_ or Enumerate returned.</summary>
        public static object Run(string connectionString, string className, string command, IDictionary<string, string> pairs)
        {
            // The automation object is created on the first Run and reused by later Runs in the
            // same process.
            VSServiceProvider.DteInst = VSServiceProvider.DteInst ?? DteStandIn.Create();
            DataProviderManager providers = new DataProviderManager();
            providers.AddProvider(DB2ProviderGuid, "IBM.Data.DB2", IBM.Data.DB2.DB2Factory.Instance);
            VSServiceProvider.AddService(typeof(DataProviderManager).GUID, providers);
            VSServiceProvider.AddService(typeof(DataConnectionFactory).GUID, new DataConnectionFactory(providers));
            VSConnection vsConn;
            if (!m_connections.TryGetValue(connectionString, out vsConn))
                m_connections[connectionString] = vsConn = new VSProviderFactory().CreateConnection(connectionString, "IBM.Data.DB2");
            DataViewHierarchyAccessor hier = new DataViewHierarchyAccessor(connectionString);
            // Every pair, restrictions included, becomes a property of the single node ItemId.
            hier.AddNode(ItemId, pairs.ToDictionary(p => p.Key, p => (object)p.Value));
            vsConn.Hierarchy = hier;

            // The class is looked up in the assembly that holds MExtension; with throwOnError set,
            // an unknown name throws instead of returning null.
            Type type = typeof(MExtension).Assembly.GetType("IBM.Data.Tools.ModelExtension.DbExtension." + className, true);
            object extension = Activator.CreateInstance(type);
            // Features are signed up before any command, so the feature list and the
            // Visible_/Enable_ answers are ready.
            type.GetMethod("SignUpFeatureList").Invoke(extension, null);

            if (command == "Enumerate")
                return Enumerate(extension, vsConn, pairs);
            if (command == "SignUpFeatureList")
            {
                object features = type.GetProperty("ListOfFeatures").GetValue(extension, null);
                foreach (System.Collections.DictionaryEntry feature in (System.Collections.IDictionary)features)
                    Console.WriteLine(feature.Key + ": " + ((SupportEnum)feature.Value == SupportEnum.Supported ? "Supported" : "NotSupported"));
                return features;
            }

            // The Visible_ and Enable_ answers are only printed: a false answer does not stop
            // Click_ from running.
            foreach (string prefix in new string[] { "Visible_", "Enable_" })
            {
                MethodInfo query = type.GetMethod(prefix + command);
                if (query != null)
                    Console.WriteLine(prefix + command + ": " + query.Invoke(extension, Arguments(query, vsConn, hier, pairs)));
            }
            MethodInfo click = type.GetMethod("Click_" + command);
            if (click == null)
                throw new ArgumentException(className + " has no command " + command);
            return click.Invoke(extension, Arguments(click, vsConn, hier, pairs));
        }

        /// <summary>
        /// Fills each parameter by its type: the connection, the hierarchy, ItemId for an int, a
        /// node string for a string, and null for any other type.
        /// </summary>
        private static object[] Arguments(MethodInfo method, VSConnection vsConn, DataViewHierarchyAccessor hier, IDictionary<string, string> pairs)
        {
            string[] nodeStrings = { "nodeID", "nodeName", "schemaName", "uniqueName" };
            int nextString = 0;
            return method.GetParameters().Select(p =>
            {
                if (p.ParameterType == typeof(VSConnection)) return vsConn;
                if (p.ParameterType == typeof(DataViewHierarchyAccessor)) return hier;
                if (p.ParameterType == typeof(int)) return ItemId;
                if (p.ParameterType == typeof(string))
                {
                    string value;
                    // Strings are taken in parameter order: for Click_X(VSConnection, int, string,
                    // string) the arguments are vsConn, 1, nodeID, nodeName. A fifth string or any
                    // later one gets uniqueName again, and a pair that was not given yields "".
                    pairs.TryGetValue(nodeStrings[Math.Min(nextString++, nodeStrings.Length - 1)], out value);
                    return value ?? "";
                }
                return (object)null;
            }).ToArray();
        }

        private static DataReader Enumerate(object extension, VSConnection vsConn, IDictionary<string, string> pairs)
        {
            string restrictions;
            pairs.TryGetValue("restrictions", out restrictions);
            // "restrictions=a,b" gives { "a", "b" }; without the pair the array is empty.
            object[] restriction = restrictions == null ? new object[0] : restrictions.Split(',');
            MethodInfo withRestrictions = extension.GetType().GetMethod("Enumerate", new Type[] { typeof(string), typeof(VSConnection), typeof(string), typeof(object[]), typeof(string) });
            MethodInfo withoutRestrictions = extension.GetType().GetMethod("Enumerate", new Type[] { typeof(string), typeof(VSConnection), typeof(string), typeof(string) });
            // The four-argument Enumerate is chosen only when the class declares it itself rather
            // than inheriting it from MExtension; otherwise the restrictions overload runs. Both
            // calls pass the class name as the first and third arguments and null as the last.
            DataReader reader = withoutRestrictions != null && withoutRestrictions.DeclaringType != typeof(MExtension)
                ? (DataReader)withoutRestrictions.Invoke(extension, new object[] { extension.GetType().Name, vsConn, extension.GetType().Name, null })
                : (DataReader)withRestrictions.Invoke(extension, new object[] { extension.GetType().Name, vsConn, extension.GetType().Name, restriction, null });
            // Prints each row as name=value items joined by " | ".
            while (reader.Read())
                Console.WriteLine(string.Join(" | ", Enumerable.Range(0, reader.ItemCount).Select(i => reader.GetName(i) + "=" + reader.GetItem(i))));
            return reader;
        }
    }
}
