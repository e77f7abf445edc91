// Stand-in of OpenTK.Graphics: the GL context version a game view asks for.
namespace OpenTK.Graphics
{
    public enum GLContextVersion
    {
        Gles1_1,
        Gles2_0
    }
}
