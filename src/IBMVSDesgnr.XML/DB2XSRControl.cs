using System;

namespace IBMVSDesgnr.XML
{
    public static class DB2XSRControl
    {
        public static string GenerateSampleXml(string xsdPath)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
