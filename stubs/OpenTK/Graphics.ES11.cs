// Stand-in of OpenTK's OpenGL ES 1.1 binding (OpenTK.Graphics.ES11) for the app's renderer:
// only the calls GLView makes. There is no GPU here: calls are accepted and draw nothing, and
// GenTextures hands out fresh texture ids.
namespace OpenTK.Graphics.ES11
{
    /// <summary>
    /// The GL ES 1.1 enumerants GLView uses, with their GL values.
    /// </summary>
    public enum All
    {
        Lines = 0x0001,
        LineLoop = 0x0002,
        TriangleStrip = 0x0005,
        SrcAlpha = 0x0302,
        OneMinusSrcAlpha = 0x0303,
        LineSmooth = 0x0B20,
        DepthTest = 0x0B71,
        Blend = 0x0BE2,
        ScissorTest = 0x0C11,
        LineSmoothHint = 0x0C52,
        Texture2D = 0x0DE1,
        Nicest = 0x1102,
        Float = 0x1406,
        Fixed = 0x140C,
        Modelview = 0x1700,
        Projection = 0x1701,
        Linear = 0x2601,
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803,
        VertexArray = 0x8074,
        TextureCoordArray = 0x8078,
        ClampToEdge = 0x812F
    }

    /// <summary>
    /// GL ES 1.1 calls: accepted, nothing is drawn.
    /// </summary>
    public static class GL
    {
        private static int _lastTextureId;

        /// <summary>
        /// Fills textures with n new texture ids, never 0 and never handed out before.
        /// </summary>
        public static void GenTextures(int n, uint[] textures)
        {
            for (int i = 0; i < n && i < textures.Length; i++)
                textures[i] = (uint)System.Threading.Interlocked.Increment(ref _lastTextureId);
        }

        public static void DeleteTextures(int n, uint[] textures) { }
        public static void BindTexture(All target, uint texture) { }
        public static void BlendFunc(All sfactor, All dfactor) { }
        public static void Clear(int mask) { }
        public static void Color4(byte red, byte green, byte blue, byte alpha) { }
        public static void Disable(All cap) { }
        public static void DisableClientState(All array) { }
        public static void DrawArrays(All mode, int first, int count) { }
        public static void Enable(All cap) { }
        public static void EnableClientState(All array) { }
        public static void Hint(All target, All mode) { }
        public static void LineWidth(float width) { }
        public static void LoadIdentity() { }
        public static void MatrixMode(All mode) { }
        public static void Orthox(int left, int right, int bottom, int top, int zNear, int zFar) { }
        public static void Rotate(float angle, float x, float y, float z) { }
        public static void Scissor(int x, int y, int width, int height) { }
        public static void TexCoordPointer<T>(int size, All type, int stride, T[] pointer) where T : struct { }
        public static void TexParameter(All target, All pname, int param) { }
        public static void Translatex(int x, int y, int z) { }
        public static void VertexPointer<T>(int size, All type, int stride, T[] pointer) where T : struct { }
        public static void Viewport(int x, int y, int width, int height) { }
    }
}
