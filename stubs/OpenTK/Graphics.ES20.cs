// Stand-in of OpenTK's OpenGL ES 2.0 binding (OpenTK.Graphics.ES20): only the texture upload
// GLView makes. There is no GPU here: the call is accepted and nothing is stored.
namespace OpenTK.Graphics.ES20
{
    /// <summary>
    /// The GL ES 2.0 enumerants GLView uses, with their GL values.
    /// </summary>
    public enum All
    {
        UnsignedByte = 0x1401,
        Texture2D = 0x0DE1,
        BgraExt = 0x80E1
    }

    /// <summary>
    /// GL ES 2.0 calls: accepted, nothing is drawn.
    /// </summary>
    public static class GL
    {
        public static void TexImage2D<T>(All target, int level, int internalformat, int width, int height, int border,
            All format, All type, T[] pixels) where T : struct { }
    }
}
