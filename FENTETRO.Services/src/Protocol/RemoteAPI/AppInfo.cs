/*
 * AppInfo1 and AppInfo2 are 0x81 and 0x82: AppInfo2Mask plus one and two.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum AppInfo : int
    {
        AppInfo2Mask = 0x80,
        AppInfo1 = AppInfo2Mask + 0x01,
        AppInfo2 = AppInfo2Mask + 0x02
    }
}
