/*
 * Runs the first-launch overlay on a parent panel: a translucent backing panel, a splash screen
 * and an EULA view. Init builds and wires all three, and the constructor calls it. Start shows the
 * backing panel and the splash. ShowView hides the panel that was shown before, shows the
 * requested one, and reports both changes through OnSubControlVisibilityChanged. The splash's
 * terms link leads to the EULA. Agreeing to the EULA returns to the splash. Starting the tour
 * hides everything and raises OnFirstTimeFinished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controllers
{
    internal class FirstTimeLaunchController
    {
        private Panel _backPnl = null;
        /// <summary>
        /// The panel currently shown. It is null until the first ShowView, and Start sets it back
        /// to null.
        /// </summary>
        private Panel _currentView = null;
        private EULAView _eulaView = null;
        private Panel _parent = null;
        private FirstTimeLaunchScreen _splash = null;
        private ThemeManager _themes = null;

        #region public members

        public FirstTimeLaunchController(ThemeManager themes, Panel parent)
        {
            Init(themes, parent);
        }

        #endregion

        #region members

        private void HideAll()
        {
            // The overlay controls are taken off the parent, but _currentView still points at the
            // last panel shown.
            _backPnl.Visible = false;
            RemoveControls();
        }

        private void OnEulaAgreed(object sender, EventArgs args)
        {
            _currentScreen = FirstTimeScreens.Splash;
            this.ShowView(_splash);
        }

        private void StartTourClicked()
        {
            HideAll();
            if (OnFirstTimeFinished != null)
                OnFirstTimeFinished();
        }

        private void OnTermsOfUseClicked()
        {
            _currentScreen = FirstTimeScreens.Eula;
            this.ShowView(_eulaView);
        }

        #endregion

        public event EmptyDelegate OnFirstTimeFinished = null;

        /// <summary>
        /// This is the screen reported when a panel becomes visible, so it has to be set before
        /// ShowView(Panel) is called.
        /// </summary>
        private FirstTimeScreens _currentScreen = FirstTimeScreens.Eula;

        public event VisibilityChangedEventHandler OnSubControlVisibilityChanged;

        public delegate void VisibilityChangedEventHandler(FirstTimeScreens screen, bool visible);

        #region members

        internal void Init(ThemeManager themes, Panel parent)
        {
            _themes = themes;
            _parent = parent;
            // _parent is assigned first, so controls from an earlier Init are removed from the
            // parent passed now. On the first call every field is null and nothing is removed.
            RemoveControls();

            _backPnl = new Panel(parent.Width, parent.Height);
            // An alpha of 50 out of 255 gives a mostly see-through dark grey layer that covers the
            // whole parent.
            _backPnl.Add(0, 0, new Shape(_backPnl.Width, _backPnl.Height, ShapeType.fill, Color.FromArgb(50, Color.DarkGray)));
            _backPnl.Visible = false;
            parent.Add(0, 0, _backPnl);

            _splash = new FirstTimeLaunchScreen(themes, parent.Width, parent.Height);
            _splash.TermsOfUseClicked += OnTermsOfUseClicked;
            _splash.StartTourButtonClicked += StartTourClicked;
            _splash.Visible = false;
            parent.AddControl(_splash, Alignment.innerCenter, Alignment.innerCenter);

            _eulaView = new EULAView(_themes, parent, parent.Width, parent.Height);
            _eulaView.onNext += OnEulaAgreed;
        }

        internal void RemoveControls()
        {
            if (_backPnl != null)
                _parent.Remove(_backPnl);

            if (_splash != null)
                _parent.Remove(_splash);

            if (_eulaView != null)
                _parent.Remove(_eulaView);
        }

        internal void ShowView(FirstTimeScreens screen)
        {
            // Values other than Eula and Splash fall through and change nothing.
            switch (screen)
            {
                case FirstTimeScreens.Eula:
                    _currentScreen = FirstTimeScreens.Eula;
                    ShowView(_eulaView);
                    break;
                case FirstTimeScreens.Splash:
                    _currentScreen = FirstTimeScreens.Splash;
                    ShowView(_splash);
                    break;
            }
        }

        internal void ShowView(Panel view)
        {
            // Asking for the panel that is already shown skips the hide step, so no hidden event
            // fires. The hidden screen is found by comparing panels, and _currentScreen is used
            // only when the panel is neither the EULA nor the splash.
            if (_currentView != null && view != _currentView)
            {
                _currentView.Visible = false;
                if (OnSubControlVisibilityChanged != null)
                    OnSubControlVisibilityChanged(_currentView == _eulaView ? FirstTimeScreens.Eula : (_currentView == _splash ? FirstTimeScreens.Splash : _currentScreen), false);
            }

            // A null view only hides the previous panel, and _currentView keeps pointing at that
            // hidden panel.
            if (view != null)
            {
                _currentView = view;
                view.Visible = true;
                if (OnSubControlVisibilityChanged != null)
                    OnSubControlVisibilityChanged(_currentScreen, true);
            }
        }

        internal void Start()
        {
            // Clearing _currentView first means the splash is shown without hiding, or reporting
            // on, whichever panel was shown before.
            _currentView = null;
            _backPnl.Visible = true;
            _currentScreen = FirstTimeScreens.Splash;
            this.ShowView(_splash);
        }

        #endregion
    }
}
