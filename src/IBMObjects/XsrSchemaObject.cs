namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>A registered XML schema, as the XML-schema designer shows it.</summary>
    public class XsrSchemaObject : Core
    {
        public string Comment { get; set; }

        public string SchemaName { get; private set; }

        public void SetSchemaName(string schemaName)
        {
            SchemaName = schemaName;
        }
    }
}
