
namespace IBM.Data.Tools.IBMObjects
{
    public class IBMOpenDB : Core
    {
        public IBMOpenDB()
        {
        }
    }
}
