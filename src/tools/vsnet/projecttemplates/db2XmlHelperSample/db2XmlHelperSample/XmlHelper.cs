using System.Data;
using System.Xml;
using IBM.Data.DB2;

namespace db2XmlHelperSample
{
    /// <summary>Reads XML documents stored in DB2.</summary>
    public static class XmlHelper
    {
        /// <summary>The XML document in the first column of the query's first row.</summary>
        public static XmlDocument Read(string connectionString, string query)
        {
            using (DB2Connection connection = new DB2Connection(connectionString))
            {
                connection.Open();
                IDbCommand command = connection.CreateCommand();
                command.CommandText = query;
                XmlDocument document = new XmlDocument();
                document.LoadXml((string)command.ExecuteScalar());
                return document;
            }
        }
    }
}
