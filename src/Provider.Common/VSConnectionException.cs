using System;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>A connection could not do what was asked of it.</summary>
    public class VSConnectionException : Exception
    {
        public VSConnectionException(string message) : base(message)
        {
        }
    }
}
