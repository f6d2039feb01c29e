using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.VSCache
{
    public class Model
    {
        public static Model createMaster()
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public static bool getToolsSetting(string key, out string value)
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public static void setToolsSetting(string key, string value)
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public void RemoveVSSpecialObject(VSWebService provider, string name)
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public string GetVSServerObjects(VSWebService provider)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
