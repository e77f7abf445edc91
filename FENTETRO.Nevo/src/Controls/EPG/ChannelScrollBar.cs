/*
 * Draws a vertical channel index for the guide. When there are more than nine channels, it lays
 * out a channel label at the start of each group of channels and one at the last channel, with
 * dash markers between them. It also records a fractional y position for every channel and shows a
 * draggable handle. SetChannels builds the labels and the position table. The Channel setter moves
 * the handle to a recorded position without raising anything. Pressing or dragging stores the
 * pointer in _ptMouse, moves the handle and raises ChannelSelected with the channel found for that
 * pointer position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Utils;
using TimeUtils = FENTETRO.NevoCommon.Utils.TimeUtils;

namespace FENTETRO.Nevo.Controls.EPG
{
    public class ChannelScrollBar : Panel
    {
        /// <summary>
        /// Number of label slots the bar height is divided into; SetChannels builds the bar only
        /// when there are more channels than this.
        /// </summary>
        private const int ChannelSections = 9;
        private const int HandleWidth = 30;
        private const int LabelHeight = 20;
        /// <summary>
        /// Serves both as the argument to GetFont in the constructor and as the minimum vertical
        /// pointer travel, in pixels, before a drag moves the handle.
        /// </summary>
        private const int OffsetTraveled = 10;

        private string _channel;
        /// <summary>
        /// One entry per channel in list order, with Position never decreasing;
        /// FireChannelChangedEvent relies on that order to stop at the first entry below the
        /// pointer.
        /// </summary>
        private List<ChanItem> _channelPositions = new List<ChanItem>();
        private bool _dragging;
        private GLFont _font;
        /// <summary>
        /// Last pointer position, used for hit testing and as the reference point for drag
        /// distance; reset to Point.Empty on release.
        /// </summary>
        private Point _ptMouse;
        private Image _scrollHandle;
        private NevoTheme _theme;
        private int _total;

        public ChannelScrollBar(NevoTheme theme, int width, int height)
            : base(width, height)
        {
            _theme = theme;
            _font = _theme.GetFont(OffsetTraveled);
            _scrollHandle = new Image(theme[NevoTheme.Setup.changuidescrollhandle]);
            _scrollHandle.Visible = false;
        }

        public string Channel
        {
            get { return _channel; }
            set
            {
                // Looks the value up first as a channel number, then as a zero-based index into
                // the position table, so "3" with no channel numbered "3" picks the fourth entry.
                // An unknown value leaves the handle where it is, and ChannelSelected is not
                // raised.
                _channel = value;
                if (_scrollHandle != null)
                {
                    ChanItem item = _channelPositions.Where(t => t.Number == _channel).FirstOrDefault();
                    if (item == null)
                    {
                        int n = -1;
                        if (int.TryParse(_channel, out n) && n >= 0 && n < _channelPositions.Count)
                        {
                            item = _channelPositions[n];
                        }
                    }

                    if (item != null)
                    {
                        _scrollHandle.Y = (int) item.Position;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless ChannelSelected has a subscriber, so without one neither _channel
        /// nor the handle changes.
        /// </summary>
        private void FireChannelChangedEvent()
        {
            if (ChannelSelected != null)
            {
                // A label under the pointer wins: its Tag becomes the channel and the handle snaps
                // to the label's top.
                int i = SearchChannel();
                if (i >= 0)
                {
                    _channel = _controls[i].Tag as string;
                    _scrollHandle.Y = _controls[i].Y;
                    ChannelSelected(_channel);
                }
                else
                {
                    // With no label hit, the handle follows the pointer and the scan keeps the
                    // last channel whose position is at or above the pointer Y. In the 90-channel
                    // example, Y 47 stops at position 48 and picks the 24th channel, which sits at
                    // 46. A pointer above 0 picks nothing.
                    _scrollHandle.Y = _ptMouse.Y;
                    ChanItem c = null;
                    foreach (ChanItem item in _channelPositions)
                    {
                        if (_ptMouse.Y < (int) item.Position)
                        {
                            break;
                        }
                        c = item;
                    }
                    if (c != null)
                    {
                        _channel = c.Number;
                        ChannelSelected(_channel);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index in _controls of a Label containing the pointer, or -1. Each pass tests
        /// the middle of the range, then drops one control from the start if that middle control
        /// lies wholly above the pointer, otherwise one from the end, so the loop makes at most one
        /// pass per control.
        /// </summary>
        private int SearchChannel()
        {
            int result = -1;
            int start = 0;
            int end = _controls.Count - 1;
            while (start <= end)
            {
                int i = start + (end - start) / 2;
                if (_controls[i] is Label && _controls[i].Contains(_ptMouse.X, _ptMouse.Y))
                {
                    result = i;
                    break;
                }
                if (_controls[i].Bottom < _ptMouse.Y)
                {
                    start++;
                }
                else
                {
                    end--;
                }
            }

            return result;
        }

        #region Overrides of Panel

        /// <summary>
        /// Reacts only when the handle is visible, that is after SetChannels received more than
        /// nine channels; the press is reported as handled either way.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            if (_scrollHandle != null && _scrollHandle.Visible)
            {
                _ptMouse = new Point(x, y);

                FireChannelChangedEvent();
                _dragging = true;
            }
            return true;
        }

        public override void HandleMove(int x, int y)
        {
            if (_dragging)
            {
                // Measured from the last accepted pointer position rather than the press point,
                // because _ptMouse is updated after each step.
                int offset = y - _ptMouse.Y;
                if (Math.Abs(offset) >= OffsetTraveled)
                {
                    // The handle moves by the same offset, kept inside the bar. For example,
                    // handle Y 50, last pointer Y 100 and pointer at 115 give offset 15 and handle
                    // Y 65.
                    int n = _scrollHandle.Y + offset;
                    if (n + _scrollHandle.Height > Height)
                    {
                        n = Height - _scrollHandle.Height;
                    }
                    else if (n < 0)
                    {
                        n = 0;
                    }

                    _scrollHandle.Y = n;

                    // The stored pointer is clamped to the same range, so the next hit test and
                    // offset start inside the bar.
                    if (y < 0)
                    {
                        y = 0;
                    }

                    if (y > Height - _scrollHandle.Height)
                    {
                        y = Height - _scrollHandle.Height;
                    }

                    _ptMouse = new Point(x, y);
                    FireChannelChangedEvent();
                }
            }
        }

        public override bool HandleUp(int x, int y)
        {
            // Ends the drag; HandleMove ignores movement until the next accepted press.
            _dragging = false;
            _ptMouse = Point.Empty;
            return true;
        }

        #endregion

        public void SetChannels(List<string> channels)
        {
            // The reset runs before the count check, so every call replaces all labels and
            // positions, and null or a short list leaves nothing behind.
            Clear();
            _channelPositions = new List<ChanItem>();
            _total = 0;
            _scrollHandle.Visible = false;

            // Fewer than or equal to ChannelSections channels leaves the bar empty with the handle
            // hidden.
            if (channels != null && channels.Count > 0 && channels.Count > ChannelSections)
            {
                _scrollHandle.Visible = true;
                Add(CenterX - _scrollHandle.CenterX + 2, 0, _scrollHandle);
                _total = channels.Count;
                // Worked example: Height 200, 90 channels gives count = 20 pixels between labels,
                // section = 10 channels per label, jump = 2 pixels per channel.
                int count = (Height - LabelHeight)/ChannelSections;
                int section = (_total + ChannelSections - 1)/ChannelSections;
                // jump is pixels per channel, so the positions within a section spread across the
                // spacing between two labels.
                float jump = (float) count/section;

                float yScroll = 0;
                int y = 0;

                for (int i = 0; i < _total; i++)
                {
                    // Position within the current group; 0 starts a group, which gets a channel
                    // label at y and restarts the fractional position there.
                    int offset = i%section;

                    if ((offset == 0) || (i == _total - 1))
                    {
                        Label l = new Label(new Text(_font, channels[i], Width) {Tint = Color.Black}, Width, LabelHeight);
                        Add(0, y, l);
                        l.Tag = channels[i];
                        yScroll = y;
                        y += count;
                    }
                    else if ((offset > 0) && (offset == (section/2)))
                    {
                        // A mid-group channel gets a dash half a spacing above y, which by now
                        // points at the next group's label; in the 90-channel example the sixth
                        // channel puts a dash at 10.
                        Label l = new Label(new Text(_font, "-") {Tint = Color.Black}, Width, LabelHeight);
                        Add(0, y - count/2, l);
                        l.Tag = channels[i];
                    }

                    // Every channel gets an entry, labelled or not; within a group the positions
                    // step by jump, so the next group starts exactly at its label's y.
                    _channelPositions.Add(new ChanItem(channels[i], yScroll));
                    yScroll += jump;
                }

                NevoSmart.Instance.RequestRedraw();
            }
        }

        public event StringDelegate ChannelSelected;

        #region Nested type: ChanItem

        /// <summary>
        /// Pairs a channel string with the y coordinate on the bar where the handle stands for that
        /// channel.
        /// </summary>
        private class ChanItem
        {
            public float Position;
            public string Number = "";

            public ChanItem(string num, float pos)
            {
                Number = num;
                Position = pos;
            }
        }

        #endregion
    }
}
