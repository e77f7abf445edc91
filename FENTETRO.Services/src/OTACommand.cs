/*
 * OTA message byte codes: announcement, payload and CRC request/reply pairs, then completion; None
 * is zero.
 */
namespace FENTETRO.Services
{
    public enum OTACommand : byte
    {
        None                        = 0,
        NewImageAnnouncement        = 1,
        PayloadDataRequest          = 2,
        PayloadDataReply            = 3,
        CRCRequestPayload           = 4,
        CRCRequestReply             = 5,
        DownloadComplete            = 6
    }
}
