/*
 * Each option is a distinct bit, so options can be OR-ed into one byte.
 */
namespace FENTETRO.Services.Blaster
{
    public enum DataCommCommandOptions
    {
        IR              = 0x01,
        Macro           = 0x02,
        Stop            = 0x04,
        KeepAlive       = 0x08,
        Blocking        = 0x10
    }
}
