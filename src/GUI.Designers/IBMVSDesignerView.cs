using System;

namespace IBM.Data.Tools.GUI.Designers
{
    public class IBMVSDesignerView
    {
        public void RefreshViewData()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void Activate()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public bool Focus()
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
