namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// How the blaster repeats an IR frame; sent as the command option byte of a blaster
    /// command.
    /// </summary>
    public enum RepeatType : byte
    {
        BitRepeat = 0x01
    }
}
