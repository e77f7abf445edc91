/*
 * Orientation choice between Landscape (0) and Portrait (1).
 */
using System.Reflection;

namespace FENTETRO.Nevo.Enums
{
    [Obfuscation(Exclude = true)]
    public enum OrientationMode
    {
        Landscape = 0,
        Portrait = 1
    }
}
