/*
 * Supplies the landscape form of the remote customization view through the
 * AddRemoteCustomizationView override. The constructor only forwards its arguments to the base.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Portrait;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Views.Landscape
{
    public class DeviceCustomizationLandscapeView : DeviceCustomizationBaseView
    {
        public DeviceCustomizationLandscapeView(int width, int height, ThemeManager themes, NevoTheme resourceIcons) : base(width, height, themes, resourceIcons)
        {
        }

        protected override void AddRemoteCustomizationView(ThemeManager themes, NevoTheme resourceIcons)
        {
            // The argument order is reversed from this method's parameters: the icon theme comes
            // first and the theme manager second.
            _customizationRemoteView = new RemoteCustomizationLandscapeView(resourceIcons, themes);
        }
    }
}
