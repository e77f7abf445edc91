/*
 * Android IInterface callback reporting setup readiness as an int status.
 */
using Android.OS;

namespace FENTETRO.Services.Services
{
    internal interface ISetupServiceReadyCallback : IInterface
    {
        void QSSetupIsReady(int status);
    }
}
