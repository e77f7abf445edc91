/*
 * Android IInterface callback receiving BatteryStatus updates, the type aliased from
 * PortalBlaster.
 */
using Android.OS;

using BatteryStatus = FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus;

namespace FENTETRO.Services
{
    internal interface IBatteryStatusCallback : IInterface
    {
        void BatteryStatusUpdate(BatteryStatus status);
    }
}
