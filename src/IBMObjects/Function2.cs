namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>An OLE DB table function, an external routine whose CREATE statement the server keeps.</summary>
    public class Function2 : RoutineObject
    {
    }
}
