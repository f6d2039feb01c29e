// Stand-in for the host's automation object (EnvDTE._DTE): only the members the extension calls
// do anything, each call is printed, and the debugger is always in design mode.
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;

namespace Microsoft.VisualStudio.Data
{
    public class DteStandIn : RealProxy
    {
        private readonly DteStandIn m_root;
        private readonly Dictionary<string, object> m_children = new Dictionary<string, object>();
        private string m_solution;

        /// <summary>Every call made on the automation object, in order.</summary>
        public readonly List<string> Calls = new List<string>();

        private DteStandIn(Type type, DteStandIn root) : base(type)
        {
            m_root = root ?? this;
        }

        public static _DTE Create()
        {
            return (_DTE)new DteStandIn(typeof(_DTE), null).GetTransparentProxy();
        }

        public static DteStandIn Of(_DTE dte)
        {
            return (DteStandIn)System.Runtime.Remoting.RemotingServices.GetRealProxy(dte);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            System.Reflection.MethodInfo method = (System.Reflection.MethodInfo)call.MethodBase;
            string name = call.MethodName;
            object result = null;
            if (name.StartsWith("get_") && method.ReturnType.IsInterface)
            {
                if (!m_children.TryGetValue(name, out result))
                    m_children[name] = result = new DteStandIn(method.ReturnType, m_root).GetTransparentProxy();
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            string line = "DTE " + method.DeclaringType.Name + "." + name + "(" + string.Join(", ", Array.ConvertAll(call.Args, a => a == null ? "null" : a.ToString())) + ")";
            Console.WriteLine(line);
            m_root.Calls.Add(line);
            // Unlike the real automation object, Solution.Open here only stores the path it is
            // given and opens no solution file; IsOpen then reports true and FullName returns that
            // path.
            if (name == "Open" && method.DeclaringType == typeof(_Solution))
                m_root.m_solution = (string)call.Args[0];
            else if (name == "get_IsOpen")
                result = m_root.m_solution != null;
            else if (name == "get_FullName")
                result = m_root.m_solution ?? "";
            else if (name == "get_CurrentMode")
                result = dbgDebugMode.dbgDesignMode;
            else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                result = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
