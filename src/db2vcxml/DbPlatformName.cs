
/*
 * Two platform names, AS400 and OS390, valued 0 and 1.
 */
namespace IBM.Data.Tools.db2vcxml
{
    public enum DbPlatformName
    {
        AS400,
        OS390
    }
}
