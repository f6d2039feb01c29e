using System;

namespace IBM.Data.Tools.IBMObjects
{
    public class Moniker
    {
        public static string SPType;

        public Moniker(string type, string name, string schema, string specificName, string connGuid, string invariantName, string user, string owner)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
