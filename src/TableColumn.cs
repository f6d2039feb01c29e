using IBM.Data.Tools.ModelExtension.Common;
using EnvDTE;
using IBM.Data.Tools.Extension.Common;
using System;
using System.Windows.Forms;


namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// This class contains the customized validations for the properties of the Table Column element
    /// </summary>
    public class TableColumn : MExtensionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TableColumn() { }

        /// <summary>
        /// Validates the table Column Model.
        /// </summary>
        /// <returns>Boolean value indicating whether the table Column is valid</returns>
        /// Name : Validate()
        public override Boolean Validate()
        {
            // Every table column passes this check: no condition is tested and no error is raised,
            // so a column is never rejected here whatever its property values.
            return true;
        }
    }
}
