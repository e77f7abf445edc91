namespace FENTETRO.Services.EPG.Model
{
    //Describes the different types of color.
    public enum ColorType
    {
        //Color type not determined.
        Unknown = 0,

        //Color program.
        Color = 1,

        //Black and white program.
        BlackandWhite = 2,

        //Originally broadcast in black and white, now colorized version available.
        Colorized = 3,

        //Black & white episodes included (Only used for recorded programs).
        ColorBWEpisodes = 4,

        //It may be colorized.
        Maybecolorized = 5,
    }
}
