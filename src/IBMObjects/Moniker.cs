namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// Names a routine a designer works on, across connections: its kind, name, schema,
    /// specific name, connection GUID, provider, user and owner, joined by "|".
    /// </summary>
    public class Moniker
    {
        public static string SPType = "SP";

        private readonly string[] m_parts;

        public Moniker(string type, string name, string schema, string specificName, string connGuid, string invariantName, string user, string owner)
        {
            m_parts = new string[] { type, name, schema, specificName, connGuid, invariantName, user, owner };
        }

        public override string ToString()
        {
            return string.Join("|", m_parts);
        }
    }
}
