using System;

namespace IBM.Data.Tools.db2vcxml
{
    public static class ObjectTypeUtil
    {
        /// <summary>The object type of that name (in any case), NONE for an unknown name.</summary>
        public static ObjectType getObjectType(string name)
        {
            ObjectType type;
            return Enum.TryParse(name, true, out type) ? type : ObjectType.NONE;
        }
    }
}
