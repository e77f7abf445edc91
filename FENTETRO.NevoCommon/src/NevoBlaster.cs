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
        Canada = 6,

        // Other spellings of the members above; declared after them so the original name is
        // the one XmlSerializer writes.
        Us = USA,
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
        NoCodesetDataFound = 7,
        ItemNotFound = 8, // the setup service has no such device
        TargetDeviceNotConfigured = 9, // the target blaster is unknown or has no connection
        OperationNotNeccessary = 10, // nothing had to be sent to the blaster

        // Other spellings of the members above, as the blaster and device managers write them.
        OK = Success,
        Successful = Success,
        ERROR = Error,
        Failed = Error,
        SERVICEERROR = ServiceError,
        DBERROR = BlasterError, // the blaster service could not send, store or remove a codeset
        NOVALIDCONNECTION = WiFiConnectionError,
        CODESETNOTDOWNLOADED = NoCodesetDataFound,
        DataUnavailable = NoCodesetDataFound
    }
}
