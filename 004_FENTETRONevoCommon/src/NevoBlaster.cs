namespace FENTETRO.NevoCommon
{
    /// <summary>
    /// Region codes; the numeric values are part of the contract.
    /// </summary>
    public enum RegionCode : int
    {
        USA = 1,
        Europe = 2,
        MiddleEast_Aferica = 3,
        AsiaPacific = 4,
        LatinAmerica = 5,
    }

    /// <summary>
    /// Status returned by blaster and service calls. NoCodesetDataFound and BlasterError are not
    /// mapped to NoConnection by NevoAction.
    /// </summary>
    public enum ServiceResult : int
    {
        None = 0,
        Success = 1,
        Error = 2,
        ServiceError = 3,
        BlasterError = 4,
        ConfigurationNotMatch = 5,
        WiFiConnectionError = 6, //indicates wifi/network connection issue
        NoCodesetDataFound = 7
    }
}
