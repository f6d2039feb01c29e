
/*
 * Two mutable static strings, shared by every caller in the process.
 */
namespace IBM.Data.Tools.Provider.Common
{
    public static class ProviderCommon
    {
        public static string SchemaForRSHack;

        public static string SpNameForRSHack;
    }
}
