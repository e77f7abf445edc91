/*
 * Device mode numbers run from unlocked at 0x00 through aux3_mode at 0x08; INVALID_mode takes
 * 0x09, the value just past the last real mode.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum DeviceModeType
    {
        unlocked = 0x00,
        cable_mode = 0x01, //!< FENTETRO_CABLE_MODE
        tv_mode = 0x02, //!< FENTETRO_TV_MODE
        dvd_mode = 0x03, //!< FENTETRO_DVD_MODE
        aud_mode = 0x04, //!< FENTETRO_AUD_MODE
        aux_mode = 0x05, //!< FENTETRO_AUX_MODE
        sat_mode = 0x06, //!< FENTETRO_SAT_MODE
        aux2_mode = 0x07, //!< FENTETRO_AUX2_MODE
        aux3_mode = 0x08,
        INVALID_mode = 0x09, //!< FENTETRO_INVALID_MODE
    }
}
