/*
 * Portal key groups, with None as zero ahead of power, volume, channel and transport.
 */
namespace FENTETRO.Nevo.Controls.Portal
{
    public enum NevoPortalKeyGroup
    {
        None = 0,
        Power = 1,
        Volume = 2,
        Channel = 3,
        Transport = 4
    }
}
