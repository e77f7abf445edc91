using System;
using System.Collections.Generic;
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Services.EPG.Model;

namespace com.fentetro.control
{
    /// <summary>
    /// One channel row of the programme guide. On the left, in the channel button column, the
    /// favourite star and the channel button (logo and channel number; a tap tunes the channel). On
    /// the right, the slots the guide shows from the start slot (two hours), with a cell per airing,
    /// as wide as the part of the airing in the slots. Where no airing is loaded yet a cell waits for
    /// the airing after the previous one. Moving a slot on or back rebuilds the cells from the
    /// channel's linked airings.
    /// </summary>
    public class ChanGuideItem : Panel
    {
        private const int Margin = 3;
        private const int FavoriteSize = 28;
        private const int LogoWidth = 46;
        private const int LogoHeight = 18;
        private const int WindowMinutes = Timeline.DefaultVisibleWindowMinutes;
        private const int SlotMinutes = Timeline.TimelineIntervalMinutes;
        private const int CellsLeft = ChannelGuideView.ChannelButtonSize + 5;

        private readonly NevoTheme _theme;
        private readonly TvChannel _channel;
        private readonly string _channelKey;
        private readonly GLFont _font;
        private readonly Toggle _favorite;
        private readonly Button _channelButton;
        private readonly List<ChanGuideCell> _cells = new List<ChanGuideCell>();
        private TvAiring _firstAiring;
        private DateTime _startTimeSlot;

        public event ChannelButtonClicked ChannelButtonClicked;
        public event FavoriteChecked FavoriteChecked;
        public event Action<TvChannel, ChanGuideCell> ChannelGuideItemClicked;

        public ChanGuideItem(NevoTheme theme, GuideResources resources, ChannelGuideResult result, int width, int height,
            DateTime startTimeSlot, bool isFavoriteChannel)
            : base(width, height)
        {
            _theme = theme;
            _channel = result.Channel;
            _channelKey = result.ChannelKey;
            _font = theme.GetFont(12);
            _startTimeSlot = startTimeSlot;
            _firstAiring = result.Airings.Count > 0 ? result.Airings[0] : null;

            Image off = new Image(theme[NevoTheme.Setup.fav]);
            Image on = new Image(theme[NevoTheme.Setup.favon]);
            off.Width = off.Height = on.Width = on.Height = FavoriteSize;
            _favorite = new Toggle(off, on, null, null);
            _favorite.IsPressed = isFavoriteChannel;
            _favorite.StateChanged += OnFavoriteStateChanged;
            Add(Margin, (height - FavoriteSize) / 2, _favorite);

            int buttonWidth = ChannelGuideView.ChannelButtonSize - FavoriteSize - Margin * 2;
            Image up = new Image(theme[NevoTheme.Setup.channelbutton]);
            Image down = new Image(theme[NevoTheme.Setup.channelbuttondown]);
            up.Width = down.Width = buttonWidth;
            up.Height = down.Height = height - Margin * 2;
            Drawable logo = ChannelUIHelper.GetChannelLogo(_channel.DisplayName, _channel.SourceId, resources, _font,
                Color.White, LogoWidth, LogoHeight);
            Text number = new Text(_font, _channel.DisplayChannel);
            _channelButton = new Button(up, down, logo, number, Orientation.Vertical);
            _channelButton.Clicked += OnChannelButtonClicked;
            Add(FavoriteSize + Margin * 2, Margin, _channelButton);

            BuildCells();
        }

        /// <summary>
        /// The channel number shown (the room's own number when it has one).
        /// </summary>
        public string Channel
        {
            get { return _channel.DisplayChannel; }
        }

        public TvChannel TVChannel
        {
            get { return _channel; }
        }

        public bool IsFavoriteChannel
        {
            get { return _favorite.IsPressed; }
            set { _favorite.IsPressed = value; }
        }

        public DateTime StartTimeSlot
        {
            get { return _startTimeSlot; }
        }

        public void ClearHandlers()
        {
            ChannelButtonClicked = null;
            FavoriteChecked = null;
            ChannelGuideItemClicked = null;
        }

