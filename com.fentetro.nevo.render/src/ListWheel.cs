/*
 * Implements a picker wheel on top of ListPanel, where the item at the panel's centre line is the
 * selection. Offset is not clamped here, and SelectedIndex is computed from the centre line. After
 * release, AnimateList eases the offset until _selectedIndex is centred and raises IndexSelected
 * when it lands. A _ptAnchor equal to Point.Empty means the wheel is not being held, and HandleUp
 * sets it to that value to start the snap.
 */
using System;
using System.Drawing;
using OpenTK.Graphics.ES20;

namespace com.fentetro.nevo.render
{
    public class ListWheel : ListPanel
    {
        public ListWheel(int width, int height, Orientation orientation) : base(width, height, orientation)
        {
            DrawScrollPosition = false;
        }

        public override int Offset
        {
            // Stores the value without AdjustOffset, so offsets that centre the first or last item
            // are kept even when they are negative or beyond _offsetMax.
            set => _offsetCurrent = value;
        }

        public override int SelectedIndex
        {
            // The centre line divided by the stride, without dividers, clamped to the item range.
            // For example, offset 100, Height 200 and stride 50 give 200/50 = 4. With no items the
            // result is -1.
            get
            {
                var selectedIndex = 0;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        {
                            var center = _offsetCurrent + (Width / 2);
                            var itemExtent = ItemSize.Width + Padding;
                            selectedIndex = center / itemExtent;
                            break;
                        }
                    case Orientation.Vertical:
                        {
                            var center = _offsetCurrent + (Height / 2);
                            var itemExtent = ItemSize.Height + Padding;
                            selectedIndex = center / itemExtent;
                            break;
                        }
                }

                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                }
                else if (selectedIndex >= _controls.Count)
                {
                    selectedIndex = _controls.Count - 1;
                }

                return selectedIndex;
            }
        }

        /// <summary>
        /// Runs only while not held. It moves halfway to the target each frame and snaps once
        /// within 20 pixels. For example, a gap of 100 goes 50, 25, 13, then snaps. It returns
        /// false only when already at the target.
        /// </summary>
        protected override bool AnimateList(int deltaMs)
        {
            if (_ptAnchor == Point.Empty)
            {
                float targetOffset = GetTargetOffset();
                if ((int) targetOffset == _offsetCurrent)
                {
                    return false;
                }

                if (Math.Abs(targetOffset - _offsetCurrent) < 20f)
                {
                    _offsetCurrent = (int) targetOffset;
                    if (_selectedIndex >= 0 && _selectedIndex < _controls.Count)
                    {
                        FireIndexSelected();
                    }
                }
                else
                {
                    _offsetCurrent += (int) ((targetOffset - _offsetCurrent) / 2f);
                }
            }

            return true;
        }

        /// <summary>
        /// The offset that puts the centre of _selectedIndex on the panel's centre line. For
        /// example, index 2, stride 50 and Height 200 give 2.5*50-100 = 25.
        /// </summary>
        protected float GetTargetOffset()
        {
            float offset = 0f;
            switch (_listOrientation)
            {
                case Orientation.Horizontal:
                    {
                        offset = ((0.5f + _selectedIndex) * (ItemSize.Width + Padding)) - (Width / 2);
                        break;
                    }
                case Orientation.Vertical:
                    {
                        offset = ((0.5f + _selectedIndex) * (ItemSize.Height + Padding)) - (Height / 2);
                        break;
                    }
            }

            return offset;
        }

        public override bool HandleDown(int x, int y)
        {
            // Runs the base press first. If the press missed an item or a child took focus, the
            // selection falls back to the item at the centre.
            if (!base.HandleDown(x, y) || _selectedIndex < 0 || _selectedIndex >= _controls.Count)
            {
                _selectedIndex = SelectedIndex;
            }

            return true;
        }

        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);
            // After the drag passes the threshold, the selection tracks the centre item, so the
            // snap after release goes to whatever is mid-view.
            if (_isMoving)
            {
                _selectedIndex = SelectedIndex;
            }
        }

        public override bool HandleUp(int x, int y)
        {
            // Handles the release without ListPanel.HandleUp. Clearing the anchor starts the snap
            // animation, and zeroing the speed drops the inherited glide. A tap without movement
            // raises IndexSelected here, and AnimateList can raise it again when it lands.
            _ptAnchor = Point.Empty;
            _scrollSpeed = 0;
            if (_focusedControl != null)
            {
                _focusedControl.HandleUp(x - _focusedControl.X, y - _focusedControl.Y);
                _focusedControl = null;
            }
            else if (!_isMoving && _selectedIndex >= 0 && _selectedIndex < _controls.Count)
            {
                FireIndexSelected();
            }

            return true;
        }
    }
}
