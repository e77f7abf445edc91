/*
 * Builds a landscape step-by-step tour from a list of image steps, a row of position indicators
 * below it, and previous and next buttons. The current position lives in _step, and each of the
 * three ways to move it (next, previous and the list's own StepChanged event) updates the
 * indicators and the button visibility. The constructor must run InitializeSteps before
 * initializing the indicators and calling AddButtons, because both are sized from the list's count
 * and positioned from its bounds. Reaching the last step switches the close button to the
 * exit-tutorial label, and ResetWizard restores the skip label.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Portrait;
using FENTETRO.Nevo.Abstract.View;
using System;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Views.Landscape
{
    public class NevoSmartTurnWizardLandscapeView : NevoSmartTurnWizardViewBase
    {
        private readonly SelectedItemIndicator _indicatorsPanel;
        /// <summary>
        /// Zero-based index of the step on screen; the handlers that move it keep it between 0 and
        /// Count - 1.
        /// </summary>
        private int _step;
        private TourListPanel _tourStepList;

        /// <summary>
        /// Used as the size of both the step list and every step view, so each step matches the
        /// list.
        /// </summary>
        private int DefaultTurnWidth = 720;
        private int DefaultTurnHeight = 600;

        public NevoSmartTurnWizardLandscapeView(ThemeManager themes, Panel parent, Drawable localBlasterImage, List<Drawable> defaultImages)
            : base(themes, parent)
        {
            // The base back button stays hidden; backward movement uses _btnPrevious, which
            // AddButtons creates.
            _btnBack.Visible = false;

            _themes = themes;
            _indicatorsPanel = new SelectedItemIndicator(true, _theme, _container, false);
           
            InitializeSteps(localBlasterImage, defaultImages);
            // Takes the starting step, which is 0 because _step has not been assigned yet, and the
            // step count.
            _indicatorsPanel.InitIndicatorsPanel(_step, _tourStepList.Count);
            // Centered horizontally and placed 15 below the list's bottom edge.
            _container.Add(CenterX - (_indicatorsPanel.CenterX), _tourStepList.Bottom + 15,
                             _indicatorsPanel);
            AddButtons();
        }

        private void ShowHideButtons()
        {
            // With 3 steps, step 0 shows only Next, step 1 shows both and step 2 shows only
            // Previous; a single step shows neither.
            _btnNext.Visible = _step < _tourStepList.Count - 1;
            _btnPrevious.Visible = _step > 0;
        }

        protected virtual void AddButtons()
        {
            _btnNext = new WizardNextButtonView(_theme, string.Empty);
            _btnNext.Clicked += _btnNext_Clicked;
            // Aligned to the list's right edge with a 10 overhang and set 5 above the indicators;
            // Previous reuses this Y.
            _container.Add(_tourStepList.Right - _btnNext.Width + 10, _indicatorsPanel.Y - 5,
                               _btnNext);

            _btnPrevious = new WizardBackButtonView(_theme, string.Empty);
            _btnPrevious.Clicked += new ButtonDelegate(_btnPrevious_Clicked);
            _container.Add(_tourStepList.X - 10, _btnNext.Y, _btnPrevious);
            // Hidden because the tour starts on step 0.
            _btnPrevious.Visible = false;
        }

        protected void InitializeSteps(Drawable localBlasterImage, List<Drawable> defaultImages)
        {
            
                _tourStepList = new TourListPanel(DefaultTurnWidth, DefaultTurnHeight);
                // The local blaster step is added first, and only when such a blaster exists, so
                // the index of every default image shifts by one with BlasterManager state.
                if(BlasterManager.Singleton.HasLocalIRBlaster)
                  _tourStepList.Add(new TurnStepView(DefaultTurnWidth, DefaultTurnHeight, _themes, localBlasterImage));

                foreach (Drawable image in defaultImages)
                {
                    _tourStepList.Add(new TurnStepView(DefaultTurnWidth, DefaultTurnHeight, _themes, image));   
                }

            // Position changes made inside the list are reported here, which keeps _step, the
            // indicators and the buttons in sync.
            _tourStepList.StepChanged += _tourStepList_StepChanged;
            _container.Add(_container.CenterX - (_tourStepList.CenterX), _container.CenterY - (_tourStepList.CenterY ) - 20, _tourStepList);
        }

        /// <summary>
        /// Left empty because the steps are built by InitializeSteps from the images the
        /// constructor receives.
        /// </summary>
        protected override void InitSteps()
        {
        }

        protected void _btnNext_Clicked(Button sender)
        {
            // On the last step a click changes nothing except refreshing the button visibility.
            if (_step < _tourStepList.Count - 1)
            {
                _step++;
                _tourStepList.EnsureItemIsVisible(_step);
                _indicatorsPanel.SelectIndex(_step);
                // With 4 steps, the move from 2 to 3 switches the close label.
                if (_step == _tourStepList.Count - 1)
                {
                    _btnClose.Label = NevoResourceManager.GetString("ExitTutorial");
                }
            }
            ShowHideButtons();
        }

        protected void _btnPrevious_Clicked(Button sender)
        {
            if (_step > 0)
            {
                _step--;
                _tourStepList.EnsureItemIsVisible(_step);
                _indicatorsPanel.SelectIndex(_step);
            }
            ShowHideButtons();
        }

        protected void _tourStepList_StepChanged(int i)
        {
            _step = i;
            // Clamps the reported index: -1 becomes 0, and Count becomes Count - 1.
            if (_step < 0)
            {
                _step = 0;
            }
            else if (_step >= _tourStepList.Count)
            {
                _step = _tourStepList.Count - 1;
            }
            _indicatorsPanel.SelectIndex(_step);
            if (_step == _tourStepList.Count - 1)
            {
                _btnClose.Label = NevoResourceManager.GetString("ExitTutorial");
            }
            ShowHideButtons();
        }

        public override void GoBack()
        {
            // Steps back one page; sender is unused, so null is passed.
            _btnPrevious_Clicked(null);
        }

        public void ReloadImages(Drawable localBlasterImage, List<Drawable> defaultImages)
        {
            // The old list is detached before a new one is built; _step, the indicators and the
            // buttons are left as they were.
            _container.Remove(_tourStepList);
            InitializeSteps(localBlasterImage, defaultImages);

        }
        public override void ResetWizard()
        {
            // Returns to step 0 and restores the skip label that reaching the last step replaced.
            base.ResetWizard();
            _step = 0;
            _tourStepList.EnsureItemIsVisible(_step);
            _indicatorsPanel.SelectIndex(_step);
            _btnClose.Label = NevoResourceManager.GetString("NevoTour_Skip");
            ShowHideButtons();
        }

    }
}
