using System;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>A folder's children could not be listed.</summary>
    public class EnumerateException : Exception
    {
        public EnumerateException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
