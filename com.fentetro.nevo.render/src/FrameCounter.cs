/*
 * Shows a smoothed frames-per-second figure as text, refreshed on each draw from the frame's
 * elapsed milliseconds.
 */
using OpenTK.Graphics.ES11;
using OpenTK.Graphics.ES20;
using OpenTK.Platform.Android;

namespace com.fentetro.nevo.render
{
	public class FrameCounter : Text
	{
		protected int fps;
		protected GLFont _font;

		public FrameCounter(GLFont font):base(font, string.Empty)
		{
		}

		public override bool Draw(int deltaMs)
		{
		    if (deltaMs > 0)
            {
		        // Averages the instant rate with the last value, using integer division; for
		        // example, 20 ms gives 50, and with an fps of 40 the result is 45.
		        fps = ((1000/deltaMs) + fps)/2;
		        Value = fps.ToString();
		    }
            base.Draw(deltaMs);
		    return true;
		}
    }
}
