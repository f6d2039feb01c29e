using System;

namespace IBM.Data.Tools.db2vcxml
{
    public static class ObjectTypeUtil
    {
        public static ObjectType getObjectType(string name)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
