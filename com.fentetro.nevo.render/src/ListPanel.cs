/*
 * Implements a scrollable strip of child drawables laid out along one axis, vertical or
 * horizontal, with drag scrolling that keeps gliding after release, long-press reordering,
 * optional dividers and a scroll bar that fades out after a timeout. Pointer input arrives through
 * HandleDown, HandleMove and HandleUp, which update shared state: the scroll offset, the scroll
 * speed, the pressed index, the drop slot and the hold countdown. Draw runs every frame. It first
 * calls AnimateList to apply the glide or to turn a long press into a drag, then DrawItems places
 * each child by moving the GL origin one item at a time. Anything that changes the content or
 * panel size calls CalculateMaxOffset, which recomputes the scroll range and the visible count and
 * then clamps the offset through AdjustOffset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK.Graphics.ES20;

namespace com.fentetro.nevo.render
{
    public class ListPanel : Panel
    {
        /// <summary>
        /// Milliseconds the scroll bar stays drawn. Draw counts _scrollDisplayTime down by deltaMs
        /// from this value, and scrolling, releasing, ShowScrollBar, EnsureItemIsVisible and
        /// MoveToIndex all reset it to this value.
        /// </summary>
        public const int ScrollTimeout = 2000;
        /// <summary>
        /// Smallest thumb length, as a fraction of the track, so the thumb stays visible in a very
        /// long list.
        /// </summary>
        private const double MinScrollBarSectionRatio = 0.05f;

        protected bool _allowClipping;
        public bool AllowSorting = true;
        public bool CenterItems;
        public Color DividerLineColor = Color.FromArgb(40, 40, 40);
        public int DividerMargin = 6;
        public bool DrawDivider;
        public bool DrawScrollPosition = true;
        protected int _firstVisibleIndex = -1;
        /// <summary>
        /// Drop slot of a reorder drag, or -1 when no drag is active. A value of zero or more is
        /// what Draw, DrawItems, HandleMove and HandleUp test to enter drag mode.
        /// </summary>
        protected int _insertIndex = -1;
        protected bool _isMouseDown;
        protected bool _isMoving;
        protected bool _isScrolling;
        protected Orientation _listOrientation;
        /// <summary>
        /// Offset captured at press time. HandleMove sets the offset to this value plus the
        /// pointer's travel from _ptAnchor.
        /// </summary>
        protected int _offsetAnchor;

        /// <summary>
        /// Scroll distance in pixels along the list axis. Items are drawn shifted back by this
        /// amount, and it is negative when short content is centred or inset.
        /// </summary>
        protected int _offsetCurrent;
        /// <summary>
        /// Largest allowed offset, equal to content length minus panel length. It is negative when
        /// everything fits.
        /// </summary>
        protected int _offsetMax;
        /// <summary>
        /// Offset at the previous move sample, used with _lastMove to measure scroll speed.
        /// </summary>
        protected int _offsetPrevious;
        protected Point _ptAnchor;
        protected Point _ptMouse;
        protected int _scrollDisplayTime;

        /// <summary>
        /// Speed in pixels per millisecond. HandleMove sets it, and AnimateList applies it after
        /// release and shrinks it each frame.
        /// </summary>
        protected double _scrollSpeed;
        protected int _selectedIndex = -1;
        protected int _visibleItems;
        public int MoveThreshold = 15;
        public int Padding;
        public Color ScrollBackgroundColor = Color.Transparent;
        public int ScrollBackgroundWidth = 5;
        public Color ScrollPositionColor = Color.DarkGray;
        protected Size _ItemSize = new Size(100, 100);
        /// <summary>
        /// Tick count of the last move sample, used as the time base for _scrollSpeed.
        /// </summary>
        protected int _lastMove = Environment.TickCount;
        /// <summary>
        /// Milliseconds left before a held press becomes a reorder drag. HandleDown starts it at
        /// LongPressTimeMs and HandleUp zeroes it.
        /// </summary>
        protected int _holdTime;
        /// <summary>
        /// Inset kept at both ends of the list. It is subtracted from the space counted for visible
        /// items and is used as the resting offset when content fits.
        /// </summary>
        public int VisibilityMargin;
        protected Drawable _divider;

        public ListPanel(int width, int height, Orientation o = Orientation.Vertical) : base(width, height)
        {
            ClipControls = true;
            _listOrientation = o;
        }

        /// <summary>
        /// Divider thickness along a vertical list. It is 1 without a divider drawable, matching
        /// the one-pixel line that DrawItems fills.
        /// </summary>
        protected int DividerHeight
        {
            get
            {
                var h = 1;
                if (_divider != null)
                {
                    h = _divider.Height;
                }

                return h;
            }
        }

        protected int DividerWidth
        {
            get
            {
                var w = 1;
                if (_divider != null)
                {
                    w = _divider.Width;
                }

                return w;
            }
        }

        /// <summary>
        /// Probes one pixel inside the top-left corner, so the result is the item currently at the
        /// leading edge. It can be negative or past the end, as with GetIndexAt.
        /// </summary>
        public virtual int CurrentFirstVisibleIndex => GetIndexAt(1, 1);

        public Drawable Divider
        {
            get => _divider;
            // Setting a drawable turns DrawDivider on and stretches the divider across the cross
            // axis, minus DividerMargin. Setting null turns dividers off.
            set
            {
                _divider = value;
                DrawDivider = _divider != null;
                if (_divider != null)
                {
                    switch (_listOrientation)
                    {
                        case Orientation.Horizontal:
                            _divider.Height = Height - DividerMargin;
                            break;

                        case Orientation.Vertical:
                            _divider.Width = Width - DividerMargin;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Height, Width, ItemSize and ListOrientation all recompute the scroll range on change,
        /// because each one feeds _offsetMax and _visibleItems.
        /// </summary>
        public override int Height
        {
            get => base.Height;
            set
            {
                base.Height = value;
                CalculateMaxOffset();
            }
        }

        public Size ItemSize
        {
            get => _ItemSize;
            set
            {
                _ItemSize = value;
                CalculateMaxOffset();
            }
        }

        public Orientation ListOrientation
        {
            get => _listOrientation;
            set
            {
                _listOrientation = value;
                CalculateMaxOffset();
            }
        }

        public virtual int Offset
        {
            get => _offsetCurrent;
            // Any assigned value is clamped into the valid range by AdjustOffset before it takes
            // effect.
            set
            {
                _offsetCurrent = value;
                AdjustOffset();
            }
        }

        public Drawable SelectedBackground { get; set; }

        public virtual int SelectedIndex
        {
            get => _selectedIndex;
            // Sets the selection without raising IndexSelected or scrolling to the item. It only
            // re-clamps the offset.
            set
            {
                _selectedIndex = value;
                AdjustOffset();
            }
        }

        /// <summary>
        /// For a vertical list this is the full content height including dividers. For example, 3
        /// items of height 40 with Padding 4 and 1-pixel dividers give 44*3+2 = 134. For a
        /// horizontal list it is one item plus Padding.
        /// </summary>
        public virtual int TotalHeight
        {
            get
            {
                var h = Height;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        h = ItemSize.Height + Padding;
                        break;
                    case Orientation.Vertical:
                        h = (ItemSize.Height + Padding) * _controls.Count;
                        h += DrawDivider ? (_controls.Count - 1) * DividerHeight : 0;
                        break;
                }

                return h;
            }
        }

        /// <summary>
        /// Mirror of TotalHeight. The content length is measured along X for horizontal lists, and
        /// one item's width is used for vertical lists.
        /// </summary>
        public virtual int TotalWidth
        {
            get
            {
                var w = Width;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        w = (ItemSize.Width + Padding) * _controls.Count;
                        w += DrawDivider ? (_controls.Count - 1) * DividerWidth : 0;
                        break;
                    case Orientation.Vertical:
                        w = ItemSize.Width + Padding;
                        break;
                }

                return w;
            }
        }

        public override int Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                CalculateMaxOffset();
            }
        }

        public bool ShowScrollBar
        {
            // Any assigned value, true or false, restarts the scroll bar timer.
            set => _scrollDisplayTime = ScrollTimeout;
        }

        public virtual bool AllowClipping
        {
            get => _allowClipping;
            set => _allowClipping = value;
        }

        public event IntDelegate IndexPressed;
        public event IntDelegate IndexDragged;
        public event IntDelegate IndexHovered;
        public event IntDelegate IndexDropped;
        public event IntDelegate IndexSelected;
        public event IntDelegate ListScrolled;
        public event EmptyDelegate ListScrolling;

        /// <summary>
        /// Keeps the offset inside the allowed range. When the content fits, _offsetMax is negative
        /// and the offset is pinned to half of it minus half Padding. For example, with
        /// CenterItems, _offsetMax -60 and Padding 4, the offset is -30-2 = -32, which shifts the
        /// items 32 pixels in to centre them. Without CenterItems, _offsetMax is -VisibilityMargin,
        /// which gives a small inset. Clamping at either end also zeroes _scrollSpeed, so a glide
        /// stops at the edge.
        /// </summary>
        protected virtual void AdjustOffset()
        {
            if (_offsetMax < 0)
            {
                _offsetCurrent = (_offsetMax / 2) - (Padding / 2);
                return;
            }

            if (_offsetCurrent < 0)
            {
                _offsetCurrent = 0;
                _scrollSpeed = 0;
                return;
            }

            if (_offsetCurrent > _offsetMax)
            {
                _offsetCurrent = _offsetMax;
                _scrollSpeed = 0;
            }
        }

        /// <summary>
        /// Runs once per frame from Draw. While the pointer is held it counts down the long press.
        /// After release it advances the glide. It returns false only when the pointer is up and
        /// the speed is zero, so while held the list keeps requesting redraws.
        /// </summary>
        protected virtual bool AnimateList(int deltaMs)
        {
            if (_isMouseDown)
            {
                // The long press has elapsed. The pressed item is released and becomes the dragged
                // item, and _holdTime is set to 0. The branch is skipped once a drag has set _insertIndex.
                if (_holdTime <= 0 && _insertIndex < 0)
                {
                    _holdTime = 0;

                    if (AllowSorting)
                    {
                        // A drop slot of zero or more starts reorder mode. From now on Draw paints
                        // this item under the pointer and HandleMove moves the slot instead of
                        // scrolling.
                        _insertIndex = _selectedIndex;
                        if (_selectedIndex >= 0 && _selectedIndex < _controls.Count)
                        {
                            var d = _controls[_selectedIndex];
                            // Releases the pressed child so it leaves its pressed state, passing
                            // the child's own width and height as the coordinates.
                            d.HandleUp(d.Width, d.Height);
                            IndexDragged?.Invoke(_selectedIndex);
                        }
                    }
                }
                else if (_holdTime != 0)
                {
                    // Counts down only while time remains. After the drag starts, _holdTime is 0
                    // and this no longer runs.
                    _holdTime -= deltaMs;
                }
            }
            else
            {
                if (_scrollSpeed == 0)
                {
                    return false;
                }

                var originalOffset = _offsetCurrent;
                // Moves by speed times frame time, then loses 10% of the speed per frame
                // regardless of frame length. For example, 1 px/ms over 16 ms moves 16 pixels, and
                // the next frame moves (int)(0.9*16) = 14.
                Offset += (int) (_scrollSpeed * deltaMs);
                _scrollSpeed *= .9f;
                // The decay alone never reaches zero. The glide ends when clamping at an edge
                // stops the offset, or when speed*deltaMs truncates to 0 and the offset no longer
                // changes.
                if (originalOffset == _offsetCurrent)
                {
                    _scrollSpeed = 0;
                }

                ListScrolling?.Invoke();
            }

            return true;
        }

        /// <summary>
        /// Sets _offsetMax to the content length minus the panel length. For example, 10 horizontal
        /// items of width 80 with Padding 0, 9 one-pixel dividers and Width 300 give 800+9-300 =
        /// 509. It refreshes _visibleItems and then clamps the current offset.
        /// </summary>
        protected virtual void CalculateMaxOffset()
        {
            // Number of dividers, one between each pair of items, or none when dividers are off.
            var min = DrawDivider ? _controls.Count - 1 : 0;

            switch (_listOrientation)
            {
                case Orientation.Horizontal:
                    _offsetMax = (_controls.Count * (ItemSize.Width + Padding)) + (min * DividerWidth) - Width;
                    break;

                case Orientation.Vertical:
                    _offsetMax = (_controls.Count * (ItemSize.Height + Padding)) + (min * DividerHeight) - Height;
                    break;
            }

            CalculateVisibleItems();

            // Without centring, content that fits rests at a fixed inset of VisibilityMargin
            // rather than being centred by AdjustOffset.
            if (_offsetMax < 0 && !CenterItems)
            {
                _offsetMax = -VisibilityMargin;
            }


            AdjustOffset();
        }

        /// <summary>
        /// Counts the whole items that fit in the panel minus both margins. For example, Height
        /// 300, VisibilityMargin 10 and a stride of 40+4+1 give 280/45 = 6.
        /// </summary>
        protected void CalculateVisibleItems()
        {
            var d = DrawDivider ? 1 : 0;

            try
            {
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        _visibleItems = (Width - (VisibilityMargin * 2)) / (ItemSize.Width + Padding + (d * DividerWidth));
                        break;

                    case Orientation.Vertical:
                        _visibleItems = (Height - (VisibilityMargin * 2)) / (ItemSize.Height + Padding + (d * DividerHeight));
                        break;
                }
            }
            catch (Exception e)
            {
                GLView.DebugOut(e.ToString());
            }
        }

        /// <summary>
        /// Tests whether the child's rectangle overlaps the panel at all, in panel coordinates.
        /// DrawItems uses it to skip items scrolled out of view.
        /// </summary>
        protected bool Contains(Drawable d)
        {
            var x1 = d.X + d.Width;
            var y1 = d.Y + d.Height;
            return x1 > 0 && d.X < Width && y1 > 0 && d.Y < Height;

        }

        /// <summary>
        /// Walks every visible child in list order. It starts the GL origin at minus the offset and
        /// advances it one stride per item. dividerX and dividerY mirror every translation, so each
        /// child's X and Y equal where it is drawn, which HandleDown and Contains rely on. The
        /// closing translation undoes the total.
        /// </summary>
        protected virtual bool DrawItems(int deltaMs)
        {
            var refresh = false;
            int dividerX = 0, dividerY = 0, itemOffsetX = 0, itemOffsetY = 0;

            switch (_listOrientation)
            {
                case Orientation.Horizontal:
                    dividerX = -_offsetCurrent;
                    dividerY = 0;
                    itemOffsetX = ItemSize.Width + Padding;
                    break;

                case Orientation.Vertical:
                    dividerX = 0;
                    dividerY = -_offsetCurrent;
                    itemOffsetY = ItemSize.Height + Padding;
                    break;
                default:
                    break;
            }

            GLView.Translate(dividerX, dividerY, 0);

            for (var i = 0; i < _controls.Count; i++)
            {
                var d = _controls[i];
                if (d.Visible)
                {
                    // During a drag an empty gap is opened for the drop slot. When the slot is at
                    // or before the dragged item's original index, the gap goes before item i.
                    // When the slot is after it, the gap goes after item i, at the check below.
                    // Either way the other items shift around the gap.
                    if (i == _insertIndex && _insertIndex <= _selectedIndex)
                    {
                        GLView.Translate(itemOffsetX, itemOffsetY, 0);
                        dividerX += itemOffsetX;
                        dividerY += itemOffsetY;
                    }

                    // The dragged item is not drawn or advanced here, so its old slot collapses.
                    // Draw paints it at the pointer instead.
                    if (!(_insertIndex >= 0 && i == _selectedIndex))
                    {
                        d.X = dividerX;
                        d.Y = dividerY;
                        if (Contains(d))
                        {
                            if (i == _selectedIndex && SelectedBackground != null)
                            {
                                DrawSelectedBackground(deltaMs);
                            }

                            refresh |= d.Draw(deltaMs);
                        }

                        GLView.Translate(itemOffsetX, itemOffsetY, 0);
                        dividerX += itemOffsetX;
                        dividerY += itemOffsetY;
                    }

                    if (i == _insertIndex && _insertIndex > _selectedIndex)
                    {
                        GLView.Translate(itemOffsetX, itemOffsetY, 0);
                        dividerX += itemOffsetX;
                        dividerY += itemOffsetY;
                    }

                    // One divider follows every visible item except the last.
                    if (DrawDivider && i < _controls.Count - 1)
                    {
                        var xShift = 0;
                        var yShift = 0;
                        // Without a divider drawable, a one-pixel line in DividerLineColor is
                        // drawn, inset by DividerMargin at both ends. The origin then advances one
                        // pixel along the axis.
                        if (_divider == null)
                        {
                            if (_listOrientation == Orientation.Vertical)
                            {
                                xShift = dividerX + DividerMargin;
                                yShift = 0;
                                GLView.Translate(xShift, yShift, 0);
                                GLView.FillRectangle(0, 0, ItemSize.Width - (DividerMargin * 2), 1, DividerLineColor);
                                GLView.Translate(-xShift, -yShift, 0);
                                GLView.Translate(itemOffsetX, 1, 0);
                                dividerX += itemOffsetX;
                                dividerY++;
                            }
                            else
                            {
                                xShift = 0;
                                yShift = dividerY + DividerMargin;
                                GLView.Translate(xShift, yShift, 0);
                                GLView.FillRectangle(0, 0, 1, ItemSize.Height - (DividerMargin * 2), DividerLineColor);
                                GLView.Translate(-xShift, -yShift, 0);
                                GLView.Translate(1, itemOffsetY, 0);
                                dividerX++;
                                dividerY += itemOffsetY;
                            }
                        }
                        else
                        {
                            if (_listOrientation == Orientation.Vertical)
                            {
                                // The divider drawable is centred across the panel width, and the
                                // origin advances by its height.
                                xShift = dividerX + (Width - _divider.Width) / 2;
                                yShift = 0;
                                _divider.X = xShift;
                                _divider.Y = 0;
                                GLView.Translate(xShift, yShift, 0);
                                refresh |= _divider.Draw(deltaMs);
                                GLView.Translate(-xShift, -yShift, 0);
                                GLView.Translate(itemOffsetX, _divider.Height, 0);
                                dividerX += itemOffsetX;
                                dividerY += _divider.Height;
                            }
                            else
                            {
                                xShift = 0;
                                yShift = dividerY + (Height - _divider.Height) / 2;
                                GLView.Translate(xShift, yShift, 0);
                                refresh |= _divider.Draw(deltaMs);
                                GLView.Translate(-xShift, -yShift, 0);
                                GLView.Translate(_divider.Width, itemOffsetY, 0);
                                dividerX += _divider.Width;
                                dividerY += itemOffsetY;
                            }
                        }
                    }
                }
            }

            GLView.Translate(-dividerX, -dividerY, 0);

            return refresh;
        }

        /// <summary>
        /// Centres the highlight in the item cell. It must be called while the origin sits at the
        /// item's top-left corner.
        /// </summary>
        protected void DrawSelectedBackground(int deltaMs)
        {
            var x = (ItemSize.Width - SelectedBackground.Width) / 2;
            var y = (ItemSize.Height - SelectedBackground.Height) / 2;
            GLView.Translate(x, y, 0);
            SelectedBackground.Draw(deltaMs);
            GLView.Translate(-x, -y, 0);
        }

        protected void FireIndexPressed(int i)
        {
            IndexPressed?.Invoke(i);
        }

        protected void FireIndexSelected()
        {
            IndexSelected?.Invoke(_selectedIndex);
        }

        /// <summary>
        /// Maps a point to an item by floor((position + offset) / stride), where the stride
        /// includes Padding and any divider. For example, y 130 with offset 50 and stride 45 gives
        /// 180/45 = 4. Math.Floor keeps points before the first item negative, and results past the
        /// end are not capped, so callers range-check.
        /// </summary>
        protected virtual int GetIndexAt(int x, int y)
        {
            var tmpIndex = -1;
            var d = DrawDivider ? 1 : 0;
            switch (_listOrientation)
            {
                case Orientation.Horizontal:
                    tmpIndex = (int) Math.Floor((x + _offsetCurrent) / (float) (ItemSize.Width + Padding + (d * DividerWidth)));
                    break;

                case Orientation.Vertical:
                    tmpIndex = (int) Math.Floor((y + _offsetCurrent) / (float) (ItemSize.Height + Padding + (d * DividerHeight)));
                    break;
            }

            return tmpIndex;
        }

        /// <summary>
        /// Returns the position of the first child equal to drawable under ==, or -1 when there is
        /// none.
        /// </summary>
        protected int IndexOf(Drawable drawable)
        {
            var i = -1;
            for (var j = 0; j < Count; j++)
            {
                if (this[j] == drawable)
                {
                    i = j;
                    break;
                }
            }

            return i;
        }

        /// <summary>
        /// The x and y arguments are ignored, because DrawItems sets every child's position each
        /// frame.
        /// </summary>
        public override T Add<T>(int x, int y, T d)
        {
            var added = base.Add(0, 0, d);
            // A child with CanHandleEvents false is treated as a plain list item. HandleDown does
            // not forward presses to it, and HandleMove accepts it as a drop slot.
            added.CanHandleEvents = false;
            CalculateMaxOffset();
            return added;
        }

        public Drawable Add(Drawable d)
        {
            var added = base.Add(0, 0, d);
            added.CanHandleEvents = false;
            CalculateMaxOffset();
            return added;
        }

        public void AddRange(List<Drawable> drawables)
        {
            if (drawables != null)
            {
                foreach (var d in drawables)
                {
                    Add(d);
                }
            }
        }

        public override void Clear()
        {
            // Only the selection is reset here. The offset and scroll range are left as they were.
            base.Clear();
            _selectedIndex = -1;
        }

        /// <summary>
        /// Draws in a fixed order. It animates, pushes a clip rectangle in screen coordinates, and
        /// draws the items. It then draws the dragged item on top, centred on the pointer, and
        /// finally draws the scroll bar before popping the clip.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            var refresh = AnimateList(deltaMs);
            var clipRect = new Rectangle(0, 0, Width, Height);
            var root = Root;
            if (ClipControls && root != null)
            {
                ClientToScreen(ref clipRect);
                root.AddClip(clipRect);
            }

            refresh |= DrawItems(deltaMs);

            if (_insertIndex >= 0)
            {
                var d = _controls[_selectedIndex];
                var isEnabled = d.Enabled;
                var x = _ptMouse.X - (d.Width / 2);
                var y = _ptMouse.Y - (d.Height / 2);
                // The dragged child is disabled only while it is drawn at the pointer, and its
                // previous Enabled value is restored afterwards.
                d.Enabled = false;
                GLView.Translate(x, y, 0);
                refresh |= d.Draw(deltaMs);
                GLView.Translate(-x, -y, 0);
                d.Enabled = isEnabled;
            }

            if (DrawScrollPosition && _scrollDisplayTime > 0)
            {
                _scrollDisplayTime -= deltaMs;
                // While the bar is shown, every frame asks for a redraw, so the countdown keeps
                // running until the bar disappears.
                refresh = true;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        var totalWidth = TotalWidth;
                        if (totalWidth > Width && _controls.Count > 0)
                        {
                            var percentWidth = (double) Width / totalWidth;
                            if (percentWidth < MinScrollBarSectionRatio)
                            {
                                percentWidth = MinScrollBarSectionRatio;
                            }

                            var scrollWidth = (int) (Width * percentWidth);
                            GLView.FillRectangle(0, Height - ScrollBackgroundWidth, Width, ScrollBackgroundWidth, ScrollBackgroundColor);
                            // Maps offsets from 0 to totalWidth-Width onto thumb positions from 0
                            // to Width-scrollWidth. For example, Width 200 and total 1000 give a
                            // 40-pixel thumb, and offset 400 puts it at 400*160/800 = 80.
                            GLView.FillRectangle(_offsetCurrent * (Width - scrollWidth) / (totalWidth - Width), Height - ScrollBackgroundWidth, scrollWidth, ScrollBackgroundWidth, ScrollPositionColor);
                        }

                        break;

                    case Orientation.Vertical:
                        var totalHeight = TotalHeight;
                        if (totalHeight > Height && _controls.Count > 0)
                        {
                            var percentHeight = (double) Height / totalHeight;
                            if (percentHeight < MinScrollBarSectionRatio)
                            {
                                percentHeight = MinScrollBarSectionRatio;
                            }

                            var scrollHeight = (int) (Height * percentHeight);
                            GLView.FillRectangle(Width - ScrollBackgroundWidth, 0, ScrollBackgroundWidth, Height, ScrollBackgroundColor);
                            // Same mapping as the horizontal bar, on the right edge.
                            GLView.FillRectangle(Width - ScrollBackgroundWidth, _offsetCurrent * (Height - scrollHeight) / (totalHeight - Height), ScrollBackgroundWidth, scrollHeight, ScrollPositionColor);
                        }

                        break;
                }
            }

            if (ClipControls & (root != null))
            {
                root.RemoveClip(clipRect);
            }

            return refresh;
        }

        /// <summary>
        /// Does nothing unless the list can scroll. j is the offset that puts the item at the
        /// leading edge, less the margin, and i is the smallest offset that still shows it. The
        /// current offset is pulled into the range from i to j, so it moves as little as needed.
        /// </summary>
        public virtual void EnsureItemIsVisible(int index)
        {
            if (_offsetMax > 0)
            {
                var i = 0;
                var j = 0;
                var dividerShift = DrawDivider ? 1 : 0;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        if (CenterItems)
                        {
                            var extraMove = 0;
                            // Centred mode picks the first item to show so that index sits
                            // mid-view. Near the end it shows the last page, near the start it
                            // shows from 0, and otherwise it starts halfVisible items earlier. For
                            // example, _visibleItems 5 gives halfVisible 3, and index 10 of 20
                            // starts the view at 7. A half-stride shift then fine-tunes the
                            // position. Because the offset is set directly here, the clamp below
                            // leaves it unchanged.
                            var halfVisible = (int) Math.Ceiling(_visibleItems / 2.0);
                            if (Count - index - 1 <= halfVisible)
                            {
                                if (index < Count - 1 && Count > _visibleItems)
                                {
                                    extraMove = -(ItemSize.Width + Padding + (dividerShift * DividerWidth)) / 2;
                                }

                                index = Count - _visibleItems;
                            }
                            else if (index >= halfVisible)
                            {
                                index -= halfVisible;
                                if (Count > _visibleItems)
                                {
                                    extraMove = (ItemSize.Width + Padding + (dividerShift * DividerWidth)) / 2;
                                }
                            }
                            else
                            {
                                index = 0;
                            }

                            _offsetCurrent = j = (index * (ItemSize.Width + Padding + (dividerShift * DividerWidth))) - VisibilityMargin + extraMove;
                        }
                        else
                        {
                            j = (index * (ItemSize.Width + Padding + (dividerShift * DividerWidth))) - VisibilityMargin;
                            // Offset at which the item's trailing edge plus VisibilityMargin meets
                            // the right edge of the panel.
                            i = (VisibilityMargin * 2) + j + ItemSize.Width - Width;
                        }

                        break;

                    case Orientation.Vertical:
                        j = (index * (ItemSize.Height + Padding + (dividerShift * DividerHeight))) - VisibilityMargin;
                        // Vertically, i is j capped at TotalHeight-Height. The item is brought to
                        // the top when possible, otherwise the list goes to its last position.
                        i = Math.Min(j, TotalHeight - Height);
                        break;
                }

                if (_offsetCurrent < i)
                {
                    _offsetCurrent = i;
                }
                else if (_offsetCurrent > j)
                {
                    _offsetCurrent = j;
                }

                _scrollDisplayTime = ScrollTimeout;
            }
        }

        /// <summary>
        /// Resizes the panel to exactly count items, with Padding and dividers between them but not
        /// after the last. For example, 3 items of 40 with Padding 4 and 1-pixel dividers give 130.
        /// Each size assignment recomputes the scroll range through the overrides. A vertical list
        /// with clipping allowed keeps its height.
        /// </summary>
        public virtual void FitVisibleItems(int count)
        {
            if (count > 0)
            {
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        Height = ItemSize.Height;
                        Width = (ItemSize.Width * count) + (Padding * (count - 1));
                        if (DrawDivider)
                        {
                            Width += (count - 1) * DividerWidth;
                        }

                        break;
                    case Orientation.Vertical:
                        Width = ItemSize.Width;
                        if (!_allowClipping)
                        {
                            Height = (ItemSize.Height * count) + (Padding * (count - 1));
                            if (DrawDivider)
                            {
                                Height += (count - 1) * DividerHeight;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Starts a press. It stops any glide, records the anchor offset and point, and hit-tests
        /// the item. It always consumes the event and starts the long-press countdown.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            _isMouseDown = true;
            _lastMove = Environment.TickCount;
            _scrollSpeed = 0;
            Animate(Bounds, 0);

            _offsetPrevious = _offsetAnchor = _offsetCurrent;

            _ptAnchor.X = x;
            _ptAnchor.Y = y;
            _ptMouse.X = x;
            _ptMouse.Y = y;
            _selectedIndex = GetIndexAt(x, y);
            if (_selectedIndex >= 0 && _selectedIndex < _controls.Count)
            {
                var d = _controls[_selectedIndex];
                // An enabled child that accepts events and handles the press becomes the focused
                // control. Later moves and the release go to that child, and the list clears its
                // own selection and anchor.
                if (d.Enabled && d.CanHandleEvents && d.HandleDown(x - d.X, y - d.Y))
                {
                    _focusedControl = d;
                    _selectedIndex = -1;
                    _ptAnchor = Point.Empty;
                    _ptMouse = Point.Empty;
                }
                else
                {
                    FireIndexPressed(_selectedIndex);
                }
            }
            else
            {
                _selectedIndex = -1;
            }

            _holdTime = LongPressTimeMs;
            _insertIndex = -1;
            _isMoving = false;
            return true;
        }

        /// <summary>
        /// Routes input to a focused child in its own coordinates. Otherwise a held pointer either
        /// drag-scrolls the list or, once a reorder drag has begun, tracks the drop slot.
        /// </summary>
        public override void HandleMove(int x, int y)
        {
            if (_focusedControl != null)
            {
                _focusedControl.HandleMove(x - _focusedControl.X, y - _focusedControl.Y);
            }
            else
            {
                if (!_isScrolling)
                {
                    _ptMouse.X = x;
                    _ptMouse.Y = y;
                    if (_isMouseDown)
                    {
                        if (_insertIndex < 0)
                        {
                            var isBiggerListSize = false;
                            switch (_listOrientation)
                            {
                                case Orientation.Horizontal:
                                    isBiggerListSize = Width < TotalWidth;
                                    break;
                                case Orientation.Vertical:
                                    isBiggerListSize = Height < TotalHeight;
                                    break;
                            }

                            // Drag scrolling happens only when the content is longer than the
                            // panel.
                            if (isBiggerListSize)
                            {
                                var time = Environment.TickCount;

                                var diff = 0;
                                switch (_listOrientation)
                                {
                                    case Orientation.Horizontal:
                                        // The anchor minus the pointer position, so moving the
                                        // pointer toward the start of the list increases the
                                        // offset.
                                        diff = _ptAnchor.X - x;
                                        break;
                                    case Orientation.Vertical:
                                        diff = _ptAnchor.Y - y;
                                        break;
                                }

                                // Past MoveThreshold the press counts as a scroll. The pressed
                                // child is released, IndexPressed(-1) tells listeners the press
                                // was dropped, and the selection is cleared, so the release will
                                // not select. The offset follows the pointer even before this
                                // point.
                                if (Math.Abs(diff) > MoveThreshold)
                                {
                                    _isMoving = true;
                                    _scrollDisplayTime = ScrollTimeout;
                                    if (_selectedIndex >= 0 && _selectedIndex < _controls.Count)
                                    {
                                        var d = _controls[_selectedIndex];
                                        d.HandleUp(d.Width, d.Height);
                                        FireIndexPressed(-1);
                                    }

                                    _selectedIndex = -1;
                                }

                                Offset = _offsetAnchor + diff;
                                if (time != _lastMove)
                                {
                                    // Integer division, so the speed is whole pixels per
                                    // millisecond. For example, 30 pixels in 16 ms gives 1. The
                                    // offset used is the clamped one, which keeps the glide from
                                    // starting outside the range.
                                    _scrollSpeed = (_offsetCurrent - _offsetPrevious) / (time - _lastMove);
                                }

                                _offsetPrevious = _offsetCurrent;
                                _lastMove = time;

                                ListScrolled?.Invoke(Offset);
                            }
                        }
                        else
                        {
                            var oldIndex = _insertIndex;
                            var newIndex = GetIndexAt(x, y);
                            // The drop slot moves only to a valid index whose child has
                            // CanHandleEvents false. IndexHovered fires only when the slot
                            // actually changes.
                            if (newIndex >= 0 && newIndex < _controls.Count && !_controls[newIndex].CanHandleEvents)
                            {
                                _insertIndex = newIndex;

                                if (_insertIndex != oldIndex)
                                {
                                    IndexHovered?.Invoke(_insertIndex);
                                }
                            }
                        }
                    }
                }

            }
        }

        public override bool HandleUp(int x, int y)
        {
            // Zeroed first so that AnimateList cannot start a drag after the release.
            _holdTime = 0;
            if (_focusedControl != null)
            {
                _focusedControl.HandleUp(x - _focusedControl.X, y - _focusedControl.Y);
                _focusedControl = null;
            }
            else
            {
                if (_insertIndex >= 0 && _insertIndex < _controls.Count)
                {
                    if (_insertIndex != _selectedIndex)
                    {
                        // Removing first shifts later items down by one, so inserting at
                        // _insertIndex lands the item where the gap was drawn. For example,
                        // dragging index 1 to 4 in A B C D E gives A C D E B.
                        var d = _controls.Remove(_selectedIndex);
                        _controls.Insert(_insertIndex, d);
                    }

                    _selectedIndex = _insertIndex;
                    IndexDropped?.Invoke(_selectedIndex);
                }
                else if (!_isMoving && _selectedIndex >= 0 && _selectedIndex < _controls.Count)
                {
                    FireIndexSelected();
                }
            }

            _ptAnchor = Point.Empty;
            _ptMouse = Point.Empty;
            _insertIndex = -1;
            _isMoving = false;
            _isMouseDown = false;
            _isScrolling = false;
            // All press, drag and scroll state is reset, and the scroll bar is shown after every
            // release.
            _scrollDisplayTime = ScrollTimeout;
            return true;
        }

        public Drawable Insert(int index, Drawable d)
        {
            // An index at or past the end appends through Add. Inserted children are disabled for
            // events, just as in Add.
            var inserted = index < Count ? base.Insert(0, 0, d, index) : Add(d);
            inserted.CanHandleEvents = false;
            CalculateMaxOffset();
            return inserted;
        }

        /// <summary>
        /// Jumps straight to an offset for the item without animation, and only when the list
        /// scrolls and index is above 0. When the items from index onward do not fill the panel,
        /// index is moved back by the leftover space divided by the item size, so the view is not
        /// left short at the end.
        /// </summary>
        public virtual void MoveToIndex(int index)
        {
            if (_offsetMax > 0 && index > 0)
            {
                var targetOffset = 0;
                int extraShift = DrawDivider ? 1 : 0;
                switch (_listOrientation)
                {
                    case Orientation.Horizontal:
                        {
                            var diff = Width - ((Count - index + 1) * ItemSize.Width + VisibilityMargin * 2);
                            if (diff > 0)
                            {
                                if (ItemSize.Width > 0)
                                {
                                    index -= diff / ItemSize.Width;
                                }
                            }

                            // The horizontal path steps by ItemSize.Width alone, while the
                            // vertical path adds Padding and the divider to each step.
                            targetOffset = VisibilityMargin * 2 + index * ItemSize.Width;
                            if (targetOffset < 0)
                            {
                                targetOffset = 0;
                            }

                            break;
                        }
                    case Orientation.Vertical:
                        {
                            var diff = Height - ((Count - index + 1) * (ItemSize.Height + Padding + extraShift * DividerHeight) + VisibilityMargin * 2);
                            if (diff > 0)
                            {
                                if (ItemSize.Height > 0)
                                {
                                    index -= diff / ItemSize.Height;
                                }
                            }

                            targetOffset = VisibilityMargin * 2 + index * (ItemSize.Height + Padding + extraShift * DividerHeight);
                            if (targetOffset < 0)
                            {
                                targetOffset = 0;
                            }

                            break;
                        }
                }

                _offsetCurrent = targetOffset;
                _scrollDisplayTime = ScrollTimeout;
            }
        }

        /// <summary>
        /// Returns null and changes nothing for an index out of range. Removing an item before the
        /// selection shifts _selectedIndex down and raises IndexSelected, so listeners get the new
        /// index of the same item.
        /// </summary>
        public Drawable Remove(int index)
        {
            Drawable removed = null;
            if (index >= 0 && index < _controls.Count)
            {
                removed = _controls.Remove(index);
                if (index < _selectedIndex)
                {
                    _selectedIndex--;
                    FireIndexSelected();
                }

                CalculateMaxOffset();
            }

            return removed;
        }

        public void Replace(Drawable source, Drawable target)
        {
            // The index is read before removal, so the target goes into the source's old slot.
            var i = IndexOf(source);
            Remove(source);
            Insert(i, target);
        }

        /// <summary>
        /// Selects by simulating a press and release 5 pixels inside the item's cell, so the full
        /// HandleDown and HandleUp path runs, including IndexSelected. The position is computed
        /// from ItemSize alone. For example, a vertical list with ItemSize.Height 40, index 3 and
        /// offset 0 gives y 125.
        /// </summary>
        public virtual void SelectItemByIndex(int index)
        {
            var x = _listOrientation == Orientation.Horizontal ? (ItemSize.Width * index) - _offsetCurrent + 5 : 5;
            var y = _listOrientation == Orientation.Horizontal ? 5 : (ItemSize.Height * index) - _offsetCurrent + 5;
            HandleDown(x, y);
            HandleUp(x, y);
        }

        public void SelectItemByTag(object tagValue)
        {
            var tmpIndex = -1;
            for (var i = 0; i < _controls.Count; i++)
            {
                // Equals is called on each child's Tag in order until one matches, so every child
                // before the match needs a non-null Tag. If nothing matches, no selection happens.
                if (_controls[i].Tag.Equals(tagValue))
                {
                    tmpIndex = i;
                    break;
                }
            }

            if (tmpIndex >= 0)
            {
                SelectItemByIndex(tmpIndex);
            }
        }
    }
}
