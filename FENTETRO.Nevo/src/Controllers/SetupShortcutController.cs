/*
 * Drives a wizard view that records, customises and deletes shortcuts (recorded key events
 * replayed as IR commands). Starting a recording builds a new AddShortcutController, and the later
 * wizard events advance it through ProcessRequest. A one-minute timer compares key-log counts
 * between ticks and cancels a recording that has gone idle, then shows a failure popup. Deletion
 * goes through a confirmation dialog whose Tag carries the shortcut to the result handler. Room,
 * shortcut, mode and step are kept in a view-state object so that UpdateView and SwitchView can
 * carry them over to another view.
 */
using System;
using System.Linq;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.ViewStates;
using FENTETRO.Nevo.Controls.Shortcuts;
using System.Timers;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add;
using FENTETRO.Services;
using FENTETRO.Nevo.Actions;
using FENTETRO.NevoCommon.Diagnostic;

using FENTETRO.Nevo.Enums;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controllers
{
    public class SetupShortcutController : ControlBase<IShortcutWizardView>
    {

        #region FIELDS

        protected Configuration _config;
        protected DialogBox _deleteShortcutDialog;
        private AddShortcutController _addController;
        private int eventsCount = 0;
        private const int MaximumIdleTimeout = 60000; //one minute
        private ShortcutRecordingFailedPopup _timeoutDialog;
        private System.Timers.Timer _timeoutTimer;
        private bool _isTimeoutDialogShowing = false;
        private bool _isEmptyListShowing = false;

        #endregion

        #region PROPERTIES

        public Room CurrentRoom
        {
            get
            {
                return this.CurrentView.Room;
            }
            set
            {
                if (value != null)
                {
                    CurrentViewState.CurrentRoom = value;
                    CurrentView.Room = value;
                }
            }
        }

        /// <summary>
        /// The value goes to the add controller's context (when one exists), the view state and the
        /// view. If the edit copy belongs to another shortcut, it is replaced with a clone of the
        /// new one, so edits never touch the stored shortcut. For example, with current number 7
        /// and edit copy 5, the edit copy becomes a clone of 7. If either one is null, the edit
        /// copy is left as it is.
        /// </summary>
        public Shortcut CurrentShortcut
        {
            get
            {
                return this.CurrentView.CurrentShortcut;
            }
            set
            {
                if (this._addController != null)
                    this._addController.Context.CurrentShortcut = value;
                CurrentViewState.CurrentShortcut = value;
                CurrentView.CurrentShortcut = value;

                if (CurrentView.CurrentShortcut != null && CurrentView.CurrentEditShortcut != null)
                {
                    if (CurrentView.CurrentShortcut.RegistrationNumber != CurrentView.CurrentEditShortcut.RegistrationNumber)
                    {
                        CurrentView.CurrentEditShortcut = CurrentView.CurrentShortcut.Clone();

                    }
                }

            }

        }

        public Shortcut CurrentEditShortcut
        {
            get
            {
                return CurrentView.CurrentEditShortcut;
            }
            set
            {
                CurrentView.CurrentEditShortcut = value;
            }
        }

        public SetupShortcutControllerViewState CurrentViewState
        {
            get
            {
                return (SetupShortcutControllerViewState)ViewState;
            }

        }

        /// <summary>
        /// Unlike the IR wizard, setting the mode builds no add controller; onStartRecording does
        /// that.
        /// </summary>
        public WizardViewMode Mode
        {
            get { return CurrentViewState.Mode; }
            set
            {
                CurrentViewState.Mode = value;
                CurrentView.SetMode(value);

            }

        }

        public bool IsTimeoutDialogShowing
        {
            get { return _isTimeoutDialogShowing; }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// Both dialogs are built with the current theme; UpdateDialogs rebuilds them when the
        /// theme changes. The idle timer starts only when a recording starts.
        /// </summary>
        public SetupShortcutController(Configuration config, NevoTheme theme)
        {
            this._config = config;
            this.ViewState = new SetupShortcutControllerViewState();
            _timeoutDialog = new ShortcutRecordingFailedPopup(theme, 400, 280);
            _timeoutTimer = new Timer(MaximumIdleTimeout);
            this._timeoutTimer.Elapsed += new ElapsedEventHandler(ShowTimeoutDialog);
            _deleteShortcutDialog = new DeleteItemDialog(theme, NevoResourceManager.GetString("ConfirmDeleteShortcutTitle"), NevoResourceManager.GetString("ConfirmDeleteShortcutMessage"));
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Called at the start of every recording, so each recording gets a new flow. The
        /// configuration must hold at least one location and one user.
        /// </summary>
        private void InitAddShortcutController()
        {
            this._addController = new AddShortcutController(SetupManager.Singleton, BlasterManager.Singleton, DeviceManager.Singleton, NevoActionManager.Singleton,
                    _config.AllLocations[0], _config.AllUsers[0], CurrentView.Room, _config);
            if (_addController != null)
            {
                _addController.Init();
                _addController.CurrentShortcut = this.CurrentShortcut;
            }

        }
        #region EVENTS


        private void onBackClicked(object sender, EventArgs e)
        {
            this._addController.Rollback();
        }

        private void OnCurrentStepChanged(object sender, EventArgs eventArgs)
        {
            CurrentViewState.Step = CurrentView.Step;
        }

        /// <summary>
        /// Adapts the view's plain delete event to the overload that takes a ShortcutArgs. It does
        /// nothing when no shortcut is selected.
        /// </summary>
        private void OnDeleteShortcut(object sender, EventArgs e)
        {
            if (CurrentShortcut != null)
                OnDeleteShortcut(sender, new ShortcutArgs(CurrentShortcut));
        }

        /// <summary>
        /// With customisation, the label, icon and optimise flag go into the context. When
        /// customisation is skipped, the context is flagged instead; in Add mode its shortcut is
        /// also cleared. The flow then finishes, the view empties and the configuration is saved.
        /// </summary>
        private void onFinishShortcut(object sender, CustomizeEventArgs e)
        {
            if (!e.SkipCustomization)
            {
                this._addController.Context.Label = e.Label;
                this._addController.Context.Icon = e.Icon;
                this._addController.Context.Optimize = e.Optimize;
            }
            else
            {
                this._addController.Context.SkipCustomization = true;
                if (CurrentView.WizardMode == WizardViewMode.Add)
                    this._addController.Context.CurrentShortcut = null;
            }
            this._addController.ProcessRequest();
            CurrentView.SetMode(WizardViewMode.Empty);
            NevoSmart.Instance.SaveConfiguration();
        }

        /// <summary>
        /// A target device is stored only for a Hardkey landing; any other target keeps whatever
        /// device the context already holds.
        /// </summary>
        private void onLandingSelected(object sender, LandingEventArgs e)
        {
            this._addController.Context.Target = e.Target;

            if (e.Target == EndStateType.Hardkey)
                this._addController.Context.TargetDevice = e.TargetDevice;
            _addController.ProcessRequest();
        }

        /// <summary>
        /// A new shortcut is created when none is selected or the wizard is adding. In Edit mode
        /// the existing shortcut is recorded again. The event count is reset before the timer
        /// starts, so the first tick compares against 0.
        /// </summary>
        private void onStartRecording(object sender, EventArgs e)
        {
            if (CurrentShortcut == null || Mode == WizardViewMode.Add)
            {
                CurrentShortcut = new Shortcut();
            }
            InitAddShortcutController();
            this._addController.ProcessRequest();
            eventsCount = 0;
            _timeoutTimer.Start();
        }

        /// <summary>
        /// The timer stops before the flow advances, so no idle tick can cancel a recording that is
        /// being finished.
        /// </summary>
        private void onStopRecording(object sender, EventArgs e)
        {
            _timeoutTimer.Stop();
            _addController.ProcessRequest();
        }

        #region TIMEOUT DIALOG

        /// <summary>
        /// CancelWizard has an effect only in Edit mode. The step goes back to SelectAction, so a
        /// later UpdateView reopens the wizard at the start.
        /// </summary>
        private void onTimeoutClosed(Popup p)
        {
            CancelWizard();
            CurrentView.FireRecordTimeOut();
            CurrentViewState.Step = ShortcutWizardStep.SelectAction;
            _isTimeoutDialogShowing = false;
        }

        #region TIMER

        /// <summary>
        /// Runs on a timer thread. The recording is cancelled only if no new key events were logged
        /// since the previous tick, for example 5 events then 5 again. The first tick compares
        /// against 0, as the count is reset when a recording starts.
        /// </summary>
        private void ShowTimeoutDialog(object sender, ElapsedEventArgs args)
        {
            try
            {
                int eventsNow = MasterControl.Instance.ScrapeKeyLog(DateTime.Now).Count;
                
                // Nothing is cancelled unless a recording is still running. The count is still
                // stored below, whatever the outcome.
                if (eventsNow <= eventsCount && MasterControl.Instance.IsShortcutRecordingInProgress)
                {
                    MasterControl.Instance.CancelShortcutRecording();
                    NevoSmart.Instance.ActiveView.TabControl.StopRecordingShortcut();
                    _timeoutTimer.Stop();
                    _isTimeoutDialogShowing = true;
                    _timeoutDialog.Visible = true;
                    // The flag set above stays true until onTimeoutClosed runs. Until then
                    // UpdateView shows this popup again on whichever view is current.
                    CurrentView.Parent.ShowPopup(_timeoutDialog, onTimeoutClosed);
                }

                eventsCount = eventsNow;
            }
            catch (Exception e)
            {
                // Any error is written to debug output and the tick ends without rethrowing.
                Debug.WriteLine(e.ToString());
            }
        }
        #endregion

        #endregion

        #endregion

        #region [CONFIRMATION-RELATED]

        /// <summary>
        /// Runs when the delete dialog closes. A Tag that is not a Shortcut deletes nothing; Abort
        /// relies on this when it clears the Tag and closes with Ok.
        /// </summary>
        protected void OnDeleteShortcutDialogResult(Popup p)
        {

            if (p.DialogResult == PopupResult.Ok)
            {
                // DELETE SHORTCUT
                Shortcut shortcut = p.Tag as Shortcut;
                // The rooms are collected before DeleteItem is called, so the lookup sees them as
                // they were before the deletion; each of them is then notified.
                var rooms = _config.AllRooms.Where(t => t.Shortcuts.Contains(shortcut)).ToList();

                if (shortcut != null)
                {
                    _config.DeleteItem(shortcut);
                    NevoSmart.Instance.SaveConfiguration();
                    CurrentShortcut = null;

                    //notify update for all the rooms
                    foreach (Room room in rooms)
                        room.Notify(new NotifyParams { Event = NotifyEvent.COLLECTION_ITEM_DELETE, From = shortcut });

                    // When the current room has no shortcuts left, the view switches to Empty
                    // mode.
                    if (CurrentView.Room.Shortcuts.Count == 0)
                    {
                        CurrentView.SetMode(WizardViewMode.Empty);
                    }
                }
            }
            else
            {
                //retain selection
                Shortcut macro = p.Tag as Shortcut;
                // On cancel, the list selection is reset only for a shortcut that holds commands.
                if (macro!=null && macro.HasCommands)
                {

                    NevoSmart.Instance.ActiveView.ShortcutList.ResetSelection();
                }
            }
        }

        #region [EVENTS]

        protected void SetViewEvents(IShortcutWizardView newView)
        {
            newView.onDelete += this.OnDeleteShortcut;
            newView.onStart += this.onStartRecording;
            newView.onStop += this.onStopRecording;
            newView.onFinish += this.onFinishShortcut;
            newView.onBack += this.onBackClicked;
            newView.onLandingSelected += this.onLandingSelected;
            newView.CurrentStepChanged += new EventHandler(OnCurrentStepChanged);
        }

        /// <summary>
        /// When both views exist, the selected shortcut, the edit copy, the landing menu, the mode
        /// and the step move to the new view. This happens after the events are rewired and before
        /// the base switch.
        /// </summary>
        protected override void SwitchView(IShortcutWizardView oldView, IShortcutWizardView newView)
        {
            if (oldView != null)
                UnsetViewEvents(oldView);
            if (newView != null)
                SetViewEvents(newView);
            if (oldView != null && newView != null)
            {
                newView.CurrentShortcut = oldView.CurrentShortcut;
                newView.CurrentEditShortcut = oldView.CurrentEditShortcut;
                newView.ActiveLandingMenu = oldView.ActiveLandingMenu;
                newView.UpdateModeAndStep(oldView.WizardMode, oldView.Step);
            }

            base.SwitchView(oldView, newView);
        }

        protected void UnsetViewEvents(IShortcutWizardView oldView)
        {
            oldView.onDelete -= this.OnDeleteShortcut;
            oldView.onStart -= this.onStartRecording;
            oldView.onStop -= this.onStopRecording;
            oldView.onFinish -= this.onFinishShortcut;
            oldView.CurrentStepChanged -= new EventHandler(OnCurrentStepChanged);
        }

        #endregion

        #endregion


        /// <summary>
        /// Only the Edit mode cancels the view; in other modes this does nothing.
        /// </summary>
        public void CancelWizard()
        {
            if (Mode == WizardViewMode.Edit)
            {
                this.CurrentView.Cancel();
            }
        }

        /// <summary>
        /// Acts only while a recording is in progress. It cancels the recording, stops the timer,
        /// clears the timeout flag and finishes the view. An open delete dialog is closed with Ok
        /// after its Tag is cleared, so OnDeleteShortcutDialogResult finds no shortcut and deletes
        /// nothing.
        /// </summary>
        public void Abort()
        {
            try
            {
                if (MasterControl.Instance.IsShortcutRecordingInProgress)
                {
                    MasterControl.Instance.CancelShortcutRecording();
                    NevoSmart.Instance.ActiveView.TabControl.StopRecordingShortcut();
                    _timeoutTimer.Stop();
                    _isTimeoutDialogShowing = false;
                    CurrentView.FinishEvent();
                    if (_deleteShortcutDialog.Visible)
                    {
                        _deleteShortcutDialog.Tag = null;
                        _deleteShortcutDialog.Close(PopupResult.Ok);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Sends each recorded event's codeset and key number in recorded order. A shortcut must be
        /// selected.
        /// </summary>
        public void FireMacro()
        {
            foreach (KeyLogEvent keyLogEvent in this.CurrentShortcut.Events)
            {
                NevoActionManager.Singleton.SendIRMacro(keyLogEvent.Codeset, keyLogEvent.KeyNumber);
            }
        }

        /// <summary>
        /// The message is formatted with the shortcut's label. The Tag hands the target to
        /// OnDeleteShortcutDialogResult.
        /// </summary>
        public void OnDeleteShortcut(object sender, ShortcutArgs args)
        {
            _deleteShortcutDialog.SetInformation(NevoResourceManager.GetString("ConfirmDeleteShortcutTitle"),
            string.Format(NevoResourceManager.GetString("ConfirmDeleteShortcutMessage"), args.TargetShortcut.Label), true);
            _deleteShortcutDialog.Tag = args.TargetShortcut;
            NevoSmart.Instance.ActiveView.ShowPopup(_deleteShortcutDialog, OnDeleteShortcutDialogResult);
        }

        /// <summary>
        /// Rebuilds both dialogs for a new theme; the timer and the flags are kept.
        /// </summary>
        public void UpdateDialogs(NevoTheme theme)
        {
            _deleteShortcutDialog = new DeleteItemDialog(theme, NevoResourceManager.GetString("ConfirmDeleteShortcutTitle"), NevoResourceManager.GetString("ConfirmDeleteShortcutMessage"));
            _timeoutDialog = new FENTETRO.Nevo.Controls.Shortcuts.ShortcutRecordingFailedPopup(theme, 400, 280); 
        }


        public void UpdateView()
        {
            this.CurrentView.Room = CurrentViewState.CurrentRoom;
            this.CurrentView.CurrentShortcut = CurrentViewState.CurrentShortcut;
            ShortcutWizardStep step = CurrentViewState.Step;
            this.CurrentView.SetMode(CurrentViewState.Mode);
            this.CurrentView.GoToStep(step);
            // Shows the timeout popup again if a timeout happened and has not yet been closed, for
            // example after a view switch.
            if (IsTimeoutDialogShowing)
                CurrentView.Parent.ShowPopup(_timeoutDialog, onTimeoutClosed);

        }

        /// <summary>
        /// Deletes the current room's shortcuts whose label is null or empty and notifies the room
        /// of each one. The configuration is saved whenever a room is set, even if nothing was
        /// removed. The view switches to Empty mode when no shortcuts remain.
        /// </summary>
        public void UpdateShortcuts()
        {
            if (CurrentRoom != null)
            {
                var nonValidShortcuts = CurrentRoom.Shortcuts.Where(f => String.IsNullOrEmpty(f.Label));

                if (nonValidShortcuts != null)
                {
                    foreach (Shortcut removedShortcut in nonValidShortcuts)
                    {
                        _config.DeleteItem(removedShortcut);
                        //notify update for all the rooms
                        CurrentRoom.Notify(new NotifyParams { Event = NotifyEvent.COLLECTION_ITEM_DELETE, From = removedShortcut });
                    }
                    NevoSmart.Instance.SaveConfiguration();
                }

                if (CurrentView.Room.Shortcuts.Count == 0)
                {
                    CurrentView.SetMode(WizardViewMode.Empty);
                }
            }

        }
        #endregion
    }


}
