using System;
using System.IO;

namespace IBM.Data.Tools.Provider.Package.Common
{
    public static class VSHelperFncs
    {
        /// <summary>
        /// Where the tools are installed: the setting DB2_TOOLS_INSTALL_PATH, by default the bin
        /// folder beside the extension, whose parent holds tools\vsnet\projecttemplates.
        /// </summary>
        public static string GetToolsInstallPath()
        {
            string setting = Environment.GetEnvironmentVariable("DB2_TOOLS_INSTALL_PATH");
            return string.IsNullOrEmpty(setting) ? Path.GetDirectoryName(new Uri(typeof(VSHelperFncs).Assembly.CodeBase).LocalPath) + "\\bin" : setting;
        }
    }
}
