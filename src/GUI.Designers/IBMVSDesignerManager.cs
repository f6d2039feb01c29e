using System;
using System.Collections.Generic;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// Opens the designer registered for a GUID as a window of its own and keeps track of the
    /// open ones by GUID and name.
    /// </summary>
    public static class IBMVSDesignerManager
    {
        private static readonly Dictionary<string, IBMVSDesigner> m_open = new Dictionary<string, IBMVSDesigner>(StringComparer.OrdinalIgnoreCase);

        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title)
        {
            return LaunchDesigner(designerGuid, name, obj, connectionXml, userData, title, IBMVSCodeGenerator.CodeGeneratorMode.OPEN);
        }

        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title, IBMVSCodeGenerator.CodeGeneratorMode mode)
        {
            return LaunchDesigner(designerGuid, name, obj, connectionXml, userData, title, mode, null);
        }

        /// <summary>
        /// Opens a designer window on the object.
        /// </summary>
        /// <param name="name">The window's key: FindDesigner finds it under this name while it is open.</param>
        /// <param name="validationKey">Names the object for a designer that checks it back in; the window opens the same.</param>
        public static IBMVSDesigner LaunchDesigner(string designerGuid, string name, Core obj, string connectionXml, object[] userData, string title, IBMVSCodeGenerator.CodeGeneratorMode mode, string validationKey)
        {
            IBMVSDesigner designer = Create(designerGuid);
            designer.Initialize(obj, connectionXml, userData, title, mode);
            string key = designerGuid + "|" + name;
            m_open[key] = designer;
            designer.FormClosed += delegate { m_open.Remove(key); };
            designer.Show();
            return designer;
        }

        public static IBMVSDesigner FindDesigner(string designerGuid, string name)
        {
            IBMVSDesigner designer;
            return m_open.TryGetValue(designerGuid + "|" + name, out designer) ? designer : null;
        }

        private static IBMVSDesigner Create(string designerGuid)
        {
            switch (designerGuid.Substring(0, 8).ToUpperInvariant())
            {
                case "68E2DA2F":
                    return new DataViewDesigner();
                case "5046E7F5":
                    return new ScriptViewDesigner();
                case "660CCF19":
                    return new TableDesigner();
                case "B7420DCC":
                    return new ViewDesigner();
                case "B555C92E":
                    return new XmlSchemaDesigner();
                case "B8F265F8":
                    return new SchemaCompareDesigner();
                case "D7C2005F":
                case "B6C55FCB":
                case "B1ED73B1":
                case "EC1137DA":
                    return new RoutineDesigner();
                case "18A6DB3F":
                    return new DataWebServiceDesigner();
                default:
                    throw new NotImplementedException("designer " + designerGuid);
            }
        }
    }
}
