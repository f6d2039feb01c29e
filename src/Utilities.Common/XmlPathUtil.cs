namespace IBM.Data.Tools.Utilities.Common
{
    public static class XmlPathUtil
    {
        /// <summary>Whether the string can stand as one step of a designer path: not empty, no '/'.</summary>
        public static bool ValidPath(string path)
        {
            return !string.IsNullOrWhiteSpace(path) && path.IndexOf('/') < 0;
        }
    }
}
