/*
 * Declares a device customization view over the Device being edited. It exposes that device's
 * name, the device type list title, an icon selector over theme icons and an embedded remote
 * customization view. It also raises a Finish event whose handler type is defined on
 * DeviceCustomizationBaseView.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IDeviceCustomizationView : IView
    {
        Device CurrentDevice { get; set; }

        RemoteCustomizationViewBase CustomizationRemoteView { get; }

        string DeviceName { get; set; }

        string DeviceTypeListTitle { get; set; }

        ImageSelector<NevoTheme.Icons> DeviceTypeSelector { get; }

        event Abstract.View.DeviceCustomizationBaseView.FinishEventHandler Finish;

        void SetCurrentDevice(Device device);
        void SetDeviceTypeIcons(Device deviceForSet);
    }
}
