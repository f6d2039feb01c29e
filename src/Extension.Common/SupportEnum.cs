namespace IBM.Data.Tools.Extension.Common
{
    /// <summary>
    /// Whether a feature is offered. The files spell the two values several ways; each spelling
    /// is an alias of one of them. The default value (new SupportEnum()) is Supported.
    /// </summary>
    public enum SupportEnum
    {
        Supported = 0,
        SUPPORTED = Supported,
        SUPPORT = Supported,
        Full = Supported,
        Yes = Supported,
        YES = Supported,
        ExtensionSupported = Supported,

        NotSupported = 1,
        Not_Supported = NotSupported,
        NOTSUPPORT = NotSupported,
        NA = NotSupported,
        FALSE = NotSupported,
        Disable = NotSupported
    }
}
