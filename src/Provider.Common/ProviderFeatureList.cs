using System;
using System.Collections.Generic;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// What the connected server supports, following its platform and version.
    /// </summary>
    public class ProviderFeatureList
    {
        private readonly DataConn m_dataConn;

        public ProviderFeatureList(DataConn dataConn)
        {
            m_dataConn = dataConn;
        }

        public bool IsFeatureSupported(ProviderFeature feature)
        {
            int version = Version;
            switch (m_dataConn.DbPlatformName)
            {
                case "OS390":
                    return feature != ProviderFeature.MODULES && feature != ProviderFeature.HiddenSchema
                        && feature != ProviderFeature.Feature_MS4_3_BetaSupport && feature != ProviderFeature.UPDATE_RET_STMT
                        && !InformixOnly(feature);
                case "AS400":
                    return Array.IndexOf(new ProviderFeature[] { ProviderFeature.DB2Functions, ProviderFeature.ResultSets,
                        ProviderFeature.TABLEDESIGNER, ProviderFeature.UPDATE_RET_STMT }, feature) >= 0;
                default:
                    if (feature == ProviderFeature.MODULES || feature == ProviderFeature.HiddenSchema)
                        return version >= 907;
                    if (feature == ProviderFeature.Feature_MS4_3_BetaSupport)
                        return version >= 901;
                    return feature != ProviderFeature.SupportsZOSXsrObjects && feature != ProviderFeature.UPDATE_RET_STMT
                        && !InformixOnly(feature);
            }
        }

        /// <summary>
        /// SELECT FIRST n and read-only column flags belong to Informix servers, not to DB2.
        /// </summary>
        private static bool InformixOnly(ProviderFeature feature)
        {
            return feature == ProviderFeature.PROVIDER_FEATURE_SELECT_FIRST || feature == ProviderFeature.SupportsColumnReadOnly;
        }

        /// <summary>
        /// A feature named by the server level it came with, e.g. "DB2_08.01".
        /// </summary>
        public bool IsFeatureSupported(string feature)
        {
            string[] level = feature.Substring(feature.IndexOf('_') + 1).Split('.');
            return Version >= int.Parse(level[0]) * 100 + int.Parse(level[1]);
        }

        /// <summary>The server's version as major * 100 + minor, e.g. 905 for SQL09050.</summary>
        private int Version
        {
            get
            {
                string version = m_dataConn.ServerVersion;
                return int.Parse(version.Substring(3, 2)) * 100 + int.Parse(version.Substring(5, 2));
            }
        }
    }
}
