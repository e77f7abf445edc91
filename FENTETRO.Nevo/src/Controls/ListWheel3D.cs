/*
 * Arranges child items on an ellipse that reads as a rotating 3D wheel. Each item is scaled
 * between 0.5 and 1.0 by its angle, and at rest the selected item sits at bottom centre at full
 * size. Pointer handlers feed Draw through shared fields. HandleDown records the touched item and
 * arms the long-press countdown. HandleMove either turns drag distance into _arcOffset or, after a
 * long press, moves the touched item itself, and HandleUp commits the selection. Each Draw
 * advances the countdown, eases _arcOffset toward zero, then places and draws every item.
 */
namespace FENTETRO.Nevo.Controls
{
	using System;
	using System.Drawing;
	using com.fentetro.nevo.render;

	public class ListWheel3D : Panel
	{
		/// <summary>
		/// Easing speed in milliseconds per full 2π turn; AnimateList and HandleMove use the same
		/// 800 as a literal.
		/// </summary>
		private const int AnimationSpeed = 800;
		/// <summary>
		/// Once less than this many radians (about 0.196) of offset remain, AnimateList snaps the
		/// wheel straight to rest.
		/// </summary>
		private const double ArcThreshold = 0.19634954084936207;
		public Size ItemSize = new Size(100, 100);
		private const double MinScale = 0.5;
		/// <summary>
		/// Rotation in radians added to every item's angle; a tap sets it within ±π, and
		/// AnimateList eases it to zero whenever no drag is under way.
		/// </summary>
		private double _arcOffset;
		/// <summary>
		/// Press point, used for the 10-pixel drag threshold and the long-press hit test; it is set
		/// to Point.Empty once a drag starts, so the threshold check runs once per press.
		/// </summary>
		private Point _begin = Point.Empty;
		private int _holdTime;
		private bool _isLongPressed;
		private bool _isPressed;
		private bool _moving;
		private volatile int _pressedTime;
		private int _selectedIndex = -1;
		/// <summary>
		/// Last pointer position seen during a drag; each HandleMove turns the distance from it
		/// into rotation.
		/// </summary>
		private Point _start = Point.Empty;
		/// <summary>
		/// Item under the press point, or -1; while dragging, Draw overwrites it with the
		/// front-most item.
		/// </summary>
		private int _touchedIndex = -1;

		public ListWheel3D(int width, int height) : base(width, height)
		{
		}

		public int SelectedIndex
		{
			get
			{
				return this._selectedIndex;
			}

			// Setting this fires no event and starts no rotation; the next Draw just lays items
			// out around the new index.
			set
			{
				this._selectedIndex = value;
			}
		}

		/// <summary>
		/// _holdTime counts down from the long-press time. Once it reaches zero or below the long press
		/// fires once and the countdown resets to 0, which stops it. Zero means idle.
		/// </summary>
		private void DetectIsLongPressed(int deltaMs)
		{
			if (this._controls.Count > 0)
			{
				if (this._holdTime < 0)
				{
					this._holdTime = 0;
					// The long press counts only if the original press point is still inside the
					// touched item.
					if (((this._touchedIndex > -1) && (this._touchedIndex < this._controls.Count)) && this._controls[this._touchedIndex].Contains(this._begin.X, this._begin.Y))
					{
						this._selectedIndex = this._touchedIndex;
						this.FireIndexSelected();
						// This flag makes Draw stop repositioning items and makes HandleMove drag
						// the touched item instead of rotating.
						this._isLongPressed = true;
						IntDelegate indexDragged = this.IndexDragged;
						if (indexDragged != null)
						{
							indexDragged(this._selectedIndex);
						}
					}
				}
				else if (this._holdTime != 0)
				{
					this._holdTime -= deltaMs;
					// Landing exactly on zero would read as idle, so the count moves to -1 and
					// fires on the next frame.
					if (this._holdTime == 0)
					{
						this._holdTime = -1;
					}
				}
			}
		}

