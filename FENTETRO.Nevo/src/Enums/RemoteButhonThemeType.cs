/*
 * Remote button theme colors: Black (0) or White (1).
 */
using System.Reflection;

namespace FENTETRO.Nevo.Enums
{
    [Obfuscation(Exclude = true)]
    public enum RemoteButhonThemeType
    {
        Black = 0,
        White = 1
    }
}
