/*
 * Drives a wizard view that adds an IR accessory. The controller subscribes to the view's events
 * whenever the view is switched and forwards each user action to an AddAccessoryController, which
 * is created when Mode is set to Add. Room, accessory, mode and step are copied into a view-state
 * object as they change, so UpdateView can replay them onto a new view. The handlers that use the
 * add controller expect Mode to have been set to Add first. A one-minute timer is wired to
 * ShowTimeoutDialog but is not started here.
 */
using System;
using System.Text;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Controls.Shortcuts;
using System.Timers;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add;
using FENTETRO.Services;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Views.ViewStates;

using FENTETRO.Nevo.Enums;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controllers
{
    public class SetupIRAccessoryController : ControlBase<IIRAccessoryWizardView>
    {
        private const int MaximumIdleTimeout = 60000; //one minute


        #region EVENTS declaration
        public event EmptyDelegate IRAccessoryWizardClosed;
        #endregion


        #region FIELDS

        protected Configuration _config;
        protected DialogBox _errorDialog;
        private AddAccessoryController _addController;
        private int eventsCount = 0;
        private System.Timers.Timer _timeoutTimer;
        private bool _isTimeoutDialogShowing = false;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The getter reads from the view. The setter ignores null, so the saved room is never
        /// cleared. It writes both the view state and the view so that UpdateView restores the same
        /// room.
        /// </summary>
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
        /// Unlike CurrentRoom, null is accepted and passed on; OnAccessoryTypeSelected uses this to
        /// clear the selection. The value also goes to the add controller's context, but only once
        /// that controller exists.
        /// </summary>
        public NevoBase CurrentIRAccessory
        {
            get
            {
                return this.CurrentView.CurrentIRAccessory;
            }
            set
            {
                if (_addController != null)
                    this._addController.Context.CurrentIRAccessory = value;
                CurrentViewState.CurrentIRAccessory = value;
                CurrentView.CurrentIRAccessory = value;
            }
        }

        public SetupIRAccessoryControllerViewState CurrentViewState
        {
            get
            {
                return (SetupIRAccessoryControllerViewState)ViewState;
            }

        }

        /// <summary>
        /// The mode is stored and shown on the view before the add controller is built, because
        /// InitSetupIRAccessoryController reads CurrentView.Room. Each assignment of Add builds a
        /// new controller that replaces any earlier one.
        /// </summary>
        public WizardViewMode Mode
        {
            get { return CurrentViewState.Mode; }
            set {
                CurrentViewState.Mode = value;
                CurrentView.SetMode(value);
                if (value == WizardViewMode.Add)
                    InitSetupIRAccessoryController();
            }

        }

        public bool IsTimeoutDialogShowing
        {
            get { return _isTimeoutDialogShowing; }
        }

        /// <summary>
        /// Returns None until Mode has been set to Add and the add controller and its context
        /// exist.
        /// </summary>
        public IRAccessoryType CurrentIRAccessoryType
        {
            get
            {
                if (_addController != null && _addController.Context != null)
                    return this._addController.Context.AccessoryType;
                else
                    return IRAccessoryType.None;
            }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// The error dialog is built once with the current theme. The timer is only created here;
        /// it is not started.
        /// </summary>
        public SetupIRAccessoryController(Configuration config, NevoTheme theme)
        {
            this._config = config;
            this.ViewState = new SetupIRAccessoryControllerViewState();
            _timeoutTimer = new Timer(MaximumIdleTimeout);
            this._timeoutTimer.Elapsed += new ElapsedEventHandler(ShowTimeoutDialog);
            _errorDialog = new DeleteItemDialog(theme, NevoResourceManager.GetString("ConfirmDeleteShortcutTitle"), NevoResourceManager.GetString("ConfirmDeleteShortcutMessage"));
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Uses the first location and the first user, so the configuration must hold at least one
        /// of each. The current accessory is copied into the new controller so that the flow starts
        /// with the view's selection.
        /// </summary>
        private void InitSetupIRAccessoryController()
        {
            this._addController = new AddAccessoryController(FENTETRO.Services.SetupManager.Singleton, FENTETRO.Services.BlasterManager.Singleton, FENTETRO.Services.DeviceManager.Singleton, NevoActionManager.Singleton,
                    _config.AllLocations[0], _config.AllUsers[0], CurrentView.Room, _config);
            if (_addController != null)
            {
                _addController.Init();
                _addController.CurrentIRAccessory = this.CurrentIRAccessory;
            }
        }

        #region EVENTS

        /// <summary>
        /// Steps the add flow back one stage; this needs the add controller, so Mode must already
        /// be Add.
        /// </summary>
        private void OnBackClicked(object sender, EventArgs e)
        {
            this._addController.Rollback();
        }

        /// <summary>
        /// Keeps the saved step in line with the view, so UpdateView can return to the same step.
        /// </summary>
        private void OnCurrentStepChanged(object sender, EventArgs eventArgs)
        {
            this.CurrentViewState.Step = CurrentView.Step;
        }

        /// <summary>
        /// Bridge and IAS close the wizard without advancing the flow, and Bridge also starts a
        /// bridge scan. DemoMode closes the wizard, then turns on demo mode and saves it. Every
        /// other type advances the flow, and AIO then jumps straight to the Pairing step.
        /// </summary>
        private void OnAccessoryTypeSelected(IRAccessoryType type)
        {
            this._addController.Context.AccessoryType = type;
            if (type == IRAccessoryType.Bridge || type == IRAccessoryType.IAS)
            {
                CurrentIRAccessory = null;
                CurrentView.SetMode(WizardViewMode.Empty);
                NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(false, false);
                if (type == IRAccessoryType.Bridge)
                    NevoSmart.Instance.ActiveView.ScanIRBridges();
            }
            else if (type == IRAccessoryType.DemoMode)
            {
                // Demo needs no accessory: the wizard closes and demo mode is turned on, as the
                // Demo button of the no-bridges dialog does.
                CurrentIRAccessory = null;
                CurrentView.SetMode(WizardViewMode.Empty);
                NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(false, false);
                NevoSmart.Instance.ActiveView.DemoMode = true;
                AppSettings.Instance.Save();
            }
            else
            {
                this._addController.ProcessRequest();
                if (type == IRAccessoryType.AIO)
                    CurrentView.GoToStep(IRAccessoryWizardStep.Pairing);
            }

        }

        private void OnAccessorySelected(object sender, EventArgs e)
        {
            this._addController.ProcessRequest();
        }

        /// <summary>
        /// The result is stored in the context before ProcessRequest so that the flow can read it.
        /// The view then moves to Connected or Failed to match.
        /// </summary>
        private void OnAccessoryConnected(bool connected)
        {
            this._addController.Context.Connected = connected;
            this._addController.ProcessRequest();
            CurrentView.GoToStep(connected ? IRAccessoryWizardStep.Connected : IRAccessoryWizardStep.Failed);
        }

        private void OnStartConnecting(object sender, EventArgs e)
        {
            _addController.ProcessRequest();
        }

        private void OnStopConnecting(object sender, EventArgs e)
        {
            _addController.ProcessRequest();
        }

        /// <summary>
        /// After the flow advances, a view on the Connected step moves to Information. From any
        /// other step the wizard is closed.
        /// </summary>
        private void OnNext(object sender, EventArgs e)
        {
            this._addController.ProcessRequest();
            if (CurrentView.Step == IRAccessoryWizardStep.Connected)
                CurrentView.GoToStep(IRAccessoryWizardStep.Information);
            else
                NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(false, false);
        }

        #region TIMEOUT DIALOG

        /// <summary>
        /// The step is reset to SelectAccessory in the view state, so the next UpdateView starts
        /// the wizard from the beginning.
        /// </summary>
        private void OnTimeoutClosed(Popup p)
        {
            CancelWizard();
            CurrentViewState.Step = IRAccessoryWizardStep.SelectAccessory;
            _isTimeoutDialogShowing = false;
        }

        #region TIMER

        private void ShowTimeoutDialog(object sender, ElapsedEventArgs args)
        {
        }
        #endregion

        #endregion

        #region [EVENTS]

        protected void SetViewEvents(IIRAccessoryWizardView newView)
        {
            newView.OnStart += this.OnStartConnecting;
            newView.OnStop += this.OnStopConnecting;
            newView.OnBack += this.OnBackClicked;
            newView.OnNext += this.OnNext;
            newView.OnAccessoryConnected += this.OnAccessoryConnected;
            newView.OnAccessoryTypeSelected += this.OnAccessoryTypeSelected;
            newView.CurrentStepChanged += new EventHandler(OnCurrentStepChanged);

        }

        /// <summary>
        /// Old handlers are removed before new ones are added, so a user action never reaches the
        /// controller from two views. The base switch runs last.
        /// </summary>
        protected override void SwitchView(IIRAccessoryWizardView oldView, IIRAccessoryWizardView newView)
        {
            if (oldView != null)
                UnsetViewEvents(oldView);
            if (newView != null)
                SetViewEvents(newView);
            base.SwitchView(oldView, newView);
        }


        protected void UnsetViewEvents(IIRAccessoryWizardView oldView)
        {
            oldView.OnStart -= this.OnStartConnecting;
            oldView.OnStop -= this.OnStopConnecting;
            oldView.OnBack -= this.OnBackClicked;
            oldView.OnNext -= this.OnNext;
            oldView.OnAccessoryConnected -= this.OnAccessoryConnected;
            oldView.OnAccessoryTypeSelected -= this.OnAccessoryTypeSelected;
            oldView.CurrentStepChanged -= new EventHandler(OnCurrentStepChanged);
        }

        #endregion

        #endregion


        public void CancelWizard()
        {
            this.CurrentView.Cancel();
        }

        /// <summary>
        /// Replays the saved room, accessory, mode and step onto the current view, applying the
        /// step after the mode.
        /// </summary>
        public void UpdateView()
        {
            this.CurrentView.Room = CurrentViewState.CurrentRoom;
            this.CurrentView.CurrentIRAccessory = CurrentViewState.CurrentIRAccessory;
            this.CurrentView.SetMode(CurrentViewState.Mode);
            this.CurrentView.GoToStep(CurrentViewState.Step);

        }

        #endregion
    }
}
