using System;

namespace IBM.Data.Tools.Provider.Package.Common
{
    /// <summary>
    /// The data view's options.
    /// </summary>
    public static class DataViewOptions
    {
        /// <summary>
        /// The most rows a data view shows, -1 for all: the setting DB2_DATAVIEW_MAXROWS of the
        /// environment, 100 when it is not set.
        /// </summary>
        public static void GetMaxRows(out int maxRows)
        {
            string setting = Environment.GetEnvironmentVariable("DB2_DATAVIEW_MAXROWS");
            maxRows = string.IsNullOrEmpty(setting) ? 100 : int.Parse(setting);
        }
    }
}
