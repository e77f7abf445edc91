/*
 * Drives a shortcut-recording wizard through the steps SelectAction, Recording, Landing and
 * Customize. The _actions panel raises start, stop and delete, and the view forwards them through
 * its public events. After recording stops, the landing and customize controls are shown inside an
 * overlay that is created on first use. Finish, close and cancel all return the wizard to
 * SelectAction. In Edit mode a clone of the current shortcut is kept, and back and cancel copy its
 * RawEvents, Optimized and EndState onto the current shortcut. Room must be set before the landing
 * step is shown, because ShowLanding reads Room.Devices.
 */
using System;
using com.fentetro.nevo.render;

using System.Linq;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Shortcuts;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class ShortcutWizardViewBase : WizardViewBase, IShortcutWizardView
    {
        #region member vars

        protected ShortcutActions _actions;
        protected CustomizeControl _customize;
        protected LandingControl _landing;
        protected WizardViewMode _mode;
        protected WizardViewOverlay _overlay;
        protected Room _room;
        protected ShortcutWizardStep _step;
        /// <summary>
        /// Holds the clone made by SetMode in Edit mode; Cancel and back from Landing restore the
        /// current shortcut from it.
        /// </summary>
        private Shortcut _currentEditShortcut;
        private Shortcut _currentShortcut;

        #endregion

        /// <summary>
        /// Raised when the current wizard step changes
        /// </summary>
        public event EventHandler CurrentStepChanged;

        #region properties

        /// <summary>
        /// Returns the wizard overlay to use for building the modal overlay wizard
        /// </summary>
        protected WizardViewOverlay WizardOverlay
        {
            get
            {
                // Reading this property creates the overlay on first access and adds it to a
                // parent, so code that must not create it checks _overlay directly, as SetMode and
                // HideAll do.
                if (_overlay == null)
                {
                    // With no parent yet, the overlay attaches to the application's active view.
                    if (this.Parent == null)
                        this.Parent = NevoSmart.Instance.ActiveView;
                    // The overlay matches the parent's size and is added at 0,0, so it covers the
                    // whole parent.
                    _overlay = new WizardViewOverlay(_themes, Parent.Width, Parent.Height);
                    _overlay.CloseButtonClicked += onOverlayClose;
                    _overlay.BackButtonClicked += onBackEvent;
                    Parent.Add(0, 0, _overlay);
                }

                return _overlay;
            }
        }

        public ShortcutLandingMenu ActiveLandingMenu
        {
            get
            {
                return _landing.ActiveMenu;
            }
            set
            {
                _landing.ActiveMenu = value;
            }
        }

        public Shortcut CurrentShortcut
        {
            get
            {
                return _currentShortcut;
            }
            set
            {
                _currentShortcut = value;
            }
        }

        public Shortcut CurrentEditShortcut
        {
            get
            {
                return _currentEditShortcut;
            }
            set
            {
                _currentEditShortcut = value;
            }
        }

        /// <summary>
        /// gets or sets the potential room to associate with this shortcut
        /// </summary>
        public Room Room
        {
            get
            {
                return _room;
            }
            set
            {
                // The value must not be null, because it is dereferenced immediately. Each
                // assignment adds another RoomChanged subscription.
                _room = value;
                _room.RoomChanged += onRoomChanged;
                _landing.DeviceList = _room.Devices;
            }
        }

        /// <summary>
        /// Returns and sets the current shortcut wizard step.
        /// </summary>
        public ShortcutWizardStep Step
        {
            get
            {
                return _step;
            }
            set
            {
                _step = value;
                // Raised on every assignment, even when the step does not change.
                if (CurrentStepChanged != null)
                {
                    CurrentStepChanged(this, EventArgs.Empty);
                }
            }
        }

        public WizardViewMode WizardMode
        {
            get
            {
                return _mode;
            }
        }

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public ShortcutWizardViewBase(int width, int height, ThemeManager themes)
            : base(width, height, themes)
        {
            _actions = new ShortcutActions(themes.AppTheme, 700, 400);
            _actions.Delete += onRemove;
            _actions.Start += onStartEvent;
            _actions.Stop += onStopEvent;
            // Shown here, but SetMode(Empty) below hides it again, so the panel stays hidden until
            // onRoomChanged switches to Edit mode.
            AddControl(_actions, Alignment.Center, Alignment.Middle);
            _actions.Visible = true;

            _customize = new CustomizeControl(themes, 600, 600);
            _customize.Finish += onFinishEvent;
            _customize.Visible = false;

            this._themes = themes;
            // Runs before _landing is created, so HideAll relies on its null check for _landing.
            SetMode(WizardViewMode.Empty);

            // No handler can be subscribed yet, so this only sets the field.
            Step = ShortcutWizardStep.SelectAction;

            _landing = new LandingControl(_themes.AppTheme, 600, 500);
            _landing.LandingSelected += onLanding;
            _landing.Visible = false;
        }

        /// <summary>
        /// Hides all the controls to be placed into a container format
        /// </summary>
        private void HideAll()
        {
            _actions.Visible = false;

            if (_landing != null)
                _landing.Visible = false;

            if (_overlay != null)
                _overlay.Visible = false;

            _customize.Visible = false;
        }

        #region event handlers

        private void onBackEvent(Button sender)
        {
            // Subscribers are notified before the step is handled, so they still see the step the
            // user is leaving.
            if (onBack != null)
            {
                onBack(sender, EventArgs.Empty);
            }
            switch (Step)
            {
                case ShortcutWizardStep.Landing:
                    // Going back from Landing in Edit mode discards the new recording by copying
                    // the saved RawEvents, Optimized and EndState back onto the shortcut.
                    if (_mode == WizardViewMode.Edit)
                    {
                        if (_currentEditShortcut != null && _currentShortcut != null)
                        {
                            _currentShortcut.RawEvents = _currentEditShortcut.RawEvents;
                            _currentShortcut.Optimized = _currentEditShortcut.Optimized;
                            _currentShortcut.EndState = _currentEditShortcut.EndState;
                        }
                    }
                    // Re-applies the current mode. Because the overlay exists by now, this goes
                    // through GoToStep(SelectAction), which hides the overlay. The existing clone
                    // is kept because CurrentEditShortcut is not null.
                    SetMode(_mode);

                    break;

                case ShortcutWizardStep.Customize:
                    // Passes false so the landing menu the user had open stays selected.
                    ShowLanding(false);

                    break;

                case ShortcutWizardStep.Recording:
                case ShortcutWizardStep.SelectAction:
                default:
                    break;
            }
        }

        private void onFinishEvent(object sender, CustomizeEventArgs e)
        {
            if (onFinish != null)
            {
                onFinish(sender, e);
            }
            // Unlike Cancel, this clears both shortcuts without restoring anything from the edit
            // clone.
            CurrentShortcut = null;
            CurrentEditShortcut = null;
            WizardOverlay.Visible = false;
            Step = ShortcutWizardStep.SelectAction;
            NevoSmart.Instance.ActiveView.TabControl.UpdateTabStates();
        }

        private void onLanding(object sender, LandingEventArgs e)
        {
            // The customize screen is shown before subscribers run, so they see Step already set
            // to Customize.
            ShowCustomize();

            if (onLandingSelected != null)
            {
                onLandingSelected(sender, e);
            }
        }

        private void onOverlayClose(Button sender)
        {
            if (_overlay != null)
                _overlay.Visible = false;

            // Cancel restores and clears the shortcuts before onFinish is raised, so subscribers
            // find CurrentShortcut already null; sender is null when this is called from
            // HandleMessageBoxClosed.
            Cancel();

            if (onFinish != null)
            {
                onFinish(sender, new CustomizeEventArgs() { SkipCustomization = true });
            }
            Step = ShortcutWizardStep.SelectAction;
            NevoSmart.Instance.ActiveView.TabControl.UpdateTabStates();
        }

        private void onRemove(object sender, EventArgs e)
        {
            if (onDelete != null)
            {
                onDelete(sender, e);
            }
        }

        private void onRoomChanged(Configuration.ChangeType change)
        {
            // Only the first room change after the Empty state switches the view to Edit; later
            // changes leave the mode alone.
            if (_mode == WizardViewMode.Empty)
            {
                _actions.Visible = true;
                SetMode(WizardViewMode.Edit);
            }
        }

        private void onStartEvent(object sender, EventArgs e)
        {
            if (onStart != null)
            {
                onStart(sender, e);
            }

            Step = ShortcutWizardStep.Recording;
        }

        private void onStopEvent(object sender, EventArgs e)
        {
            try
            {
                // A count of zero while a recording is running means nothing was captured, so the
                // recording is cancelled and a message is shown instead of the landing step.
                int scrapeKeyCount = MasterControl.Instance.ScrapeKeyLog(DateTime.Now).Count;
                if (scrapeKeyCount <= 0 && MasterControl.Instance.IsShortcutRecordingInProgress)
                {
                    MasterControl.Instance.CancelShortcutRecording();
                    NevoSmart.Instance.ActiveView.TabControl.StopRecordingShortcut();
                    var popUp = new Controls.MessageBox(_themes.AppTheme, NevoResourceManager.GetString("NoShortcutActionRecorede"), 500, 250);
                    NevoSmart.Instance.ActiveView.ShowPopup(popUp, new PopupDelegate(HandleMessageBoxClosed));

                    // Returns without raising onStop; HandleMessageBoxClosed raises it once the
                    // message box closes.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures are written to debug output, and the method continues to the landing
                // step as if keys had been recorded.
                Debug.WriteLine(ex.ToString());
            }

            // Passes true so a fresh recording always opens on the Landing menu.
            ShowLanding(true);

            if (onStop != null)
            {
                onStop(sender, e);
            }
        }

        private void HandleMessageBoxClosed(Popup p)
        {
            // Closing the message box ends the wizard the same way as the overlay's close button:
            // it cancels, then raises onFinish with SkipCustomization set.
            onOverlayClose(null);

            if (onStop != null)
                onStop(this, null);
        }
        #endregion event handlers

        /// <summary>
        /// Hides default and landing screens and shows the customize screen so that users can determine what actions are
        /// performed and provide titles and details for the shortcut
        /// </summary>
        private void ShowCustomize()
        {
            // The step is set first so CurrentStepChanged observers already see Customize while
            // the overlay switches content.
            Step = ShortcutWizardStep.Customize;

            _actions.Visible = false;

            WizardOverlay.Visible = true;
            WizardOverlay.Content = _customize;
            WizardOverlay.EnableCloseButton = true;

            // The customize control receives the overlay, which this property creates if it does
            // not exist yet.
            _customize.WizardOverlay = WizardOverlay;
            _customize.Visible = true;
            _customize.Bind(CurrentShortcut);
        }

        private void ShowLanding(bool startWizard)
        {
            Step = ShortcutWizardStep.Landing;

            this._actions.Visible = false;

            WizardOverlay.Visible = true;
            WizardOverlay.Content = _landing;
            WizardOverlay.EnableCloseButton = true;
            _landing.Visible = true;
            // Reads Room, so a Room must have been assigned before this step is reached.
            _landing.DeviceList = this.Room.Devices;

            if (startWizard)
            {
                _landing.ActiveMenu = ShortcutLandingMenu.Landing;
            }

            _landing.Bind(CurrentShortcut);
        }

        /// <summary>
        /// Updates the wizard mode and the current step.
        /// </summary>
        public void UpdateModeAndStep(WizardViewMode mode, ShortcutWizardStep step)
        {
            // Only the step and the mode change; no control's visibility is touched, unlike
            // SetMode or GoToStep. CurrentStepChanged fires while _mode still holds the old value.
            Step = step;
            _mode = mode;
        }

        public void Cancel()
        {
            // The restore only happens when both the shortcut and its edit clone exist, which is
            // the Edit-mode case set up by SetMode.
            if (_currentEditShortcut != null && _currentShortcut != null)
            {
                _currentShortcut.RawEvents = _currentEditShortcut.RawEvents;
                _currentShortcut.Optimized = _currentEditShortcut.Optimized;
                _currentShortcut.EndState = _currentEditShortcut.EndState;
            }
            CurrentShortcut = null;
            CurrentEditShortcut = null;
        }

        public void FinishEvent()
        {
            if (onFinish != null)
            {
                // onFinish is raised before Cancel runs, so subscribers can still read
                // CurrentShortcut, unlike in onOverlayClose.
                onFinish(null, new CustomizeEventArgs() { SkipCustomization = true });
            }

            Cancel();
            WizardOverlay.Visible = false;
            Step = ShortcutWizardStep.SelectAction;
            NevoSmart.Instance.ActiveView.TabControl.UpdateTabStates();
        }

        public void FireRecordTimeOut()
        {
            // Only forwards the timeout; the step and the visible controls stay as they are.
            if (OnRecordTimeout != null)
            {
                OnRecordTimeout(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Left empty; back navigation goes through the overlay's back button and onBackEvent.
        /// </summary>
        public override void GoBack()
        {
        }

        public void GoToStep(ShortcutWizardStep step)
        {
            // All three controls are hidden first, so each case only needs to show what belongs to
            // its step. A value that no case handles leaves everything hidden.
            this._customize.Visible = this._actions.Visible = this._landing.Visible = false;
            switch (step)
            {
                case ShortcutWizardStep.SelectAction:
                    // Reading WizardOverlay creates the overlay if it does not exist yet, even
                    // though it is immediately hidden.
                    this.WizardOverlay.Visible = false;
                    this._actions.Visible = true;
                    break;

                case ShortcutWizardStep.Recording:
                    this.WizardOverlay.Visible = false;
                    this._actions.Visible = true;
                    this._actions.Mode = ActionMode.Recording;
                    break;

                case ShortcutWizardStep.Landing:
                    ShowLanding(false);
                    break;

                case ShortcutWizardStep.Customize:
                    // Landing is shown first so the device list and the binding are set up before
                    // the overlay content switches to customize.
                    ShowLanding(false);
                    ShowCustomize();
                    break;
            }

            // Overrides the step set inside ShowLanding or ShowCustomize, so CurrentStepChanged
            // can fire several times during one call.
            Step = step;
        }

        public event EventHandler onDelete;
        public event EventHandler onStart;
        public event EventHandler onStop;
        public event EventHandler onBack;
        public event EventHandler<CustomizeEventArgs> onFinish;
        public event EventHandler<LandingEventArgs> onLandingSelected;
        public event EventHandler OnRecordTimeout;

        /// <summary>
        /// Sets the current controls
        /// </summary>
        public void SetMode(WizardViewMode mode)
        {
            _mode = mode;
            // The Empty mode hides every control and leaves Step unchanged.
            if (mode == WizardViewMode.Empty)
            {
                HideAll();
                return;
            }

            // Any mode other than Add gives the actions panel the Edit mode.
            _actions.Mode = mode == WizardViewMode.Add ? ActionMode.Add : ActionMode.Edit;

            // GoToStep would create the overlay, so it is used only once the overlay already
            // exists; otherwise the actions panel is shown directly.
            if (_overlay != null)
            {
                GoToStep(ShortcutWizardStep.SelectAction);
            }
            else
            {
                Step = ShortcutWizardStep.SelectAction;
                _actions.Visible = true;
            }

            if (mode == WizardViewMode.Edit && _currentShortcut != null)
            {
                // The check runs before RawEvents is cleared below. A recording on either the
                // shortcut or its clone puts the actions panel into EditRecorded.
                if (_currentShortcut.Events.Length != 0 || (_currentEditShortcut != null && _currentEditShortcut.Events.Length != 0))
                {
                    _actions.Mode = ActionMode.EditRecorded;
                }
                if (CurrentEditShortcut == null)
                {
                    // The clone is taken only once per edit, before RawEvents is cleared, so
                    // repeated SetMode calls keep the first snapshot for Cancel and back to
                    // restore from.
                    _currentEditShortcut = _currentShortcut.Clone();
                    if (_currentShortcut.RawEvents != null)
                    {
                        _currentShortcut.RawEvents.Clear();
                    }
                }
            }
        }

        #region IDeviceControlView
        // hide base
        int IView.CenterX
        {
            get { return base.CenterX; }
        }
        // hide-base
        int IView.CenterY
        {
            get { return base.CenterY; }
        }

        // hide-base
        Panel IView.Parent
        {
            get { return base.Parent; }
        }

        // hide-base
        object IView.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        // hide-base
        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }
        #endregion

    }
}