        public void MoveToNextSlot()
        {
            MoveTo(_startTimeSlot.AddMinutes(SlotMinutes));
        }

        public void MoveToPrevSlot()
        {
            MoveTo(_startTimeSlot.AddMinutes(-SlotMinutes));
        }

        /// <summary>
        /// The first airing at the new start is found along the channel's links; when they do not
        /// reach it, the guide's window (already moved there) gives it.
        /// </summary>
        private void MoveTo(DateTime start)
        {
            TvAiring airing = _firstAiring;
            while (airing != null && airing.AiringEndTime <= start)
            {
                airing = airing.Next;
            }
            while (airing != null && airing.AiringTime > start && airing.Previous != null &&
                   airing.Previous.AiringEndTime > start)
            {
                airing = airing.Previous;
            }
            if (airing == null || airing.AiringTime >= start.AddMinutes(WindowMinutes))
            {
                airing = RoviDataManager.Instance.GetFirstAiringInWindow(_channelKey);
            }

            lock (this)
            {
                _startTimeSlot = start;
                _firstAiring = airing;
                BuildCells();
            }
        }

        /// <summary>
        /// One cell per airing from the first one, placed by time; the rest of the row, when the
        /// airings run out, is one cell that fills in once the next airing is loaded.
        /// </summary>
        private void BuildCells()
        {
            foreach (ChanGuideCell cell in _cells)
            {
                cell.CellClicked -= OnCellClicked;
                Remove(cell);
            }
            _cells.Clear();

            DateTime end = _startTimeSlot.AddMinutes(WindowMinutes);
            DateTime time = _startTimeSlot;
            TvAiring previous = null;
            TvAiring airing = _firstAiring;
            while (time < end)
            {
                if (airing == null || airing.AiringTime >= end)
                {
                    AddCell(null, previous, time, end, false, false);
                    break;
                }
                if (airing.AiringTime > time)
                {
                    // Nothing loaded between the previous airing and this one.
                    AddCell(null, previous, time, airing.AiringTime, false, false);
                    time = airing.AiringTime;
                }
                if (airing.AiringEndTime > time)
                {
                    DateTime cellEnd = airing.AiringEndTime < end ? airing.AiringEndTime : end;
                    AddCell(airing, previous, time, cellEnd, airing.AiringTime < _startTimeSlot, airing.AiringEndTime > end);
                    time = cellEnd;
                }
                previous = airing;
                airing = airing.Next;
            }
        }

        private void AddCell(TvAiring airing, TvAiring previous, DateTime from, DateTime to, bool leftContinued, bool rightContinued)
        {
            int x0 = XOf(from);
            int x1 = XOf(to);
            if (x1 - x0 <= 0)
            {
                return;
            }
            var cell = new ChanGuideCell(_theme, airing, previous, _font, x1 - x0, Height, leftContinued, rightContinued);
            cell.CellClicked += OnCellClicked;
            _cells.Add(cell);
            Add(x0, 0, cell);
        }

        private int XOf(DateTime time)
        {
            double minutes = (time - _startTimeSlot).TotalMinutes;
            return CellsLeft + (int)Math.Round(minutes * (Width - CellsLeft) / WindowMinutes);
        }

        private void OnCellClicked(ChanGuideCell cell)
        {
            if (ChannelGuideItemClicked != null)
            {
                ChannelGuideItemClicked(_channel, cell);
            }
        }

        private void OnChannelButtonClicked(Button sender)
        {
            if (ChannelButtonClicked != null)
            {
                ChannelButtonClicked(_channel.DisplayChannel, sender);
            }
        }

        private void OnFavoriteStateChanged(Button sender)
        {
            if (FavoriteChecked != null)
            {
                FavoriteChecked(_channel.ChannelFavoriteName, _favorite.IsPressed);
            }
        }

        public override bool Draw(int deltaMs)
        {
            lock (this)
            {
                return base.Draw(deltaMs);
            }
        }
    }
}
