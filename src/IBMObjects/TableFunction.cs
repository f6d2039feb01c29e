
namespace IBM.Data.Tools.IBMObjects
{
    public class TableFunction : Core
    {
        public TableFunction()
        {
        }
    }
}
