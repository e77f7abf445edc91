/*
 * Provides a turn-wizard container that takes its size from a parent panel, adds a localized skip
 * button to the header and places the step content below the header. Clicking the skip button
 * raises OnFinished through _btnClose_Clicked. HideAll makes every step in WizardSteps invisible
 * without showing another.
 */
using com.fentetro.nevo.render;

using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Abstract.View.Wizard;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.NevoCommon;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class NevoSmartTurnWizardViewBase : WizardContainerViewBase
    {
        protected WizardNextButtonView _btnNext;
        protected WizardBackButtonView _btnPrevious;

        protected NevoSmartTurnWizardViewBase(Controls.ThemeManager themes, Panel parent)
            : base(themes, parent.Width, parent.Height)
        {
            // _btnClose must already exist when the base constructor returns, or this subscription
            // throws. If the button came from AddCloseButton, a click also runs
            // OnFinishButtonClicked, which is attached there.
            _btnClose.Clicked += new ButtonDelegate(_btnClose_Clicked);
        }

        protected override void AddCloseButton()
        {
            GLFont _font = _theme.GetFont(12);
            string text = NevoResourceManager.GetString("NevoTour_Skip");

            //Find the width of the string and format the button accordingly            
            int width = _font.MeasureString(text) + 40;

            _btnClose = _theme.CreateSmallPopupButton(width, text, _font);
            _btnClose.Clicked += OnFinishButtonClicked;

            // Places the button 20 pixels in from the right edge, vertically centred on the header
            // background _topBg.
            Add(this.Width - _btnClose.Width - 20, _topBg.CenterY - _btnClose.CenterY, _btnClose);
        }

        protected override void CreateHeader()
        {
            base.CreateHeader();

            this.Caption = NevoResourceManager.GetString("TurnWizardCaption");
        }

        protected override Panel CreateWizardViewContainer()
        {
            // Leaves 60 pixels at the top for the header and 20 at the bottom; a 600-pixel-high
            // view gives a 520-pixel panel spanning y 60 to 580.
            Panel _content = new Panel(this.Width, this.Height - 60 - 20);
            Add(0, 60, _content);

            return _content;
        }

        /// <summary>
        /// Raised when the close button of the wizard is clicked.
        /// </summary>
        public event EmptyDelegate OnFinished;

        protected void _btnClose_Clicked(Button sender)
        {
            if (OnFinished != null)
            {
                OnFinished();
            }
        }

        /// <summary>
        /// Hides all wizard steps
        /// </summary>
        public void HideAll()
        {
            foreach (WizardStepViewBase wizardStep in this.WizardSteps)
            {
                wizardStep.Visible = false;
            }
        }
    }
}
