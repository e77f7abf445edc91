/*
 * Remote outline shapes selected by value, from slanted rectangular (0) through V-shaped
 * rectangular (6).
 */
using System.Reflection;

namespace FENTETRO.Nevo.Enums
{
    [Obfuscation(Exclude = true)]
    public enum RemoteShapeType
    {
        RectangularSlantedTopBottom = 0,
        PeanutShape = 1,
        AtlasStyle = 2,
        RectangularSharpEdges = 3,
        RectangularRoundedBottom = 4,
        Rectangular = 5,
        RectangularVShaped = 6
    }
}
