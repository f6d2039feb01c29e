using System;
using System.Xml;

namespace IBM.Data.Tools.Provider.Common
{
    public static class VSWorf
    {
        public static bool loadDocInMem(string xml, out XmlDocument doc)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
