using System;

namespace IBM.Data.Tools.ModelExtension.Common
{
    public static class MExtensionFactory
    {
        public static void AddCounter(string key)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public static int IncrementCounter(string key)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public static int GetDesignerCounter(string key)
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
