/*
 * RAPI status bytes: Successful is 0x00, errors run 0x01–0x0B and 0x80–0x83, and Unknown is 0xFF;
 * default(RAPIStatus) is Successful, not Unknown.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum RAPIStatus : byte
    {
        Unknown = 0xFF,
        Successful = 0x00,
        InvalidCommand = 0x01,
        ChecksumError = 0x02,
        InvalidAddress = 0x03,
        InvalidParameters = 0x04,
        CommunicationError = 0x05,
        UnableToPerform = 0x06,
        MemoryFull = 0x07,
        NoApplication = 0x08,
        CapturedBufferOverflow = 0x09,
        RecvPacketOutOfSequence = 0x0A,
        LowBattery = 0x0B,
        InvalidModeSlotNumber = 0x80,
        InvalidDeviceType = 0x81,
        InvalidDeviceCode = 0x82,
        NoIRFunctionOrInvalidKeyCode = 0x83
    }
}
