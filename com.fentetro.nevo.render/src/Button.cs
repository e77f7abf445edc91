/*
 * Builds a pressable control from optional up, down and disabled drawables, an icon and a text
 * label, all added as children. Pointer input runs through HandleDown, then HandleMove, which sets
 * IsPressed from a hit test, then HandleUp, which fires Released and also Clicked when the pointer
 * is still inside and no long press happened. Draw swaps the up and down drawables and times the
 * press to fire LongPressed once. Layout sizes the button around the icon and label, and never
 * makes it smaller than the up or down drawable.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Button is the core class for buttons in Rendering.  Handles pressed and released states
	/// and can layout an icon and a label.
	/// </summary>
	public class Button: Panel
	{
		#region Constructors
		public Button(GLFont font, string text): base(0, 0)
		{
			Add<Text>(0, 0, _label = new Text(font, text));
			_label.Truncate = true;
			Layout();
		}

		public Button(Drawable up, GLFont font, string text): base(0, 0)
		{
			Add<Drawable>(0, 0, _up = up);
			Add<Text>(0, 0, _label = new Text(font, text));
			_label.Truncate = true;
			Layout();
		}

		public Button(Drawable u, Drawable d, Drawable i, Drawable dis, Text l): base(0, 0)
		{
			Add<Drawable>(0, 0, _up = u);
			Add<Drawable>(0, 0, _down = d);
			Add<Drawable>(0, 0, _dis = dis);
			Add<Drawable>(0, 0, _icon = i);
			Add<Text>(0, 0, _label = l);
			
			if (_down != null)
			{
				_down.Visible = false;
			}

            if (_dis != null)
            {
                _dis.Visible = false;
            }

            if (_label != null)
			{
				_label.Truncate = true;
			}

			Layout();
		}

		public Button(Drawable u, Drawable d, Drawable i, Text l): base(0, 0)
		{
			Add<Drawable>(0, 0, _up = u);
			Add<Drawable>(0, 0, _down = d);
			Add<Drawable>(0, 0, _icon = i);
			Add<Text>(0, 0, _label = l);
			
			if (_down != null)
			{
				_down.Visible = false;
			}

			if (_label != null)
			{
				_label.Truncate = true;
			}

			Layout();
		}

		public Button(Drawable u, Drawable d, Drawable i, Text l, Orientation o): base(0, 0)
		{
			Add<Drawable>(0, 0, _up = u);
			Add<Drawable>(0, 0, _down = d);
			Add<Drawable>(0, 0, _icon = i);
			Add<Text>(0, 0, _label = l);
			
			if (_down != null)
			{
				_down.Visible = false;
			}

			if (_label != null)
			{
				_label.Truncate = true;
			}

			// The DisplayOrientation setter runs Layout, so this constructor needs no separate
			// call.
			DisplayOrientation = o;
		}

		public Button(Drawable u, Drawable d, Drawable i, Text l, Alignment verticalAlignment,
		              Alignment horizontalAlignment): base(0, 0)
		{
			Add<Drawable>(0, 0, _up = u);
			Add<Drawable>(0, 0, _down = d);
			Add<Drawable>(0, 0, _icon = i);
			Add<Text>(0, 0, _label = l);
			
			if (_down != null)
			{
				_down.Visible = false;
			}

			if (_label != null)
			{
				_label.Truncate = true;
			}

			_verticalAlignment = verticalAlignment;
			_horizontalAlignment = horizontalAlignment;
			Layout();
		}
		#endregion

		#region Events
		public event ButtonDelegate Pressed;
		public event ButtonDelegate Released;
		public event ButtonDelegate Clicked;
		public event ButtonDelegate LongPressed;
		#endregion
		
		#region Fields
		/// <summary>
		/// Margin and Padding are plain fields. Changing them has no effect until something runs
		/// Layout, such as setting Label or an alignment.
		/// </summary>
		public int Margin;
		public int Padding;
		protected volatile Orientation _displayOrientation;
		protected Drawable _down;
		protected Drawable _up;
		protected Drawable _icon;
		protected Drawable _dis = null;
		/// <summary>
		/// Set by HandleDown once the press is accepted. Draw only counts press time while it is
		/// true.
		/// </summary>
		protected bool _downEventHandled;
		protected Text _label;
		protected volatile bool _pressed;
		protected volatile bool _pressedLong;
		protected volatile int _pressedTime;
		protected bool _enableLongPress = false;
		protected volatile Alignment _verticalAlignment = Alignment.Center;
		protected volatile Alignment _horizontalAlignment = Alignment.Center;
		#endregion
		
		#region Properties
		public Orientation DisplayOrientation
		{
			get
			{
				return _displayOrientation;
			}
			set
			{
				_displayOrientation = value;
				Layout();
			}
		}

		public Alignment HorizontalAlignment
		{
			get
			{
				return _horizontalAlignment;
			}
			set
			{
				_horizontalAlignment = value;
				Layout();
			}
		}

		public virtual bool EnableLongPress
		{
			get
			{
				return _enableLongPress;
			}
			set
			{
				_enableLongPress = value;
			}
		}

		public Drawable Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				if (_icon != null)
				{
					// The old icon leaves the child list before the new one is added, so the
					// button never holds both.
					Remove(_icon);
				}
				_icon = value;
				if (value != null)
				{
					Add<Drawable>(0, 0, _icon);
				}
				Layout();
			}
		}

		public bool IsPressed
		{
			get
			{
				return _pressed;
			}
			set
			{
				_pressed = value;
				UpdateImageVisibility();

				// An icon that is itself a Toggle mirrors the button's pressed state.
				if (_icon != null && _icon is Toggle)
				{
					(_icon as Toggle).IsPressed = value;
				}
			}
		}

		public virtual string Label
		{
			get
			{
				if (_label != null)
				{
					return _label.Value;
				}
				return string.Empty;
			}
			set
			{
				if (_label != null)
				{
					_label.Value = value;
				}
			
				Layout();
			}
		}

		public Text TextControl
		{
			get
			{
				return _label;
			}
		}

		public Alignment VerticalAlignment
		{
			get
			{
				return _verticalAlignment;
			}
			set
			{
				_verticalAlignment = value;
				Layout();
			}
		}
		#endregion
		
		#region Protected Methods
		protected void FireClickedEvent(int x, int y)
		{
			// Fires only Clicked. Unlike FireReleasedEvent, it leaves the pressed state alone and
			// fires no Released, but a long press still suppresses the click.
			bool isClick = !_pressedLong && Contains(x + X, y + Y);
			_pressedLong = false;
			
			if (isClick && Clicked != null)
			{
				Clicked(this);
			}
		}

		protected virtual void FirePressedEvent(int x, int y)
		{
			_pressedTime = 0;
			
			if (Pressed != null)
			{
				Pressed(this);
			}
			
			// Applies the hit test at once, so the down drawable shows on the first frame of the
			// press.
			HandleMove(x, y);
		}

		protected void FireReleasedEvent(int x, int y)
		{
			// Read before _pressedLong is reset, so a press that already fired LongPressed gives
			// no Clicked. Handler coordinates are relative to the button while Contains tests the
			// parent's space, hence the X and Y offset: a button at X 100 touched at x 10 tests
			// 110.
			bool isClick = !_pressedLong && Contains(x + X, y + Y);
			_pressedLong = false;
			IsPressed = false;
			_downEventHandled = false;
			
			if (Released != null)
			{
				Released(this);
			}
			
			if (isClick && Clicked != null)
			{
				Clicked(this);
			}
		}

		protected virtual void Layout()
		{
			// Sums the content along the layout axis with one Padding after each part, and takes
			// the largest size across the axis, with Margin as a floor. Example, horizontal with
			// Margin 4, Padding 6, a 20-wide icon and a 60-wide label: 4 + 26 + 66 = 96; removing
			// the last Padding and adding a Margin gives 94 = 4 + 20 + 6 + 60 + 4. That width
			// adjustment runs in both orientations, while height keeps its trailing Padding.
			int totalWidth = Margin;
			int totalHeight = Margin;
			
			if (_icon != null)
			{
				switch (DisplayOrientation)
				{
				case Orientation.Horizontal:
					// total width of image, padding and label
					totalWidth += _icon.Width + Padding;
					// max height of image or label
					totalHeight = Math.Max(_icon.Height, totalHeight);
					break;
				
				case Orientation.Vertical:
					// total height of image, padding and label
					totalHeight += _icon.Height + Padding;
					// max width of image or label
					totalWidth = Math.Max(_icon.Width, totalWidth);
					break;
				}
			}
			
			if (_label != null)
			{
				if (!string.IsNullOrEmpty(_label.Value))
				{
					switch (DisplayOrientation)
					{
					case Orientation.Horizontal:
						// total width of label, padding and label
						totalWidth += _label.Width + Padding;
						// max height of label or label
						totalHeight = Math.Max(_label.Height, totalHeight);
						break;
					
					case Orientation.Vertical:
						// total height of label, padding and label
						totalHeight += _label.Height + Padding;
						// max width of label or label
						totalWidth = Math.Max(_label.Width, totalWidth);
						break;
					}
				}
			}
			
			// because we're adding an extra padding
			totalWidth -= Padding;
			// because we're adding an extra margin
			totalWidth += Margin;
			
			// use the larger size, since down board is typically image bigger
			if (_up != null)
			{
				// An up drawable larger than the content sets the size. The down drawable is used
				// only when there is no up drawable.
				Width = Math.Max(_up.Width, totalWidth);
				Height = Math.Max(_up.Height, totalHeight);
			}
			else if (_down != null)
			{
				Width = Math.Max(_down.Width, totalWidth);
				Height = Math.Max(_down.Height, totalHeight);
			}
			else
			{
				Width = totalWidth;
				Height = totalHeight;
			}
			
			int xx;
			switch (DisplayOrientation)
			{
			case Orientation.Horizontal:
				//Y
				switch (VerticalAlignment)
				{
				case Alignment.Near:
					if (_icon != null)
					{
						_icon.Y = Padding;
					}
					if (_label != null)
					{
						_label.Y = Padding;
					}
					break;
				
				case Alignment.Center:
					if (_icon != null)
					{
						_icon.Y = (Height - _icon.Height) / 2;
					}
					if (_label != null && !string.IsNullOrEmpty(_label.Value))
					{
						_label.Y = (Height - _label.Height) / 2;
					}
					break;
				
				case Alignment.Far:
					if (_icon != null)
					{
						_icon.Y = Height - _icon.Height - Padding;
					}
					if (_label != null)
					{
						_label.Y = Height - _label.Height - Padding;
					}
					break;
				}
				
				// X
				xx = 0;
				switch (HorizontalAlignment)
				{
				case Alignment.Near:
					xx = Margin;
					break;
				
				case Alignment.Center:
					// Centers the content without its two margins. With Width 120 and totalWidth
					// 94, the content is 86 wide and starts at (120 - 86) / 2 = 17.
					xx = (Width - (totalWidth - Margin * 2)) / 2;
					break;
				
				case Alignment.Far:
					// Puts the content's right edge one Margin from the border: 120 - 94 + 4 = 30,
					// so the content ends at 30 + 86 = 116.
					xx = Width - totalWidth + Margin;
					break;
				}
				if (_icon != null)
				{
					// add start position, and then expand by width + padding
					_icon.X = xx;
					xx += _icon.Width + Padding;
				}
				if (_label != null && !string.IsNullOrEmpty(_label.Value))
				{
					_label.X = xx;
				}
				break;
			
			case Orientation.Vertical:
				//X
				switch (HorizontalAlignment)
				{
				case Alignment.Near:
					if (_icon != null)
					{
						_icon.X = Padding;
					}
					if (_label != null)
					{
						_label.X = Padding;
					}
					break;
				
				case Alignment.Center:
					if (_icon != null)
					{
						_icon.X = (Width - _icon.Width) / 2;
					}
					if (_label != null)
					{
						_label.X = (Width - _label.Width) / 2;
					}
					break;
				
				case Alignment.Far:
					if (_icon != null)
					{
						_icon.X = Width - _icon.Width - Padding;
					}
					if (_label != null)
					{
						_label.X = Width - _label.Width - Padding;
					}
					break;
				}
				
				// Y
				int yy = 0;
				
				switch (VerticalAlignment)
				{
				case Alignment.Near:
					yy = Margin;
					break;
				
				case Alignment.Center:
					yy = (Height - totalHeight) / 2;
					break;
				
				case Alignment.Far:
					yy = Height - totalHeight;
					break;
				}
				
				if (_icon != null)
				{
					// add start position, and then expand by height + padding
					_icon.Y = yy;
					yy += _icon.Height + Padding;
				}
				if (_label != null)
				{
					_label.Y = yy;
					// Stretches the label down to the bottom edge of the button.
					_label.Height = Height - yy;
				}
				break;
			}
		}

		/// <summary>
		/// Only the up and down drawables switch; the disabled drawable is left as it is.
		/// </summary>
		protected virtual void UpdateImageVisibility()
		{
			if (_up != null)
			{
				_up.Visible = !_pressed;
			}
			if (_down != null)
			{
				_down.Visible = _pressed;
			}
		}
		#endregion
		
		#region Public Methods
		public override bool Draw(int deltaMs)
		{
			// Runs every frame, so a change to the pressed flag made elsewhere shows without
			// another call.
			UpdateImageVisibility();
			
			bool result = base.Draw(deltaMs);

			if (_pressed && _downEventHandled)
			{
				_pressedTime += deltaMs;
			}
			else
			{
				_pressedTime = 0;
			}
			
			// At 16 ms per frame, the default 600 ms threshold is reached on frame 38 (608 ms).
			// _pressedLong limits LongPressed to one event per press, until a release resets it.
			if (_enableLongPress && !_pressedLong && _pressedTime >= 
				LongPressTimeMs)
			{
				_pressedLong = true;
				
				if (LongPressed != null)
				{
					LongPressed(this);
				}
			}
			
			return _pressed || result;
		}

		public override bool HandleDown(int x, int y)
		{
			// With CanHandleEvents false, no event fires and the press is not taken.
			if (CanHandleEvents)
			{
				FirePressedEvent(x, y);
				_downEventHandled = true;
			}
			
			return CanHandleEvents;
		}

		public override void HandleMove(int x, int y)
		{
			// Does not call the base handler; it only hit-tests. Sliding off the button therefore
			// restores the up look, and sliding back shows the down look again.
			IsPressed = Contains(x + X, y + Y);
		}

		public override bool HandleUp(int x, int y)
		{
			if (CanHandleEvents)
			{
				FireReleasedEvent(x, y);
			}
			
			return CanHandleEvents;
		}

		public void SetLabelColor(Color color)
		{
			if (_label != null)
			{
				_label.Tint = color;
			}
		}

		public virtual void SetUpDownDrawables(Drawable u, Drawable d)
		{
			// The old drawables leave the child list first. The new ones are inserted at child
			// positions 0 and 1, with down at 0 when there is no up drawable.
			Remove(_up);
			Remove(_down);
			if (u != null)
			{
				Insert(0, 0, _up = u, 0);
				if (d != null)
				{
					Insert(0, 0, _down = d, 1);
				}
			}
			else if (d != null)
			{
				Insert(0, 0, _down = d, 0);
			}
			if (_down != null)
			{
				_down.Visible = false;
			}
			
			Layout();
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
