
namespace IBM.Data.Tools.IBMObjects
{
    public class WSFunction : Core
    {
        public WSFunction()
        {
        }
    }
}
