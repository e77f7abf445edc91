/*
 * A popup menu item panel that shows an icon at the top and, optionally, a centred text toggle
 * beneath it. Both constructors finish by making the icon visible and enabling the item.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controllers
{
    public class ControlPopupMenuItem : Panel
    {
        protected Image _icon;
        protected Toggle _label;

        /// <summary>
        /// The chained constructor adds the icon and makes the panel taller by the font height, so
        /// with height 64 and font height 16 the panel is 80 tall and the label sits at y 64, just
        /// under the icon.
        /// </summary>
        public ControlPopupMenuItem(int width, int height, Texture icon, GLFont font, string labelText)
            : this(width, height + font.Height, icon)
        {
            _label = new Toggle(null, new Shape(width, font.Height, ShapeType.fill, Color.Blue), null,
                new Text(font, labelText));
            _label.DisplayOrientation = Orientation.horizontal;
            _label.HorizontalAlignment = Alignment.innerCenter;
            Add(0, height, _label);

            // The chained constructor has already called this, so it runs twice here; setting the
            // same values again changes nothing.
            UpdateState();
        }

        public ControlPopupMenuItem(int width, int height, Texture icon)
            : base(width, height)
        {
            Add(0, 0, _icon = new Image(icon));

            UpdateState();
        }

        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);
        }

        public void UpdateState()
        {
            _icon.Visible = true;
            Enabled = true;
        }


        public delegate void PopupMenuItemDelegate(ControlPopupMenuItem sender);
    }
}
