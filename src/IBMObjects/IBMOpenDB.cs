namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>The connection as the object of a designer that registers a new XML schema.</summary>
    public class IBMOpenDB : Core
    {
    }
}
