using System;
using IBM.Data.Tools.Provider.Common;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.ModelExtension.Common
{
    /// <summary>
    /// Base of the object-node extensions (tables, routines, columns, ...).
    /// </summary>
    public abstract class MExtensionBase
    {
        private readonly ModelFeatureList m_features = new ModelFeatureList();

        protected MExtensionBase()
        {
        }

        public ModelFeatureList ListOfFeatures
        {
            get { return m_features; }
        }

        /// <summary>
        /// Checks the node's properties before the explorer stores them; nothing to check by default.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }

        public virtual void SignUpFeatureList()
        {
            m_features.Clear();
            MExtension.SignUpCommonFeatures(m_features);
        }

        public virtual DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, object[] restrictions, string sort)
        {
            throw new NotSupportedException(GetType().Name + " does not enumerate its children");
        }
    }
}
