/*
 * Portrait variant of the device customization view: the base constructor builds the view, and
 * this class only swaps in the portrait remote customization view, which gets the same icon theme
 * and theme manager.
 */
using FENTETRO.Nevo;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views.Portrait
{
    public class DeviceCustomizationPortraitView : DeviceCustomizationBaseView
    {
        public DeviceCustomizationPortraitView(int width, int height, ThemeManager themes, NevoTheme resourceIcons)
            : base(width, height, themes, resourceIcons) { }

        protected override void AddRemoteCustomizationView(ThemeManager themes, NevoTheme resourceIcons)
        {
            _customizationRemoteView = new RemoteCustomizationPortraitView(resourceIcons, themes);
        }
    }
}
