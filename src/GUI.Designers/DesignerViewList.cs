using System.Collections.Generic;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>The views a designer window shows.</summary>
    public class DesignerViewList : List<IBMVSDesignerView>
    {
    }
}
