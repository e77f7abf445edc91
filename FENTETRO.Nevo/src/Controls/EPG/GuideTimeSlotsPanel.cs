/*
 * Draws the guide's time-line header: a horizontally scrolling row of half-hour labels over a
 * three-part background that is widened to fit whole tiles. The list holds slots + 2 items, one
 * extra half hour on each side, and is positioned at index 1 so the first slot shown is
 * StartTimeSlot. MoveToLeft and MoveToRight only arm a slide. Draw advances the slide on each
 * frame, and when it ends the list swaps one item at an edge, returns to index 1 and raises
 * SlidingAnimationCompleted.
 */
using System;
using System.Drawing;

namespace FENTETRO.Nevo.Controls.EPG
{
    public class GuideTimeSlotsPanel : com.fentetro.nevo.render.Panel
    {
        /// <summary>
        /// Each frame, the slide's running step grows by one fifth of the slot width.
        /// </summary>
        private const int AnimationInterval = 5;
        private const int DefaultTimeSlots = 4;
        private const int PanelHeight = 38;
        private const int TimeLabelOffset = 10;
        private int _animated;
        private int _animateWidth;
        private DateTime _endTime;
        private com.fentetro.nevo.render.GLFont _font;
        private int _slots;
        private int _slotWidth;
        private DateTime _startTime;
        private com.fentetro.nevo.render.Image _timeMarker;
        private com.fentetro.nevo.render.ListPanel _timeSlotsList;

        public event com.fentetro.nevo.render.EmptyDelegate SlidingAnimationCompleted;

        public GuideTimeSlotsPanel(NevoTheme theme, int width, int slots)
            : base(width, PanelHeight)
        {
            _font = theme.GetFont(14);
            ClipControls = true;
            com.fentetro.nevo.render.CompositeDrawable d = new com.fentetro.nevo.render.CompositeDrawable(theme[NevoTheme.Setup.guidetimelineleft], theme[NevoTheme.Setup.guidetimelinetile],
                theme[NevoTheme.Setup.guidetimelineright]);
            d.Scale = false;
            // Rounds the middle part up to a whole number of tiles. Example: left cap 20, tile 30,
            // width 410 gives k = 370, and 370 % 30 = 10, so k = 12 * 30 + 30 = 390 and the panel
            // width becomes 430.
            int k = width - theme[NevoTheme.Setup.guidetimelineleft].Width*2;
            var newPartWidth = (k%theme[NevoTheme.Setup.guidetimelinetile].Width != 0 ? theme[NevoTheme.Setup.guidetimelinetile].Width : 0);
            k = (k/theme[NevoTheme.Setup.guidetimelinetile].Width)*theme[NevoTheme.Setup.guidetimelinetile].Width + newPartWidth;
            width = d.Width = k + theme[NevoTheme.Setup.guidetimelineleft].Width*2;
            Width = width;
            Add(0, 0, d);
            // The slot width is the middle part divided by the number of slots, using integer
            // division; for example, 390 / 4 = 97.
            width = d.Width - theme[NevoTheme.Setup.guidetimelineleft].Width*2;
            _slots = slots;
            _slotWidth = width/slots;
            _startTime = FENTETRO.NevoCommon.Utils.TimeUtils.RoundDownTo(System.DateTime.Now, 30);
            // The end time is the start of the last slot; for example, with 4 slots and a start of
            // 14:30, it is 16:00.
            _endTime = _startTime.AddMinutes((_slots*30) - 30);
            _timeSlotsList = new com.fentetro.nevo.render.ListPanel(width, PanelHeight, com.fentetro.nevo.render.Orientation.Horizontal);
            _timeSlotsList.ItemSize = new Size(_slotWidth, PanelHeight);
            _timeSlotsList.DrawScrollPosition = false;
            // The header ignores input: the list does not handle events, and HandleDown reports
            // every press as not handled.
            _timeSlotsList.CanHandleEvents = false;
            Add(theme[NevoTheme.Setup.guidetimelineleft].Width, 0, _timeSlotsList);
            _timeMarker = new com.fentetro.nevo.render.Image(theme[NevoTheme.Setup.timemarker]);
            UpdateTimeSlots();
        }

        public DateTime EndTimeSlot
        {
            get { return _endTime; }
        }

        public DateTime StartTimeSlot
        {
            get { return _startTime; }
            set
            {
                DateTime t = FENTETRO.NevoCommon.Utils.TimeUtils.RoundDownTo(value, 30);
                // The labels are rebuilt only when the rounded time actually changes.
                if (_startTime != t)
                {
                    _startTime = t;
                    _endTime = _startTime.AddMinutes((_slots*30) - 30);
                    UpdateTimeSlots();
                }
            }
        }

        public override bool Draw(int deltaMs)
        {
            AnimateTimeSlots();
            return base.Draw(deltaMs);
        }

