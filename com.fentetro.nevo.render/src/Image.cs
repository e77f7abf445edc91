/*
 * Draws a texture at the drawable's size with a tint, using the disabled tint when the image is
 * not enabled. It can optionally tile the texture along X, Y or both.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render {
	public class Image : Drawable {
		protected Texture _texture;
		public Color Tint = Color.White;

		/// <summary>
		/// The size starts at the texture's pixel size.
		/// </summary>
		public Image(Texture t) {
			_texture = t;
			Width    = _texture.Width;
			Height   = _texture.Height;
			Repeat   = RepeatDirection.None;
		}

		public RepeatDirection Repeat { get; set; }

		public int RepeatLength { get; set; }

		public int RepeatHeight { get; set; }

		public Texture Texture {
			get {
				return _texture;
			}
			set {
				_texture = value;
			}
		}

		/// <summary>
		/// The copy shares the same texture object.
		/// </summary>
		protected override Drawable CreateNew() {
			return new Image(_texture) {Tint = Tint, DisabledTint = DisabledTint, Width = Width, Height = Height};
		}

		public void Draw(int x, int y, int w, int h, Color tint) {
			_texture.Draw(x, y, w, h, tint);
		}

		/// <summary>
		/// Tile counts round up, so a RepeatLength of 250 over a 100-pixel texture draws 3 tiles,
		/// at x 0, 100 and 200. Tiles step by the texture size, but each is drawn at Width by
		/// Height. Returns false because nothing here animates.
		/// </summary>
		public override bool Draw(int deltaMs) {
			switch (Repeat) {
				case RepeatDirection.X:
					int x = (int) Math.Ceiling((double) RepeatLength/(double) _texture.Width);
					for (int i = 0; i < x; i++) {
						Draw(_texture.Width*i, 0, Width, Height, Enabled ? Tint : DisabledTint);
					}
					break;
				case RepeatDirection.Y:
					int y = (int) Math.Ceiling((double) RepeatLength/(double) _texture.Height);
					for (int i = 0; i < y; i++) {
						Draw(0, _texture.Height*i, Width, Height, Enabled ? Tint : DisabledTint);
					}
					break;
				case RepeatDirection.XandY:
					for (int j = 0; j < (int) Math.Ceiling((double) RepeatHeight/(double) _texture.Height); j++) {
						for (int i = 0; i < (int) Math.Ceiling((double) RepeatLength/(double) _texture.Width); i++) {
							Draw(_texture.Width*i, _texture.Height*j, Width, Height, Enabled ? Tint : DisabledTint);
						}
					}
					break;
				case RepeatDirection.None:
					Draw(0, 0, Width, Height, Enabled ? Tint : DisabledTint);
					break;
			}
			return false;
		}
	}
}
