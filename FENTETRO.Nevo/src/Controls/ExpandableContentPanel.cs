/*
 * Panel that can be dragged open or closed by a strip along its bottom edge, or animated between
 * two stored rectangles by Open and Close. A drag changes Height directly, clamped between
 * _minHeight and _maxHeight, and reports each step through PanelSizeChanged. On release, the
 * direction of the last move and the release position choose Open or Close. Moving the panel
 * outside an animation refreshes both rectangles, and AnimationFinished updates the handle image
 * and raises StateChanged. A fixed-open panel snaps to the open rectangle and ignores handle drags
 * and Close.
 */
using System;
using System.Linq;
using com.fentetro.nevo.render;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    public class ExpandableContentPanel : Panel
    {
        public event BoolDelegate StateChanged;
        public event IntDelegate PanelSizeChanged;
        public event BoolDelegate HandleDragged;

        protected Drawable _background;

        protected Image _backgroundMiddle;
        protected Image _backgroundBottom;
        protected Image _currentHandle;
        
        protected NevoTheme _theme;

        protected bool _dragging;
        protected bool _fixedOpen;

        protected int _maxHeight;
        protected int _minHeight;
        
        protected Image _panelHandleDown, _panelHandleUp;

        protected Rectangle _rectOff;
        protected Rectangle _rectOn;

        protected int AnimationSpeed = 200;
        protected int DragHandleHeight = 50;

        protected Point _anchor = Point.Empty;
        protected Point _lastPt = Point.Empty;
        protected Rectangle _rectDragHandle = new Rectangle(0, 0, 0, 0);

        public ExpandableContentPanel(NevoTheme theme, int maxHeight)
            : base(0, 0)
        {
            _theme = theme;
            _maxHeight = maxHeight;

            AddBackground();
            // The panel width follows the background, which is as wide as NevoSmart.Instance.
            this.Width = _background.Width;
            this.Height = maxHeight;
            _background.X = _background.Y = 0;
            _panelHandleUp = new Image(_theme[NevoTheme.Setup.draghandleup]);
            _panelHandleDown = new Image(_theme[NevoTheme.Setup.draghandledown]);
            // The handle image is set here because the Height assignment above ran before the
            // images existed.
            _currentHandle = _panelHandleDown;
            _rectDragHandle = new Rectangle(0, Height - DragHandleHeight,
                                            Width, DragHandleHeight);

            // _minHeight is the height set above, so it matches maxHeight at construction.
            _minHeight = Height;
            _rectOff = _rectOn = Bounds;
            _rectOn.Height = _maxHeight;
        }

        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                // Keeps the drag strip on the bottom edge as the height changes.
                _rectDragHandle.Y = Height - DragHandleHeight;

                // The handle image flips only at the limits and only when not fixed open. Between
                // the limits it stays as it was.
                if (value >= _maxHeight && !_fixedOpen)
                    _currentHandle = _panelHandleUp;
                else
                {
                    if (value <= _minHeight && !_fixedOpen)
                        _currentHandle = _panelHandleDown;
                }
            }
        }

        public bool IsFixedOpenPanel
        {
            get { return _fixedOpen; }
            set
            {
                _fixedOpen = value;
                if (_fixedOpen)
                {
                    Bounds = _rectOn;
                    _currentHandle = null;
                }
                else
                    Bounds = _rectOff;
            }
        }

        public bool IsOpen { get { return Height == _maxHeight; } }

        public int MaxHeight { get { return _maxHeight; } }

        public override int X
        {
            get
            {
                return base.X;
            }
            set
            {
                base.X = value;
                // During an animation the bounds change every frame, and refreshing the rectangles
                // then would overwrite the animation targets.
                if (!Animating)
                    UpdateBounds();
            }
        }

        public override int Y
        {
            get
            {
                return base.Y;
            }
            set
            {
                base.Y = value;
                if (!Animating)
                    UpdateBounds();
            }
        }

        private void AddBackground()
        {
            _background = _theme.CreateContentBackground(NevoSmart.Instance.Width, _maxHeight - 2, Color.FromArgb(146, 146, 146));
        }

        protected override void AnimationFinished()
        {
            _rectDragHandle.Y = this.Height - DragHandleHeight;

            if (!_fixedOpen)
            {
                if (IsOpen)
                    _currentHandle = _panelHandleUp;
                else
                    _currentHandle = _panelHandleDown;
            }
            FireStateChanged();
        }

        protected void FireHandleDragged(bool b)
        {
            if (HandleDragged != null)
                HandleDragged(b);
        }

        protected void FireStateChanged()
        {
            if (StateChanged != null)
                StateChanged(IsOpen);
        }

        protected void UpdateBounds()
        {
            // The closed rectangle takes the current bounds, including the current height. The
            // open rectangle is the same place at _maxHeight.
            _rectOn = _rectOff = Bounds;
            _rectOn.Height = _maxHeight;
        }

        public virtual void Close()
        {
            // Ignored while fixed open. Open still animates.
            if (!_fixedOpen)
                base.Animate(_rectOff, AnimationSpeed);
        }

        public override bool Draw(int deltaMs)
        {
            // The background is drawn before the children, so it sits underneath them.
            base.Draw(deltaMs, _background);
            return base.Draw(deltaMs);
        }

        public override bool HandleDown(int x, int y)
        {
            // A drag starts only on the handle strip and only when not fixed open. Other presses
            // go to the children. The press is always reported as handled.
            if (!_fixedOpen && _rectDragHandle.Contains(x, y))
            {
                _lastPt = Point.Empty;
                _anchor = new Point(x, y);
                _dragging = true;
            }
            else
                base.HandleDown(x, y);
            return true;
        }

         
        public override void HandleMove(int x, int y)
        { 
            if (_dragging)
            {
                // delta is measured from the previous move point, not the press point, because the
                // anchor moves each step. Example: Height 200, anchor.Y 180, move to 195 gives
                // delta 15 and height 215, clamped to _maxHeight.
                var delta = y - _anchor.Y;
                var height = Height + delta;

                if (height >= _maxHeight)
                    height = _maxHeight;
                else if (height < _minHeight)
                    height = _minHeight;
                this.Height = height;
                _lastPt = _anchor;
                _anchor = new Point(x, y);
                // Reports the raw delta, even when clamping absorbed part of it.
                if (delta != 0 && PanelSizeChanged != null)
                    PanelSizeChanged(delta);
            }
            else
                base.HandleMove(x, y);
        }

        public override bool HandleUp(int x, int y)
        {
            if (_dragging)
            {
                // Example with _maxHeight 300 and Y 0: last move at 260 (_lastPt.Y 270, _anchor.Y
                // 260), release at 250. It is moving up but 250 > 200, so the first test fails.
                // 250 < 270 fails the second. 250 ≤ 260 and 250 > 200 pass the third, so the panel
                // opens.
                if (y < _lastPt.Y && y <= Y + (2 * _maxHeight / 3))
                    Close();
                else if (y >= _lastPt.Y && y >= Y + (_maxHeight / 3))
                    Open();
                else if (y <= _anchor.Y && y > Y + (2 * _maxHeight / 3))
                    Open();
                else
                    Close();

                _dragging = false;
            }
            else
                base.HandleUp(x, y);
            return true;
        }

        public virtual void Open()
        {
            base.Animate(_rectOn, AnimationSpeed);
        }


    }
}
