/*
 * Lays out an icon 10 pixels from the left and text 5 pixels after it, both centred vertically in
 * the panel.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.EPG
{
    public class ImageText : Panel
    {
        #region Constructors
        public ImageText(Image icon, Text text, int width, int height) : base(width, height)
        {
            Add<Image>(10, CenterY - icon.CenterY, icon);
            Add<Text>(icon.Right + 5, CenterY - text.CenterY, text);
        }
        #endregion
    }
}
