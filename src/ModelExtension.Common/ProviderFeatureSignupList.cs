using System.Collections.Generic;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.ModelExtension.Common
{
    /// <summary>
    /// The provider features an extension turns on or off for its nodes.
    /// </summary>
    public class ProviderFeatureSignupList : Dictionary<ProviderFeature, SupportEnum>
    {
        public void SetFeature(ProviderFeature feature, SupportEnum support)
        {
            this[feature] = support;
        }
    }
}
