using System;

namespace IBM.Data.Tools.IBMObjects
{
    public class XsrSchemaObject : Core
    {
        public XsrSchemaObject()
        {
        }

        public string Comment { get; set; }

        public void SetSchemaName(string schemaName)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
