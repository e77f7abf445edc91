/*
 * Builds the landscape layout of the main smart-app view. Each override creates its part only on
 * the first call and places it at a fixed landscape position. When the model is "Kindle Fire" and
 * the maker is "Amazon", the device list becomes a hidden room menu near the top-right corner and
 * the content background is hidden.
 */
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Controls.Menu;

namespace FENTETRO.Nevo.Views.Landscape
{
	internal class NevoSmartAppLandscapeView : NevoSmartAppViewBase
	{
		public NevoSmartAppLandscapeView(ThemeManager themes, int width, int height, Configuration config, SettingsDialogViewController settingsDialogViewController, ControlPanelViewController controlPanelViewController) : base(themes, width, height, config, settingsDialogViewController, controlPanelViewController)
		{
		}

		protected override void AddChannelGuidePanel()
		{
			// The guide panel's height is num - 15, which is Height - 60, and it sits at y 60, so
			// it fills the view below the top strip. For Height 800 it is 740 tall and ends at
			// 800.
			int num = this.Height - 60 + 15;
			if (this._channelGuidePanel == null)
			{
				this._channelGuidePanel = new ExpandableContentPanel(this._themes.AppTheme, num - 15);
				this._channelGuidePanel.IsFixedOpenPanel = true;
				this._channelGuidePanel.Visible = false;
				base.Add<ExpandableContentPanel>(0, 60, this._channelGuidePanel);
				this._chanGuideView = new ChannelGuideView(this._themes, this._tabControl, this._channelGuidePanel.Width, this._channelGuidePanel.Height);
				this._channelGuidePanel.Add<ChannelGuideView>(0, 0, this._chanGuideView);
				this._channelGuidePanel.Visible = false;
			}
			if (this._initialEPGView == null)
			{
				this._initialEPGView = new InitialEPGView(this._themes.AppTheme, this.Width, this._contentBg.Height);
				base.Add<InitialEPGView>(0, 60, this._initialEPGView);
				this._initialEPGView.Visible = false;
			}
		}

		protected override void AddDeviceList()
		{
			// Creation happens once, but the placement code after this block runs on every call.
			if (this._deviceList == null)
			{
				if (SystemInfo.Model == "Kindle Fire" && SystemInfo.Manufacturer == "Amazon")
				{
					this._deviceList = new RoomDeviceListMenu(null, this._themes.AppTheme);
					this._deviceList.Visible = false;
				}
				else
				{
					this._deviceList = new DeviceListHorizontalView(this.Width, this._themes.AppTheme);
				}
			}
			Texture texture = this._themes.AppTheme[NevoTheme.Setup.tabbar];
			if (SystemInfo.Model == "Kindle Fire" && SystemInfo.Manufacturer == "Amazon")
			{
				base.Add<Drawable>(this.Width - 250, 14, this._deviceList as Drawable);
				this._contentBg.Visible = false;
				this._hideContent = true;
				return;
			}
			// For other devices the horizontal strip takes the tab bar texture's height minus one
			// as its vertical offset.
			base.AddControl(this._deviceList as DeviceListHorizontalView, Alignment.Custom, Alignment.Center, 0, texture.Height - 1, 0);
		}

		protected override void AddDeviceWizardOverlay()
		{
			if (this._setupWizardOverlay == null)
			{
				// _roomList and _deviceList must already exist. The overlay gets the height left
				// after both lists and sits directly under the device list.
				this._setupWizardOverlay = new SetupDeviceWizardOverlay(this._themes, this.Width, this.Height - (this._roomList.Height + this._deviceList.Height), com.fentetro.nevo.render.Orientation.UpDown);
				this._setupWizardOverlay.Visible = false;
				base.Add<SetupDeviceWizardOverlay>(0, this._deviceList.Y + this._deviceList.Height, this._setupWizardOverlay);
			}
		}

		protected override void AddShortcutList()
		{
			if (this._shortcutList == null)
			{
				if (SystemInfo.Model == "Kindle Fire" && SystemInfo.Manufacturer == "Amazon")
				{
					this._shortcutList = new ShortcutListHorizontalView(this._config, this.Width, this._themes.AppTheme);
					this._shortcutList.Visible = false;
				}
				else
				{
					this._shortcutList = new ShortcutListHorizontalView(this._config, this.Width, this._themes.AppTheme);
					this._shortcutList.Visible = false;
				}
			}
			Texture texture = this._themes.AppTheme[NevoTheme.Setup.tabbar];
			base.AddControl(this._shortcutList as ShortcutListHorizontalView, Alignment.Custom, Alignment.Center, 0, texture.Height - 1, 0);
		}

		protected override void AddVolumeDrawer(ThemeManager themes)
		{
			// Anchored to the bottom-right corner and closed right after being added, so it starts
			// closed.
			base.AddControl(this._volumeDrawer = new VolumeDrawerLandscapeView(themes.AppTheme), Alignment.RIGHT, Alignment.BOTTOM, 0, 0, 0);
			this._volumeDrawer.Close(0);
		}

		protected override void SetControlPanelView(ControlPanel view)
		{
			this._controlPanel.LandscapeView = view;
		}
	}
}
