/*
 * Shows a hint and a Setup button; clicking the button asks the active view to show the program
 * setup guide, and showing the view in demo mode disables the button and asks the active view to
 * scan for IR bridges.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views
{
    public class InitialEPGView : Panel
    {
        const int Margin = 50;
        const int Offset = 20;
        Button _btnSetup;
        Label _label;

        public InitialEPGView(NevoTheme theme, int width, int height) : base(width, height)
        {
            _label = new Label(NevoResourceManager.GetString("ProgramGuideSetupHint"), theme.GetFont(14), width - 100, 60, Alignment.Center);
            _btnSetup = theme.CreateWizardGreenButton(NevoResourceManager.GetString("Bt_Setup"),
                                              new Image(theme[NevoTheme.Icons.editiconedit]), null, null);
            _btnSetup.Clicked += _btnSetup_Clicked;
            // The button is centred, then moved Offset pixels down; the label is then placed so
            // that its bottom sits Offset above the button.
            this.Add(this.CenterX - _btnSetup.CenterX, this.CenterY - _btnSetup.CenterY + Offset, _btnSetup);

            this.Add(this.CenterX - _label.CenterX, _btnSetup.Y - _label.Height - Offset, _label); 
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;

                if (value)
                {
                    // This is checked each time the view is shown, so a change to DemoMode takes
                    // effect the next time the view appears.
                    _btnSetup.Enabled = !AppSettings.Instance.DemoMode;

                    if (AppSettings.Instance.DemoMode)
                        NevoSmart.Instance.ActiveView.ScanIRBridges();
                }
            }
        }

        
        private void _btnSetup_Clicked(Button sender)
        {
            NevoSmart.Instance.ActiveView.ShowHideProgramSetupGuide(true);
        }
    }
}
