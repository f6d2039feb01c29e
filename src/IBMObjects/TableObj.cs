using System;

namespace IBM.Data.Tools.IBMObjects
{
    public class TableObj : Core
    {
        public TableObj()
        {
        }

        public void SetSchema(string schemaName)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