		/// <summary>
		/// Commits _touchedIndex as the selection. After a tap, the wheel turns the shorter way by
		/// the index distance: with 8 items, selected 1 and touched 7, 2π·6/8 = 1.5π wraps to
		/// -0.5π, which AnimateList then eases away. After a drag the offset is dropped to zero, so
		/// the wheel snaps with the chosen item in front.
		/// </summary>
		private void SelectItem()
		{
			if ((this._controls.Count > 0) && (this._touchedIndex != -1) && (this._touchedIndex != this._selectedIndex))
			{
				if (!this._moving)
				{
					this._arcOffset = (6.2831853071795862 * (this._touchedIndex - this._selectedIndex)) / this._controls.Count;
					if (this._arcOffset > 3.1415926535897931)
					{
						this._arcOffset -= 6.2831853071795862;
					}
					if (this._arcOffset < -3.1415926535897931)
					{
						this._arcOffset += 6.2831853071795862;
					}
				}
				else
				{
					this._arcOffset = 0.0;
					this._moving = false;
				}
				this._selectedIndex = this._touchedIndex;
				this.FireIndexSelected();
			}
		}

		/// <summary>
		/// Eases _arcOffset toward zero at 2π per 800 ms and clamps so it never overshoots; at
		/// deltaMs = 16 that is about 0.126 radians a frame. Returns false only on the frame the
		/// remainder is snapped away, otherwise true, also at rest or while dragging.
		/// </summary>
		protected bool AnimateList(int deltaMs)
		{
			if (!this._moving && (this._arcOffset != 0.0))
			{
				if (Math.Abs(this._arcOffset) < ArcThreshold)
				{
					this._arcOffset = 0.0;
					return false;
				}
				if (this._arcOffset > 0.0)
				{
					this._arcOffset -= (6.2831853071795862 * deltaMs) / 800.0;
					if (this._arcOffset < 0.0)
					{
						this._arcOffset = 0.0;
					}
				}
				else if (this._arcOffset < 0.0)
				{
					this._arcOffset += (6.2831853071795862 * deltaMs) / 800.0;
					if (this._arcOffset > 0.0)
					{
						this._arcOffset = 0.0;
					}
				}
			}
			return true;
		}

		protected void FireIndexSelected()
		{
			IntDelegate indexSelected = this.IndexSelected;
			// Only an index inside the current item list is reported, so the -1 left by Clear
			// never reaches listeners.
			if ((indexSelected != null) && ((this._selectedIndex >= 0) && (this._selectedIndex < this._controls.Count)))
			{
				indexSelected(this._selectedIndex);
			}
		}

		public override void Clear()
		{
			base.Clear();
			this._selectedIndex = -1;
		}

		public override bool Draw(int deltaMs)
		{
			this.DetectIsLongPressed(deltaMs);
			bool animating = this.AnimateList(deltaMs);
			if (this._isPressed)
			{
				this._pressedTime += deltaMs;
			}
			else
			{
				this._pressedTime = 0;
			}
			if (this._controls.Count > 0)
			{
				// Items are visited starting just after the selected one, so the selected item
				// comes last at angle step·Count = 2π, where cos is 1 and the scale is 1.0.
				double step = 6.2831853071795862 / this._controls.Count;
				double maxScale = 0.0;
				int index = this._selectedIndex + 1;
				for (int i = 0; i < this._controls.Count; i++, index++)
				{
					DeviceItem item = this._controls[index % this._controls.Count] as DeviceItem;
					if (!this._isLongPressed)
					{
						// Example: 4 items, offset 0, i = 1 gives π/2 + π/2 = π, which puts that
						// item at top centre at scale 0.5.
						double angle = (step * i) + this._arcOffset + step;
						double scale = item.Scale = (((Math.Cos(angle) * MinScale) + MinScale) / 2.0) + 0.5;
						// While dragging, the largest-scale item so far becomes _touchedIndex, so
						// a release selects whatever is in front.
						if (this._moving && (scale > maxScale))
						{
							this._touchedIndex = index % this._controls.Count;
							maxScale = scale;
						}
						// The radii subtract the item's own size, so it stays inside the panel at
						// every angle.
						int radiusX = (this.Width - item.Width) / 2;
						int radiusY = (this.Height - item.Height) / 2;
						item.X = ((int) (Math.Sin(angle) * radiusX)) + radiusX;
						item.Y = ((int) (Math.Cos(angle) * radiusY)) + radiusY;
						base.Draw(deltaMs, item);
					}
					else
					{
						// During a long press, positions are left alone so the dragged item
						// follows HandleMove.
						base.Draw(deltaMs, item);
					}
				}
			}
			return animating;
		}

