namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A data web service: the object the data-web-service designer creates, opens and deploys.
    /// </summary>
    public class DataWebService : Core
    {
        public DataWebService()
        {
        }

        public DataWebService(Core parent)
        {
            Parent = parent;
        }
    }
}
