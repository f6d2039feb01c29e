using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlUtil
    {
        public static string ReadAttr(string xml, string attributeName)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
