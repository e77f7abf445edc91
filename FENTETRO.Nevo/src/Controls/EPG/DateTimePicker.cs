/*
 * Shows a combobox-style button that opens a popup for choosing a date and a half-hour time slot
 * between two bounds. SetDateTimes passes the range and the initial choice to the popup, which
 * fills a date list on the left and a time list on the right. Choosing a date refills the time
 * list. Pressing and then selecting a time stores it and raises the popup's IndexSelected, which
 * the picker answers by closing the popup with OK. PopupClosed then releases the button, sets the
 * caption to "Today" or a short date, and raises DateTimeSlotSelected.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using com.fentetro.nevo.render;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls.EPG
{
    /// <summary>
    /// Height is fixed at ControlHeight; only the width comes from the caller.
    /// </summary>
    public class DateTimePicker : Panel
    {
        public const int ControlHeight = 42;
        private const int MarginSide = 15;
        private Button _button;
        private Label _text;
        private NevoTheme _theme;
        private DateTimePickerPopup _pickerMenu;

        public event DateTimeSelected DateTimeSlotSelected;

        public delegate void DateTimeSelected(DateTime time);

        /// <summary>
        /// The caption is inset by MarginSide and centred vertically at (42 - 20) / 2 = 11. The
        /// popup's content area is 360 by 240, so with its margins it measures 399 by 281.
        /// </summary>
        public DateTimePicker(NevoTheme theme, int width)
            : base(width, ControlHeight)
        {
            _theme = theme;
            _button = theme.CreateComboboxButton(Width, 12, Alignment.Left);
            Text title = new Text(_theme.GetFontFor(NevoTheme.Elements.SetupBackButton), NevoResourceManager.GetString("Today"));
            _text = new Label(title, width - 30, 20);
            _text.LabelAlignnment = Alignment.Left;
            _button.Add(MarginSide, (ControlHeight - _text.Height)/2, _text);
            Add(0, 0, _button);
            _button.Clicked += _button_Clicked;
            _pickerMenu = new DateTimePickerPopup(_theme, 360,240);
            _pickerMenu.IndexSelected += _pickerMenu_IndexSelected;
        }

        /// <summary>
        /// Reads straight from the popup, so it holds the value SetDateTimes passed until a time
        /// slot is picked.
        /// </summary>
        public DateTime SelectedTime { get { return _pickerMenu.SelectedTime; } }

        private void PopupClosed(Popup p)
        {
            // Pops the top of the active view's VisibleViews stack when there is one; any
            // exception is only logged, so the button reset and result handling below still run.
            try
            {
                if (NevoSmart.Instance.ActiveView != null && NevoSmart.Instance.ActiveView.VisibleViews.Count > 0)
                {
                    NevoSmart.Instance.ActiveView.VisibleViews.Pop();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            _button.IsPressed = false;
            var result = _pickerMenu.DialogResult;
            // Only an OK close, which _pickerMenu_IndexSelected produces once a time is chosen,
            // updates the caption and raises DateTimeSlotSelected.
            if (result == PopupResult.OK)
            {
                DateTime time = _pickerMenu.SelectedTime;
                UpdateText(time);
                if (DateTimeSlotSelected != null)
                {
                    DateTimeSlotSelected(time);
                }
            }
        }

        private void UpdateText(DateTime time)
        {
            // When IsSameDate matches the current time, the caption is the localized "Today"
            // string; otherwise it shows the abbreviated month and two-digit day, such as "Mar
            // 05".
            if (NevoCommon.Utils.TimeUtils.IsSameDate(time, DateTime.Now))
            {
                _text.Value = NevoResourceManager.GetString("Today");
            }
            else
            {
                _text.Value = time.ToString("MMM dd");
            }
        }

        private void _button_Clicked(Button sender)
        {
            _button.IsPressed = true;
            ShowDropDown(true);
        }
        /// <summary>
        /// The index is not needed, because the chosen time is already stored in the popup; closing
        /// with OK is what PopupClosed checks before reporting it.
        /// </summary>
        private void _pickerMenu_IndexSelected(int i)
        {
            _pickerMenu.Close(PopupResult.OK);
        }

        /// <summary>
        /// The popup's lists stay empty until this is called.
        /// </summary>
        public void SetDateTimes(DateTime start, DateTime end, DateTime selected)
        {
            _pickerMenu.SetDateTimes(start, end, selected);

            UpdateText(selected);
        }

        public void ShowDropDown(bool show)
        {
            if (show)
            {           
                // Places the popup 2 pixels below this control in parent coordinates, then uses
                // its screen rectangle to pull it back inside the root window. For example, a
                // right edge at 820 on an 800-wide window moves x 20 pixels left; bottom overflow
                // moves y up the same way.
                int x = X;
                int y = Y + Height + 2;
                Rectangle listRect = new Rectangle(x, y, _pickerMenu.Width, _pickerMenu.Height);
                Parent.ClientToScreen(ref listRect);
                if (listRect.Right > RootApp.Width)
                {
                    x = x + RootApp.Width - listRect.Right;
                }

                if (listRect.Bottom > RootApp.Height)
                {
                    y = y + RootApp.Height - listRect.Bottom;
                }                                       
                
                (RootApp as NevoSmart).ActiveView.CurrentVisibleView = _pickerMenu;
                // Needs a parent and a NevoSmart root. The popup becomes the active view's current
                // visible view before it is shown, and PopupClosed is passed as the close
                // callback.
                Parent.ShowPopup(_pickerMenu, PopupClosed, x, y);
            }
            else
            {
                // A Cancel result makes PopupClosed skip the caption update and the event.
                _pickerMenu.Close(PopupResult.Cancel);
            }
        }
    }

        /// <summary>
        /// Lays out two lists side by side over dark backgrounds inside a drop-down border; the
        /// width and height given are the content area, and the margins are added around it. Each
        /// list keeps at most one pressed Toggle by index, and the time list's pressed index
        /// decides which time a selection confirms.
        /// </summary>
        public class DateTimePickerPopup : Popup
        {
            public const int ItemHeight = 38;
            public const int ListMargin = 10;
            public const int MarginBottom = 21;
            public const int MarginLeft = 20;
            public const int MarginRight = 19;
            public const int MarginTop = 20;
            private Drawable _border;
            private DateTime _endTime;
            private GLFont _font;
            private ListPanel _listDate;
            private int _currentDateIndex = -1;
            private ListPanel _listTime;
            private int _currentTimeIndex = -1;

            private DateTime _selectedTime;
            private DateTime _startTime;
            private NevoTheme _theme;

            public event IntDelegate IndexSelected;

            public DateTimePickerPopup(NevoTheme theme, int width, int height)
                : base(width + MarginLeft + MarginRight, height + MarginTop + MarginBottom)
            {
                _theme = theme;
                _font = _theme.GetFontFor(NevoTheme.Elements.Hint);
                _border = theme.CreateDropDownBackground(Width, Height);
                Add(0, 0, _border);

                // Width of the left background. With the 360-wide content used by DateTimePicker,
                // x = 180 + 40 = 220, so the date list is 210 wide and the right background is 140
                // wide, holding a 110-wide time list at x 250.
                int x = width/2 + 20 + 20;

                Shape panelBG = new Shape(x, height, ShapeType.Square, Color.FromArgb(26, 26, 26));
                Add(MarginLeft, MarginTop, panelBG);

                _listDate = new ListPanel(width/2 + ListMargin + 20, height);
                _listDate.AllowSorting = false;
                _listDate.DrawDivider = true;
                _listDate.ClipControls = true;
                _listDate.DrawScrollPosition = false; // we don't want a scroll bar here...solid background looks odd
                _listDate.IndexSelected += DateList_IndexSelected;
                _listDate.IndexPressed += DateList_IndexPressed;
                _listDate.ItemSize = new Size(_listDate.Width, ItemHeight);
                _listDate.FitVisibleItems(6);
                _listDate.DrawDivider = true;
                Add(MarginLeft + ListMargin, MarginTop, _listDate);

                Shape rightBG =
                    new Shape(width - x, height, ShapeType.Square, Color.Black);
                Add(panelBG.Right, 20, rightBG);
                
                _listTime = new ListPanel(rightBG.Width - ListMargin - 20, height);
                _listTime.AllowSorting = false;
                _listTime.DrawDivider = true;
                _listTime.ClipControls = true;
                _listTime.ItemSize = new Size(_listTime.Width, ItemHeight);
                _listTime.IndexSelected += TimeList_IndexSelected;
                _listTime.IndexPressed += TimeList_IndexPressed;
                _listTime.FitVisibleItems(6);
                _listTime.DrawDivider = true;
                Add(rightBG.X + ListMargin, 20, _listTime);
            }



            public DateTime SelectedTime
            {
                get { return _selectedTime; }
            }

            /// <summary>
            /// Refills the time list with half-hour slots for date and clears the pressed index.
            /// The range's first day starts at the rounded start and runs until the day changes, so
            /// a start of 22:00 yields 22:00, 22:30, 23:00 and 23:30. The last day runs from
            /// midnight up to and including the rounded end, and any other day gets all 48 slots.
            /// </summary>
            private void AddTimes(DateTime date, bool selectTime)
            {
                _listTime.Clear();
                _currentTimeIndex = -1;
                if (NevoCommon.Utils.TimeUtils.IsSameDate(date, _startTime))
                {
                    for (DateTime d = _startTime; (d.Day == _startTime.Day); d = d.AddMinutes(30))
                    {
                        // A slot matches on day of month, hour and minute; if no slot matches, the
                        // index stays -1.
                        if (selectTime && (d.Day == _selectedTime.Day && d.Hour == _selectedTime.Hour &&
                                           d.Minute == _selectedTime.Minute))
                        {
                            _currentTimeIndex = _listTime.Count;
                        }
                        _listTime.Add(CreatTimeItem(d, _listTime.Width, ItemHeight));
                    }
                }
                else if (NevoCommon.Utils.TimeUtils.IsSameDate(date, _endTime))
                {
                    for (DateTime d = new DateTime(_endTime.Year, _endTime.Month, _endTime.Day);
                         d <= _endTime;
                         d = d.AddMinutes(30))
                    {
                        if (selectTime && (d.Day == _selectedTime.Day && d.Hour == _selectedTime.Hour &&
                                           d.Minute == _selectedTime.Minute))
                        {
                            _currentTimeIndex = _listTime.Count;
                        }
                        _listTime.Add(CreatTimeItem(d, _listTime.Width, ItemHeight));
                    }
                }
                else
                {
                    for (DateTime d = new DateTime(date.Year, date.Month, date.Day); (d.Day == date.Day); d = d.AddMinutes(30))
                    {
                        if (selectTime && (d.Day == _selectedTime.Day && d.Hour == _selectedTime.Hour &&
                                           d.Minute == _selectedTime.Minute))
                        {
                            _currentTimeIndex = _listTime.Count;
                        }
                        _listTime.Add(CreatTimeItem(d, _listTime.Width, ItemHeight));
                    }
                }

                // Only the initial fill from SetDateTimes selects a slot; refills after a date is
                // chosen leave the time list unselected.
                if (selectTime)
                {
                    _listTime.SelectedIndex = _currentTimeIndex;
                }
            }

            /// <summary>
            /// Builds a Toggle with a white caption for the normal state and a caption tinted
            /// ItemSelectedBackgroundColor for the pressed state, each with a right arrow. The
            /// caption shows weekday name, abbreviated month and two-digit day in the current
            /// culture, and Tag keeps the date for DateList_IndexSelected.
            /// </summary>
            private Drawable CreatDateItem(DateTime date, int width, int height, bool selected)
            {
                Panel panelUnSelected = new Panel(width, height);
                string txt = date.ToString("dddd, MMM dd", CultureInfo.CurrentCulture);
                Text title = new Text(_font, txt);
                title.Tint = Color.White;
                panelUnSelected.Add(0, panelUnSelected.CenterY - title.CenterY, title); // center title

                Image arrow = new Image(_theme[NevoTheme.ImageResource.rightarrow]);
                panelUnSelected.Add(panelUnSelected.Right - arrow.Width - 5, panelUnSelected.CenterY - arrow.CenterY,
                                    arrow);

                Panel panelSelected = new Panel(width, height);
                Text title2 = new Text(_font, txt);
                title2.Tint = NevoTheme.ItemSelectedBackgroundColor;
                panelSelected.Add(0, panelSelected.CenterY - title2.CenterY, title2); // center title
                arrow = new Image(_theme[NevoTheme.ImageResource.rightarrow]);
                panelSelected.Add(panelSelected.Right - arrow.Width - ListMargin, panelSelected.CenterY - arrow.CenterY,
                                    arrow);
      

                return new Toggle(panelUnSelected, panelSelected, null, null) {Tag = date, IsPressed = selected};
            }

            private Drawable CreatTimeItem(DateTime time, int width, int height)
            {  
                // A 12-hour caption such as 9:30 PM is used unless Use12Hours is off, which gives
                // 21:30; Tag keeps the DateTime for TimeList_IndexSelected.
                string format = "h:mm tt";
                if (!NevoResourceManager.Use12Hours)
                {
                    format = "HH:mm";
                }

                Text title2 = new Text(_font, time.ToString(format));
                title2.Tint = Color.White;
                Text title = new Text(_font, time.ToString(format));
                title.Tint =NevoTheme.ItemSelectedBackgroundColor;

                return new Toggle(title2, title, null, null) { Tag = time };
            }

            private void DateList_IndexPressed(int i)
            {
                // Keeps at most one date toggle pressed: the previously pressed one is released
                // before i is pressed, and -1 only releases.
                if (_currentDateIndex >= 0)
                {
                    (_listDate[_currentDateIndex] as Toggle).IsPressed = false;
                }
                if (i >= 0)
                {
                    (_listDate[i] as Toggle).IsPressed = true;
                }

                _currentDateIndex = i;
            }

            private void DateList_IndexSelected(int i)
            {
                // Shows the chosen day's slots without selecting one, so a time has to be picked
                // again.
                AddTimes((DateTime) _listDate[i].Tag, false);
            }


            private void TimeList_IndexPressed(int i)
            {
                // Same bookkeeping as the date list; the index stored here is the one
                // TimeList_IndexSelected reads.
                if (_currentTimeIndex >= 0)
                {
                    (_listTime[_currentTimeIndex] as Toggle).IsPressed = false;
                }
                if (i >= 0)
                {
                    (_listTime[i] as Toggle).IsPressed = true;
                }

                _currentTimeIndex = i;
            }

            private void TimeList_IndexSelected(int i)
            {
                // Reads the time from the pressed index rather than from i, so it depends on
                // TimeList_IndexPressed having run first.
                _selectedTime = (DateTime) _listTime[_currentTimeIndex].Tag;
                if (IndexSelected != null)
                {
                    IndexSelected(i);
                }
            }

            public void SetDateTimes(DateTime start, DateTime end, DateTime selectedDateTime)
            {
                // Rebuilds both lists. When start is not before end, the lists stay empty and the
                // earlier range and selection are kept.
                _listDate.Clear();
                _listTime.Clear();
                _currentDateIndex = -1;
                if (start < end)
                {
                    _startTime = NevoCommon.Utils.TimeUtils.RoundDownTo(start, 30);
                    _endTime = NevoCommon.Utils.TimeUtils.RoundDownTo(end, 30);
                    _selectedTime = selectedDateTime;

                    DateTime startDate = new DateTime(start.Year, start.Month, start.Day);
                    DateTime endDate = new DateTime(end.Year, end.Month, end.Day);
                    // The day after the end date is the exclusive bound, so the end day is
                    // included; for example, Monday 22:00 to Wednesday 03:00 gives three date
                    // rows.
                    endDate = endDate.AddDays(1);

                    for (DateTime d = startDate; !NevoCommon.Utils.TimeUtils.IsSameDate(d, endDate); d = d.AddDays(1))
                    {
                        bool selected = NevoCommon.Utils.TimeUtils.IsSameDate(d, selectedDateTime);
                        Drawable item = CreatDateItem(d, _listDate.Width, ItemHeight, selected);
                        if (selected)
                        {
                            _currentDateIndex = _listDate.Count;
                        }
                        _listDate.Add(item);
                    }

                    AddTimes(selectedDateTime, true);
                    // Selects the date row matching selectedDateTime, or assigns -1 when no row
                    // matched.
                    _listDate.SelectedIndex = _currentDateIndex;
                }
            }
    }
}
