/*
 * Runs a step-by-step wizard for adding an infrared accessory, with four panels: an accessory
 * selector, portal pairing, a "portal connected" page and a portal placement page. The constructor
 * builds these panels, subscribes to their events and records them in a page list; the wizard then
 * starts hidden and at the selection step. GoToStep shows one panel as the content of a lazily
 * created overlay attached to the parent panel, and SetMode either hides everything or jumps to
 * selection. Panel events are passed on as the view's own events, and closing the overlay tells
 * the application's active view to hide the wizard and refresh its tab states.
 */
using com.fentetro.nevo.render;
using System;
using System.Collections.Generic;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Shortcuts;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    public class IRAccessoryWizardViewBase : WizardViewOverlay, IIRAccessoryWizardView, IWizardViewBase, IView
    {
        /// <summary>
        /// The four page panels are each 650 by 650 and are all held in _pages, so HideAll can hide
        /// every one of them in a single loop.
        /// </summary>
        protected AccessorySelector _selector;
        protected PairingPortal _pairing;
        protected PlacePortal _placePortal;
        protected PortalConnected _portalConnected;
        protected WizardViewMode _mode;
        protected WizardViewOverlay _overlay;
        protected Room _room;
        protected IRAccessoryWizardStep _step;
        protected NevoBase _IRAccessory;
        /// <summary>
        /// Every page panel must be added to this list, or HideAll will leave it visible.
        /// </summary>
        protected List<Panel> _pages = new List<Panel>();

        public IRAccessoryWizardViewBase(int width, int height, ThemeManager themes)
            : base(themes, width, height)
        {
            _selector = new AccessorySelector(themes.AppTheme, 650, 650);
            _selector.IRAccessoryTypeSelected += new EventHandler<IRAccessoryType>(IRAccessoryTypeSelected);
            // Only the selector is added directly to this view as a centred control; the other
            // pages appear only when GoToStep sets them as the overlay's content.
            _pages.Add(_selector);

            AddControl(_selector, Alignment.Center, Alignment.CenterVertical, 0, 0, 0);
            _selector.Visible = true;

            _pairing = new PairingPortal(themes.AppTheme, this, 650, 650);
            _pairing.PortalPaired += new BoolDelegate(IRAccessory_PortalPaired);
            _pages.Add(_pairing);

            _portalConnected = new PortalConnected(themes.AppTheme, 650, 650);
            _portalConnected.NextClicked += PortalConnected_NextClicked;
            _pages.Add(_portalConnected);

            _placePortal = new PlacePortal(themes.AppTheme, 650, 650);
            _placePortal.NextClicked += PlacePortal_NextClicked;
            _pages.Add(_placePortal);

            // This assignment has to happen before WizardOverlay is first read, because the
            // overlay is built with these themes.
            _themes = themes;
            // The Empty mode hides every page, so the wizard starts hidden; setting the step
            // afterwards raises CurrentStepChanged, but nothing can be subscribed to it yet.
            SetMode(WizardViewMode.Empty);
            Step = IRAccessoryWizardStep.SelectAccessory;
        }

        /// <summary>
        /// Builds the overlay on first use, sized to Parent and added to it at the origin, so
        /// Parent must already be set by then; later reads return the same instance.
        /// </summary>
        protected WizardViewOverlay WizardOverlay
        {
            get
            {
                if (_overlay == null)
                {
                    _overlay = new WizardViewOverlay(_themes, Parent.Width, Parent.Height);
                    _overlay.CloseButtonClicked += OnOverlayClose;
                    _overlay.BackButtonClicked += OnBackEvent;
                    Parent.Add(0, 0, _overlay);
                }
                return _overlay;
            }
        }

        public event EventHandler CurrentStepChanged;

        public NevoBase CurrentIRAccessory { get; set; }

        public Room Room
        {
            get { return _room; }
            // The value must not be null, since the setter subscribes to its RoomChanged event
            // straight away; each assignment adds another subscription.
            set
            {
                _room = value;
                _room.RoomChanged += new Room.RoomDelegate(OnRoomChanged);
            }
        }

        public IRAccessoryWizardStep Step
        {
            get { return _step; }
            // CurrentStepChanged is raised on every assignment, even when the new step equals the
            // current one.
            set
            {
                _step = value;
                if (CurrentStepChanged != null)
                {
                    CurrentStepChanged(this, EventArgs.Empty);
                }
            }
        }

        public WizardViewMode WizardMode
        {
            get { return _mode; }
        }

        private void HideAll()
        {
            foreach (Panel p in _pages)
            {
                p.Visible = false;
            }
            // The overlay is only hidden if it already exists, so HideAll never forces it to be
            // created and never needs Parent.
            if (_overlay != null)
            {
                _overlay.Visible = false;
            }
        }

        private void OnBackEvent(Button sender)
        {
            if (OnBack != null)
            {
                OnBack(sender, EventArgs.Empty);
            }
            // Only the recorded step goes back to SelectAccessory; what the overlay shows stays
            // the same until GoToStep is called.
            Step = IRAccessoryWizardStep.SelectAccessory;
        }

        private void OnFinishEvent(object sender, CustomizeEventArgs e)
        {
            WizardOverlay.Visible = false;
            Step = IRAccessoryWizardStep.SelectAccessory;
            NevoSmart.Instance.ActiveView.TabControl.UpdateTabStates();
        }

        private void OnOverlayClose(Button sender)
        {
            // The sender may be null here, since PlacePortal_NextClicked calls this method
            // directly; the null check on _overlay lets closing work even if the overlay was never
            // built.
            if (_overlay != null)
            {
                _overlay.Visible = false;
            }
            Cancel();
            // Setting the Empty mode hides all pages before the active view is told to hide the
            // wizard and refresh its tabs.
            SetMode(WizardViewMode.Empty);
            NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(false, false);
            NevoSmart.Instance.ActiveView.TabControl.UpdateTabStates();
        }

        private void OnRoomChanged(Configuration.ChangeType change)
        {
        }

        private void OnStartEvent(object sender, EventArgs e)
        {
            if (OnStart != null)
            {
                OnStart(sender, e);
            }
            Step = IRAccessoryWizardStep.SelectAccessory;
        }

        private void OnStopEvent(object sender, EventArgs e)
        {
            if (OnStop != null)
            {
                OnStop(sender, e);
            }
        }

        private void PortalConnected_NextClicked()
        {
            if (OnNext != null)
            {
                OnNext(this, null);
            }
        }

        private void PlacePortal_NextClicked()
        {
            // When OnNext has subscribers, the placement page's Next closes the wizard through the
            // overlay-close path and does not raise OnNext.
            if (OnNext != null)
            {
                OnOverlayClose(null);
            }
        }

        private void IRAccessoryTypeSelected(object sender, IRAccessoryType e)
        {
            if (OnAccessoryTypeSelected != null)
                OnAccessoryTypeSelected(e);
        }

        private void IRAccessory_PortalPaired(bool b)
        {
            if (this.OnAccessoryConnected != null)
                OnAccessoryConnected(b);
        }

        #region IIRAccessoryWizardView Members

        public event EventHandler OnBack;

        public event EventHandler OnStart;

        public event EventHandler OnStop;

        public event EventHandler OnNext;

        public event AccessoryTypeSelected OnAccessoryTypeSelected;

        public event BoolDelegate OnAccessoryConnected;
        
        public void Cancel()
        {
            //don't do anything
        }

        public override void GoBack()
        {
        }

        public void GoToStep(IRAccessoryWizardStep step)
        {
            // Each case makes the overlay visible, sets a panel as its content and shows that
            // panel; Pairing also starts the pairing process.
            switch (step)
            {
                case IRAccessoryWizardStep.SelectAccessory:
                    WizardOverlay.Visible = true;
                    WizardOverlay.Content = _selector;
                    _selector.Visible = true;
                    break;

                case IRAccessoryWizardStep.Pairing:
                    WizardOverlay.Visible = true;
                    WizardOverlay.Content = _pairing;
                    _pairing.Visible = true;
                    _pairing.StartPairing();
                    break;

                case IRAccessoryWizardStep.Connected:
                    _portalConnected.Visible = true;
                    WizardOverlay.Visible = true;
                    WizardOverlay.Content = _portalConnected;
                    _portalConnected.Visible = true;
                    break;

                case IRAccessoryWizardStep.Information:
                    WizardOverlay.Visible = true;
                    WizardOverlay.Content = _placePortal;
                    _placePortal.Visible = true;
                    break;

                case IRAccessoryWizardStep.DidNotConnect:
                    // DidNotConnect only shows the overlay and leaves its current content in
                    // place.
                    WizardOverlay.Visible = true;
                    break;
            }
            // The step is recorded after the switch, so CurrentStepChanged subscribers already see
            // the new page; a step not handled above changes only the recorded value.
            Step = step;
        }

        public void SetMode(WizardViewMode mode)
        {
            _mode = mode;
            // Any mode other than Empty restarts the wizard at SelectAccessory, for example a mode
            // switch in the middle of pairing.
            if (mode == WizardViewMode.Empty)
            {
                HideAll();
            }
            else
            {
                GoToStep(IRAccessoryWizardStep.SelectAccessory);
            }
        }
        #endregion

        #region IView Members

        /// <summary>
        /// The IView members are implemented explicitly and each one simply returns or sets the
        /// matching member of the base panel.
        /// </summary>
        int IView.CenterX
        {
            get { return base.CenterX; }
        }

        int IView.CenterY
        {
            get { return base.CenterY; }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        Panel IView.Parent
        {
            get { return base.Parent; }
        }

        object IView.Tag
        {
            get
            {
                return base.Tag;
            }
            set
            {
                base.Tag = value;
            }
        }

        #endregion
    }
}
