using System.Data.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// A command of the explorer failed: what the server refused is its InnerException, whose
    /// message it carries.
    /// </summary>
    public class VSCommandException : DbException
    {
        public VSCommandException()
        {
        }

        public VSCommandException(DbException providerException) : base(providerException.Message, providerException)
        {
        }
    }
}
