/*
 * Shows one of several centered frames at a time. The constructor adds the background and every
 * frame as children, with the frames hidden. Draw turns on only the frame chosen from the elapsed
 * time, then calls the Animation drawing step.
 */
using System;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Busy animation draws a sequence of Drawables centered.
	/// </summary>
	public class BusyAnimation: Animation
	{
		#region Constructors
		public BusyAnimation(int width, int height, Image background, Drawable[] frames): base(width, height)
		{
			Visible = false;
			_background = background;
			if (_background != null)
			{
				Add<Image>(0, 0, _background);
			}
			if (frames != null)
			{
				// Without frames the count stays 1, and Draw skips the null frame array.
				_totalCount = frames.Length;
				foreach (Drawable frame in frames)
				{
					// Centers each frame: a 200-wide panel and a 50-wide frame give x = 100 - 25 =
					// 75.
					Add<Drawable>(CenterX - frame.CenterX,
						CenterY - frame.CenterY, frame);
					frame.Visible = false;
				}
				_frames = frames;
			}
		}
		#endregion

		#region Fields
		private Drawable[] _frames;
		private int _totalCount = 1;
		#endregion

		#region Public Methods
		public override bool Draw(int deltaMs)
		{
			// The guard skips timing when there are no frames or no interval, which would
			// otherwise divide by zero in the index and wrap steps.
			if (_totalCount > 0 && _interval > 0)
			{
				int index = (int)Math.Floor((float)_elapsed / (float)_interval) % _totalCount;
				if (_frames != null && index < _totalCount)
				{
					for (int i = 0; i < _frames.Length; i++)
					{
						if (i == index)
						{
							_frames[i].Visible = true;
						}
						else
						{
							_frames[i].Visible = false;
						}
					}
				}

				if (_totalTime == 0 && _totalCount > 0 && _interval > 0)
				{
					_elapsed %= _totalCount * _interval;
				}
				else if (_elapsed >= _totalTime)
				{
					Visible = false;
					return false;
				}
				_elapsed += deltaMs;
			}

			base.Draw(deltaMs);
			return true;
		}

		public override void Start(int fps, int repeat)
		{
			_interval = 1000 / fps;
			// Uses the frame count rather than the child count, because the child count also
			// includes the background.
			_totalTime = _totalCount * _interval * repeat;
			_elapsed = 0;
			Visible = true;
		}

		public override void Stop()
		{
			_totalTime = _totalCount * _interval;
		}
		#endregion
	}
}
