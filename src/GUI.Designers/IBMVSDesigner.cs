using System;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.GUI.Designers
{
    public class IBMVSDesigner
    {
        public DataViewHierarchyAccessor DataViewHierarchy { get; set; }

        public object[] UserData { get; set; }

        public DesignerViewList ListOfDesignerViews { get { throw new NotImplementedException("functions (issue 8)"); } }

        public void Activate()
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
