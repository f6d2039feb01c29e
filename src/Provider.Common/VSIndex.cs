/*
 * Adding an index node to the tree is done by refreshing its Indexes folder.
 */
using System;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSIndex : VSDbProviderObjectBase
    {
        public VSIndex(VSConnection vsConn) : base(vsConn)
        {
        }

        public void AddNodeToTree()
        {
            RefreshFolder("Indexes");
        }
    }
}
