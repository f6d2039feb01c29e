
/*
 * NONE is declared first, so it is 0, the default of the type.
 */
namespace IBM.Data.Tools.db2vcxml
{
    public enum ObjectType
    {
        NONE,
        TABLE,
        VIEW,
        FUNCTION,
        PROCEDURE,
        TRIGGER,
        INDEX
    }
}
