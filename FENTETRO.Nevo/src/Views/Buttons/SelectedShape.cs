/*
 * Rectangle shape that draws a selectColor border, selectWidth wide, around a buttonColor fill
 * inset by that same width.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System.Drawing;

    using com.fentetro.nevo.render;

    public class SelectedShape : Shape
    {
        private Color _selectColor;
        private int _selectWidth;

        public SelectedShape(int width, int height, Color buttonColor, Color selectColor, int selectWidth) : base(width, height, ShapeType.Rectangle, buttonColor)
        {
            this._selectColor = selectColor;
            this._selectWidth = selectWidth;
        }

        public override bool Draw(int deltaMs)
        {
            if (this.Color != Color.Transparent)
            {
                // With a Width of 60 and a _selectWidth of 4, the fill starts at (4,4) and is 52
                // by 52. A transparent Color skips both the border and the fill.
                GLView.DrawRectangle(0, 0, this.Width, this.Height, this._selectColor , this._selectWidth);
                GLView.FillRectangle(this._selectWidth, this._selectWidth, this.Width - this._selectWidth * 2, this.Height - this._selectWidth * 2, this.Color);
            }
            return false;
        }
    }
}
