
/*
 * An enumeration with one member, XFORMS, whose value is 0.
 */
namespace IBM.Data.Tools.db2vcxml
{
    public enum CacheElem
    {
        XFORMS
    }
}
