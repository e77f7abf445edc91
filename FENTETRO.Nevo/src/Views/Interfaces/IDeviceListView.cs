/*
 * Declares a device list view bound to a Room that holds an array of Device and tracks a selected
 * index and item. It raises events for index selection, reordering, device and label editing, and
 * a power/input button. Selection can be set by index, moved to a given device or to a valid
 * device, and the selected device scrolled into view.
 */
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IDeviceListView : IView
    {
        Device[] Devices { get; }

        Room Room { get; set; }

        int SelectedIndex { get; set; }

        DeviceItem SelectedItem { get; }

        event NevoSmartDelegates.DeviceActionDelegate DeviceEdit;

        event NevoSmartDelegates.DeviceActionDelegate EditDeviceLabel;

        event IntDelegate IndexSelected;

        event EmptyDelegate ItemsReordered;

        event EmptyDelegate PowerInputButtonClicked;

        void Deactivated();

        void DeviceListIndexSelected(int i);

        DeviceItem GetDeviceItem(Device device);

        void SelectValidDevice();

        void SetDevices(Device[] devices);

        void SetSelectionToDevice(Device device);
        void EnsureSelectedDeviceVisible();
    }
}
