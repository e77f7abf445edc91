using System;
using System.Collections.Generic;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// A texture atlas that holds fonts instead of images. GLView reads the fonts from the header
    /// pixels of the atlas once it is uploaded (see GLView.LoadFonts), one font per header row.
    /// </summary>
    public class FontAtlas : TextureAtlas
    {
        /// <summary>
        /// The fonts read from the atlas, in the order of their rows.
        /// </summary>
        private List<GLFont> _fonts = new List<GLFont>();

        /// <summary>
        /// Constructs a new font atlas.
        /// </summary>
        /// <param name="path">The path to the atlas image file.</param>
        public FontAtlas(string path) : base(path)
        {
        }

        /// <summary>
        /// A font of the atlas.
        /// </summary>
        /// <param name="index">The index of the font.</param>
        public new GLFont this[int index]
        {
            get
            {
                if (index < 0 || index >= _fonts.Count)
                    throw new ArgumentOutOfRangeException(_resource.Path);
                return _fonts[index];
            }
        }

        /// <summary>
        /// Whether the fonts have been read from the atlas.
        /// </summary>
        public override bool Loaded
        {
            get { return _fonts.Count > 0; }
        }

        /// <summary>
        /// Adds a font read from the atlas.
        /// </summary>
        /// <param name="font">The font.</param>
        public void Add(GLFont font)
        {
            _fonts.Add(font);
        }

        /// <summary>
        /// Creates an empty font over this atlas's texture, to be filled from a header row.
        /// </summary>
        public new GLFont Clone()
        {
            return new GLFont(base.Clone());
        }
    }
}
