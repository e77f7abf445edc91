/*
 * Runs a step-by-step wizard over an ordered list of step views that share one container and show
 * one at a time. The current step is not stored: it is the first visible step, and its index
 * drives navigation. Step Next and Back events, and the back button, move that index by one. Going
 * back from the first step cancels and resets, and going past the last step raises OnFinish. A
 * subclass fills WizardSteps and then calls InitSteps.
 */
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Abstract.View.Wizard
{
    public abstract class WizardContainerViewBase : WizardViewOverlay
    {
        protected List<WizardStepViewBase> _WizardSteps = new List<WizardStepViewBase>();

        protected WizardContainerViewBase(ThemeManager themes, int width, int height)
            : base(themes, width, height)
        {
        }

        /// <summary>
        /// First visible step, or null when none is visible.
        /// </summary>
        private WizardStepViewBase VisibleView
        {
            get

            {
                if (WizardSteps != null)
                {
                    return WizardSteps.FirstOrDefault(f => f.Visible);
                }
                return null;
            }
        }

        protected int VisibleViewIndex
        {
            get
            {
                if (WizardSteps != null)
                {
                    var visibleView = VisibleView;
                    if (visibleView != null)
                    {
                        return WizardSteps.IndexOf(visibleView);
                    }
                }
                return -1;
            }
        }

        protected List<WizardStepViewBase> WizardSteps
        {
            get { return _WizardSteps; }
            set { _WizardSteps = value; }
        }

        /// <summary>
        /// OnCancel fires before the reset, so handlers still see the step that was showing.
        /// </summary>
        protected virtual void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }

            ResetWizard();
        }

        protected virtual void Finish()
        {
            if (OnFinish != null)
            {
                OnFinish();
            }
        }

        public delegate void WizardContainerNavigationEventHandler();



        protected virtual void InitSteps()
        {
            foreach (WizardStepViewBase stepView in WizardSteps)
            {
                stepView.WizardParent = this;
                stepView.Visible = false;
                stepView.OnNext += OnWizardStepViewNext;
                stepView.OnBack += OnWizardStepViewBack;

                _container.Add(0, 0, stepView);
            }
            // First throws on an empty list; the first step copies the container's own visibility.
            WizardSteps.First().Visible = Visible;
        }

        protected override void OnBackButtonClicked(Button sender)
        {
            OnWizardStepViewBack();
            base.OnBackButtonClicked(sender);
        }

        protected void OnWizardStepViewBack()
        {
            // From step 0, or with no step visible (index -1), the new index is negative and the
            // wizard cancels instead.
            int newIndex = VisibleViewIndex - 1;
            if (newIndex < 0)
            {
                Cancel();
            }
            else
            {
                VisibleView.Visible = false;
                WizardSteps[newIndex].Visible = true;
            }
            UpdateWizardButtonsState();
        }

        protected void OnWizardStepViewNext()
        {
            // On the last step Finish runs and that step stays visible; when no step is visible,
            // step 0 is shown.
            int newIndex = VisibleViewIndex + 1;
            if (newIndex > (WizardSteps.Count - 1))
            {
                Finish();
            }
            else
            {
                if (VisibleView != null)
                {
                    VisibleView.Visible = false;
                }
                WizardSteps[newIndex].Visible = true;
            }
            UpdateWizardButtonsState();
        }

        protected void UpdateWizardButtonsState()
        {
            // With three steps, index 0 hides Back, index 2 hides Close, and index 1 shows both.
            _btnBack.Visible = (VisibleViewIndex > 0);
            _btnClose.Visible = VisibleViewIndex != (WizardSteps.Count - 1);
        }

        public event WizardContainerNavigationEventHandler OnCancel;

        public event WizardContainerNavigationEventHandler OnFinish;

        public override void GoBack()
        {
            // The base click handler receives a null sender.
            OnBackButtonClicked(null);
        }

        public virtual void ResetWizard()
        {
            // Does nothing on a null or empty list; otherwise it shows step 0 and refreshes the
            // buttons.
            if (WizardSteps != null && WizardSteps.Count > 0)
            {
                foreach (WizardStepViewBase stepView in WizardSteps)
                {
                    stepView.Visible = false;
                }
                WizardSteps.First().Visible = true;
                UpdateWizardButtonsState();
            }
        }
    }
}
