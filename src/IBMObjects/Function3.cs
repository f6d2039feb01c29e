using System.Text.RegularExpressions;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A function as the function designer and the script views work on it, loaded from the
    /// function's XML (VSFunc.GetXmlDbObjectDetailsDeep).
    /// </summary>
    public class Function3 : RoutineObject
    {
        public Function3()
        {
        }

        public Function3(Core parent)
        {
            Parent = parent;
        }

        public string ReturnClause { get; set; }

        public void LoadDetailsXml(string xml, DesignerOpenMode mode)
        {
            SetXML(xml, mode);
        }

        public string GetSchemaName()
        {
            return Schema;
        }

        public void SetSchemaName(string schemaName)
        {
            Schema = schemaName;
        }

        public string GetLanguage()
        {
            return Language;
        }

        public void SetLanguage(string language)
        {
            Language = language;
        }

        /// <summary>The function's body: what follows its options in the CREATE statement.</summary>
        public void SetRoutineBody(string body)
        {
            Text = body;
        }

        /// <summary>The columns of a table function's RETURNS TABLE clause, also handed back in returnColumns.</summary>
        public string GetReturnColumns(VSConnection vsConn, out string returnColumns)
        {
            Match columns = Regex.Match(Text ?? "", @"\bRETURNS\s+TABLE\s*\((.*?)\)\s*(?:LANGUAGE|AS|RETURN|BEGIN|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            returnColumns = columns.Success ? columns.Groups[1].Value.Trim() : "";
            return returnColumns;
        }

        public void SetSignature(string signature)
        {
            m_signature = signature;
        }

        public string GetConnectionName()
        {
            return ((DataConn)Parent).ConnectionName;
        }
    }
}
