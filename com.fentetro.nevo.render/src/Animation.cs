/*
 * Plays its child controls as the frames of an animation. Start turns a frames-per-second rate and
 * a repeat count into a frame interval and a total duration. Each Draw call paints the background,
 * picks one child from the elapsed time, and advances the clock until the duration is used up.
 */
using System;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Animation is a Panel class that you can add individual sequences to
	/// and start to create an animation.
	/// </summary>
	public class Animation: Panel
	{
		#region Constructors
		public Animation(int width, int height): base(width, height)
		{
			Visible = false;
		}
		#endregion

		#region Fields
		protected Image _background = null;
		protected int _elapsed = 0;
		protected int _interval = 1;
		protected int _totalTime = 1;
		#endregion

		#region Public Methods
		public void AddBackground(Image image)
		{
			_background = image;
			if (_background != null)
			{
				_background.X = 0;
				_background.Y = 0;
				_background.Width = Width;
				_background.Height = Height;
			}
		}

		public override bool Draw(int deltaMs)
		{
			if (_background != null)
			{
				Draw(deltaMs, _background);
			}

			if (_totalTime == 0)
			{
				_elapsed %= _controls.Count * _interval;
			}
			else if (_elapsed >= _totalTime)
			{
				Visible = false;
				return false;
			}
			int index = (int)Math.Floor((float)_elapsed / (float)_interval) % _controls.Count;
			_elapsed += deltaMs;
			Draw(deltaMs, _controls[index]);
			return true;
		}

		public virtual void Start(int fps, int repeat)
		{
			// At 30 fps the interval is 33 ms, so 10 frames with repeat 2 give a total of 10 * 33
			// * 2 = 660 ms. A repeat of 0 gives a total of 0, which Draw treats as looping:
			// elapsed wraps after one full pass.
			_interval = 1000 / fps;
			_totalTime = _controls.Count * _interval * repeat;
			_elapsed = 0;
			Visible = true;
		}

		public virtual void Stop()
		{
			_totalTime = _controls.Count * _interval;
		}
		#endregion
	}
}
