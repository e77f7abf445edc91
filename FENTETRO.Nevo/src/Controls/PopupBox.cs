/*
 * Frames popup content with a theme drop-down border at full size and a dark grey rectangle. The
 * rectangle is inset 10 pixels at each side and 15 at top and bottom, and it is added before the
 * border.
 */
namespace FENTETRO.Nevo.Controls
{
	using System.Drawing;
	using com.fentetro.nevo.render;
	internal class PopupBox : Popup
	{
		protected const int BorderOffset = 0x0f;
		protected const int BorderXOffset = 0x0a;
		protected Shape _background;
		protected Drawable _border;
		protected NevoTheme _theme;
		public PopupBox(NevoTheme theme, int width, int height) : base(width, height)
		{
			this._theme = theme;
			int width2 = this.Width - 20;
			this._border = theme.CreateDropDownBackground(width, height);
			this._background = new Shape(width2, height - 30, ShapeType.Rect, Color.FromArgb(0xff, 0x17, 0x17, 0x17));
			base.Add<Shape>(10, 0x0f, this._background);
			base.Add<Drawable>(0, 0, this._border);
		}
	}
}
