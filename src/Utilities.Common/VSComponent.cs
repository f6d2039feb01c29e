
namespace IBM.Data.Tools.Utilities.Common
{
    /// <summary>
    /// The names are also trace switch names (VSTrace), so renaming a member changes the switch
    /// that configuration must name.
    /// </summary>
    public enum VSComponent
    {
        DataConnection,
        Obj_Connect
    }
}
