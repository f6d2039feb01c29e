/*
 * Gives a connection's triggers one action, handing the Triggers folder name to the inherited
 * RefreshFolder.
 */
using System;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSTrigger : VSDbProviderObjectBase
    {
        public VSTrigger(VSConnection vsConn) : base(vsConn)
        {
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Triggers");
        }
    }
}
