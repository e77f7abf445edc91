/*
 * Draws a vertically stretchable image from three textures. The top one sits at y 0, the bottom
 * one is flush with the bottom edge, and the centre one fills the space between. When Scale is
 * set, the centre is stretched in one draw; otherwise it is tiled at its own height. The initial
 * height is the centre texture's height, so callers set Height for anything taller.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class VerticalCompositeDrawable : Drawable
    {
        public bool Scale;
        protected Texture[] grid = new Texture[3];

        public VerticalCompositeDrawable(Texture top, Texture center, Texture bottom)
        {
            grid[0] = top;
            grid[1] = center;
            grid[2] = bottom;
            // The centre texture must not be null here, since its height is read.
            Height = center.Height;
        }

        public int MarginBottom
        {
            get { return grid[2].Height; }
        }

        public int MarginTop
        {
            get { return grid[0].Height; }
        }

        protected override Drawable CreateNew()
        {
            return new VerticalCompositeDrawable(grid[0], grid[1], grid[2]) { Scale = this.Scale, Width = this.Width, Height = this.Height };
        }

        public VerticalCompositeDrawable Clone(int w)
        {
            // Only the width is copied; Scale is left false and Height stays at the centre height.
            return new VerticalCompositeDrawable(grid[0], grid[1], grid[2]) { Width = w };
        }

        public override bool Draw(int deltaMs)
        {
            grid[0].Draw(0, 0);
            if (grid[1] != null)
            {
                if (Scale)
                {
                    grid[1].Draw(0, grid[0].Height, Width, Height - grid[0].Height - grid[2].Height, Color.White);
                }
                else
                {
                    // Example: top 10, centre 20, bottom 10 and Height 65 leave the span 10 to 55.
                    // Full tiles go at 10 and 30, and the tile at 50 is drawn 5 high.
                    for (int i = grid[0].Height; i < Height - grid[2].Height; i += grid[1].Height)
                    {
                        if (i + grid[1].Height <= Height - grid[2].Height)
                        {
                            grid[1].Draw(0, i);
                        }
                        else
                        {
                            grid[1].Draw(0, i, grid[1].Width, Height - grid[2].Height - i, Color.White);
                        }
                    }
                }
            }
            grid[2].Draw(0, Height - grid[2].Height);
            return false;
        }
    }
}
