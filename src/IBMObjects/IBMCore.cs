using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>The connection as the object of a designer that starts a new routine.</summary>
    public class IBMCore : Core
    {
        public IBMCore(DataConn dataConn)
        {
            Parent = dataConn;
        }

        /// <summary>The kind of server: UW, OS390 or AS400.</summary>
        public string getDbType()
        {
            return ((DataConn)Parent).DbPlatformName;
        }
    }
}
