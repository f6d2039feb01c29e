
namespace IBM.Data.Tools.IBMObjects
{
    public class Function2 : Core
    {
        public Function2()
        {
        }
    }
}
