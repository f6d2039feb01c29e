using System;

namespace IBM.Data.Tools.Provider.Package.Common
{
    public static class VSHelperFncs
    {
        public static string GetToolsInstallPath()
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
