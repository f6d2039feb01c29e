namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>A new function that calls a web service operation, as its designer starts it.</summary>
    public class WSFunction : Core
    {
    }
}
