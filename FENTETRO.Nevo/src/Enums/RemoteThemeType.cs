/*
 * Remote color themes Black, White and Silver, numbered from zero.
 */
using System.Reflection;

namespace FENTETRO.Nevo.Enums
{
    [Obfuscation(Exclude = true)]
    public enum RemoteThemeType
    {
        Black = 0,
        White = 1,
        Silver = 2
    }
}
