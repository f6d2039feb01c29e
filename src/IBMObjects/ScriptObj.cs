namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A script, as the script view shows it.
    /// </summary>
    public class ScriptObj : Core
    {
        public string ScriptText { get; set; }
    }
}
