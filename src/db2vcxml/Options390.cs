
/*
 * An enumeration with one member, QueryFromView, whose value is 0.
 */
namespace IBM.Data.Tools.db2vcxml
{
    public enum Options390
    {
        QueryFromView
    }
}
