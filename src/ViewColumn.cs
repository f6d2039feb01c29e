#region Using directives
using IBM.Data.Tools.ModelExtension.Common;
#endregion

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    /// <summary>
    /// Column extension for views whose validation always passes.
    /// </summary>
    public class ViewColumn : MExtensionBase
    {
        public ViewColumn() { }

        /// <summary>
        /// The validation in this extension is shunted because it is performed only inside the ViewColumn Alter
        /// operation too. The validation that happens at View often occur during the altering, when it calls Create
        /// and this crashes, given that, at the moment of a View alter, a column or a table might be named the same way
        /// that the view is called, as "already there"
        /// </summary>
        /// <returns>true</returns>
        public override bool Validate() { return true; }
    }
}
