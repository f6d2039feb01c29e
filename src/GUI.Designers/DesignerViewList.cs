using System;

namespace IBM.Data.Tools.GUI.Designers
{
    public class DesignerViewList
    {
        public object this[int index] { get { throw new NotImplementedException("functions (issue 8)"); } }
    }
}
