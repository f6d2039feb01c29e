
/*
 * A marker interface with no members, so implementing it requires nothing.
 */
namespace IBM.Data.Tools.Provider.Common
{
    public interface IProcedure
    {

    }
}
