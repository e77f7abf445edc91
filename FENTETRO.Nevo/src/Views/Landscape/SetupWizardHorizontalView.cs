/*
 * Landscape setup wizard that passes height as both the third and the fourth base argument. It
 * places both the code test panel's landscape view and the current device customization view at
 * (0, 60), and the code test view starts hidden.
 */
namespace FENTETRO.Nevo.Views.Landscape
{
    using FENTETRO.Nevo.Abstract.View;
    using FENTETRO.Nevo.Controls;
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Controllers;

    public class SetupWizardHorizontalView: SetupWizardViewBase
    {
        public SetupWizardHorizontalView(ThemeManager themes, int width, int height, CodeTestPanelController codeTestPanelController, DeviceCustomizationViewController deviceCustomizationViewController)
            : base(themes, width, height, height, codeTestPanelController, deviceCustomizationViewController)
        {}

        protected override void AddCodeTestPanel()
        {
            this.Add(0, 60, this._codeTestPanel.LandscapeView);
			// The view is hidden when added, so other code has to make it visible.
			this._codeTestPanel.LandscapeView.Visible = false;
        }

        protected override void AddDeviceCustomizationControl(ThemeManager themes)
        {
            this.Add(0, 60, this._deviceCustomizationPanel.CurrentView);
        }
    }
}
