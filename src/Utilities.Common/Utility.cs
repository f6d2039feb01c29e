namespace IBM.Data.Tools.Utilities.Common
{
    public static class Utility
    {
        /// <summary>Whether the string holds something besides blanks.</summary>
        public static bool IsValid(string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }
    }
}
