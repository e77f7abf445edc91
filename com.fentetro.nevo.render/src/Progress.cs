using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Progress draws a control that can display progress.
	/// It takes a fully on (filled) drawable and a partially off
	/// (empty) drawable. It will continue to draw part of the filled
	/// drawable based (as a percent) based on the percentage complete
	/// set by Minimum, Maximum, and Value.
	/// </summary>
	public class Progress : Panel
	{
		#region Constructors
		public Progress(Drawable empty, Drawable filled) :
			base(empty.Width, empty.Height)
		{
			_empty = empty;
			_full = filled;
			Minimum = 0;
			Maximum = 100;
			_value = 50;
		}
		#endregion

		#region Fields
		protected Drawable _empty, _full;
		protected int _value;
		#endregion

		#region Properties
		public virtual int Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
		#endregion

		#region Public Members
		public int Maximum;
		public int Minimum;
		#endregion

		#region Public Methods
		public override bool Draw(int deltaMs)
		{
			// Clamped to at least 1 so a zero or inverted range cannot divide by zero.
			int range = Math.Max(1, Maximum - Minimum);
			// For Minimum 0, Maximum 100, Value 25 and Width 200, the filled part is 50 pixels
			// wide; values outside the range are not clamped.
			int percentWidth = range == 0 ? 0 : ((_value - Minimum) * Width) / range;

			Rectangle offRect = new Rectangle(percentWidth, 0,
				Width - percentWidth, Height);
			Rectangle onRect = new Rectangle(0, 0, percentWidth, Height);
	
			Panel p = Root;

			// Clips are kept in screen coordinates by the root, so both rectangles are converted
			// before being pushed.
			ClientToScreen(ref offRect);
			ClientToScreen(ref onRect);

			if (offRect.Width > 0)
			{
				// Each clip is removed right after its draw so the empty and filled parts never
				// see each other's clip.
				p.AddClip(offRect);
				_empty.Draw(deltaMs);
				p.RemoveClip(offRect);
			}
			if (onRect.Width > 0)
			{
				p.AddClip(onRect);
				_full.Draw(deltaMs);
				p.RemoveClip(onRect);
			}
			return false;
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
