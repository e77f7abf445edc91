/*
 * A two-way rocker button built from three stacked, same-sized images, of which only the one for
 * the current direction is shown. A press in the top half sets the state to Up, and a press
 * anywhere lower sets it to Down. Releasing sets it back to None. Each change raises StateChanged
 * with the new direction. Draw applies the state to image visibility on every frame, so handlers
 * only need to react to the event.
 */
using com.fentetro.nevo.render;
using Android.Graphics;


namespace FENTETRO.Nevo.Controls
{
        public class Rocker : Panel
        {   
            private const int Margin = 15;
            private Text _label;
            private Direction _state;
            private Image _up;
            private Image _top;
            private Image _bottom;

            public event DirectionDelegate StateChanged;

            /// <summary>
            /// The label must not be null, since its Width is set before the null check below. The
            /// panel takes its size from the down texture.
            /// </summary>
            public Rocker(Texture down, Texture top, Texture bottom, Text label)
                : base((int)down.Width, (int)down.Height)
            {
                _up = new Image(down);
                _top = new Image(top);
                _bottom = new Image(bottom);
                _label = label;
                // The constructor allows 10 pixels of width for the label, while the Label setter
                // later allows Margin on both sides, which is 30.
                _label.Width = Width - 10;
                _label.Truncate = true;
                Add(0, 0, _up);
                Add(0, 0, _top);
                Add(0, 0, _bottom);
                if (_label != null)
                {
                    Add(CenterX - _label.CenterX, CenterY - _label.CenterY, _label);
                }
            }
         
            public string Label
            {
                get
                {
                    return _label.Value;
                }
                set
                {
                    _label.Width = Width - (Margin * 2);
                    _label.Value = value;
                    // Only X is centred again after the text changes, so the vertical position set
                    // in the constructor stays.
                    _label.X = CenterX - (_label.CenterX);
                }
            }

            public override bool Draw(int deltaMs)
            {
                // Visibility is set from _state on every draw, not inside the handlers, so exactly
                // one image shows per frame for the three listed states.
                switch (_state)
                {
                    case Direction.None:
                        _up.Visible = true;
                        _top.Visible = false;
                        _bottom.Visible = false;
                        break;
                    case Direction.Up:
                        _up.Visible = false;
                        _top.Visible = true;
                        _bottom.Visible = false;
                        break;
                    case Direction.Down:
                        _up.Visible = false;
                        _top.Visible = false;
                        _bottom.Visible = true;
                        break;
                   
                }
                return base.Draw(deltaMs);
            }

            public override bool HandleDown(int x, int y)
            {
              // With a height of 80, mid is 40: y = 39 gives Up and y = 40 gives Down.
              int mid = Height / 2;
              _state = (y < mid) ? Direction.Up : Direction.Down;
                if (StateChanged != null)
                {
                    StateChanged(this, _state);
                }
                // Returning true claims the press, and HandleUp does the same for the release.
                return true;
            }

            public override bool HandleUp(int x, int y)
            {
                _state = Direction.None;
                if (StateChanged != null)
                {
                    StateChanged(this, _state);
                }
                return true;
            }
        }

}
