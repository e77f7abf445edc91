/*
 * Shape that Newtonsoft.Json fills from the AuthenticateUser reply; only fentetroRc is read.
 */
namespace FENTETRO.NevoSmart.Tools.IpDiscovery.API.ResponseHandlers
{
    class AuthenticateResponse
    {
        public int AuthenticateUserResult;
        public string fentetroRc;
    }
}
