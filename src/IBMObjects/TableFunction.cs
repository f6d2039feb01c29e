namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>A new OLE DB table function, as its designer starts it.</summary>
    public class TableFunction : Core
    {
    }
}
