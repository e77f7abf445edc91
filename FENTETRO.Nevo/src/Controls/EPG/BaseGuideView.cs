/*
 * Abstract base panel for TV guide views. It holds the room whose guide settings are edited, the
 * start of the shown half-hour slot, a busy animation and a two-minute timer. Init builds the busy
 * animation and shadow masks, sets the slot from the guide data manager, starts the timer and
 * subscribes to data lifecycle and app resume/pause events. Deactivated removes the initialization
 * and resume subscriptions and stops the timer. Subclasses supply the title, ResetView and timer
 * work. A channel button runs a tuning macro whose completion callback releases the button, so
 * only one macro runs at a time, and favorite and liked changes go straight into the room's guide
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using com.fentetro.nevo.render;

using FENTETRO.Services.EPG.Model;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Controls.EPG.About;
using FENTETRO.Nevo.Actions;
using FENTETRO.NevoCommon.Utils;

namespace FENTETRO.Nevo.Controls.EPG
{
    public abstract class BaseGuideView : Panel
    {
        #region Delegates
        #endregion

        #region Fields

        /// <summary>
        /// Interval in milliseconds: 120000 ms is two minutes between OnTimerElapsed calls.
        /// </summary>
        public const int TimerCheckInterval = 120000;
        protected List<Drawable> _currentItems = new List<Drawable>();
        protected Drawable _bottomMask;

        protected BusyAnimation _busy;
        protected Room _currentRoom = null;
        /// <summary>
        /// Start of the guide slot on screen. Init and resume set it to a 30-minute boundary.
        /// </summary>
        protected DateTime _currentTimeSlot;
        protected NevoTheme _NevoTheme;
        protected ThemeManager _themes;

        protected System.Timers.Timer _timer;
        /// <summary>
        /// Start of the next slot, always 30 minutes after _currentTimeSlot when InitRotationTimer
        /// runs; for example, 20:00 gives 20:30.
        /// </summary>
        protected DateTime _timerNextTimeSlot;

        protected Label _title;
        protected Drawable _topMask;

        /// <summary>
        /// Created once and passed to every channel macro, so that completion reaches
        /// NevoActionCallback.
        /// </summary>
        protected NevoAction.NevoActionCallback _macroResultCallback = null;
        /// <summary>
        /// Button whose macro is still running. While it is non-null, OnChannelButtonClicked
        /// ignores new clicks.
        /// </summary>
        protected Button _executingChanMacroButton = null;

        /// <summary>
        /// Dialog currently open. ProgramInfoPopupClosed unhooks it, disposes it and sets it back
        /// to null.
        /// </summary>
        internal ProgramInfoDialogBox _programInfoDialog;
        protected object _objLock = new object();
        #endregion

        #region Properties

        public abstract Room CurrentRoom { get;  set; }
        #endregion

        #region Abstract Methods
        protected abstract string GetTitle();

        protected abstract void ResetView(DateTime time);
        #endregion

        #region Constructors
        /// <summary>
        /// Only the theme and macro callback are set here. The busy animation and timer exist after
        /// Init, and the Visible setter uses _busy, so Init has to run first.
        /// </summary>
        public BaseGuideView(ThemeManager themes, int width, int height) : base(width, height)
        {
            _themes = themes;
            _NevoTheme = _themes.AppTheme;

            _macroResultCallback = new NevoAction.NevoActionCallback(NevoActionCallback);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reading follows the parent's visibility when there is a parent. Writing also starts the
        /// busy animation on show and stops it on hide.
        /// </summary>
        public override bool Visible
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.Visible;
                }
                return base.Visible;
            }
            set
            {
                DoBusyAnimation(value);
                base.Visible = value;
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Applies only in demo mode with guide settings present. A missing or empty
        /// included-channel list is filled with the favorite names of the channels GetChannels
        /// returns for the fixed id; a non-empty list is kept. _currentRoom must already be set.
        /// </summary>
        protected void AssertIncludedChannelsDemoMode()
        {
            if (AppSettings.Instance.DemoMode && _currentRoom.ChannelGuideSettings != null)
            {
                if(_currentRoom.ChannelGuideSettings.IncludedChannels == null || _currentRoom.ChannelGuideSettings.IncludedChannels.Count == 0)
                {
                    _currentRoom.ChannelGuideSettings.IncludedChannels = new List<string>();
                    foreach(TvChannel channel in RoviDataManager.Instance.GetChannels(889053))
                    {
                        _currentRoom.ChannelGuideSettings.IncludedChannels.Add(channel.ChannelFavoriteName);
                    }
                }
            }
        }

        /// <summary>
        /// Start shows the animation and then starts it. Stop halts it and then hides it. _busy
        /// must exist, so Init must have run.
        /// </summary>
        protected void DoBusyAnimation(bool start)
        {
            if (start)
            {
                _busy.Visible = true;
                _busy.Start(5, 60000);
            }
            else
            {
                _busy.Stop();
                _busy.Visible = false;
            }
        }

        protected virtual void HandleProgramInfoClosed()
        {

        }

        /// <summary>
        /// Centres the busy animation; for example, an 800x480 panel with a 100x100 animation
        /// places it at (350,190).
        /// </summary>
        protected virtual void Init()
        {
            _busy = _NevoTheme.CreateBusyAnimation();
            Add((Width - _busy.Width) / 2, (Height - _busy.Height) / 2, _busy);
            _busy.Visible = false;

            // The slot comes from the data manager's initial guide time, rounded down to a
            // 30-minute boundary.
            _currentTimeSlot = RoviDataManager.Instance.CalculateGuideInitTime().RoundDownTo(30);

            _topMask = new Image(_NevoTheme[NevoTheme.Setup.listtopshadow]);
            _bottomMask = new Image(_NevoTheme[NevoTheme.Setup.listbottomshadow]);

            // Must follow the slot assignment above, because InitRotationTimer adds 30 minutes to
            // _currentTimeSlot.
            InitRotationTimer();

            RoviDataManager.Instance.InitializeStart += new RoviDataManager.LifecycleEventHandler(RoviData_InitStart);
            RoviDataManager.Instance.InitializeEnd += new RoviDataManager.LifecycleEventHandler(RoviData_InitEnd);
            RoviDataManager.Instance.PreInitializeEnd += new RoviDataManager.LifecycleEventHandler(RoviData_PreInitEnd);
            RoviDataManager.Instance.UpdateStart += new RoviDataManager.LifecycleEventHandler(RoviData_UpdateStart);
            RoviDataManager.Instance.UpdateEnd += new RoviDataManager.LifecycleEventHandler(RoviData_UpdateEnd);
            NevoSmart.Instance.AppResumedPausedEvent += new BoolDelegate(Instance_AppResumedPausedEvent);
        }

        /// <summary>
        /// Demo mode derives the next slot but starts no timer. Outside demo mode, StartTimer still
        /// creates one only when the room has valid guide settings.
        /// </summary>
        protected virtual void InitRotationTimer()
        {
            _timerNextTimeSlot = _currentTimeSlot.AddMinutes(30);

            if (!AppSettings.Instance.DemoMode)
                StartTimer();
        }

        /// <summary>
        /// Does nothing without a room and guide settings. On resume, the distance in either
        /// direction to now's slot is measured. For example, slot 20:00 resumed at 21:10 gives
        /// 21:00, 60 minutes, so the view jumps to 21:00 and re-derives the next slot. Under 30
        /// minutes it only restarts the timer. Pause stops the timer.
        /// </summary>
        protected void Instance_AppResumedPausedEvent(bool resumed)
        {
            if (_currentRoom != null && _currentRoom.ChannelGuideSettings != null)
            {
                if (resumed)
                {
                    DateTime ct = DateTime.Now.RoundDownTo(30);
                    if(TimeSpan.FromTicks(Math.Abs(_currentTimeSlot.Ticks - ct.Ticks)).TotalMinutes >= 30)
                    {
                        _currentTimeSlot = ct;
                        InitRotationTimer();
                    }
                    else
                    {
                        StartTimer();
                    }
                }
                else
                {
                    StopTimer();
                }
            }
        }

        /// <summary>
        /// Creates the favorites list on first use. Checking adds a channel once; unchecking
        /// removes it, which does nothing if it is absent. ChannelGuideSettings must be non-null
        /// whenever a room is set.
        /// </summary>
        protected virtual void OnFavoriteChecked(string channel, bool check)
        {
            if (_currentRoom != null)
            {
                if (_currentRoom.ChannelGuideSettings.Favorites == null)
                {
                    _currentRoom.ChannelGuideSettings.Favorites = new List<string>();
                }

                if (check && !_currentRoom.ChannelGuideSettings.Favorites.Contains(channel))
                {
                    _currentRoom.ChannelGuideSettings.Favorites.Add(channel);
                }
                else if (!check)
                {
                    _currentRoom.ChannelGuideSettings.Favorites.Remove(channel);
                }
            }
        }

        /// <summary>
        /// Runs when a channel macro completes. It releases the pressed button and clears the
        /// tracking field, so the next channel click is accepted.
        /// </summary>
        protected void NevoActionCallback(object sender)
        {
            try
            {
                if (_executingChanMacroButton != null)
                {
                    _executingChanMacroButton.IsPressed = false;
                    _executingChanMacroButton = null;
                }
            }
            catch (Exception ex)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
            }
            // Cleared again outside the try, so an exception while releasing the button cannot
            // leave clicks blocked.
            _executingChanMacroButton = null;
        }

        /// <summary>
        /// The button is pressed and tracked only when a macro was built and AddActions returned
        /// true. Otherwise, or on an exception (logged), nothing changes and the next click tries
        /// again.
        /// </summary>
        protected void OnChannelButtonClicked(string channel, Button btn)
        {
            if (_executingChanMacroButton == null)
            {
                try
                {
                    List<NevoAction> actions = ChannelFavoriteHelper.CreateChannelFavoriteMacro(_currentRoom.ChanTuningDevice, _currentRoom.ChanTuningDevice.TuningBehavior, channel, this, _macroResultCallback);
                    if (actions != null && NevoActionManager.Singleton.AddActions(actions) == true)
                    {
                        btn.IsPressed = true;
                        _executingChanMacroButton = btn;
                    }
                }
                catch (Exception ex)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// MyShows holds program ids. Liking adds an id once; unliking removes it, with no effect
        /// if it is absent.
        /// </summary>
        protected virtual void OnProgramLiked(TvAiring airing, bool liked)
        {
            if (_currentRoom != null)
            {
                if (liked)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine("$$$$$$ UpdateProgramLiked: " + airing.ProgramId);
                    if (!_currentRoom.ChannelGuideSettings.MyShows.Contains(airing.ProgramId))
                    {
                        _currentRoom.ChannelGuideSettings.MyShows.Add(airing.ProgramId);
                    }
                }
                else
                {
                    _currentRoom.ChannelGuideSettings.MyShows.Remove(airing.ProgramId);
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses. System.Timers.Timer raises Elapsed on a thread-pool thread
        /// when no synchronizing object is set, so overrides run off the drawing thread.
        /// </summary>
        protected virtual void OnTimerElapsed(object source, ElapsedEventArgs e)
        {

        }

        /// <summary>
        /// Ignores any popup other than the tracked dialog. HandleProgramInfoClosed runs while
        /// _programInfoDialog is still set, before the handler is removed and the dialog disposed.
        /// </summary>
        protected void ProgramInfoPopupClosed(Popup p)
        {
            if (p == _programInfoDialog)
            {
                HandleProgramInfoClosed();
                _programInfoDialog.FavoriteChecked -= OnFavoriteChecked;
                _programInfoDialog.Dispose();
                _programInfoDialog = null;
            }
        }


        protected virtual void RoviData_PreInitEnd()
        {
            DoBusyAnimation(false);
        }

        protected virtual void RoviData_InitEnd()
        {
            DoBusyAnimation(false);
        }

        /// <summary>
        /// Shows the busy animation and resets the view to now's 30-minute slot. _currentTimeSlot
        /// itself is not changed here.
        /// </summary>
        protected virtual void RoviData_InitStart()
        {
            DoBusyAnimation(true);

            ResetView(DateTime.Now.RoundDownTo(30));
        }

        protected virtual void RoviData_UpdateEnd()
        {
        }

        protected virtual void RoviData_UpdateStart()
        {
        }

        /// <summary>
        /// True only for a set room whose guide settings are valid. It decides whether StartTimer
        /// creates a timer.
        /// </summary>
        protected bool HasValidEPGSettings()
        {
            if (_currentRoom != null && _currentRoom.HasValidGuideSettings)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any existing timer is stopped and disposed first, so two timers never run together. A
        /// new one is created only with valid guide settings.
        /// </summary>
        protected void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
            if (HasValidEPGSettings())
            {
                _timer = new System.Timers.Timer(TimerCheckInterval);
                _timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
                _timer.Start();
            }
        }

        /// <summary>
        /// Nulls the field after disposing, so a second call does nothing.
        /// </summary>
        protected void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion

        #region QRender.Panel overrides
        /// <summary>
        /// Undoes the initialization and resume subscriptions from Init and stops the timer before
        /// the base deactivation.
        /// </summary>
        public override void Deactivated()
        {
            RoviDataManager.Instance.InitializeStart -= new RoviDataManager.LifecycleEventHandler(RoviData_InitStart);
            RoviDataManager.Instance.InitializeEnd -= new RoviDataManager.LifecycleEventHandler(RoviData_InitEnd);
            RoviDataManager.Instance.PreInitializeEnd -= new RoviDataManager.LifecycleEventHandler(RoviData_PreInitEnd);
            NevoSmart.Instance.AppResumedPausedEvent -= Instance_AppResumedPausedEvent;

            StopTimer();

            base.Deactivated();
        }

        /// <summary>
        /// Only stops the timer. StopTimer makes repeated calls harmless.
        /// </summary>
        public override void Dispose()
        {
            StopTimer();
        }

        /// <summary>
        /// Re-derives the next slot from the current one and restarts the timer, except in demo
        /// mode.
        /// </summary>
        public virtual void Refresh()
        {
            FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine("@@@@@@@@@ Refreshing TV Guide... @@@@@@@@@");
            InitRotationTimer();
        }
        #endregion
    }
}
