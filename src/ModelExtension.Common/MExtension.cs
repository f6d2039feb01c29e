using System;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.Provider.Common;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.ModelExtension.Common
{
    /// <summary>
    /// Base of the folder-node extensions: the explorer asks it for its features and, where a
    /// folder lists its own children, for the rows of that folder.
    /// </summary>
    public abstract class MExtension
    {
        private readonly ModelFeatureList m_features = new ModelFeatureList();
        private readonly ProviderFeatureSignupList m_providerFeatures = new ProviderFeatureSignupList();

        protected MExtension()
        {
        }

        public ModelFeatureList ListOfFeatures
        {
            get { return m_features; }
        }

        public ProviderFeatureSignupList ListOfProviderFeatures
        {
            get { return m_providerFeatures; }
        }

        /// <summary>
        /// Registers the features every node has; derived extensions then turn off or add theirs.
        /// </summary>
        public virtual void SignUpFeatureList()
        {
            m_features.Clear();
            m_providerFeatures.Clear();
            SignUpCommonFeatures(m_features);
        }

        internal static void SignUpCommonFeatures(ModelFeatureList features)
        {
            foreach (ModelFeature feature in new ModelFeature[] { ModelFeature.Help, ModelFeature.Delete,
                ModelFeature.ExtractDDL, ModelFeature.Alter, ModelFeature.Refresh, ModelFeature.SchemaName, ModelFeature.AccountName })
                features.SetFeature(feature, SupportEnum.Supported);
        }

        /// <summary>
        /// A folder that does not list its own children leaves them to the explorer.
        /// </summary>
        public virtual DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, object[] restrictions, string sort)
        {
            throw new NotSupportedException(GetType().Name + " does not enumerate its children");
        }

        public virtual DataReader Enumerate(string typeNameFromHier, VSConnection vsConnection, string typeName, string sort)
        {
            throw new NotSupportedException(GetType().Name + " does not enumerate its children");
        }
    }
}
