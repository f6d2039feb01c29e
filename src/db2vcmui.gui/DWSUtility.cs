using System;
using System.Data;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public static class DWSUtility
    {
        public static DataSet ReadBinary(string path)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
