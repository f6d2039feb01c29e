using System.Xml;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlNameUtil
    {
        /// <summary>Whether the string is a valid XML name.</summary>
        public static bool IsValidName(string name)
        {
            try
            {
                // VerifyName throws for null, empty or invalid names, and each gives false. Colons
                // are allowed.
                XmlConvert.VerifyName(name);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
