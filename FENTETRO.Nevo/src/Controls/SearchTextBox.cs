/*
 * Places a white-tinted magnify image inside the inherited input text control, then narrows the
 * inner input field and starts it 2 units right of the image, with left-justified text.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class SearchTextBox : NevoInputText
    {
        public SearchTextBox(NevoTheme theme, int width) : base(theme, width) { }

        protected override void Init(NevoTheme theme)
        {
            base.Init(theme);

            var magnify = new Image(theme[NevoTheme.ImageResource.magnify]);
            magnify.Tint = System.Drawing.Color.White;
            // The vertical offset is the control's CenterY minus the image's, e.g. 20 - 8 = 12.
            Insert(10, CenterY - magnify.CenterY, magnify, _input);

            // This shrinks the field by exactly the image width, e.g. 200 - 16 = 184.
            _input.Width = _input.Width - magnify.Width;
            _input.X = magnify.Right + 2;
            _input.Justification = Alignment.LEFT;
        }
    }
}
