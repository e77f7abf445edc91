using System.Drawing;

namespace com.fentetro.nevo.render
{   
    /// <summary>
    /// A high-level interface around GL textures. It addes extra functionality
    /// such as slicing.
    /// </summary>
    public class Texture
    {
        /// <summary>
        /// The texture file
        /// </summary>
        protected FileResource _resource;

        /// <summary>
        /// Determines if the image is a horizontal mirror
        /// </summary>
        public bool FlipH;

        /// <summary>
        /// Determines if the image is a vertical mirror
        /// </summary>
        public bool FlipV;

        /// <summary>
        /// Dimensions
        /// </summary>
        protected Rectangle _bounds = Rectangle.Empty;

        /// <summary>
        /// Original image scale (default)
        /// </summary>
        protected float[] _imageCoordinates = { 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f };

        /// <summary>
        /// The original shade of the image
        /// </summary>
        protected Color _tint = Color.White;

        /// <summary>
        /// New image coordinates
        /// </summary>
        protected int[] _vertices = new int[8];

        /// <summary>
        /// Initializes a new instance of the <see cref="Texture"/> class
        /// to hold a new file texture.
        /// </summary>
        /// <param name="path">The filename of the image to use.</param>
        public Texture(string path)
        {
            // The file resource starts with id 0 and zero size, so Loaded and Draw do nothing
            // until Load supplies real values.
            _resource = new FileResource(0, 0.0f, 0.0f, path);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Texture"/> class to hold a
        /// sub-image inside an existing resource. This method allows sub-images to be
        /// easily loaded, without worrying about the complexities of non-power-of-two
        /// textures or sharing.
        /// </summary>
        /// <param name="resource">The parent image of this image.</param>
        /// <param name="x">The x position within the parent image.</param>
        /// <param name="y">The y position within the parent image.</param>
        /// <param name="w">The width of the sub-image.</param>
        /// <param name="h">The height of the sub-image.</param>
        protected Texture(FileResource resource, int x, int y, int w, int h)
        {
            // The resource is shared with the parent texture, so slices see a later Load or Unload
            // of that texture.
            _resource = resource;
            _bounds = new Rectangle(x, y, w, h);

            // The resource dimensions are floats, so these divisions give fractions of the full
            // image. Example: x = 64, w = 64 and a width of 256 give 0.25 to 0.5. A zero size
            // gives infinities or NaN.
            _imageCoordinates[0] = (x + w) / _resource.Width;
            _imageCoordinates[1] = (y + h) / _resource.Height;
            _imageCoordinates[2] = x / _resource.Width;
            _imageCoordinates[3] = (y + h) / _resource.Height;
            _imageCoordinates[4] = x / _resource.Width;
            _imageCoordinates[5] = y / _resource.Height;
            _imageCoordinates[6] = (x + w) / _resource.Width;
            _imageCoordinates[7] = y / _resource.Height;
        }

        /// <summary>
        /// The height of the image or sub-image.
        /// </summary>
        public int Height
        {
            get { return _bounds.Height; }
        }

        /// <summary>
        /// The texture identifier.
        /// </summary>
        public uint Id
        {
            get { return _resource.TextureId; }
        }

        /// <summary>
        /// The path of the image file.
        /// </summary>
        public string Path
        {
            get { return _resource.Path; }
        }

        /// <summary>
        /// the value of the image tint
        /// </summary>
        public Color Tint
        {
            get { return _tint; }
            set { _tint = value; }
        }

        /// <summary>
        /// The width of the image or sub-image.
        /// </summary>
        public int Width
        {
            get { return _bounds.Width; }
        }

        /// <summary>
        /// Determines if the image has been loaded
        /// </summary>
        public virtual bool Loaded
        {
            get { return _resource.TextureId > 0 && _resource.Width > 0; }
            protected set {}
        }

        /// <summary>
        /// Verifies output coordinates
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        protected void SetOutput(int x, int y, int w, int h)
        {
            // Vertex order matches _imageCoordinates. Flipping swaps which screen edge receives
            // each texture edge.
            if (FlipH)
            {
                _vertices[0] = x;
                _vertices[2] = x + w;
                _vertices[4] = x + w;
                _vertices[6] = x;
            }
            else
            {
               _vertices[0] =x + w;
               _vertices[2] = x;
               _vertices[4] = x;
               _vertices[6] = x + w;
            }
            if (FlipV)
            {
                _vertices[1] = y;
                _vertices[3] = y;
                _vertices[5] = y + h;
                _vertices[7] = y + h;
            }
            else
            {
                _vertices[1] = y + h;
                _vertices[3] = y + h;
                _vertices[5] = y;
                _vertices[7] = y;
            }
        }

        /// <summary>
        /// Copies the texture.
        /// </summary>
        public Texture Clone()
        {
            return new Texture(_resource, _bounds.X, _bounds.Y, _bounds.Width, _bounds.Height);
        }

        /// <summary>
        /// Draws the texture.
        /// </summary>
        public virtual void Draw()
        {
            Draw(0, 0, Width, Height, _tint);
        }

        /// <summary>
        /// Draws the texture.
        /// </summary>
        /// <param name="x">The display X position to use.</param>
        /// <param name="y">The display Y position to use.</param>
        public virtual void Draw(int x, int y)
        {
            Draw(x, y, Width, Height, _tint);
        }

        /// <summary>
        /// Draws the texture.
        /// </summary>
        /// <param name="x">The display X position to use.</param>
        /// <param name="y">The display Y position to use.</param>
        /// <param name="w">The width to stretch the image to.</param>
        /// <param name="h">The height to stretch the image to.</param>
        /// <param name="tint">The color of the image.</param>
        public virtual void Draw(int x, int y, int w, int h, Color tint)
        {
            // Nothing is drawn while the id is 0, which is the case before Load and after Unload.
            if (_resource.TextureId > 0)
            {
                SetOutput(x, y, w, h);
                GLView.DrawTexture(_resource.TextureId, _vertices, _imageCoordinates, tint);
            }
        }

        /// <summary>
        /// Loads the texture.
        /// </summary>
        /// <param name="id">The texture id to use.</param>
        /// <param name="x">The X portion of the loaded image to use.</param>
        /// <param name="y">The Y portion of the loaded image to use.</param>
        /// <param name="w">The width of the texture to use.</param>
        /// <param name="h">The height of the texture to use.</param>
        /// <param name="tw">The total width of the image with the texture.</param>
        /// <param name="th">The total height of the image with the texture.</param>
        public void Load(uint id, int x, int y, int w, int h, float tw, float th)
        {
            // The id and size are written into the shared resource, which also affects every slice
            // of it.
            _resource.TextureId = id;
            _resource.Width = tw;
            _resource.Height = th;
            _bounds = new Rectangle(x, y, w, h);
            _imageCoordinates[0] = (x + w) / _resource.Width;
            _imageCoordinates[1] = (y + h) / _resource.Height;
            _imageCoordinates[2] = x / _resource.Width;
            _imageCoordinates[3] = (y + h) / _resource.Height;
            _imageCoordinates[4] = x / _resource.Width;
            _imageCoordinates[5] = y / _resource.Height;
            _imageCoordinates[6] = (x + w) / _resource.Width;
            _imageCoordinates[7] = y / _resource.Height;
            // The base setter is empty, so loaded state is derived from the resource id and width
            // instead.
            Loaded = true;
        }

        /// <summary>
        /// Transfers a sub image from one texture to another.
        /// </summary>
        /// <param name="x">The X position inside this texture.</param>
        /// <param name="y">The Y position inside this texture.</param>
        /// <param name="w">The width of the image to be transferred.</param>
        /// <param name="h">The height of the image to be transferred.</param>
        public Texture Slice(int x, int y, int w, int h)
        {
            return new Texture(_resource, x, y, w, h);
        }

        /// <summary>
        /// Cuts the left side of an image
        /// </summary>
        /// <param name="width">Width of left side</param>
        /// <returns>The sliced texture</returns>
        public Texture SliceLeft(int width)
        {
            return Slice(_bounds.X, _bounds.Y, width, _bounds.Height);
        }

        /// <summary>
        /// Cuts the right side of an image
        /// </summary>
        /// <param name="width">Width of right side</param>
        /// <returns>The sliced texture</returns>
        public Texture SliceRight(int width)
        {
            return Slice(_bounds.X + _bounds.Width - width, _bounds.Y, width, _bounds.Height);
        }

        /// <summary>
        /// Frees the texture.
        /// </summary>
        public virtual void Unload()
        {
            if (_resource != null)
                _resource.TextureId = 0;
            Loaded = false;
        }

        /// <summary>
        /// Takes a number and rounds it up to the next power of 2
        /// </summary>
        /// <param name="x">Number to round up</param>
        /// <returns>Returns the rounded up number</returns>
        public static int Power2roundup(int x)
        {
            // A negative input gives 0, and 0 gives 0. Example: 100 becomes 99 after the
            // decrement, the ORs fill in 127, and the result is 128. Exact powers of two are
            // returned unchanged.
            if (x < 0)
                return 0;
            --x;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }

        /// <summary>
        /// Holds the texture and the dimensions of the texture
        /// </summary>
        protected class FileResource
        {
            public string Path;
            public uint TextureId;
            public float Width;
            public float Height;

            /// <summary>
            /// Initializes a new instance of the <see cref="FileResource"/> class.
            /// </summary>
            /// <param name="id">Texture ID</param>
            /// <param name="width">Width of the texture</param>
            /// <param name="height">Height of the texture</param>
            /// <param name="path">Path of the image file</param>
            public FileResource(uint id, float width, float height, string path)
            {
                TextureId = id;
                Width = width;
                Height = height;
                Path = path;
            }
        }
    }
}
