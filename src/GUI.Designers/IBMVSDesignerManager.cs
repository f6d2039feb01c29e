using System;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.GUI.Designers
{
    public static class IBMVSDesignerManager
    {
        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title, IBMVSCodeGenerator.CodeGeneratorMode mode)
        {
            throw new NotImplementedException("web services (issue 9)");
        }

        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title, IBMVSCodeGenerator.CodeGeneratorMode mode, string validationKey)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public static IBMVSDesigner FindDesigner(string designerGuid, string name)
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
