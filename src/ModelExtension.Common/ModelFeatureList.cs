using System.Collections.Generic;
using IBM.Data.Tools.Extension.Common;

namespace IBM.Data.Tools.ModelExtension.Common
{
    /// <summary>
    /// The features an extension signs up for, read by the explorer to build its menus.
    /// </summary>
    public class ModelFeatureList : Dictionary<ModelFeature, SupportEnum>
    {
        public void SetFeature(ModelFeature feature, SupportEnum support)
        {
            this[feature] = support;
        }
    }
}
