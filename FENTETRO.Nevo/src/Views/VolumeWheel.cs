/*
 * Turns vertical drags and presses on a wheel into UP, DOWN and NONE events on StateChanged while
 * stepping through a strip of frames. Each drag of more than 20 pixels steps one frame and sends
 * the drag direction. A press in the top or bottom quarter sends that direction once it has been
 * held for 500 ms; a shorter press sends it on release. Draw advances the hold and swipe timers
 * that the touch handlers start and reset, and it returns the wheel to the centre frame after a
 * swipe.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Helpers;

namespace FENTETRO.Nevo.Views
{
    public class VolumeWheel : Drawable
    {
        private const int AdditionalTime = 150;
        private const int InitDownTime = 500;
        private const int TickDistance = 20;

        protected int _anchor;
        protected Texture _center;
        protected Texture _up;
        protected Texture _down;
        protected Direction _dir;
        protected Direction _dirInit;

        protected volatile int _downTime = -1;
        protected bool _sentIR;
        private int _aniIndex;
        private Texture[] _animations;
        private int _centerIndex;
        private Texture _curTexture;
        private bool _swipe;
        private volatile int _startTime = -1;

        public VolumeWheel(Texture center, Texture[] downs, Texture[] ups)
        {
            if (downs == null)
            {
                throw new ArgumentNullException("down");
            }

            if (center == null)
            {
                throw new ArgumentNullException("center");
            }

            if (ups == null)
            {
                throw new ArgumentNullException("up");
            }
            _center = center;
            _curTexture = center;
            // Frames run ups, then center, then downs, so lower indices are the up end. With 2 ups
            // and 3 downs the array has 6 entries: center is at index 2, index 0 is ups[0] and
            // index 5 is downs[2].
            _animations = new Texture[downs.Length + ups.Length + 1];
            int ai = 0;
            for (int i = 0; i < ups.Length; i ++)
            {
                _animations[ai++] = ups[i];
            }
            _aniIndex = _centerIndex = ai;
            _animations[ai++] = center;
            for  (int i = 0; i < downs.Length; i++)
            {
                _animations[ai++] = downs[i];
            }
        }

        private int AnimationIndex
        {
            set
            {
                if (value >= 0 && value < _animations.Length)
                {
                    if (_aniIndex != value)
                    {
                        AudioHelper.AudioClick();
                    }
                    _aniIndex = value;
                    _curTexture = _animations[_aniIndex];
                }
            } 
        }

        public override int Height
        {
            get
            {
                return _center.Height;
            }
        }

        private bool IsEndOfIndex
        {
            get
            {
                return _aniIndex == 0 || _aniIndex == _animations.Length - 1;
            }
        }

        protected Direction State
        {
            get
            {
                return _dir;
            }
            set
            {
                // Events fire only on a real change and only when someone is subscribed. A direct
                // switch between UP and DOWN sends NONE first, and any event sent sets _sentIR so
                // the hold and release paths don't send again.
                if (StateChanged != null && _dir != value)
                {
                    if (_dir != Direction.NONE && value != Direction.NONE)
                    {
                        StateChanged(this, Direction.NONE);
                    }
                    StateChanged(this, value);
                    _sentIR = true;
                }
                _dir = value;
            }
        }

        public event DirectionDelegate StateChanged;

        public override int Width
        {
            get
            {
                return _center.Width;
            }
        }

        public override bool Draw(int deltaMs)
        {
            if (_downTime >= 0)
            {
                _downTime += deltaMs;
                if (_downTime >= InitDownTime && !_sentIR)
                {
                    // After 500 ms with nothing sent, a press in the bottom quarter sends DOWN and
                    // one in the top quarter sends UP; for a height of 200 that is y of 150 or
                    // more, or y below 50. The timer stops either way.
                    if (_anchor >= (Height * 3 / 4))
                    {
                        State = Direction.DOWN;
                    }
                    else if (_anchor < Height /4)
                    {
                        State = Direction.UP;
                    }
                    _downTime = -1;
                }
            }

            if (_swipe && _startTime >= 0)
            {
                _startTime += deltaMs;
                if (_startTime >= InitDownTime)
                {
                    _swipe = false;
                    _startTime = -1;
                }
            }

            // After release _startTime keeps counting, and at 300 the wheel snaps back to centre.
            // HandleUp raises a 0 to 100, so a release right as a swipe starts shows the end frame
            // for about 200 ms.
            if (!_swipe && _startTime > 0)
            {
                _startTime += deltaMs;
            }

            if (!_swipe && _startTime >= 300)
            {
                _swipe = false;
                _startTime = -1;
                AnimationIndex = _centerIndex;
            }
            _curTexture.Draw();
            return false;
        }

        public override bool HandleDown(int x, int y)
        {
            _anchor = y;
            State = Direction.NONE;
            _sentIR = false;
            _downTime = 0;
            _startTime = 0;
            _swipe = false;
            // A press in the bottom or top quarter jumps straight to that end frame and remembers
            // the direction for the hold or release; a press in the middle leaves both the frame
            // and _dirInit unchanged.
            if (y >= (Height * 3 / 4))
            {
                AnimationIndex = _animations.Length - 1;
                _dirInit = Direction.DOWN;
            }
            else if (y <= Height / 4)
            {
                AnimationIndex = 0;
                _dirInit = Direction.UP;
            }
            return true;
        }

        public override void HandleMove(int x, int y)
        {
            // A positive delt means the finger moved up. Past 20 pixels, one frame is stepped
            // toward that end (clamped), the hold timer is cancelled and the anchor moves to y.
            // From an anchor of 100, a drag down steps at y 121 and again at y 142.
            int delt = _anchor - y;
            int ani = _aniIndex;
            if (delt < -TickDistance)
            {
                _downTime = -1;
                _swipe = true;
                State = Direction.DOWN;
                ani ++;
                if (ani >= _animations.Length)
                {
                    ani = _animations.Length - 1;
                }
                AnimationIndex = ani;
                _anchor = y;
            }
            else if (delt > TickDistance)
            {
                _downTime = -1;
                _swipe = true;
                State = Direction.UP;
                ani --;
                if (ani < 0)
                {
                    ani = 0;
                }
                AnimationIndex = ani;
                _anchor = y;
            }
        }

        public override bool HandleUp(int x, int y)
        {
            // A release within 500 ms of a swipe snaps to the end frame for the swipe's direction.
            // Any other release recentres and, if no event has been sent yet, sends the direction
            // chosen at press time.
            if (_swipe && _startTime >= 0 && _startTime <= InitDownTime)
            {
                if (_startTime == 0)
                {
                    _startTime = 100;
                }
                if (State == Direction.DOWN)
                {
                    AnimationIndex = _animations.Length - 1;
                }
                else if (State == Direction.UP)
                {
                    AnimationIndex = 0;
                }
            }
            else
            {
                AnimationIndex = _centerIndex;
                if (!_sentIR)
                {
                    State = _dirInit;
                }
            }
            _swipe = false;
            _anchor = -1;
            _downTime = -1;
            // Every release ends with NONE, so a tap that sent a direction just above is followed
            // at once by NONE.
            State = Direction.NONE;
            _sentIR = false;
            _dirInit = Direction.NONE;
            return true;
        }
    }
}
