/*
 * Shows a channel-by-channel TV guide: a title, a date/time picker, a strip of time slots, a
 * scrolling list of channel rows, and a side scrollbar that jumps to a channel. Guide data arrives
 * through the base view's init callbacks, Refresh, and the guide data manager's TimePicked event.
 * Each of these paths hands the airings to SetChannels, PostLoadChannels or LoadPreChannels. Those
 * methods build ChanGuideItem rows on a background task and pass them through RefreshGuideStart,
 * RefreshGuideAddItem and RefreshGuideEnd into the list and the scrollbar. The load tasks share
 * _loading, _abort and _eventLoading, so CheckLoadingTask must run before a new load to stop one
 * that is still running. Swipes on the list and picks in the date picker move the shown window 30
 * minutes at a time, guarded by _TimeSlotsSwiping and _dateTimePicked so that only one move runs
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using com.fentetro.control;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Controls.EPG.About;
using FENTETRO.Nevo.EPG;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using Label = com.fentetro.nevo.render.Label;

namespace FENTETRO.Nevo.Controls.EPG
{
    /// <summary>
    /// _currentItems, _currentRoom, _currentTimeSlot, _timer, _timerNextTimeSlot, the two masks,
    /// _busy and the program info dialog are not declared in this class and are inherited from
    /// BaseGuideView.
    /// </summary>
    public class ChannelGuideView : BaseGuideView
    {
        
        /// <summary>
        /// The date picker is built with this width, and the time-slot strip gets the rest of the
        /// title width after this column plus 5 pixels.
        /// </summary>
        public const int ChannelButtonSize = 140;
        /// <summary>
        /// Height of every row in the channel list; it is set through _list.ItemSize.
        /// </summary>
        private const int GuideCellHeight = 60;
        private const int MoveThreshold = 10;
        /// <summary>
        /// The scrollbar sits directly to the right of the list, so the list and the title lose
        /// this width. For example, a view width of 1280 gives a title width of 1280 - 25 - 50 =
        /// 1205.
        /// </summary>
        private const int ScrollbarWidth = 50;
        private const int SideMargin = 25;
        /// <summary>
        /// Once a load has built this many rows, the waiting dialog is hidden even though the task
        /// keeps adding channels. The Visible setter also uses this count to decide whether to show
        /// the dialog again.
        /// </summary>
        private const int InitialLoadingItemsCount = 50;
        /// <summary>
        /// Milliseconds that a date/time pick may stay unanswered before
        /// _timerCheckDateTimePicked_Elapsed unlocks new picks.
        /// </summary>
        private const int TimerCheckForDateTimePicked = 20000;

        
        #region Fields (22)
        /// <summary>
        /// Side scrollbar that shows channel labels; selecting a label scrolls the list to the
        /// matching row through _channelIndexList.
        /// </summary>
        private ChannelScrollBar _chanScrollbar;
        /// <summary>
        /// Cell whose program info dialog is open; it is unselected again in
        /// HandleProgramInfoClosed.
        /// </summary>
        private ChanGuideCell _currentSelectedCell;
        /// <summary>
        /// Row of the channel whose program info dialog is open, so that OnFavoriteChecked can
        /// update its favourite flag.
        /// </summary>
        private ChanGuideItem _currentSelectedChannel;
        /// <summary>
        /// Maps a channel label to the index of its row in _list. Only the first row with a given
        /// label is stored.
        /// </summary>
        private Dictionary<string, int> _channelIndexList = new Dictionary<string, int>();
        private DateTimePicker _dateTimePicker;
        private ChannelFilter _filter;
        /// <summary>
        /// Resources that the current rows are built with; each load replaces them with the
        /// resources it was given.
        /// </summary>
        private GuideResources _guideResources;
        private GuideTimeSlotsPanel _guideTimeSlots;
        private ChanGuideListPanel _list;

        /// <summary>
        /// Background task of the running load, or null. It is cleared inside _objLoading when the
        /// task ends.
        /// </summary>
        private Task _taskLoading;
        /// <summary>
        /// Guards the hand-off between CheckLoadingTask and the end of a load task: resetting or
        /// setting _eventLoading, clearing _taskLoading, and resetting _abort.
        /// </summary>
        private object _objLoading = new object();
        /// <summary>
        /// Held while _currentItems is changed or walked in AddChannelItem,
        /// HandleFavoriteChannelsChanged and RefreshGuide.
        /// </summary>
        private object _objItems = new object();
        /// <summary>
        /// Signalled by a load task as it finishes; CheckLoadingTask waits on it after asking a
        /// load to abort.
        /// </summary>
        private ManualResetEvent _eventLoading = new ManualResetEvent(false);
        /// <summary>
        /// True from the moment a load starts until its task's finally block. While it is set,
        /// SetChannels, PostLoadChannels and LoadPreChannels do nothing.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// Set by CheckLoadingTask; the load loop checks it before each airing and breaks. The task
        /// resets it when it ends.
        /// </summary>
        private bool _abort = false;
        /// <summary>
        /// True while this view has shown the waiting dialog for a load and still has to hide it.
        /// </summary>
        private bool _needStopCursor = false;
        /// <summary>
        /// Rows built by the current load; it is compared with InitialLoadingItemsCount.
        /// </summary>
        private int _countLoaded = 0;
        /// <summary>
        /// Row index given to the next row in the incremental build
        /// (RefreshGuideStart/RefreshGuideAddItem). It is also used as the label when a channel has
        /// none.
        /// </summary>
        private int _curItemIndex = 0;
        /// <summary>
        /// Labels collected during the incremental build; RefreshGuideEnd hands them to the
        /// scrollbar.
        /// </summary>
        private List<string> _channels = new List<string>();

        /// <summary>
        /// Background task of the running swipe, or null. A new swipe starts only when this is null
        /// or completed.
        /// </summary>
        private Task _taskHandleSwiping;
        /// <summary>
        /// True from the start of a swipe until the strip animation completes or a date pick
        /// arrives; guarded by _objLockSwipe.
        /// </summary>
        private bool _TimeSlotsSwiping;
        private object _objLockSwipe = new object();
        /// <summary>
        /// True while a date/time pick has been sent and no TimePicked answer or timeout has
        /// arrived; guarded by _objLock.
        /// </summary>
        private bool _dateTimePicked = false;
        private System.Timers.Timer _timerCheckDateTimePicked;
        private System.Timers.Timer _CheckInternetTimer;
        /// <summary>
        /// Set when the internet outage event fires while no view is active, so the 5 s timer can
        /// show the Wi-Fi dialog later.
        /// </summary>
        private bool _internetIsOut;
        /// <summary>
        /// Holds the TickCount taken in RoviData_InitStart, then is replaced by the milliseconds
        /// elapsed when PreInitEnd or InitEnd runs.
        /// </summary>
        private int _tick;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// The layout is built top to bottom, and each control is placed from the bounds of the one
        /// before it. The title must exist before the picker and the strip, which sit at
        /// _title.Bottom. The strip must exist before the list, which sits at its bottom, and the
        /// list before the scrollbar, which uses its Right and Height.
        /// </summary>
        public ChannelGuideView(ThemeManager themes, NevoTabControl tabControl, int width, int height) : base(themes, width, height)
        {
            // Filter choices made on the tab control reach SetFilter through
            // OnChannelFilterSelected.
            tabControl.FilterSelected += OnChannelFilterSelected;

            var titleWidth = width - SideMargin - ScrollbarWidth;
            // The title is centred: with a width of 1280 and a title width of 1205, it starts at x
            // = (1280 - 1205) / 2 = 37.
            _title = new Label(new Text(_NevoTheme.GetFontFor(NevoTheme.Elements.Hint), GetTitle()), titleWidth, 30);
            Add((width - titleWidth)/2, 5, _title);

            _dateTimePicker = new DateTimePicker(_NevoTheme, ChannelButtonSize);
            Add(SideMargin, _title.Bottom, _dateTimePicker);
            _dateTimePicker.DateTimeSlotSelected += _dateTimePicker_DateTimeSlotSelected;

            // The strip is narrower than the title by the channel-button column plus 5 pixels.
            _guideTimeSlots = new GuideTimeSlotsPanel(_NevoTheme, titleWidth - ChannelButtonSize - 5, 4);
            // The x position 170 equals SideMargin 25 + ChannelButtonSize 140 + 5, which lines the
            // strip up with the start of the program cells.
            Add(170, _title.Bottom + 3, _guideTimeSlots);
            _guideTimeSlots.SlidingAnimationCompleted += _guideTimeSlots_SlidingAnimationCompleted;

            // The list takes the view height less 100 pixels, which leaves room above it for the
            // title, the picker and the strip.
            _list = new ChanGuideListPanel(titleWidth, height - 100);
            _list.ItemSize = new System.Drawing.Size(titleWidth, GuideCellHeight);
            _list.ListScrolling += _list_ListScrolling;
            _list.ListSwiped += _list_ListSwiped;
            _list.IndexDropped += _list_IndexDropped;
            Add(SideMargin, _guideTimeSlots.Bottom + 5, _list);

            // The scrollbar has the list's height and is placed against the list's right edge.
            _chanScrollbar = new ChannelScrollBar(_NevoTheme, ScrollbarWidth, _list.Height);
            Add(_list.Right, _list.Y, _chanScrollbar);
            _chanScrollbar.ChannelSelected += _chanScrollbar_ChannelSelected;

            // TimePicked and InternetIsOut are unhooked in Deactivated.
            RoviDataManager.Instance.TimePicked += RoviData_TimePicked;
            RoviEpgRestManager.Instance.InternetIsOut += InternetIsOut;

            // The mask width is set after Init, from the title width, so the masks cover the
            // list's width.
            Init();
            _topMask.Width = _bottomMask.Width = titleWidth;

            // Created here but not started; _dateTimePicker_DateTimeSlotSelected starts it for
            // each pick.
            _timerCheckDateTimePicked = new System.Timers.Timer();
            _timerCheckDateTimePicked.Interval = TimerCheckForDateTimePicked;
            _timerCheckDateTimePicked.Elapsed += _timerCheckDateTimePicked_Elapsed;

            // Checks every 5 s whether a recorded internet outage still needs the Wi-Fi dialog. It
            // is started here in the constructor.
            _CheckInternetTimer = new System.Timers.Timer();
            _CheckInternetTimer.Interval = 5000;
            _CheckInternetTimer.Elapsed += _timerInternetElapsed;
            _CheckInternetTimer.Start();
        }

        /// <summary>
        /// Shows the Wi-Fi dialog at once when there is an active view. Otherwise it records the
        /// outage, and _timerInternetElapsed shows the dialog later.
        /// </summary>
        void InternetIsOut()
        {
            if (NevoSmart.Instance.ActiveView != null) NevoSmart.Instance.ActiveView.ShowWifiDialog();
            else _internetIsOut = true;
        }

        #endregion Constructors

        #region Properties (2)

        public override Room CurrentRoom
        {
            get { return _currentRoom; }
            // A room switch unhooks the favourites event from the old room. The view is reset to
            // the current time slot only when the new room uses a different guide service; the
            // same service keeps its rows.
            set
            {
                if (_currentRoom != null && _currentRoom != value && value != null)
                {
                    _currentRoom.ChannelGuideSettings.FavoritesChanged -= HandleFavoriteChannelsChanged;

                    if (_currentRoom.ChannelGuideSettings.ServiceId != value.ChannelGuideSettings.ServiceId)
                    {
                        // The rows and channel labels belong to the old service, so they are
                        // cleared before the new room is stored.
                        ResetView(DateTime.Now.RoundDownTo(30));
                    }
                }
                
                _currentRoom = value;

                if (_currentRoom != null)
                {
                    // A missing Favorites list is replaced with an empty one. Favorites.Contains
                    // is then safe in the filter, row-building and dialog code.
                    if (_currentRoom.ChannelGuideSettings.Favorites == null)
                        _currentRoom.ChannelGuideSettings.Favorites = new List<string>();

                    _currentRoom.ChannelGuideSettings.FavoritesChanged += HandleFavoriteChannelsChanged;
                }
                else
                {
                    // A null room clears the guide and sets the slot to DateTime.Now without
                    // rounding.
                    ResetView(DateTime.Now);
                }
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            // If the view becomes visible while a load has built fewer than 50 rows, the waiting
            // dialog is shown. _needStopCursor is set so that the load task hides it again.
            set
            {
                base.Visible = value;
                if (_loading)
                {
                    if (_countLoaded < InitialLoadingItemsCount)
                    {
                        NevoSmart.ShowWaitingDialog(true);
                        _needStopCursor = true;
                    }
                }
            }
        }

        #endregion Properties

        #region Methods (61)

        // Private Methods (41) 

        private DateTime GetDatePickerEnd()
        {
            // In demo mode the picker range ends 90 minutes after the current slot. Otherwise it
            // runs seven days past the current time, as rounded by RoundDownTo(30).
            if (AppSettings.Instance.DemoMode)
            {
                return _currentTimeSlot.AddMinutes(90);
            }
            return DateTime.Now.RoundDownTo(30).AddDays(7);
        }

        /// <summary>
        /// Opens the program info dialog only for a cell with an airing that ProgramManager knows.
        /// _currentSelectedChannel is cleared first, so a click on any other cell leaves no row
        /// from an earlier click.
        /// </summary>
        private void GuideCellCLicked(TvChannel chan, ChanGuideCell cell)
        {
            _currentSelectedChannel = null;
            if (cell != null && cell.Airing != null &&
                ProgramManager.Instance.Contains(cell.Airing.ProgramId))
            {
                _currentSelectedCell = cell;
                cell.Selected = true;
                // The row is found by comparing TVChannel references, so OnFavoriteChecked can
                // later update that same row.
                _currentSelectedChannel = _currentItems.Find(c => (c as ChanGuideItem).TVChannel == chan) as ChanGuideItem;

                _programInfoDialog = new ProgramInfoDialogBox(_currentRoom, _themes.AppTheme, chan, cell.Airing, 750, 400);
                _programInfoDialog.FavoriteChecked += OnFavoriteChecked;
                // The dialog starts with the program's My Shows state and the channel's favourite
                // state taken from the room settings.
                _programInfoDialog.SetProgramStatus(_currentRoom.ChannelGuideSettings.MyShows.Contains(cell.Airing.ProgramId), _currentRoom.ChannelGuideSettings.Favorites.Contains(chan.ChannelFavoriteName));
                NevoSmart.Instance.ShowPopup(_programInfoDialog, ProgramInfoPopupClosed);
            }
        }

        /// <summary>
        /// Runs when the room's favourites change. Under _objItems it sets each loaded row's
        /// favourite flag from the Favorites list by the channel's favourite name.
        /// </summary>
        private void HandleFavoriteChannelsChanged()
        {
            lock (_objItems)
            foreach (var cell in _currentItems)
            {
                (cell as ChanGuideItem).IsFavoriteChannel = _currentRoom.ChannelGuideSettings.Favorites.Contains((cell as ChanGuideItem).TVChannel.ChannelFavoriteName);
            }
        }

        /// <summary>
        /// In demo mode a move is blocked when its target lies before the strip's StartTimeSlot or
        /// after its EndTimeSlot. Outside demo mode no move is blocked.
        /// </summary>
        private bool IsDemoModeSwipeLocked(DateTime moveTo)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return (moveTo.Ticks < _guideTimeSlots.StartTimeSlot.Ticks || (moveTo.Ticks > _guideTimeSlots.EndTimeSlot.Ticks));
            }
            return false;
        }

        private void OnChannelFilterSelected(ChannelFilter filter)
        {
            SetFilter(filter);
        }

        /// <summary>
        /// Rebuilds the list from every row already loaded, keeping those that pass _filter; no
        /// guide data is fetched. Nothing happens while the busy animation is visible. Any
        /// exception is logged and leaves the list as far as it was built.
        /// </summary>
        private void RefreshGuide(DateTime timeSlot)
        {
            if (!_busy.Visible)
            {
                try
                {
                    List<string> channels = new List<string>();
                    _list.Clear();
                    int index = 0;
                    _channelIndexList.Clear();
                    if (_currentItems.Count > 0)
                    {
                        lock (_objItems)
                        foreach (ChanGuideItem chan in _currentItems)
                        {
                            bool add = false;
                            // Filters without a case here add nothing, so such a filter shows an
                            // empty list.
                            switch (_filter)
                            {
                                case ChannelFilter.All:
                                    add = true;
                                    break;
                                case ChannelFilter.Favorites:
                                    add = _currentRoom.ChannelGuideSettings.Favorites.Contains(chan.TVChannel.ChannelFavoriteName);
                                    break;
                                case ChannelFilter.HD:
                                    add = chan.TVChannel.IsHDChannel;
                                    break;
                                case ChannelFilter.Music:
                                    add = chan.TVChannel.IsMusicChannel;
                                    break;
                                case ChannelFilter.PPV:
                                    add = chan.TVChannel.IsPPVChannel;
                                    break;
                                default:
                                    break;
                            }

                            if (add)
                            {
                                _list.Add(chan);
                                string c = chan.Channel;
                                // A channel without a label gets its row index instead. For
                                // example, the third row kept, with no channel number, is labelled
                                // "2".
                                if (String.IsNullOrEmpty(c))
                                {
                                    c = index.ToString();
                                }
                                // When two rows share a label, the scrollbar jumps to the first
                                // one. Both labels are still added to the scrollbar's list.
                                if (!_channelIndexList.ContainsKey(c))
                                {
                                    _channelIndexList.Add(c, index);
                                }
                                channels.Add(c);
                                index++;
                            }
                        }
                        // In the Favourites filter this reorders the rows just added into the
                        // saved favourites order.
                        EnableSorting();

                        _list.SetMasks(_topMask, _bottomMask);
                        // The scrollbar is refilled only when the number of labels differs from
                        // what it already holds.
                        if (_chanScrollbar.Count != channels.Count)
                        {
                            _chanScrollbar.SetChannels(channels);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Reordering by drag is allowed only in the Favourites filter. The list is then rebuilt in
        /// the order of the saved Favorites list. favs is indexed by position in Favorites and is
        /// sized by the Favorites count.
        /// </summary>
        private void EnableSorting()
        {
            if (_filter == ChannelFilter.Favorites)
            {
                _list.AllowSorting = true;
                if (_currentRoom.ChannelGuideSettings.Favorites != null)
                {
                    // Rows whose channel is not in Favorites get position -1 and are dropped.
                    // Favourites with no loaded row leave null slots, which are skipped. For
                    // example, Favorites [A, B, C] with rows C and A gives [A, null, C] and the
                    // list A, C.
                    Drawable[] favs = new Drawable[_currentRoom.ChannelGuideSettings.Favorites.Count];
                    foreach (Drawable item in _list)
                    {
                        var chan = item as ChanGuideItem;
                        int pos = _currentRoom.ChannelGuideSettings.Favorites.IndexOf(chan.TVChannel.ChannelFavoriteName);
                        if (pos >= 0)
                        {
                            favs[pos] = item;
                        }
                    }
                    _list.Clear();
                    foreach (Drawable item in favs)
                    {
                        if (item != null)
                        {
                            _list.Add(item);
                        }
                    }
                }
            }
            else
            {
                _list.AllowSorting = false;
            }
        }

        /// <summary>
        /// Starts the incremental build used by the load tasks. It clears the list, labels and
        /// index map, resets _curItemIndex, and adds the first included row if it passes the
        /// filter. It is skipped while the busy animation is visible.
        /// </summary>
        private void RefreshGuideStart(DateTime timeSlot, ChanGuideItem item)
        {
            if (!_busy.Visible)
            {
                try
                {
                    _list.Clear();
                    _curItemIndex = 0;
                    _channels.Clear();
                    _channelIndexList.Clear();
                    // AddChannelItem has already put the item into _currentItems, so this count is
                    // at least 1 on the normal load path.
                    if (_currentItems.Count > 0)
                    {
                        bool add = false;
                        switch (_filter)
                        {
                            case ChannelFilter.All:
                                add = true;
                                break;
                            case ChannelFilter.Favorites:
                                add = _currentRoom.ChannelGuideSettings.Favorites.Contains(item.TVChannel.ChannelFavoriteName);
                                break;
                            case ChannelFilter.HD:
                                add = item.TVChannel.IsHDChannel;
                                break;
                            case ChannelFilter.Music:
                                add = item.TVChannel.IsMusicChannel;
                                break;
                            case ChannelFilter.PPV:
                                add = item.TVChannel.IsPPVChannel;
                                break;
                            default:
                                break;
                        }

                        if (add)
                        {
                            _list.Add(item);
                            string c = item.Channel;
                            if (String.IsNullOrEmpty(c))
                            {
                                c = _curItemIndex.ToString();
                            }
                            if (!_channelIndexList.ContainsKey(c))
                            {
                                _channelIndexList.Add(c, _curItemIndex);
                            }
                            _channels.Add(c);
                            _curItemIndex++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Appends one more loaded row if it passes the filter. The row receives the next
        /// _curItemIndex, and that index is also its label when the channel has none.
        /// </summary>
        private void RefreshGuideAddItem(DateTime timeSlot, ChanGuideItem item)
        {
            if (!_busy.Visible)
            {
                try
                {
                    bool add = false;
                    switch (_filter)
                    {
                        case ChannelFilter.All:
                            add = true;
                            break;
                        case ChannelFilter.Favorites:
                            add = _currentRoom.ChannelGuideSettings.Favorites.Contains(item.TVChannel.ChannelFavoriteName);
                            break;
                        case ChannelFilter.HD:
                            add = item.TVChannel.IsHDChannel;
                            break;
                        case ChannelFilter.Music:
                            add = item.TVChannel.IsMusicChannel;
                            break;
                        case ChannelFilter.PPV:
                            add = item.TVChannel.IsPPVChannel;
                            break;
                        default:
                            break;
                    }

                    if (add)
                    {
                        _list.Add(item);
                        string c = item.Channel;
                        if (String.IsNullOrEmpty(c))
                        {
                            c = _curItemIndex.ToString();
                        }
                        if (!_channelIndexList.ContainsKey(c))
                        {
                            _channelIndexList.Add(c, _curItemIndex);
                        }
                        _channels.Add(c);
                        _curItemIndex++;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Finishes an incremental build by applying the favourites ordering and the masks, then
        /// giving the collected labels to the scrollbar. The load tasks skip this after an abort.
        /// </summary>
        private void RefreshGuideEnd()
        {
            try
            {
                EnableSorting();

                _list.SetMasks(_topMask, _bottomMask);
                if (_chanScrollbar.Count != _channels.Count)
                {
                    _chanScrollbar.SetChannels(_channels);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Calls ClearHandlers on each old row before the list of loaded rows is emptied.
        /// </summary>
        private void ResetChannelItems()
        {
            foreach (ChanGuideItem chan in _currentItems)
            {
                chan.ClearHandlers();
            }
            _currentItems.Clear();
        }

        /// <summary>
        /// Answer to a PickTime request. It fetches the data window for the current filter, unlocks
        /// new picks, stops the 20 s timeout and hides the waiting dialog. It then stops any
        /// running load and reloads from the picked block.
        /// </summary>
        private void RoviData_TimePicked(DateTime block)
        {
            Debug.DebugWriteLine(String.Format("Date picker picked: {0} {1}", block.ToShortDateString(), block.ToShortTimeString()));
            IList<ChannelGuideResult> airings = RoviDataManager.Instance.GetCurrentChanGuideWindow(_filter);
            lock (_objLock)
            {
                _dateTimePicked = false;
            }
            if (_timerCheckDateTimePicked != null)
            {
                _timerCheckDateTimePicked.Stop();
            }
            NevoSmart.ShowWaitingDialog(false);
            // SetChannels does nothing while _loading is set, so a running load is asked to abort
            // first.
            CheckLoadingTask();
            SetChannels(_guideResources, airings, block, false);
        }

        /// <summary>
        /// Builds one hidden row for a channel, marks whether it is a favourite, and wires its
        /// favourite, cell-click and channel-button events to this view. A null result means no
        /// airings were given; the count is not changed then.
        /// </summary>
        private ChanGuideItem AddChannelItem(ChannelGuideResult tvAirings, DateTime startTimeSlot)
        {
            ChanGuideItem chanItem = null;
            if (tvAirings != null)
            {
                bool isFavoriteChannel = _currentRoom.ChannelGuideSettings.Favorites.Contains(tvAirings.Channel.ChannelFavoriteName);
                chanItem = new ChanGuideItem(_NevoTheme, _guideResources, tvAirings, _list.ItemSize.Width, _list.ItemSize.Height, startTimeSlot, isFavoriteChannel);
                lock (_objItems)
                _currentItems.Add(chanItem);
                _countLoaded = _countLoaded + 1;
                chanItem.Visible = false;
                chanItem.FavoriteChecked += OnFavoriteChecked;
                chanItem.ChannelGuideItemClicked += GuideCellCLicked;
                chanItem.ChannelButtonClicked += OnChannelButtonClicked;
            }
            return chanItem;
        }

        /// <summary>
        /// Full reload. Under _objLock, and only when no load is running, it resets the loaded rows
        /// and the view to startTimeSlot, shows the waiting dialog if visible, and builds the rows
        /// on a background task. A call made while another load runs is ignored.
        /// </summary>
        private void SetChannels(GuideResources resources, IList<ChannelGuideResult> airings, DateTime startTimeSlot, bool channelOnly = false)
        {
            lock (_objLock)
            {
                if (!_loading)
                {
                    _countLoaded = 0;
                    _needStopCursor = false;
                    _loading = true;

                    _guideResources = resources;
                    ResetChannelItems();
                    ResetView(startTimeSlot);

                    if (Visible)
                    {
                        NevoSmart.ShowWaitingDialog(true);
                        _needStopCursor = true;
                    }
                    // AssertIncludedChannelsDemoMode runs before the task starts, ahead of the
                    // IncludedChannels checks inside it.
                    AssertIncludedChannelsDemoMode();
                    _taskLoading = Task.Factory.StartNew(() =>
                    {
                        DateTime time = DateTime.Now;
                        Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels -------------");
                        try
                        {
                            // Airings are checked first, so a null room with null data reaches the
                            // else branch instead of the room settings. Missing data, or an empty
                            // included-channels list, only clears the scrollbar.
                            if (airings != null && resources != null && _currentRoom.ChannelGuideSettings.IncludedChannels != null && _currentRoom.ChannelGuideSettings.IncludedChannels.Count > 0)
                            {
                                Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels : " + airings.Count);
                                bool first = true;
                                _countLoaded = 0;
                                foreach (ChannelGuideResult tvAirings in airings)
                                {
                                    if (_abort)
                                    {
                                        break;
                                    }
                                    // Only channels in the room's IncludedChannels become rows.
                                    // Each kept row is shown at once through the incremental
                                    // build.
                                    if (_currentRoom.ChannelGuideSettings.IncludedChannels.Contains(tvAirings.Channel.ChannelFavoriteName))
                                    {
                                        var item = AddChannelItem(tvAirings, startTimeSlot);
                                        if (first)
                                        {
                                            RefreshGuideStart(startTimeSlot, item);
                                            first = false;
                                        }
                                        else
                                        {
                                            RefreshGuideAddItem(startTimeSlot, item);
                                        }

                                        // After 50 rows the dialog is hidden and the rest keep
                                        // loading in the background. For example, 200 included
                                        // channels hide the dialog at row 50.
                                        if (_countLoaded >= InitialLoadingItemsCount &&
                                            _needStopCursor)
                                        {
                                            NevoSmart.ShowWaitingDialog(false);
                                            _needStopCursor = false;
                                        }
                                    }
                                }
                                if (!_abort)
                                {
                                    RefreshGuideEnd();
                                }
                            }
                            else
                            {
                                _chanScrollbar.SetChannels(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                        finally
                        {
                            // Hides the dialog if fewer than 50 rows were loaded, or if the loop
                            // ended early.
                            if (_needStopCursor)
                            {
                                NevoSmart.ShowWaitingDialog(false);
                            }
                            _loading = false;

                            // channelOnly is true only when a caller asks for it; the callers
                            // shown here pass false or leave the default.
                            if (channelOnly)
                            {
                                DoBusyAnimation(true);
                            }

                            // These three are reset together under _objLoading, so that
                            // CheckLoadingTask sees either a running load or a finished one.
                            lock (_objLoading)
                            {
                                _eventLoading.Set();
                                _taskLoading = null;
                                _abort = false;
                            }
                            // StartTimer is called after every load, whether it succeeded, failed
                            // or was aborted.
                            StartTimer();
                        }

                        Debug.DebugWriteLine(String.Format("------- Start ChannelGuideView.SetChannels FINISHED: {0} seconds. -------------", time.Elapsed()));
                    });
                }
            }
        }

        /// <summary>
        /// Adds the airings that have no row yet, matched by SourceId, to the existing list without
        /// clearing it. It runs after the early load from LoadPreChannels. _countLoaded is not
        /// reset, and the waiting dialog is always hidden at the end.
        /// </summary>
        private void PostLoadChannels(GuideResources resources, IList<ChannelGuideResult> airings, DateTime startTimeSlot)
        {
            lock (_objLock)
            {
                if (!_loading)
                {
                    _needStopCursor = false;
                    _loading = true;
                    _guideResources = resources;

                    AssertIncludedChannelsDemoMode();
                    _taskLoading = Task.Factory.StartNew(() =>
                    {
                        DateTime time = DateTime.Now;
                        Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels -------------");
                        try
                        {
                            if (airings != null && resources != null && _currentRoom.ChannelGuideSettings.IncludedChannels != null && _currentRoom.ChannelGuideSettings.IncludedChannels.Count > 0)
                            {
                                Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels : " + airings.Count);
                                foreach (ChannelGuideResult tvAirings in airings)
                                {
                                    if (_abort)
                                    {
                                        break;
                                    }
                                    // Channels already built by the early load are skipped, so
                                    // each SourceId gets one row.
                                    if (_currentItems.Find(t => (t as ChanGuideItem).TVChannel.SourceId == tvAirings.Channel.SourceId) == null)
                                    {
                                        if (_currentRoom.ChannelGuideSettings.IncludedChannels.Contains(tvAirings.Channel.ChannelFavoriteName))
                                        {
                                            var item = AddChannelItem(tvAirings, startTimeSlot);
                                            RefreshGuideAddItem(startTimeSlot, item);
                                        }
                                    }
                                }
                                if (!_abort)
                                {
                                    RefreshGuideEnd();
                                }
                            }
                            else
                            {
                                _chanScrollbar.SetChannels(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                        finally
                        {
                            NevoSmart.ShowWaitingDialog(false);
                            _loading = false;

                            lock (_objLoading)
                            {
                                _eventLoading.Set();
                                _taskLoading = null;
                                _abort = false;
                            }
                            StartTimer();
                        }

                        Debug.DebugWriteLine(String.Format("------- Start ChannelGuideView.SetChannels FINISHED: {0} seconds. -------------", time.Elapsed()));
                    });
                }
            }

        }

        /// <summary>
        /// Early load run at pre-init end. It matches SetChannels except that it neither calls
        /// RefreshGuideEnd nor StartTimer. The scrollbar labels and the favourites ordering
        /// therefore wait for PostLoadChannels to finish the list.
        /// </summary>
        private void LoadPreChannels(GuideResources resources, IList<ChannelGuideResult> airings, DateTime startTimeSlot)
        {
            lock (_objLock)
            {
                if (!_loading)
                {
                    _countLoaded = 0;
                    _needStopCursor = false;
                    _loading = true;

                    _guideResources = resources;
                    ResetChannelItems();
                    ResetView(startTimeSlot);

                    if (Visible)
                    {
                        NevoSmart.ShowWaitingDialog(true);
                        _needStopCursor = true;
                    }
                    AssertIncludedChannelsDemoMode();
                    _taskLoading = Task.Factory.StartNew(() =>
                    {
                        DateTime time = DateTime.Now;
                        Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels -------------");
                        try
                        {
                            if (airings != null && resources != null && _currentRoom.ChannelGuideSettings.IncludedChannels != null && _currentRoom.ChannelGuideSettings.IncludedChannels.Count > 0)
                            {
                                Debug.DebugWriteLine("------- Start ChannelGuideView.SetChannels : " + airings.Count);
                                bool first = true;
                                _countLoaded = 0;
                                foreach (ChannelGuideResult tvAirings in airings)
                                {
                                    if (_abort)
                                    {
                                        break;
                                    }
                                    if (_currentRoom.ChannelGuideSettings.IncludedChannels.Contains(tvAirings.Channel.ChannelFavoriteName))
                                    {
                                        var item = AddChannelItem(tvAirings, startTimeSlot);
                                        if (first)
                                        {
                                            RefreshGuideStart(startTimeSlot, item);
                                            first = false;
                                        }
                                        else
                                        {
                                            RefreshGuideAddItem(startTimeSlot, item);
                                        }

                                        if (_countLoaded >= InitialLoadingItemsCount &&
                                            _needStopCursor)
                                        {
                                            NevoSmart.ShowWaitingDialog(false);
                                            _needStopCursor = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _chanScrollbar.SetChannels(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                        finally
                        {
                            if (_needStopCursor)
                            {
                                NevoSmart.ShowWaitingDialog(false);
                            }
                            _loading = false;

                            lock (_objLoading)
                            {
                                _eventLoading.Set();
                                _taskLoading = null;
                                _abort = false;
                            }
                        }

                        Debug.DebugWriteLine(String.Format("------- Start ChannelGuideView.SetChannels FINISHED: {0} seconds. -------------", time.Elapsed()));
                    });
                }
            }

        }

        /// <summary>
        /// Scrolls the list to the row stored for the chosen label; empty or unknown labels are
        /// ignored.
        /// </summary>
        private void _chanScrollbar_ChannelSelected(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                int index = 0;
                if (_channelIndexList.TryGetValue(s, out index))
                {
                    _list.EnsureItemIsVisible(index);
                }
            }
        }

        /// <summary>
        /// Sends a pick to the guide data manager, whose answer arrives in RoviData_TimePicked. A
        /// pick made while another is pending is ignored. OnTimerElapsed also calls this method
        /// directly.
        /// </summary>
        private void _dateTimePicker_DateTimeSlotSelected(DateTime time)
        {
            bool dateTimePicked = false;
            lock (_objLock)
            {
                dateTimePicked = _dateTimePicked;
            }
            if (!dateTimePicked)
            {
                Debug.DebugWriteLine(String.Format("Date picker: {0} {1}", time.ToShortDateString(), time.ToShortTimeString()));
                lock (_objLock)
                {
                    // Marks the pick as pending and starts the 20 s timer, so a pick that never
                    // gets an answer still unlocks later.
                    _dateTimePicked = true;
                }
                if (_timerCheckDateTimePicked != null)
                {
                    _timerCheckDateTimePicked.Start();
                }
                NevoSmart.ShowWaitingDialog(true);
                RoviDataManager.Instance.PickTime(time);
                _currentTimeSlot = time;
                _guideTimeSlots.StartTimeSlot = _currentTimeSlot;
            }
            // Runs even when the pick was ignored, so a date pick always releases a swipe lock.
            lock (_objLockSwipe)
            {
                _TimeSlotsSwiping = false;
            }
        }

        /// <summary>
        /// Safety net for a pick that never answers. After 20 s (TimerCheckForDateTimePicked), new
        /// picks are unlocked and the waiting dialog is hidden.
        /// </summary>
        private void _timerCheckDateTimePicked_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_objLock)
            {
                _dateTimePicked = false;
            }
            if (_timerCheckDateTimePicked != null)
            {
                _timerCheckDateTimePicked.Stop();
            }
            NevoSmart.ShowWaitingDialog(false);
        }

        /// <summary>
        /// Shows the dialog only when there is an active view, this view is visible and there is
        /// still no internet. The flag is cleared only then, so if the connection returns first the
        /// check repeats every 5 s.
        /// </summary>
        private void _timerInternetElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_internetIsOut)
            {
                if (NevoSmart.Instance.ActiveView != null && Visible && !QsOnlineManager.IsConnectedToInternet())
                {
                    NevoSmart.Instance.ActiveView.ShowWifiDialog();
                    _internetIsOut = false;
                }
            }
        }

        /// <summary>
        /// After a drag in the Favourites filter, the one place sorting is allowed, the room's
        /// favourites are rewritten in the new list order. Rows without a TVChannel are left out.
        /// The config is marked dirty but not saved here.
        /// </summary>
        private void _list_IndexDropped(int index)
        {
            if (_currentRoom.ChannelGuideSettings.Favorites != null)
            {
                List<string> favorites = new List<string>();
                foreach (var item in _list)
                {
                    var chan = item as ChanGuideItem;
                    if (chan.TVChannel != null)
                    {
                        favorites.Add(chan.TVChannel.ChannelFavoriteName);
                    }
                }
                _currentRoom.ChannelGuideSettings.Favorites = favorites;
                NevoSmart.IsConfigDirty = true;
            }
        }

        /// <summary>
        /// Keeps the scrollbar label on the channel of the first visible row.
        /// </summary>
        private void _list_ListScrolling()
        {
            int pos = _list.CurrentFirstVisibleIndex;
            if (pos >= 0 && _list.Count > 0)
            {
                _chanScrollbar.Channel = (_list[pos] as ChanGuideItem).Channel;
            }
        }

        /// <summary>
        /// A positive x moves the guide 30 minutes later and a negative x 30 minutes earlier; 0
        /// does nothing. A swipe starts only if no strip animation is pending and no swipe task is
        /// running. On success, the waiting dialog and the swipe lock are cleared by
        /// _guideTimeSlots_SlidingAnimationCompleted.
        /// </summary>
        private void _list_ListSwiped(int x)
        {
            if (x == 0)
                return;

            if (_list.Count > 0)
            {
                bool isSwiping = false;
                lock (_objLockSwipe)
                {
                    isSwiping = _TimeSlotsSwiping;
                }
                // A finished task is dropped here, so only one that is still running blocks the
                // swipe.
                if (_taskHandleSwiping != null && _taskHandleSwiping.IsCompleted)
                {
                    _taskHandleSwiping = null;
                }
                if (!isSwiping && _taskHandleSwiping == null)
                {
                    bool forward = x > 0;
                    lock (_objLockSwipe)
                    {
                        _TimeSlotsSwiping = true;
                    }
                    NevoSmart.ShowWaitingDialog(true);
                    _taskHandleSwiping = System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            DateTime moveTo = DateTime.Now;
                            if (!forward)
                            {
                                // Going back stops once the shown slot has begun before now. For
                                // example, at 14:47 a slot of 15:00 can move back to 14:30, but
                                // 14:30 cannot move back further.
                                if (_currentTimeSlot < DateTime.Now)
                                {
                                    NevoSmart.ShowWaitingDialog(false);
                                    lock (_objLockSwipe)
                                    {
                                        _TimeSlotsSwiping = false;
                                    }
                                    _taskHandleSwiping = null;
                                    return;
                                }
                                moveTo = _currentTimeSlot.AddMinutes(-30);
                                if (IsDemoModeSwipeLocked(moveTo))
                                {
                                    Debug.WriteLine(String.Format("Can't swipe to date in DEMO mode: {0} {1}", moveTo.ToShortDateString(), moveTo.ToShortTimeString()));
                                    NevoSmart.ShowWaitingDialog(false);
                                    lock (_objLockSwipe)
                                    {
                                        _TimeSlotsSwiping = false;
                                    }
                                    _taskHandleSwiping = null;
                                    return;
                                }
                                // The data window is slid by one slot before the strip animates.
                                // The rows are shifted only after the data manager has finished
                                // loading.
                                RoviDataManager.Instance.ChannelGuide.SlideWindowBack(1);
                                _currentTimeSlot = moveTo;
                                _guideTimeSlots.MoveToRight();
                            }
                            else
                            {
                                moveTo = _currentTimeSlot.AddMinutes(30);
                                if (IsDemoModeSwipeLocked(moveTo))
                                {
                                    Debug.WriteLine(String.Format("Can't swipe to date in DEMO mode: {0} {1}", moveTo.ToShortDateString(), moveTo.ToShortTimeString()));
                                    NevoSmart.ShowWaitingDialog(false);
                                    lock (_objLockSwipe)
                                    {
                                        _TimeSlotsSwiping = false;
                                    }
                                    _taskHandleSwiping = null;
                                    return;
                                }
                                RoviDataManager.Instance.ChannelGuide.SlideWindowForward(1);
                                _currentTimeSlot = moveTo;
                                _guideTimeSlots.MoveToLeft();
                            }
                            DateTime start = DateTime.Now.RoundDownTo(30);
                            // The picker's range is recomputed so that its selection follows the
                            // new slot.
                            _dateTimePicker.SetDateTimes(start, GetDatePickerEnd(), _currentTimeSlot);
                            Thread.Sleep(50);
                            DateTime limit = DateTime.Now;
                            Debug.DebugWriteLine("--------- channel guide view waiting...");
                            // Polls every 50 ms and gives up after 30 s, moving the rows even if
                            // loading has not finished.
                            while (RoviDataManager.Instance.IsLoading)
                            {
                                Thread.Sleep(50);
                                if (DateTime.Now > limit.AddSeconds(30)) break;
                                Debug.DebugWriteLine("--------- channel guide view waiting...");
                            }
                            // Each row moves by one slot, in the same direction as the data
                            // window.
                            for (int i = 0; i < _list.Count; i++)
                            {
                                var item = _list[i] as ChanGuideItem;
                                if (item != null)
                                {
                                    if (forward)
                                    {
                                        item.MoveToNextSlot();
                                    }
                                    else
                                    {
                                        item.MoveToPrevSlot();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                        finally
                        {
                            _taskHandleSwiping = null;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The strip finished its animation, so the swipe is complete: the lock is released and the
        /// waiting dialog hidden.
        /// </summary>
        private void _guideTimeSlots_SlidingAnimationCompleted()
        {
            lock (_objLockSwipe)
            {
                _TimeSlotsSwiping = false;
            }
            NevoSmart.ShowWaitingDialog(false);
        }
        
        /// <summary>
        /// Fills the localized title format with the filter's name. Filters without a case here get
        /// an empty name.
        /// </summary>
        protected override string GetTitle()
        {
            string filter = string.Empty;
            switch (_filter)
            {
                case ChannelFilter.All:
                    filter = NevoResourceManager.GetString("Menu_AllChannels");
                    break;
                case ChannelFilter.HD:
                    filter = NevoResourceManager.GetString("Menu_HDChannels");
                    break;
                case ChannelFilter.PPV:
                    filter = NevoResourceManager.GetString("Menu_PPVhannels");
                    break;
                case ChannelFilter.Favorites:
                    filter = NevoResourceManager.GetString("Menu_Favhannels");
                    break;
                default:
                    break;
            }
            return string.Format(NevoResourceManager.GetString("ChanGuide_Title"), filter);
        }
        
        /// <summary>
        /// Clears the selection set by GuideCellCLicked once the program info dialog closes.
        /// </summary>
        protected override void HandleProgramInfoClosed()
        {
            if (_currentSelectedCell != null)
            {
                _currentSelectedCell.Selected = false;
                _currentSelectedCell = null;
            }
            _currentSelectedChannel = null;
        }

        /// <summary>
        /// After the base timer setup, the picker is set to run from the rounded current time to
        /// GetDatePickerEnd with the current slot selected, and the strip starts at that slot.
        /// </summary>
        protected override void InitRotationTimer()
        {
            base.InitRotationTimer();

            DateTime start = DateTime.Now.RoundDownTo(30);
            _dateTimePicker.SetDateTimes(start, GetDatePickerEnd(), _currentTimeSlot);
            _guideTimeSlots.StartTimeSlot = _currentTimeSlot;
        }
        
        /// <summary>
        /// _currentSelectedChannel is set by GuideCellCLicked and cleared by
        /// HandleProgramInfoClosed, so a star toggled in the program info dialog also updates that
        /// row.
        /// </summary>
        protected override void OnFavoriteChecked(string channel, bool check)
        {
            base.OnFavoriteChecked(channel, check);

            if (_currentSelectedChannel != null)
            {
                _currentSelectedChannel.IsFavoriteChannel = check;
            }
            NevoSmart.IsConfigDirty = true;
            // The favourites are kept with the room: the configuration is saved.
            NevoSmart.Instance.SaveConfigurationInBackground();
        }

        /// <summary>
        /// Liked programs are announced through the room settings and the config is marked dirty;
        /// no background save is started here.
        /// </summary>
        protected override void OnProgramLiked(TvAiring airing, bool liked)
        {
            base.OnProgramLiked(airing, liked);

            _currentRoom.ChannelGuideSettings.FireLikedProgramsChanged();
            NevoSmart.IsConfigDirty = true;
        }

        /// <summary>
        /// Keeps the guide on the current half hour. Only when the shown slot is not in the future,
        /// and the rounded time has reached _timerNextTimeSlot (hour and minute only), does it
        /// re-pick the current slot. For example, with a next slot of 15:00 and a rounded time of
        /// 15:00, it picks 15:00 and sets the next slot to 15:30. Demo mode never moves.
        /// </summary>
        protected override void OnTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return;
            }
            DateTime curTime = DateTime.Now.RoundDownTo(30);
            if (_currentTimeSlot <= curTime)
            {
                if (curTime.Hour == _timerNextTimeSlot.Hour && curTime.Minute == _timerNextTimeSlot.Minute)
                {
                    // _timer is stopped while the re-pick runs and restarted afterwards.
                    _timer.Stop();
                    DateTime end = curTime.AddDays(7);
                    _currentTimeSlot = curTime;
                    _guideTimeSlots.StartTimeSlot = _currentTimeSlot;
                    // Goes through the picker handler, so the pending flag, the 20 s timeout and
                    // PickTime apply; a pick that is already pending makes this step do nothing.
                    _dateTimePicker_DateTimeSlotSelected(_currentTimeSlot);
                    _dateTimePicker.SetDateTimes(_currentTimeSlot, end, _currentTimeSlot);
                    _timerNextTimeSlot = _currentTimeSlot.AddMinutes(30);
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Clears the list, the labels, the index map and the scrollbar, sets the slot and the
        /// loaded count, and disables the picker in demo mode. InitRotationTimer then aligns the
        /// picker, the strip and the timer with the new slot.
        /// </summary>
        protected override void ResetView(DateTime time)
        {
            _list.Clear();
            _channels.Clear();
            _channelIndexList.Clear();
            _chanScrollbar.SetChannels(null);
            _currentTimeSlot = time;
            _countLoaded = 0;
            _dateTimePicker.Enabled = !AppSettings.Instance.DemoMode;
            GC.Collect();
            InitRotationTimer();
        }

        /// <summary>
        /// _tick becomes the milliseconds since RoviData_InitStart. The early rows are loaded only
        /// when none are loaded yet, and always from the All-channels window.
        /// </summary>
        protected override void RoviData_PreInitEnd()
        {
            _tick = Environment.TickCount - _tick;
            Debug.DebugWriteLine("############### RoviData_PreInitEnd ############### " + _tick + "ms");
            DoBusyAnimation(false);
            _title.Value = GetTitle();
            DateTime date = RoviDataManager.Instance.CalculateGuideInitTime().RoundDownTo(30);

            if (_currentItems == null || _currentItems.Count == 0)
            {
                if (_currentRoom != null)
                {
                    GuideResources gr = GuideResourceManager.Instance.GetGuideResources(_currentRoom.ChannelGuideSettings.ServiceId);
                    var tvAirings = RoviDataManager.Instance.GetCurrentChanGuideWindow(ChannelFilter.All);
                    LoadPreChannels(gr, tvAirings, date);
                }
            }
        }

        /// <summary>
        /// Completes the guide with every channel still missing. If the early load is still
        /// running, _loading makes PostLoadChannels do nothing. With no room, SetChannels receives
        /// null data and just clears the guide.
        /// </summary>
        protected override void RoviData_InitEnd()
        {
            _tick = Environment.TickCount - _tick;
            Debug.DebugWriteLine("############### RoviData_InitEnd ############### " + _tick + "ms");
            DoBusyAnimation(false);
            _title.Value = GetTitle();
            DateTime date = RoviDataManager.Instance.CalculateGuideInitTime().RoundDownTo(30);

            if (_currentRoom != null)
            {
                GuideResources gr = GuideResourceManager.Instance.GetGuideResources(_currentRoom.ChannelGuideSettings.ServiceId);
                var tvAirings = RoviDataManager.Instance.GetCurrentChanGuideWindow(ChannelFilter.All);
                PostLoadChannels(gr, tvAirings, date);
            }
            else
            {
                SetChannels(null, null, date);
            }
        }

        /// <summary>
        /// Stops any running load before clearing the loaded rows, then fetches the guide resources
        /// for the room's service. The rows here are removed without ClearHandlers.
        /// </summary>
        protected override void RoviData_InitStart()
        {
            _tick = Environment.TickCount;
            Debug.DebugWriteLine("############### RoviData_InitStart ###############");
            base.RoviData_InitStart();
            DateTime date = RoviDataManager.Instance.CalculateGuideInitTime().RoundDownTo(30);
            _title.Value = GetTitle();
            CheckLoadingTask();
            if (_currentRoom != null)
            {
                _currentItems.Clear();
                GuideResourceManager.Instance.GetGuideResources(_currentRoom.ChannelGuideSettings.ServiceId);
            }

        }

        #endregion Methods
        
        /// <summary>
        /// Unhooks the two events the constructor hooked on the data and network managers before
        /// the base deactivation runs.
        /// </summary>
        public override void Deactivated()
        {
            RoviDataManager.Instance.TimePicked -= RoviData_TimePicked;
            RoviEpgRestManager.Instance.InternetIsOut -= InternetIsOut;
            _executingChanMacroButton = null;
            base.Deactivated();
        }

        /// <summary>
        /// While the pointer moves over the list, the scrollbar label follows the first visible
        /// row.
        /// </summary>
        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);
            if (_list.Contains(x, y))
            {
                _list_ListScrolling();
            }
        }

        /// <summary>
        /// Releasing the pointer over the list updates the scrollbar label too; the base result is
        /// returned unchanged.
        /// </summary>
        public override bool HandleUp(int x, int y)
        {
            bool handled = base.HandleUp(x, y);
            if (_list.Contains(x, y))
            {
                _list_ListScrolling();
            }
            return handled;
        }

        /// <summary>
        /// Full reload at the guide's initial time. It stops any load, points the data manager's
        /// window at that time with PickTime, then rebuilds from the All-channels window. With no
        /// room it clears the guide. Exceptions are logged.
        /// </summary>
        public override void Refresh()
        {
            Debug.DebugWriteLine("################### ChannelGuideView.Refresh ###################");
            base.Refresh();
            DateTime date = RoviDataManager.Instance.CalculateGuideInitTime().RoundDownTo(30);
            try
            {
                _title.Value = GetTitle();
                _currentTimeSlot = date;
                CheckLoadingTask();
                if (_currentRoom != null)
                {
                    RoviDataManager.Instance.PickTime(date);
                    GuideResources gr = GuideResourceManager.Instance.GetGuideResources(_currentRoom.ChannelGuideSettings.ServiceId);
                    var tvAirings = RoviDataManager.Instance.GetCurrentChanGuideWindow(ChannelFilter.All);
                    SetChannels(gr, tvAirings, date);
                }
                else
                {
                    SetChannels(null, null, date);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Re-filters the rows already loaded and stores the choice in the app settings. It runs
        /// when the filter changes, and also when the current half hour differs from the shown
        /// slot. That second case still re-filters the same rows and does not move the slot.
        /// </summary>
        public void SetFilter(ChannelFilter filter)
        {
            DateTime date = DateTime.Now.RoundDownTo(30);
            if ((filter != _filter) || (date != _currentTimeSlot))
            {
                _filter = filter;
                AppSettings.Instance.CurrentSelectedChanFilter = _filter;
                AppSettings.Instance.Save();
                _title.Value = GetTitle();
                RefreshGuide(date);
            }
        }

        /// <summary>
        /// Stops a running load. It sets _abort so the loop breaks before its next airing, and
        /// waits up to 1 s for the task's finally block to signal. With no load running, the event
        /// is set and the wait returns at once. If the task needs longer than a second, the wait
        /// returns anyway and _loading may still be true.
        /// </summary>
        private void CheckLoadingTask()
        {
            Debug.DebugWriteLine("################### CheckLoadingTask ###################");
            lock (_objLoading)
            {
                if (_loading && _taskLoading != null)
                {
                    Debug.DebugWriteLine("################### CheckLoadingTask  WAIT###################");
                    _eventLoading.Reset();
                    _abort = true;
                }
                else
                {
                    _eventLoading.Set();
                }
            }
            _eventLoading.WaitOne(1000);
        }
    }
}
