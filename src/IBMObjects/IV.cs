using System;

namespace IBM.Data.Tools.IBMObjects
{
    public class IV : Core
    {
        public IV()
        {
        }

        public IV(string xml)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public IV(string xml, DesignerOpenMode mode)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public string ViewShowSQL { get; set; }
    }
}
