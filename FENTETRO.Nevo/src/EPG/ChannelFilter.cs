/*
 * Channel list filters: All, HD, PPV, Music and Favorites, numbered from zero.
 */
namespace FENTETRO.Nevo.EPG
{
    public enum ChannelFilter
    {
        All = 0,
        HD = 1,
        PPV = 2,
        Music = 3,
        Favorites = 4
    }
}
