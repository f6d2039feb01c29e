
/*
 * Names two transaction options: reusing an opened connection, or supported read-only.
 */
namespace IBM.Data.Tools.Provider.Common
{
    public enum VSTransactionOption
    {
        ReUseOpenedConnection,
        SupportedReadOnly
    }
}
