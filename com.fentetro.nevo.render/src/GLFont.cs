using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// A bitmap font held in a font atlas texture. GLView reads its metrics from the atlas header
    /// pixels: the size it was drawn at (OriginalSize), the character height, the space before and
    /// after each character, and for each character code its location and width in the texture.
    /// A font can be cloned at another pixel size; the glyphs are then scaled by Size / OriginalSize.
    /// </summary>
    public class GLFont
    {
        /// <summary>
        /// Character codes held by a font: one header pixel per code.
        /// </summary>
        public const int CharacterCount = 256;

        /// <summary>
        /// The atlas texture (sharing the atlas's GL texture).
        /// </summary>
        private readonly Texture _texture;

        private readonly Point[] _characterLocations;
        private readonly int[] _characterWidths;

        /// <summary>
        /// One slice of the texture per character, made on first use; shared by all clones.
        /// </summary>
        private readonly Texture[] _glyphs;

        /// <summary>
        /// Initializes a new font over the texture of its atlas, with no characters yet.
        /// </summary>
        /// <param name="texture">The atlas texture.</param>
        public GLFont(Texture texture)
        {
            _texture = texture;
            _characterLocations = new Point[CharacterCount];
            _characterWidths = new int[CharacterCount];
            _glyphs = new Texture[CharacterCount];
        }

        /// <summary>
        /// Copies a font at another size; the characters are shared, the spacing is copied.
        /// </summary>
        private GLFont(GLFont font, int size)
        {
            _texture = font._texture;
            _characterLocations = font._characterLocations;
            _characterWidths = font._characterWidths;
            _glyphs = font._glyphs;
            CharacterHeight = font.CharacterHeight;
            LeadingSpace = font.LeadingSpace;
            TrailingSpace = font.TrailingSpace;
            Spacing = font.Spacing;
            OriginalSize = font.OriginalSize;
            Size = size;
        }

        /// <summary>
        /// Height of a line of characters at the original size, in texture pixels.
        /// </summary>
        public int CharacterHeight { get; set; }

        /// <summary>
        /// Location of each character in the texture, by character code.
        /// </summary>
        public Point[] CharacterLocations
        {
            get { return _characterLocations; }
        }

        /// <summary>
        /// Width of each character in the texture, by character code; 0 for a code the font lacks.
        /// </summary>
        public int[] CharacterWidths
        {
            get { return _characterWidths; }
        }

        /// <summary>
        /// Height of a line of characters at this font's size, in screen pixels.
        /// </summary>
        public int FontHeight
        {
            get { return (int)Math.Round(CharacterHeight * Scale); }
        }

        /// <summary>
        /// Height of the font's texture as uploaded (a power of 2).
        /// </summary>
        public int Height
        {
            get { return Texture.Power2roundup(_texture.Height); }
        }

        /// <summary>
        /// Space put before each character, at the original size.
        /// </summary>
        public int LeadingSpace { get; set; }

        /// <summary>
        /// The size the characters were drawn at in the texture.
        /// </summary>
        public byte OriginalSize { get; set; }

        /// <summary>
        /// The size the characters are drawn at.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Extra screen pixels after each character, whatever the size.
        /// </summary>
        public int Spacing { get; set; }

        /// <summary>
        /// Space put after each character, at the original size.
        /// </summary>
        public int TrailingSpace { get; set; }

        /// <summary>
        /// Width of the font's texture as uploaded (a power of 2): the row length of its pixels.
        /// </summary>
        public int Width
        {
            get { return Texture.Power2roundup(_texture.Width); }
        }

        /// <summary>
        /// The factor from the original size to this size.
        /// </summary>
        private float Scale
        {
            get { return OriginalSize > 0 ? (float)Size / OriginalSize : 1.0f; }
        }

        /// <summary>
        /// Copies the font at another size.
        /// </summary>
        /// <param name="size">The size to draw at.</param>
        public GLFont Clone(int size)
        {
            return new GLFont(this, size);
        }

        /// <summary>
        /// Draws the string at the current origin, the top of the line at y 0.
        /// </summary>
        /// <param name="s">The string.</param>
        /// <param name="color">The color of the characters.</param>
        /// <returns>The width drawn, the same as MeasureString.</returns>
        public int Draw(string s, Color color)
        {
            if (string.IsNullOrEmpty(s))
                return 0;

            float scale = Scale;
            int height = (int)Math.Round(CharacterHeight * scale);
            float x = 0;
            foreach (char c in s)
            {
                int code = GetCode(c);
                if (code >= 0)
                {
                    var glyph = GetGlyph(code);
                    if (glyph != null)
                    {
                        glyph.Draw((int)(x + LeadingSpace * scale), 0, (int)Math.Round(_characterWidths[code] * scale), height, color);
                    }
                }
                x += Advance(code, scale);
            }
            return (int)Math.Round(x);
        }

        /// <summary>
        /// Measures the width of the string drawn in this font.
        /// </summary>
        /// <param name="s">The string.</param>
        /// <returns>The width in screen pixels.</returns>
        public int MeasureString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;

            float scale = Scale;
            float x = 0;
            foreach (char c in s)
            {
                x += Advance(GetCode(c), scale);
            }
            return (int)Math.Round(x);
        }

        /// <summary>
        /// The character code drawn for c: c itself when the font has it, else '?' for a visible
        /// character the font lacks, else -1 (drawn as a space).
        /// </summary>
        private int GetCode(char c)
        {
            if (c < CharacterCount && _characterWidths[c] > 0)
                return c;
            if (!char.IsWhiteSpace(c) && _characterWidths['?'] > 0)
                return '?';
            return -1;
        }

        /// <summary>
        /// The distance from one character to the next.
        /// </summary>
        private float Advance(int code, float scale)
        {
            // A code the font lacks moves on by a space a quarter of the line high.
            int width = code >= 0 ? _characterWidths[code] : CharacterHeight / 4;
            return (LeadingSpace + width + TrailingSpace) * scale + Spacing;
        }

        /// <summary>
        /// The slice of the texture for the character, once the texture is loaded.
        /// </summary>
        private Texture GetGlyph(int code)
        {
            var glyph = _glyphs[code];
            if (glyph == null && _texture.Id > 0)
            {
                var location = _characterLocations[code];
                glyph = _texture.Slice(location.X, location.Y, _characterWidths[code], CharacterHeight);
                _glyphs[code] = glyph;
            }
            return glyph;
        }
    }
}
