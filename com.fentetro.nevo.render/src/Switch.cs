using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Switch is a control to show an on or off state, and will animate
	/// itself when clicked, facilitating moving from an on to an off
	/// and vice versa, as well as firing a StateChanged event.
	/// </summary>
	public class Switch: Panel
	{
		#region Constructors
		public Switch(Drawable off, Drawable on, Drawable handle): base(off.Width, off.Height)
		{
			_on = on;
			_off = off;
			_handle = handle;
			Add<Drawable>(0, 0, off);
			Add<Drawable>(0, 0, on);
			Add<Drawable>(0, 0, handle);

			// Puts the on, off and handle parts into the off state without firing StateChanged.
			UpdateState(false);
		}
		#endregion

		#region Events
		public event BoolDelegate StateChanged;
		#endregion

		#region Fields
		protected Drawable _handle;
		protected bool _isOn;
		protected bool _moving;
		protected Drawable _movingControl;
		protected Drawable _off;
		protected Drawable _on;
		protected Point _ptDown;
		#endregion
		
		#region Properties
		public virtual bool IsOn
		{
			get
			{
				return _isOn;
			}
			set
			{
				// StateChanged fires only when the value really changes.
				bool before = _isOn;
				
				_isOn = value;
				UpdateState(_isOn != before);
			}
		}
		
		/// <summary>
		/// Sets the state silently, without firing StateChanged.
		/// </summary>
		public virtual bool NewState
		{
			set
			{
				_isOn = value;
				UpdateState(false);
			}
		}
		#endregion
		
		#region Protected Methods
		protected void FireStateChanged()
		{
			if (StateChanged != null)
			{
				StateChanged(_isOn);
			}
		}
		
		protected virtual void UpdateState(bool fireEvent)
		{
			if (_isOn)
			{
				_on.Visible = true;
				_off.Visible = false;
				// When on, the handle sits flush against the right edge.
				_handle.X = Width - _handle.Width;
			}
			else
			{
				_off.Visible = true;
				_on.Visible = false;
				_handle.X = 0;
			}
			if (fireEvent)
			{
				FireStateChanged();
			}
		}
		#endregion

		#region Public Methods
		public override bool HandleDown(int x, int y)
		{
			_moving = false;
			_movingControl = null;
			_ptDown = new Point(x, y);
			return true;
		}

		public override void HandleMove(int x, int y)
		{
            // only process if we're on the handle
            if (!_moving && _handle.Contains(x, y))
            {
                _moving = true;
            }

            if (_moving)
            {
                // Moves the handle by the distance since the last move event, since the down point
                // is updated at the end of each move.
                int pos = _handle.X + (x - _ptDown.X);
				// adjust for smallest or largest size
				pos = Math.Min(pos, Width - _handle.Width);
				pos = Math.Max(pos, 0);

				// does the handle go either left or right
				if ((pos + _handle.Width / 2) <= (Width / 2))
				{
					_on.Visible = false;
					_off.Visible = true;
				}
				else
				{
					_on.Visible = true;
					_off.Visible = false;
				}
                _handle.X = pos;
            }
			_ptDown.X = x;
		}

		public override bool HandleUp(int x, int y)
		{
			bool before = _isOn;
			
			if (_moving)
			{
				// After a drag the state follows which side the handle was left on.
				_isOn = _on.Visible;
			}
			else
			{
				// A tap without dragging picks the state by which half was last touched.
				_isOn = _ptDown.X >= (Width / 2);
			}

			UpdateState(_isOn != before);
			return true;
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
