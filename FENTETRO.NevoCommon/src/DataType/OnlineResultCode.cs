/*
 * Numbers the results of online service calls with explicit, non-consecutive values grouped by
 * tens (data, authorization, availability, parameters, threshold). A raw 2 or 16 matches no
 * member.
 */
namespace FENTETRO.NevoCommon.DataType
{
    public enum OnlineResultCode : int
    {
        Success = 0,
        DataSvcFailure = 1,
        DataSvcNoDataForProduct = 3,
        AuthIncorrectParams = 10,
        AuthIncorrectRc = 11,
        AuthProjectNotSet = 12,
        AuthorizationAccessDenied = 13,
        AuthorizationAccessDeniedPrivilegeLevel = 14,
        AuthorizationAccessDeniedQuotaExceeded = 15,
        LangNotAvailable = 20,
        RegionNotAvailable = 21,
        PluginNotAvailable = 22,
        ConfigError = 23,
        InvalidParameters = 30,
        ThresholdTooLow = 40,
    }
}
