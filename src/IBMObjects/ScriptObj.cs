
namespace IBM.Data.Tools.IBMObjects
{
    public class ScriptObj : Core
    {
        public ScriptObj()
        {
        }

        public string ScriptText { get; set; }
    }
}
