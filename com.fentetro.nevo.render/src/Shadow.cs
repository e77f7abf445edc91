using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Shadow is a very basic gradient shadow.
	/// Some of the parts of this class are duplicative and could be refactored
	/// at some point to make more efficient.
	/// </summary>
	public class Shadow : Drawable
	{
		public Color BaseColor;
		public byte StartAlpha;
		public byte EndAlpha = 255;
		public bool Vertical = true;
		
		public Shadow(int width, int height, Color color, byte start,
			byte end, bool vertical)
		{
			BaseColor = color;
			StartAlpha = start;
			EndAlpha = end;
			Vertical = vertical;
			Width = width;
			Height = height;
		}

		public override bool Draw(int deltaMs)
		{
			// The gradient always fills the local rectangle from the origin; position comes from
			// the caller's translation.
			GLView.DrawGradientShadows(new Rectangle(0, 0, Width, Height),
				BaseColor, StartAlpha, EndAlpha, Vertical);
			// Returns false, so a shadow alone never keeps the frame loop redrawing.
			return false;
		}
	}
} // namespace com.fentetro.nevo.render
