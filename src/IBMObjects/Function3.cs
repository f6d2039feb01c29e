using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.IBMObjects
{
    public class Function3 : Core
    {
        public Function3()
        {
        }

        public Function3(Core parent)
        {
            Parent = parent;
        }

        public void LoadDetailsXml(string xml, DesignerOpenMode mode)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GetSchemaName()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void SetSchemaName(string schemaName)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GetLanguage()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void SetLanguage(string language)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void SetRoutineBody(string body)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string ReturnClause { get; set; }

        public string GetReturnColumns(VSConnection vsConn, out string returnColumns)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public void SetSignature(string signature)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public string GetConnectionName()
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
