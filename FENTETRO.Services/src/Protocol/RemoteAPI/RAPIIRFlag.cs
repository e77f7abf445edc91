/*
 * IR data flags, each a single bit from 0x08 to 0x40.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum RAPIIRFlag : int
    {
        RawIRData = 0x40,
        SynthesizerCode = 0x20,
        LearnData = 0x10,
        KeyScanCode = 0x08
    }
}
