namespace FENTETRO.Nevo.Formats
{
    /// <summary>
    /// The kinds of artwork the programme guide loads for a service: the channel logos of its
    /// line-up and the programme pictures; GuideResourceDelegate reports loading progress per kind.
    /// </summary>
    public enum GuideResourceTypes
    {
        ChannelLogos = 0,
        ProgramImages = 1
    }
}
