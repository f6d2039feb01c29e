using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcxml
{
    public class DataListAssistant
    {
        public void SetConnection(VSConnection vsConn)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
