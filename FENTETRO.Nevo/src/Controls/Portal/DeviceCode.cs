/*
 * Portal control categories, numbered from zero: volume, transport, channel and power.
 */
namespace FENTETRO.Nevo.Controls.Portal
{
    internal enum DeviceCode
    {
        Volume = 0,
        Transport = 1,
        Channel = 2,
        Power = 3
    }
}
