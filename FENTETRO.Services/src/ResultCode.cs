/*
 * Integer result codes, plus getString, which maps a code to a short display message.
 */
using System ;

namespace FENTETRO.Services
{
    public class ResultCode
    {
        public const string LOGTAG = "FENTETRO.NevoServies";
        public const int SUCCESS = 0;
        public const int ERROR = 1;
        public const int NOTFOUND = 2;
        public const int NOTIMPLEMENTED = 3;
        public const int BUSY = 4;
        public const int DUPLICATE = 5;
        public const int INVALID_SESSION = 6;
        public const int OUT_OF_MEMORY = 7;
        public const int MAXIMUN_DEVICES_REACHED = 8;

        /// <summary>
        /// Negative codes report a Quickset service that is not activated or not registered;
        /// getString has text for both.
        /// </summary>
        public const int QUICKSETSERVICESNOTACTIVATED = -1;
        public const int QUICKSETSERVICESNOTREGISTERED = -2;
        public const int SERVICES_NOT_READY = 9;
        public const int INVALID_AUTHENTICATION_KEY = 10;
        public const int ERROROPENINGDATABASE = 11;
        public const int BLASTERDISCOVERYABORTED = 12;
        public const int NOVALIDWIFICONNECTION = 13;
        public const int MODEL_SEARCH_LOCKED = 16;

        /// <summary>
        /// Codes without a case here fall to the default and get the same "Error" text as ERROR, so
        /// the text alone cannot tell them apart. These are NOTIMPLEMENTED, BUSY,
        /// ERROROPENINGDATABASE, BLASTERDISCOVERYABORTED, NOVALIDWIFICONNECTION and any unknown
        /// number.
        /// </summary>
        public static string getString(int errorcode)
        {
            switch (errorcode)
            {
                case ResultCode.SUCCESS:
                    return "Success";
                case ResultCode.ERROR:
                    return "Error";
                case ResultCode.NOTFOUND:
                    return "Not found";
                case ResultCode.DUPLICATE:
                    return "Duplcate";
                case ResultCode.INVALID_SESSION:
                    return "Invalid Session ID";
                case ResultCode.OUT_OF_MEMORY:
                    return "Out of Memory in FENTETRO Blaster";
                case ResultCode.MAXIMUN_DEVICES_REACHED:
                    return "Maximum Devices Allowed Has Reached";
                case ResultCode.MODEL_SEARCH_LOCKED:
                    return "Model Search is Locked";
                case ResultCode.QUICKSETSERVICESNOTACTIVATED:
                    return "Quickset Services Not Activated";
                case ResultCode.QUICKSETSERVICESNOTREGISTERED:
                    return "Quickset Services Not Registered";
                case ResultCode.SERVICES_NOT_READY:
                    return "Quickset Services are not ready";
                case ResultCode.INVALID_AUTHENTICATION_KEY:
                    return "Invalid Authentication Key";
                default:
                    return "Error";
            }
        }
    }
}
