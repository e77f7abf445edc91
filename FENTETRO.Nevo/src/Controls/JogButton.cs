/*
 * Implements a touch joystick drawn as a background with a knob, reporting directions through
 * DirectionPressed. A zero-height box makes it a two-way slider with left and right hit zones;
 * otherwise it is a four-way pad with up, down, left and right zones at the background edges.
 * Pressing a zone snaps the knob toward it, and dragging the knob moves it and picks a direction
 * once the drag reaches a quarter of the size. Releasing recentres the knob, sends Ok for a plain
 * tap on the knob, then resets to None. Position and size are those of the background.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls {

	public class JogButton : Drawable {

		public event DirectionDelegate DirectionPressed;

		protected Point _anchor = Point.Empty;
		protected Drawable _background;
		protected Rectangle _box = Rectangle.Empty;
		protected Direction _dir;
		protected Direction _dirButtonStart;
		/// <summary>
		/// Hit zones are ordered from _dirButtonStart: the zone at index i maps to that start plus
		/// i, so Up, Down, Left and Right must be consecutive in the enum.
		/// </summary>
		protected Rectangle[] _directionButttons;
		protected Rectangle[] _directionJogWheelButttons;
		protected int _jogButttonOffset = 10;
		/// <summary>
		/// Set once a direction has been reported or the knob has been dragged more than
		/// JogButtonNavOffset pixels, so that release does not also send Ok.
		/// </summary>
		protected bool _IRSent;
		protected Drawable _knobDn;
		protected Drawable _knobUp;
		private bool _selected;
		private const int DirectionButtonSize = 40;
		private const int JogButtonNavOffset = 10;
		private const int JogButtonSliderOffset = -70;
        private readonly Size SizeSliderDirection = new System.Drawing.Size(100, 60);
		private const int JogWheelDirectionSize = 50;
		private const int ThresholdInterval = 450;
		private const int TotalDirections = 4;
		private const int TotalDirectionsSlider = 2;

		public JogButton( Drawable bg, Drawable knobUp, Drawable knobDn, Rectangle b) {
			this._background = bg;
			this._knobUp = knobUp;
			this._knobDn = knobDn;
			this._box = b;
			// Width and Height come from the background, so the knob starts centred in it.
			this._knobDn.X = this._knobUp.X = ( this.Width - this._knobUp.Width) / 2;
			this._knobDn.Y = this._knobUp.Y = ( this.Height - this._knobUp.Height) / 2;
			// A zero-height box selects slider mode: two 100x60 zones at the left and right edges,
			// vertically centred, mapping to Left and Right, with the knob centred in the box
			// instead. Otherwise four 40x40 zones are centred on the top, bottom, left and right
			// edges in that order.
			if (b.Height == 0) {
				this._directionButttons = new Rectangle[] { new Rectangle(0, ( bg.Height - this.SizeSliderDirection.Height) / 2, this.SizeSliderDirection.Width, this.SizeSliderDirection.Height), new Rectangle(( bg.Width - this.SizeSliderDirection.Width), ( bg.Height - this.SizeSliderDirection.Height) / 2, this.SizeSliderDirection.Width, this.SizeSliderDirection.Height) };
				this._dirButtonStart = Direction.Left;
				// The negative offset makes MoveJobButton stop the knob 70 px inside each end
				// instead of pushing it past the edge.
				this._jogButttonOffset = JogButtonSliderOffset;
				this._knobDn.X = this._knobUp.X = ( this._box.Width - this._knobUp.Width) / 2 + this._box.X;
				this._knobDn.Y = this._knobUp.Y = ( this._box.Height - this._knobUp.Height) / 2 + this._box.Y;
			} else {
				this._directionButttons = new Rectangle[] { new Rectangle(( bg.Width - DirectionButtonSize) / 2, 0, DirectionButtonSize, DirectionButtonSize), new Rectangle(( bg.Width - DirectionButtonSize) / 2, ( bg.Height - DirectionButtonSize), DirectionButtonSize, DirectionButtonSize), new Rectangle(0, ( bg.Height - DirectionButtonSize) / 2, DirectionButtonSize, DirectionButtonSize), new Rectangle(( bg.Width - DirectionButtonSize), ( bg.Height - DirectionButtonSize) / 2, DirectionButtonSize, DirectionButtonSize) };
				this._dirButtonStart = Direction.Up;
			}
		}

		/// <summary>
		/// Size is always the background's; assigned values are ignored.
		/// </summary>
		public override int Height {
			get {
				return this._background.Height;
			}
			set {
			}
		}

		public Direction State {
			get {
				return this._dir;
			}
			protected set {
				// The event fires only when the direction changes and a handler is attached; the
				// new value is stored either way.
				if (( this.DirectionPressed != null) && ( this._dir != value)) {
					this._IRSent = true;
					this.DirectionPressed(this, value);
				}
				this._dir = value;
			}
		}

		public override int Width {
			get {
				return this._background.Width;
			}
			set {
			}
		}

		/// <summary>
		/// Position is read from and written to the background.
		/// </summary>
		public override int X {
			get {
				return this._background.X;
			}
			set {
				this._background.X = value;
			}
		}

		public override int Y {
			get {
				return this._background.Y;
			}
			set {
				this._background.Y = value;
			}
		}

		private bool HandleDirectionArea( int x, int y) {
			bool flag = false;
			Direction direction = Direction.None;
			int num = (int) this._dirButtonStart;
			// A press on the knob tests only the jog-wheel zones, when that array is set; a press
			// elsewhere tests the edge zones. The first zone containing the point wins.
			if ((this._knobUp.Contains(x, y) && ( this._directionJogWheelButttons != null))) {
				for ( int i = 0; i < this._directionJogWheelButttons.Length; i++) {
					if (this._directionJogWheelButttons[i].Contains(x, y)) {
						num += i;
						direction = ( Direction) num;
						break;
					}
				}
			} else if (!this._knobUp.Contains(x, y)) {
				for ( int j = 0; j < this._directionButttons.Length; j++) {
					if (this._directionButttons[j].Contains(x, y)) {
						num += j;
						direction = ( Direction) num;
						break;
					}
				}
			}
			// A hit moves the knob toward that zone and reports the direction.
			if (direction != Direction.None) {
				flag = true;
				this.MoveJobButton(direction);
			}
			return flag;
		}

		public override bool Draw( int deltaMs) {
			bool flag = this._background.Draw(deltaMs);
			this._background.Draw(deltaMs);
			// The pressed knob image is drawn while selected, at its own offset position; the
			// results of the draws are OR-ed together.
			Drawable drawable = this._selected ? this._knobDn : this._knobUp;
			return (flag | drawable.Draw(deltaMs, drawable.X, drawable.Y));
		}

		/// <summary>
		/// Returns true whenever events are enabled, even if the press hit nothing. A zone hit
		/// reports immediately; a press on the knob instead records the anchor that enables
		/// dragging in HandleMove.
		/// </summary>
		public override bool HandleDown( int x, int y) {
			if (!base.CanHandleEvents) {
				return false;
			}
			this._IRSent = false;
			this._anchor = Point.Empty;
			this._selected = this.HandleDirectionArea(x, y);
			if (!this._selected) {
				this._selected = this._knobUp.Contains(x, y);
				if (this._selected) {
					this._anchor.X = x;
					this._anchor.Y = y;
				}
			}
			return true;
		}

		public override void HandleMove( int x, int y) {
			base.HandleMove(x, y);
			if (this._anchor != Point.Empty) {
				int num = x - this._anchor.X;
				int num2 = y - this._anchor.Y;
				int num3 = System.Math.Abs(num);
				int num4 = System.Math.Abs(num2);
				Direction direction = Direction.None;
				if (((num3 > JogButtonNavOffset) || ( num4 > JogButtonNavOffset))) {
					this._IRSent = true;
				}
				// Horizontal movement wins when it is larger, and in slider mode any horizontal
				// change does. E.g. with Width 200 and a 60-wide knob at X 70, dx = 55 gives knob
				// X 125 (under the 140 clamp) and, since 55 >= 50, Right.
				if (((num3 > num4) || (( this._box.Height == 0) && ( num3 != 0)))) {
					if (num3 < ( this.Width / 2)) {
						this._knobDn.X = this._knobUp.X + num;
						this._knobDn.Y = this._knobUp.Y;
						if (num > 0) {
							this._knobDn.X = System.Math.Min(this._knobDn.X, ( this.Width - this._knobUp.Width));
						} else if (num < 0) {
							this._knobDn.X = System.Math.Max(this._knobDn.X, 0);
						}
						// Below a quarter of the width the direction stays None, so dragging back
						// toward the centre clears a reported direction.
						if (num3 >= ( this.Width / 4)) {
							direction = (num < 0) ? Direction.Left : Direction.Right;
						}
					} else {
						direction = this._dir;
					}
				} else if (num4 < ( this.Height / 2) && ( num4 != 0)) {
					this._knobDn.X = this._knobUp.X;
					this._knobDn.Y = this._knobUp.Y + num2;
					if (num2 > 0) {
						this._knobDn.Y = System.Math.Min(this._knobDn.Y, ( this.Height - this._knobUp.Height));
					} else if (num2 < 0) {
						this._knobDn.Y = System.Math.Max(this._knobDn.Y, 0);
					}
					if (num4 >= ( this.Height / 4)) {
						direction = (num2 < 0) ? Direction.Up : Direction.Down;
					}
				} else {
					direction = this._dir;
				}
				this.State = direction;
			}
		}

		public override bool HandleUp( int x, int y) {
			this._knobDn.X = this._knobUp.X;
			this._knobDn.Y = this._knobUp.Y;
			this._anchor = Point.Empty;
			// A tap is a press that reported no direction and never dragged beyond the threshold;
			// it sends Ok just before the reset, so handlers see Ok then None.
			if (((this._selected && ( this._dir == Direction.None)) && !this._IRSent)) {
				this.State = Direction.Ok;
			}
			this._selected = false;
			this._IRSent = false;
			// Resetting to None sends a release notification if a direction was active.
			this.State = Direction.None;
			return base.HandleUp(x, y);
		}

		/// <summary>
		/// Moves the pressed knob to the zone's side and reports the direction. On the pad the knob
		/// goes 10 px past the edge (Up puts Y at -10); in the slider it stops 70 px inside. Other
		/// directions change nothing.
		/// </summary>
		public void MoveJobButton( Direction direction) {
			switch (direction) {
			case Direction.Up :
				this._knobDn.X = this._knobUp.X;
				this._knobDn.Y = -this._jogButttonOffset;
				break;

			case Direction.Down :
				this._knobDn.X = this._knobUp.X;
				this._knobDn.Y = ( this.Height - this._knobUp.Height) + this._jogButttonOffset;
				break;

			case Direction.Left :
				this._knobDn.X = 0 - this._jogButttonOffset;
				this._knobDn.Y = this._knobUp.Y;
				break;

			case Direction.Right :
				this._knobDn.X = ( this.Width - this._knobUp.Width) + this._jogButttonOffset;
				this._knobDn.Y = this._knobUp.Y;
				break;

			default :
				return;
			}
			this.State = direction;
		}
	}
}
