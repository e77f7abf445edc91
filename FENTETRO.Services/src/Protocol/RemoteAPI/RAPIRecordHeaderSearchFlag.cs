/*
 * Search flags, one bit each, that can be combined into an int mask.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum RAPIRecordHeaderSearchFlag : int
    {
        MatchRecordType = 0x00000001,
        MatchModeKey = 0x00000002,
        MatchRegularKey = 0x00000004,
        MatchAll = 0x00000008
    }
}
