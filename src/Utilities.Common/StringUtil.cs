namespace IBM.Data.Tools.Utilities.Common
{
    public static class StringUtil
    {
        /// <summary>Whether the string holds something besides blanks.</summary>
        public static bool hasValue(string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }
    }
}
