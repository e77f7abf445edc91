using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// For drawing lines, curves, etc.
    /// </summary>
    public class Shape : Drawable
    {
        /// <summary>
        /// Shape type
        /// </summary>
        protected ShapeType _shape;
     
        /// <summary>
        /// Color of shape
        /// </summary>
        public Color Color;

        /// <summary>
        /// If hollow shape, width of the line
        /// </summary>
        public int LineWidth = 1;
        
        /// <summary>
        /// Determines if shape is solid or hollow
        /// </summary>
        public bool Solid = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Shape"/> class.
        /// </summary>
        /// <param name="width">Width of shape</param>
        /// <param name="height">Height of shape</param>
        /// <param name="shape">The type of shape</param>
        /// <param name="color">The color of the shape</param>
        public Shape(int width, int height, ShapeType shape, Color color)
        {
            _shape = shape;
            Color = color;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Renders the shape to the display
        /// </summary>
        /// <param name="deltaMs">Time since last call</param>
        public override bool Draw(int deltaMs)
        {
            // Transparent shapes skip all GL calls. Only RECTANGLE is drawn, and any other shape
            // type draws nothing.
            if (Color != Color.Transparent) switch (_shape)
            {
                case ShapeType.RECTANGLE:
                    if (Solid)
                        GLView.FillRectangle(0, 0, Width, Height, Color);
                    else
                        GLView.DrawRectangle(0, 0, Width, Height, Color, LineWidth);
                    break;
                default:
                    break;
            }
            // A shape never reports ongoing drawing.
            return false;
        }
    }
}
