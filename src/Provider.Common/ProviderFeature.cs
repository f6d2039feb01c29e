
/*
 * Names the server capabilities that ProviderFeatureList.IsFeatureSupported decides by platform
 * and version, and that extensions turn on or off through ProviderFeatureSignupList.
 */
namespace IBM.Data.Tools.Provider.Common
{
    public enum ProviderFeature
    {
        DB2Functions,
        DEBUG_ROUTINES,
        Feature_MS4_3_BetaSupport,
        HiddenSchema,
        MODULES,
        PROVIDER_FEATURE_SELECT_FIRST,
        PROVIDER_FEATURE_XML_SCHEMA,
        PROVIDER_FEATURE_XSR,
        ResultSets,
        SupportsColumnReadOnly,
        SupportsXmlSchemaRepository,
        SupportsZOSXsrObjects,
        TABLEDESIGNER,
        UPDATE_RET_STMT
    }
}
