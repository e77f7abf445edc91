using System;
using com.fentetro.nevo.render;

namespace com.fentetro.control
{
    /// <summary>
    /// The programme guide's list of channel rows. It scrolls up and down like a ListPanel; a mainly
    /// sideways drag is a swipe and reports how far the finger went (ListSwiped: positive when the
    /// finger went left, to later times); a tap goes through to the row under the finger, so its
    /// channel button, favourite star and cells take their own touches. Rows are shown while they are
    /// in the list. The shadow masks are drawn over the top and bottom edge while there is more list
    /// beyond that edge.
    /// </summary>
    public class ChanGuideListPanel : ListPanel
    {
        private Drawable _topMask;
        private Drawable _bottomMask;
        private Drawable _touchedRow;
        private bool _swiping;

        public event IntDelegate ListSwiped;

        public ChanGuideListPanel(int width, int height) : base(width, height, Orientation.Vertical)
        {
            // Rows are reordered by dragging only where the view allows it (the favourites).
            AllowSorting = false;
        }

        /// <summary>
        /// A row added to the list is shown; rows are created hidden.
        /// </summary>
        public new Drawable Add(Drawable d)
        {
            if (d != null)
            {
                d.Visible = true;
            }
            return base.Add(d);
        }

        public override void Clear()
        {
            foreach (Drawable d in this)
            {
                d.Visible = false;
            }
            _touchedRow = null;
            base.Clear();
        }

        public void SetMasks(Drawable top, Drawable bottom)
        {
            _topMask = top;
            _bottomMask = bottom;
        }

        public override bool Draw(int deltaMs)
        {
            bool refresh = base.Draw(deltaMs);
            if (_topMask != null && _offsetCurrent > 0)
            {
                refresh |= _topMask.Draw(deltaMs, 0, 0);
            }
            if (_bottomMask != null && _offsetCurrent < _offsetMax)
            {
                refresh |= _bottomMask.Draw(deltaMs, 0, Height - _bottomMask.Height);
            }
            return refresh;
        }

        public override bool HandleDown(int x, int y)
        {
            _swiping = false;
            base.HandleDown(x, y);

            int index = GetIndexAt(x, y);
            _touchedRow = index >= 0 && index < Count ? this[index] : null;
            if (_touchedRow != null)
            {
                _touchedRow.HandleDown(x - _touchedRow.X, y - _touchedRow.Y);
            }
            return true;
        }

        public override void HandleMove(int x, int y)
        {
            if (!_swiping && _insertIndex < 0)
            {
                int dx = _ptAnchor.X - x;
                int dy = _ptAnchor.Y - y;
                if (Math.Abs(dx) > MoveThreshold && Math.Abs(dx) > Math.Abs(dy))
                {
                    // A sideways drag: no scrolling, no dragging of the row.
                    _swiping = true;
                    _selectedIndex = -1;
                    ReleaseTouchedRow();
                }
            }

            if (_swiping)
            {
                _ptMouse.X = x;
                _ptMouse.Y = y;
                return;
            }

            base.HandleMove(x, y);
            if (_isMoving)
            {
                ReleaseTouchedRow();
            }
        }

        public override bool HandleUp(int x, int y)
        {
            if (_swiping)
            {
                int dx = _ptAnchor.X - x;
                _swiping = false;
                base.HandleUp(x, y);
                if (ListSwiped != null)
                {
                    ListSwiped(dx);
                }
                return true;
            }

            if (_touchedRow != null)
            {
                if (_insertIndex < 0 && !_isMoving)
                {
                    _touchedRow.HandleUp(x - _touchedRow.X, y - _touchedRow.Y);
                }
                else
                {
                    ReleaseTouchedRow();
                }
                _touchedRow = null;
            }
            return base.HandleUp(x, y);
        }

        /// <summary>
        /// Ends the row's touch outside of it, so nothing in it counts a click.
        /// </summary>
        private void ReleaseTouchedRow()
        {
            if (_touchedRow != null)
            {
                _touchedRow.HandleUp(-1, -1);
                _touchedRow = null;
            }
        }
    }
}
