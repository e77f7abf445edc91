using System;
using System.Collections.Generic;

using com.fentetro.nevo.render;

namespace com.fentetro.nevo.render
{   

    /// <summary>
    /// An object for managing texure atlases. It is a subclass of the texture
    /// object and contains addition sub-image support.
    /// </summary>
    public class TextureAtlas : Texture
    {
        /// <summary>
        /// The list of images used for the atlas.
        /// </summary>
        private List<Texture> _textures = new List<Texture>();

        /// <summary>
        /// Constructed a new Texture atlas.
        /// </summary>
        /// <param name="path">The path to the atlas image file.</param>
        public TextureAtlas(string path) : base(path)
        {

        }

        /// <summary>
        /// The number of images in the atlas.
        /// </summary>
        public int Count
        {
            get { return _textures.Count; }
        }

        /// <summary>
        /// the complete array of textures in the atlas.
        /// </summary>
        public Texture this[int index]
        {
            get 
            {
                // Access fails until at least one sub-image has been added. The error carries the
                // atlas path.
                if (!Loaded || index < 0 || index >= _textures.Count)
                    throw new ArgumentOutOfRangeException(_resource.Path);
                return _textures[index];
            }
        }

        /// <summary>
        /// Gets a value indicating whether the texture has been loaded yet.
        /// </summary>
        public override bool Loaded
        {
            get
            {
                // Loaded depends only on whether sub-images were added, not on whether the image
                // data was loaded.
                return _textures.Count > 0;
            }
        }

        /// <summary>
        /// Add a sub-image to the atlas.
        /// </summary>
        /// <param name="x">The x position of the image inside the atlas.</param>
        /// <param name="y">The y position of the image inside the atlas.</param>
        /// <param name="w">The width of the image.</param>
        /// <param name="h">The height of the image.</param>
        public void AddTexture(int x, int y, int w, int h)
        {
            // Slices share this atlas's resource, so they must be added after Load has set the
            // size, or their coordinates will be invalid.
            _textures.Add(Slice(x, y, w, h));
        }
    }
}
