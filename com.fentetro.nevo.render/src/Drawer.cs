using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// A panel that slides open and closed along one axis, dragged or tapped by its handle, or by
    /// Open and Close. Open bounds are the closed bounds moved by the slide distance (negative
    /// slides left or up). Setting X or Y places the drawer as the layout does, fully out: that
    /// place becomes the open bounds and the closed bounds are pulled back by the slide distance.
    /// UpdateBounds instead takes the current bounds as the closed ones.
    /// </summary>
    public class Drawer : Panel
    {
        /// <summary>
        /// Time of an Open or Close without a time, in milliseconds.
        /// </summary>
        public const int DefaultSlideTime = 300;

        /// <summary>
        /// Pixels a touch has to move before it counts as a drag rather than a tap.
        /// </summary>
        private const int DragThreshold = 10;

        /// <summary>
        /// Raised with the new state when the drawer opens or closes.
        /// </summary>
        public event Action<bool> StateChanged;

        /// <summary>
        /// Whether the user may open the drawer by its handle; code can always open it.
        /// </summary>
        protected bool _enableOpen = true;

        /// <summary>
        /// The part of the drawer that is touched to slide it; the first control of the drawer.
        /// </summary>
        protected Drawable _handle;

        protected bool _isOpen;

        /// <summary>
        /// Bounds while closed and while open.
        /// </summary>
        protected Rectangle _rectOff;
        protected Rectangle _rectOn;

        /// <summary>
        /// How far the drawer moves from closed to open, along its orientation.
        /// </summary>
        protected int _slideDistance;

        protected Orientation _orientation;

        private bool _touching;
        private bool _dragging;
        private int _touchStart;
        private int _boundsStart;

        /// <summary>
        /// A drawer whose closed state shows only its handle.
        /// </summary>
        public Drawer(int width, int height, Drawable handle, Orientation orientation)
            : this(width, height, handle, orientation,
                orientation == Orientation.Vertical ? height - (handle != null ? handle.Height : 0) : width - (handle != null ? handle.Width : 0))
        {
        }

        /// <summary>
        /// A drawer that moves slideDistance from closed to open.
        /// </summary>
        public Drawer(int width, int height, Drawable handle, Orientation orientation, int slideDistance)
            : base(width, height)
        {
            _orientation = orientation;
            _slideDistance = slideDistance;
            _handle = handle;
            if (_handle != null)
                Add(0, 0, _handle);
            _rectOn = new Rectangle(0, 0, width, height);
            _rectOff = Offset(_rectOn, -_slideDistance);
        }

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        public int SlideDistance
        {
            get { return _slideDistance; }
        }

        /// <summary>
        /// Places the drawer along X; see the class summary.
        /// </summary>
        public override int X
        {
            get { return base.X; }
            set
            {
                base.X = value;
                Place(_rectOn.Y, true);
            }
        }

        /// <summary>
        /// Places the drawer along Y; see the class summary.
        /// </summary>
        public override int Y
        {
            get { return base.Y; }
            set
            {
                base.Y = value;
                Place(_rectOn.X, false);
            }
        }

        private bool IsVertical
        {
            get { return _orientation == Orientation.Vertical; }
        }

        private Rectangle Offset(Rectangle r, int distance)
        {
            if (IsVertical)
                r.Y += distance;
            else
                r.X += distance;
            return r;
        }

        private int AxisOf(Rectangle r)
        {
            return IsVertical ? r.Y : r.X;
        }

        private void SetAxis(int value)
        {
            if (IsVertical)
                Bounds.Y = value;
            else
                Bounds.X = value;
        }

        /// <summary>
        /// Makes the current place the open bounds, keeping the other coordinate of the open
        /// bounds when it was not the one set.
        /// </summary>
        private void Place(int other, bool xSet)
        {
            var on = Bounds;
            // Setting the coordinate across the slide keeps where the drawer is along it.
            if (xSet == IsVertical)
            {
                if (IsVertical)
                    on.Y = other;
                else
                    on.X = other;
            }
            _rectOn = on;
            _rectOff = Offset(on, -_slideDistance);
        }

        /// <summary>
        /// Takes the current bounds as the closed bounds, for example after the drawer was resized or
        /// its slide distance changed.
        /// </summary>
        public void UpdateBounds()
        {
            _rectOff = Bounds;
            _rectOn = Offset(Bounds, _slideDistance);
        }

        public virtual void Open()
        {
            Open(DefaultSlideTime);
        }

        public virtual void Open(int time)
        {
            SlideTo(true, time);
        }

        public virtual void Close()
        {
            Close(DefaultSlideTime);
        }

        public virtual void Close(int time)
        {
            SlideTo(false, time);
        }

        private void SlideTo(bool open, int time)
        {
            bool changed = _isOpen != open;
            _isOpen = open;
            var target = open ? _rectOn : _rectOff;
            target.Width = Width;
            target.Height = Height;
            if (time <= 0)
            {
                // At once: the bounds are set now and AnimationFinished follows on the next frame.
                Bounds = target;
            }
            Animate(target, time);
            if (changed && StateChanged != null)
                StateChanged(open);
        }

        /// <summary>
        /// Whether a drag that would put the drawer's position at newBounds has reached the end of
        /// the slide; the drawer then stops at its open bounds.
        /// </summary>
        /// <param name="newBounds">The position along the slide (X, or Y for a vertical drawer).</param>
        protected virtual bool StopSlide(int newBounds)
        {
            int on = AxisOf(_rectOn);
            return _slideDistance >= 0 ? newBounds >= on : newBounds <= on;
        }

        public override bool HandleDown(int x, int y)
        {
            _touching = false;
            if (!Animating && _handle != null && _handle.Visible && _handle.Contains(x, y) && (_enableOpen || _isOpen))
            {
                _touching = true;
                _dragging = false;
                _touchStart = IsVertical ? y + Bounds.Y : x + Bounds.X;
                _boundsStart = AxisOf(Bounds);
                return true;
            }
            return base.HandleDown(x, y);
        }

        public override void HandleMove(int x, int y)
        {
            if (!_touching)
            {
                base.HandleMove(x, y);
                return;
            }

            int delta = (IsVertical ? y + Bounds.Y : x + Bounds.X) - _touchStart;
            if (!_dragging && Math.Abs(delta) < DragThreshold)
                return;
            _dragging = true;

            int off = AxisOf(_rectOff);
            int on = AxisOf(_rectOn);
            int pos = _boundsStart + delta;
            pos = Math.Max(Math.Min(off, on), Math.Min(Math.Max(off, on), pos));
            if (StopSlide(pos))
                pos = on;
            SetAxis(pos);
        }

        public override bool HandleUp(int x, int y)
        {
            if (!_touching)
                return base.HandleUp(x, y);

            _touching = false;
            if (_dragging)
            {
                // A drag past half of the slide opens the drawer; a shorter one closes it again.
                int moved = AxisOf(Bounds) - AxisOf(_rectOff);
                bool open = _slideDistance != 0 && 2 * moved * Math.Sign(_slideDistance) >= Math.Abs(_slideDistance);
                if (open && (_enableOpen || _isOpen))
                    Open();
                else
                    Close();
            }
            else if (_isOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
            _dragging = false;
            return true;
        }
    }
}