        public override bool HandleDown(int x, int y)
        {
            return false;
        }

        public void MoveToLeft()
        {
            _animated = 0;
            // A positive width makes the finished slide append a later half hour, while
            // MoveToRight's negative width prepends an earlier one.
            _animateWidth = _slotWidth;
        }

        public void MoveToRight()
        {
            _animated = 0;
            _animateWidth = -_slotWidth;
        }

        private void AnimateTimeSlots()
        {
            if (_animateWidth != 0)
            {
                bool right = _animateWidth < 0;
                // _animated accumulates and is added to Offset on each frame until it passes the
                // target. Example: for a width of 97 the step is 19, so the frames add 19, 38, 57,
                // 76 and 95, and the sixth frame (114) ends the slide.
                _animated += _animateWidth/AnimationInterval;
                if (_animated >= _animateWidth && _animateWidth > 0 || _animated <= _animateWidth && _animateWidth < 0)
                {
                    _animateWidth = 0;
                    HandleAnimatedFinished(right);
                }
                else
                {
                    _timeSlotsList.Offset += _animated;
                }
            }
        }

        private void HandleAnimatedFinished(bool right)
        {
            // Blocks the drawing thread, polling every 50 ms, until RoviDataManager reports that
            // it is no longer loading.
            while (FENTETRO.Nevo.EPG.RoviDataManager.Instance.IsLoading)
            {
                System.Threading.Thread.Sleep(50);
            }
            if (right)
            {
                // Sliding right puts the half hour before the first item at the front, drops the
                // last item and moves back to index 1.
                DateTime t = ((TimeSlotItem) _timeSlotsList[0]).Time.AddMinutes(-30);
                TimeSlotItem item = new TimeSlotItem(_font, t, _slotWidth, PanelHeight, _timeMarker);
                _timeSlotsList.Insert(0, item);
                _timeSlotsList.Remove(_timeSlotsList.Count - 1);
                _timeSlotsList.MoveToIndex(1);
            }
            else
            {
                // Sliding left appends the half hour after the last item, for example 17:00 after
                // 16:30, and drops the first item.
                DateTime t = ((TimeSlotItem) _timeSlotsList[_timeSlotsList.Count - 1]).Time.AddMinutes(30);
                TimeSlotItem item = new TimeSlotItem(_font, t, _slotWidth, PanelHeight, _timeMarker);
                _timeSlotsList.Add(item);
                _timeSlotsList.Remove(0);
                _timeSlotsList.MoveToIndex(1);
            }
            if (SlidingAnimationCompleted != null)
            {
                SlidingAnimationCompleted();
            }
        }

        private void UpdateTimeSlots()
        {
            _timeSlotsList.Clear();
            DateTime t = _startTime.AddMinutes(0);
            // With a start of 14:30 and 4 slots, the list becomes 14:00, 14:30, 15:00, 15:30,
            // 16:00 and 16:30, and index 1 shows 14:30 first.
            DateTime tm = t.AddMinutes(-30);
            TimeSlotItem item = new TimeSlotItem(_font, tm, _slotWidth, PanelHeight, _timeMarker);
            _timeSlotsList.Add(item);
            for (int i = 0; i < _slots; i++)
            {
                item = new TimeSlotItem(_font, t, _slotWidth, PanelHeight, _timeMarker);
                _timeSlotsList.Add(item);
                t = t.AddMinutes(30);
            }
            item = new TimeSlotItem(_font, t, _slotWidth, PanelHeight, _timeMarker);
            _timeSlotsList.Add(item);
            _timeSlotsList.MoveToIndex(1);
        }

        private class TimeSlotItem : com.fentetro.nevo.render.Panel
        {
            /// <summary>
            /// Read back by HandleAnimatedFinished to work out the neighbouring half hour.
            /// </summary>
            public DateTime Time;

            public TimeSlotItem(com.fentetro.nevo.render.GLFont font, DateTime time, int width,
                int height, com.fentetro.nevo.render.Image marker) : base(width, height)
            {
                Time = time;
                com.fentetro.nevo.render.Text t = null;
                // NevoResourceManager.Use12Hours chooses between 12-hour labels with AM/PM and
                // 24-hour labels.
                if (NevoResourceManager.Use12Hours)
                {
                    t = new com.fentetro.nevo.render.Text(font, time.ToString("h:mm tt"));
                }
                else
                {
                    t = new com.fentetro.nevo.render.Text(font, time.ToString("HH:mm"));
                }
                Add(15, CenterY - t.CenterY, t);
                if (marker != null)
                {
                    // The marker goes at the right edge, vertically centred; the same Image
                    // instance is passed to every item.
                    Add(Width - marker.Width - 1, CenterY - marker.CenterY, marker);
                }
            }
        }
    }
}