		/// <summary>
		/// Starts a fresh press and takes the first item containing the point, or -1; it always
		/// returns true, claiming the press.
		/// </summary>
		public override bool HandleDown(int x, int y)
		{
			this._holdTime = Drawable.LongPressTimeMs;
			this._isPressed = true;
			this._pressedTime = 0;
			this._isLongPressed = false;
			this._touchedIndex = -1;
			this._begin = this._start = new Point(x, y);
			for (int i = 0; i < this._controls.Count; i++)
			{
				if (this._controls[i].Contains(x, y))
				{
					this._touchedIndex = i;
					break;
				}
			}
			return true;
		}

		public override void HandleMove(int x, int y)
		{
			if (this._controls.Count > 0)
			{
				if (!this._isLongPressed)
				{
					int num = x - this._start.X;
					int num2 = y - this._start.Y;
					int num3 = 1;
					if (this._begin != Point.Empty)
					{
						// A drag begins after 10 pixels in either axis from the press point.
						if ((Math.Abs((int) (x - this._begin.X)) >= 10) || (Math.Abs((int) (y - this._begin.Y)) >= 10))
						{
							this._moving = true;
							this._begin = Point.Empty;
						}
					}
					if (this._moving)
					{
						if (this._controls.Count > 0)
						{
							// The dominant axis drives rotation at 800 pixels per full turn, so
							// 100 pixels gives about 0.785 radians. Horizontal drags in the upper
							// half and vertical drags in the right half flip the sign, so the
							// wheel follows the pointer round the ellipse.
							if (Math.Abs(num) >= Math.Abs(num2))
							{
								if (y <= (this.Height / 2))
								{
									num3 = -1;
								}
								this._arcOffset += (((num3 * num) * 3.1415926535897931) * 2.0) / 800.0;
							}
							else
							{
								if (x > (this.Width / 2))
								{
									num3 = -1;
								}
								this._arcOffset += (((num3 * num2) * 3.1415926535897931) * 2.0) / 800.0;
							}
						}
						this._start = new Point(x, y);
					}
				}
				else
				{
					// After a long press, the touched item is centred on the pointer.
					Drawable drawable = this._controls[this._touchedIndex];
					drawable.X = x - drawable.CenterX;
					drawable.Y = y - drawable.CenterY;
				}
			}
		}

		public override bool HandleUp(int x, int y)
		{
			this._holdTime = 0;
			this._pressedTime = 0;
			this._isLongPressed = this._isPressed = false;
			if (this._controls.Count > 0)
			{
				this.SelectItem();
				// _moving is cleared only after SelectItem, which needs it to tell a drag from a
				// tap; IndexDropped then fires on every release that has items.
				this._moving = false;
				IntDelegate indexDropped = this.IndexDropped;
				if (indexDropped != null)
				{
					indexDropped(this._selectedIndex);
				}
			}
			return true;
		}

		public event IntDelegate IndexDragged;
		public event IntDelegate IndexDropped;
		public event IntDelegate IndexSelected;
	}
}
