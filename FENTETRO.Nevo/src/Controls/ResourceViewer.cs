/*
 * Lists every NevoTheme.Setup entry on a black backdrop in a scrolling portrait list. Each entry
 * shows its name, the theme's image for it and a 2-pixel blue rule, placed at a running y that
 * advances by each added height.
 */
namespace FENTETRO.Nevo.Controls
{
	using com.fentetro.nevo.render;
	using Image = com.fentetro.nevo.render.Image;
	using System;
	using System.Drawing;

	public class ResourceViewer : Panel
	{
		private ListPanel _items;

		public ResourceViewer(NevoTheme theme, int width = 300, int height = 700) : base(width, height)
		{
			Shape shape = new Shape(width, height, ShapeType.Rect, Color.Black);
			base.Add<Shape>(0, 0, shape);
			this._items = new ListPanel(width, height, Orientation.Portrait);
			base.Add<ListPanel>(0, 0, this._items);
			int y = 0;
			foreach (object obj2 in Enum.GetValues(typeof(NevoTheme.Setup)))
			{
				Text drawable = new Text(theme.GetFont(0x10), obj2.ToString());
				this._items.Add<Text>(0, y, drawable);
				y += drawable.Height;
				Image image = new Image(theme[(NevoTheme.Setup)obj2]);
				this._items.Add<Image>(0, y, image);
				y += image.Height;
				Shape shape2 = new Shape(width, 2, ShapeType.Rect, Color.DodgerBlue);
				this._items.Add<Shape>(0, y, shape2);
				y += shape2.Height;
			}
		}
	}
}
