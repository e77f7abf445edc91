/*
 * Places the main app's parts in portrait layout: the channel guide, the device and shortcut
 * lists, the setup wizard overlay and the volume drawer. Most parts are created only when their
 * field is still null, so a repeated call reuses the existing control. Most content sits at a
 * 60-pixel top offset, and both lists sit at a 100 offset. The overlay is sized from the room and
 * device lists, so those lists must be in place first. The file also holds the portrait forms of
 * the shortcut wizard, volume drawer, remote customization and setup wizard views.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Landscape;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Services;
using System.Drawing;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.EPG;


namespace FENTETRO.Nevo.Views.Portrait
{ 
    class NevoSmartAppPortraitView : NevoSmartAppViewBase
    {
        public NevoSmartAppPortraitView(ThemeManager themes, int width, int height, Configuration config, SettingsDialogViewController settingsDialogViewController, ControlPanelViewController controlPanelViewController)
            : base(themes, width, height, config, settingsDialogViewController, controlPanelViewController)
        {
        }

        protected override void AddChannelGuidePanel()
        {
            // The panel is built 15 shorter than this value, so it spans from y 60 to the bottom:
            // Height 800 gives 755 here and a panel 740 high.
            int panelHeight = Height - 60 + 15;//15 for Triganle
            if (_channelGuidePanel == null)
            {
                _channelGuidePanel = new ExpandableContentPanel(_themes.AppTheme, panelHeight - 15);
                _channelGuidePanel.IsFixedOpenPanel = true;
                _channelGuidePanel.Visible = false;
                Add(0, 60, _channelGuidePanel);
                // Sized from the panel and added at 0,0, so the guide view fills it.
                _chanGuideView = new ChannelGuideView(_themes, _tabControl, _channelGuidePanel.Width, _channelGuidePanel.Height);
                _channelGuidePanel.Add(0, 0, _chanGuideView);
                _channelGuidePanel.Visible = false;
            }

            if (_initialEPGView == null)
            {
                // Uses the content background's height rather than the panel's, shares the 60
                // offset and starts hidden.
                _initialEPGView = new InitialEPGView(_themes.AppTheme, Width, _contentBg.Height);
                Add(0, 60, _initialEPGView);
                _initialEPGView.Visible = false;
            }

                      
        }

        protected override void AddDeviceList()
        {
            if (_deviceList == null)
            {
                // Made 100 shorter than the content background to fit its 100 offset, as the
                // shortcut list is.
                _deviceList = new DeviceListPortraitView(_contentBg.Width, _contentBg.Height - 100, _themes.AppTheme);
            }

            // WheelY reads the Y that AddControl has just set, so these two lines must stay in
            // this order.
            AddControl((_deviceList as DeviceListPortraitView) as Drawable, Alignment.FarRight, Alignment.CenterY, 0, 100, 0);
            ((DeviceListPortraitView)_deviceList).WheelY = _deviceList.Y;
        }

        protected override void AddDeviceWizardOverlay()
        {
            if (_setupWizardOverlay == null)
            {
                // Takes the height left below both lists and sits directly under the device list.
                // For example, Height 1000 with a 200 room list and a 600 device list gives a
                // 200-high overlay at the device list's bottom.
                _setupWizardOverlay = new SetupDeviceWizardOverlay(_themes, Width, Height - (_roomList.Height + _deviceList.Height), Orientation.Portrait);
                _setupWizardOverlay.Visible = false;
                Add(0, _deviceList.Y + _deviceList.Height, _setupWizardOverlay);
            }
        }

        protected override void AddShortcutList()
        {
            if (_shortcutList == null)
            {
                // Only the first call constructs the list, which starts hidden; AddControl below
                // runs on every call.
                _shortcutList = new ShortcutListPortraitView(_config, _contentBg.Width, _contentBg.Height - 100, _themes.AppTheme);
                _shortcutList.Visible = false;
            }

            AddControl(_shortcutList as ShortcutListPortraitView, Alignment.FarRight, Alignment.CenterY, 0, 100, 0);
        }

        protected override void AddVolumeDrawer(FENTETRO.Nevo.Controls.ThemeManager themes)
        {
            _volumeDrawer = new VolumeDrawerPortraitView(themes.AppTheme);
            AddControl(_volumeDrawer, Alignment.CenterX, Alignment.CenterX, 0, 0, 0);
            // On screens 1200 or more tall, the drawer is raised 30 after alignment.
            if (this.Height >= 1200)
            {
                _volumeDrawer.Y -= 30;
            }
            // Closed only after its Y has been adjusted.
            _volumeDrawer.Close(0);
        }

        protected override void SetControlPanelView(ControlPanel view)
        {
            _controlPanel.PortraitView = view;
        }

        public override void UpdateView()
        {
            (_deviceList as DeviceListPortraitView).UpdateView();

        }
    }

    public class ShortcutWizardPortraitView : ShortcutWizardViewBase
    {
        public ShortcutWizardPortraitView(int width, int height, ThemeManager themes)
            : base( width,height, themes)
        {
        }
    }

    public class VolumeDrawerPortraitView : VolumeDrawerView
    {
        /// <summary>
        /// The mute button gets normal and pressed images from the theme and null for its other two
        /// arguments.
        /// </summary>
        public VolumeDrawerPortraitView(NevoTheme theme)
            : base(theme,
                   theme[NevoTheme.ImageResource.vol_bg],
                   new Button(
                   new Image(theme[NevoTheme.ImageResource.vol_mute]),
                   new Image(theme[NevoTheme.ImageResource.vol_mute_down]),
                   null, null))
        {
        }
    }


    public class RemoteCustomizationPortraitView : RemoteCustomizationViewBase
    {
        public RemoteCustomizationPortraitView(NevoTheme images, ThemeManager themes) :
            base(images, themes, 456, 7, 220, 0.65)
        {
        }

        protected override void AddControlsToButtonPanel()
        {
            // Remote buttons are laid out right to left from the panel's right edge, 40 apart at Y
            // 50. Each X depends on the button placed before it, so the order of these calls
            // matters.
            _btnPanel.Add(_btnPanel.Width - _btnRemoteWhite.Width - 40, 50, _btnRemoteWhite);
            _btnPanel.Add(_btnRemoteWhite.X - _btnRemoteSilver.Width - 40, 50, _btnRemoteSilver);
            _btnPanel.Add(_btnRemoteSilver.X - _btnRemoteBlack.Width - 40, 50, _btnRemoteBlack);
            // Centered over the span from the black button's left edge to the white button's right
            // edge. With black at 100 and white at 300 with width 80, the span's midpoint is 240,
            // minus half the label's width.
            _btnPanel.Add(_btnRemoteBlack.X + (_btnRemoteWhite.X + _btnRemoteWhite.Width - _btnRemoteBlack.X) / 2 - _lblRemoteTheme.Width / 2, 20, _lblRemoteTheme);
            // Each color label is centered 2 below its button.
            _btnPanel.Add(_btnRemoteWhite.X + _btnRemoteWhite.Width / 2 - _lblRemoteWhite.Width / 2, _btnRemoteWhite.Y + _btnRemoteWhite.Height + 2, _lblRemoteWhite);
            _btnPanel.Add(_btnRemoteSilver.X + _btnRemoteSilver.Width / 2 - _lblRemoteAluminum.Width / 2, _btnRemoteSilver.Y + _btnRemoteSilver.Height + 2, _lblRemoteAluminum);
            _btnPanel.Add(_btnRemoteBlack.X + _btnRemoteBlack.Width / 2 - _lblRemoteDarkMetal.Width / 2, _btnRemoteBlack.Y + _btnRemoteBlack.Height + 2, _lblRemoteDarkMetal);

            // The key buttons continue leftward, starting 100 left of the black remote button,
            // which separates the two groups.
            _btnPanel.Add(_btnRemoteBlack.X - _btnKeyWhite.Width - 100, 50, _btnKeyWhite);
            _btnPanel.Add(_btnKeyWhite.X - _btnKeyBlack.Width - 40, 50, _btnKeyBlack);
            _btnPanel.Add(_btnKeyWhite.X + _btnKeyWhite.Width / 2 - _lblKeyWhite.Width / 2, _btnKeyWhite.Y + _btnKeyWhite.Height + 2, _lblKeyWhite);
            _btnPanel.Add(_btnKeyBlack.X + _btnKeyBlack.Width / 2 - _lblKeyBlack.Width / 2, _btnKeyBlack.Y + _btnKeyBlack.Height + 2, _lblKeyBlack);
            _btnPanel.Add(_btnKeyBlack.X + (_btnKeyWhite.X + _btnKeyWhite.Width - _btnKeyBlack.X) / 2 - _lblButtonTheme.Width / 2, 20, _lblButtonTheme);

            // The name label is centered below the key labels, with the remote label centered 12
            // below it. The shape label is centered on half the list's width, 30 above
            // _btnPanelHeight.
            _btnPanel.Add(_btnPanel.CenterX - _lblName.Width / 2, _lblKeyBlack.Y + _lblKeyBlack.Height, _lblName);
            _btnPanel.Add(_lblName.X + (_lblName.Width - _remoteLabel.Width) / 2, _lblName.Y + _lblName.Height + 12, _remoteLabel);
            _btnPanel.Add(_list.Width / 2 - _lblRemoteShape.Width / 2, _btnPanelHeight - 30, _lblRemoteShape);
        }
    }

    class SetupWizardPortraitView : SetupWizardViewBase
    {
        public SetupWizardPortraitView(ThemeManager themes, int width, int height, CodeTestPanelController codeTestPanelController, DeviceCustomizationViewController deviceCustomizationViewController) :
            base(themes, width, height,height, codeTestPanelController, deviceCustomizationViewController)
        {        
        }
        protected override void AddCodeTestPanel()
        {            
            // Uses the portrait form of the controller's view at the shared 60 offset and starts
            // it hidden.
            Add(0, 60, _codeTestPanel.PortraitView);
            _codeTestPanel.PortraitView.Visible = false;
        }

        protected override void AddDeviceCustomizationControl(ThemeManager themes)
        {
            // Unlike the code test panel, this view's visibility is not changed here.
            Add(0, 60, _deviceCustomizationPanel.PortraitView);
        }
    }
}
