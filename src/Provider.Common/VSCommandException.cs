using System;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>A command of the explorer failed.</summary>
    public class VSCommandException : Exception
    {
    }
}
