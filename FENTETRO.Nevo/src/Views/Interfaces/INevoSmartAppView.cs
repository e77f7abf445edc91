/*
 * Declares the main app view contract, which hands out its sub-views and controllers: device and
 * shortcut lists, volume and device drawers, the tab control, the room list and dialogs, the
 * setup, shortcut and program guide wizards, and the channel guide. It also exposes the current
 * configuration, location, room, theme and control panel height. Init receives a theme manager and
 * a width and height. Activated and Deactivated bracket use, and the remaining methods react to
 * tab, menu and room-list selections or show and hide dialogs and wizards.
 */
using System;

using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Views.Landscape;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface INevoSmartAppView
        : IView
    {
        Configuration Configuration { get; }

        ControlPanelViewController ControlPanel { get; }

        int ControlPanelHeight { get; }

        DeviceDrawerView DeviceDrawer { get; }

        IDeviceListView DeviceList { get; }

        Location Location { get; }

        Room Room { get; }

        RoomEditDialog RoomEditDialog { get; }

        DropDownButton RoomList { get; }

        NevoTabControl.TabIndex SelectedTab { get; set; }

        SettingsDialogViewController SettingsDialog { get; }

        SetupDeviceController SetupDeviceView { get; }

        SetupShortcutController SetupShortcutView { get; }

        ProgramGuideController ProgramGuideWizardView { get; }

        IShortcutListView ShortcutList { get; }

        NevoTabControl TabControl { get; }

        NevoTheme Theme { get; }

        VolumeDrawerView VolumeDrawer { get; }

        ChannelGuideView ChannelGuide { get; }

        event EventHandler ConfigurationChanged;

        event EventHandler RoomListRecreated;

        /// <summary>
        /// The handler delegate type lives on NevoSmartAppViewBase, so both implementers and
        /// subscribers depend on that class.
        /// </summary>
        event NevoSmartAppViewBase.SubControlVisibilityChangedHandler SubControlVisibilityChanged;

        void Activated();

        void Deactivated();

        void DoRoomEdit(Room target, bool initDialog);

        void Init(ThemeManager themes, int width, int height);

        void NevoTabControl_TabItemSelectedEvent(NevoTabControl.TabIndex index);

        void OnControlPanelKeyEdit();

        void OnDeviceDrawerPowerInputButtonClicked();

        void OnMenuIndexSelected(int i);

        void OnRoomListIndexSelected(int i, bool setDeviceSetupWizardRoom);

        void ShowAboutDialog();

        void ShowHideSetupWizard(bool isVisible);

        void ShowHideShortcutWizard(bool isVisible);

        void ShowHideProgramSetupGuide(bool visible);

        void ResumeProgramSetupGuide();

        void UpdateView();
    }
}
