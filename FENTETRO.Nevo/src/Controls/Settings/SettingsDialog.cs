/*
 * Builds a settings dialog whose list has five rows: widgets, region and language,
 * appearance/orientation, sound and reset. Every row except sound opens its own page. Choosing a
 * row shows that page and hides the list. A page's back button hides the page and shows the list
 * again. Closing the dialog hides any open page, commits the pages that report themselves dirty,
 * and saves app settings and configuration. The reset row leads through a confirmation popup to a
 * factory reset, which clears configuration, app settings, blasters and EPG data and then rebuilds
 * the pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Utils;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Nevo.Controls.ImportUCEActivities;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controls.Settings
{
	public class SettingsDialog : DialogBox, ISettingsDialogView, IView
	{
		public delegate void DialogVisibilityChangedEventHandler(Popup sender, bool visible);

		private string _txtWidget;

		private const int DialogHeight = 320;

		private const int DialogWidth = 500;

		private const int InsideDialogMargin = 5;

		private const int ItemCaptionToHintMargin = 2;

		private const int ItemRowHeight = 55;

		private const int ItemRowTextLeftMargin = 25;

		private const int MinimumScreenHeight = 500;

		private readonly Config.Configuration _config;

		/// <summary>
		/// Row panels in the order they are handed to the option list.
		/// </summary>
		private Panel[] _dialogOptions;

		/// <summary>
		/// Height of the region and language page from the last CreatePages run. It is zero until
		/// the first run finishes.
		/// </summary>
		private int _pageHeight;

		private List<SettingsPageBase> _settingsPages;

		private Switch _soundSetting;

		private readonly ThemeManager _themes;

		private string _txtOrientation;

		private string _txtRegionLang;

		private string _txtReset;

		private string _txtSound;

		/// <summary>
		/// Set by ResetFactorySettings and read and cleared by Close, so the IR accessory check
		/// runs only on the first close after a reset.
		/// </summary>
		private bool _didfactoryReset;

		/// <summary>
		/// Confirmation popup for the factory reset. It is created once and reused on every reset
		/// request.
		/// </summary>
		protected DialogBox _FactoryResetDialog;

		/// <summary>
		/// Shows or hides only the option list and title, not the dialog itself, so pages added to
		/// the dialog keep their own visibility while the list is hidden.
		/// </summary>
		public override bool Visible
		{
			set
			{
				_options.Visible = value;
				_title.Visible = value;
			}
		}

		public event DialogVisibilityChangedEventHandler DialogVisibilityChanged;

		public event EmptyDelegate OnBeforeSaveChanges;

		/// <summary>
		/// Raised with the page index of the chosen row, or with the raw argument (such as -1) when
		/// no enabled row matches.
		/// </summary>
		public event IntDelegate SettingsOptionIndexSelected;

		public SettingsDialog(ThemeManager themes, Config.Configuration config)
			: base(themes.AppTheme, string.Empty, string.Empty, themes.AppTheme.CreateOkButton(), null, DialogWidth, DialogHeight)
		{
			// The captions are loaded before InitOptions and CreatePages because both read them.
			_txtWidget = NevoResourceManager.GetString("txt_WidgetSettings");
			_txtRegionLang = NevoResourceManager.GetString("txt_RegionLangSettings");
			_txtOrientation = NevoResourceManager.GetString("txt_AppearanceSettings");
			_txtSound = NevoResourceManager.GetString("txt_SoundsSettings");
			_txtReset = NevoResourceManager.GetString("txt_ResetSettings");
			if (themes == null)
			{
				throw new ArgumentNullException("themes");
			}

			if (config == null)
			{
				throw new ArgumentNullException("config");
			}

			_FactoryResetDialog = new DeleteItemDialog(themes.AppTheme, NevoResourceManager.GetString("txt_ResetSettings"),
							 NevoResourceManager.GetString("msg_FactoryResetConfirmation"));
			_themes = themes;
			_config = config;
			InitOptions();
			_btnClose.Clicked += OnCloseButtonClicked;
			// Recomputes the title position from its current X. For example, a 500-wide background
			// and X of 20 give (500 - 20) / 2 = 240.
			_title.X = (_background.Width - _title.X)/2;
			Relayout();
			// The OK button is hidden, so the close button is the visible way to close the dialog.
			_ok.Visible = false;
			CreatePages();
		}

		private Switch AddSwitchButton(Panel panel, BoolDelegate e, bool on)
		{
			Switch switchButton = _theme.CreateSwitchButton();
			// Right-aligns the switch 30 px from the 500 px row edge and centres it vertically. A
			// 31 px-high switch lands at y = (55 - 31) / 2 = 12. The handler is subscribed before
			// the initial state is set.
			panel.Add(500 - switchButton.Width - 30, (ItemRowHeight - switchButton.Height)/2, switchButton);
			switchButton.StateChanged += e;
			switchButton.IsOn = on;
			return switchButton;
		}

		private IEnumerable<Panel> CreateDialogOptions()
		{
			Panel panel = CreateItemRow(null, _txtWidget, null, SettingsPageBase.SettingsPageIndex.Widgets, true);
			Panel panel2 = CreateItemRow(null, _txtOrientation, null, SettingsPageBase.SettingsPageIndex.OrientationLock,
										true);
			// The orientation row is disabled whenever the helper reports any orientation other
			// than Unspecified.
			if (DeviceOrientationHelper.GetDeviceOrientation() != Android.Content.PM.ScreenOrientation.Unspecified)
			{
				panel2.Enabled = false;
			}
			Panel panel3 = CreateItemRow(null, _txtRegionLang, null, SettingsPageBase.SettingsPageIndex.RegionLanguage, true);
			// The sound row is not selectable, so it gets no arrow or highlight colour; it carries
			// the inline switch instead.
			Panel panel4 = CreateItemRow(null, _txtSound, null, SettingsPageBase.SettingsPageIndex.Sound, false);
			_soundSetting = AddSwitchButton(panel4, SoundSettings_StateChanged, AppSettings.Instance.SoundOn);
			Panel panel5 = CreateItemRow(null, _txtReset, null, SettingsPageBase.SettingsPageIndex.Reset, true);
			// The list order differs from the creation order: widgets, region, orientation, sound,
			// reset.
			return new List<Panel>
				{
					panel,
					panel3,
					panel2,
					panel4,
					panel5
				};
		}

		/// <summary>
		/// Each row is a 500x55 panel whose first child is a Toggle. Its pressed face uses the
		/// selection colour only for selectable rows. EnableSelectedBackground depends on that
		/// Toggle being child 0. The Tag holds the page index, so handlers map rows to pages
		/// regardless of list position.
		/// </summary>
		private Panel CreateItemRow(Image icon, string caption, string hint, SettingsPageBase.SettingsPageIndex index,
									bool selectable)
		{
			// Null, empty and whitespace-only captions all throw ArgumentNullException.
			if (string.IsNullOrWhiteSpace(caption))
			{
				throw new ArgumentNullException("caption");
			}

			Panel panel = new Panel(500, ItemRowHeight);
			var background = new Shape(500, ItemRowHeight, com.fentetro.nevo.render.ShapeType.Rectangle, Color.Transparent);
			var backgroundSelectedItem = new Shape(500, ItemRowHeight, com.fentetro.nevo.render.ShapeType.Rectangle, (selectable) ? NevoTheme.ItemSelectedBackgroundColor : Color.Transparent);
			Toggle placeHolder = new Toggle(background, backgroundSelectedItem, null, null);
			panel.Add(0, 0, placeHolder);
			if (icon != null)
			{
				panel.Add(0, panel.CenterY - icon.CenterY, icon);
			}
			var widgetName = new Text(_themes.AppTheme.GetFont(14), caption);
            widgetName.Justification = Alignment.Left;
			// Centres the caption vertically. A 19 px-high text gets (55 - 19) / 2 = 18.
			int textOffset = (ItemRowHeight - widgetName.Height)/2;
			panel.Add(ItemRowTextLeftMargin, textOffset, widgetName);
			if (selectable)
			{
				var arrow = new Image(_theme[NevoTheme.ImageResource.rightarrow]);
				panel.Add(panel.Right - arrow.Width - 25, panel.CenterY - arrow.CenterY, arrow);
			}
			panel.Tag = index;
			return panel;
		}

		private void CreatePages()
		{
			// On the first build _pageHeight is still 0, so Height is kept. On a rebuild the
			// dialog takes the region page height recorded by the previous build.
			if (_pageHeight != 0)
			{
				Height = _pageHeight;
			}

			var widgetSettingsPage = new WidgetSettingsPage(this, _config, _themes, _txtWidget);
			var regionLanguageSettingsPage = new RegionLanguageSettingsPage(this, _config, _themes, _txtRegionLang);
			// Recorded so the next CreatePages run, after a reset, can size the dialog to this
			// page.
			_pageHeight = regionLanguageSettingsPage.Height;
			var orientationSettingsPage = new OrientationSettingsPage(this, _config, _themes, _txtOrientation);
			var factoryResetSettingsPage = new FactoryResetSettingsPage(this, _config, _themes, _txtReset);
			factoryResetSettingsPage.FactoryResetSelected += HandleFactoryResetSelected;

			_settingsPages = new List<SettingsPageBase>
				{
					widgetSettingsPage,
					regionLanguageSettingsPage,
					orientationSettingsPage,
					factoryResetSettingsPage
				};
			// Each page starts hidden, centred horizontally at the top of the dialog, and reports
			// back through OnSettingsPageBackButtonClicked.
			foreach (SettingsPageBase page in _settingsPages)
			{
				page.BackButtonClicked += OnSettingsPageBackButtonClicked;
				page.Visible = false;
				Add(base.CenterX - page.CenterX, 0, page);
			}
		}

		private void EnableSelectedBackground(int i, bool enable)
		{
			// Out-of-range indexes and rows whose first child is not a Toggle are ignored.
			if (i >= 0 && i < _options.Count)
			{
				var placeHolder = (_options[i] as Panel)[0] as Toggle;
				if (placeHolder != null)
				{
					placeHolder.IsPressed = enable;
				}
			}
		}

		private void HandleFactoryResetSelected()
		{
			// The popup is made ten pixels narrower than the dialog.
			_FactoryResetDialog.SetWidth(Width - 10);
			NevoSmart.Instance.ActiveView.ShowPopup(_FactoryResetDialog, OnFactoryResetDialogResult);
		}

		private void InitOptions()
		{
			_dialogOptions = CreateDialogOptions().ToArray();
			_options.Divider = new Image(_theme[NevoTheme.Setup.line_seperator]);
			_options.ItemSize = new Size(500, ItemRowHeight);
			SetOptions(NevoResourceManager.GetString("dlg_SettingsCaption"), _dialogOptions);
			_options.AllowSorting = false;
			// Sizes the list so that all five rows are visible at once.
			_options.FitVisibleItems(_dialogOptions.Count());
			_options.IndexPressed += OnOptions_IndexPressed;
			// Rows that open a page are marked as not handling events, and the sound row as
			// handling them. OnOptions_IndexPressed highlights only rows marked false.
			foreach (Panel option in _options)
			{
				switch ((SettingsPageBase.SettingsPageIndex) option.Tag)
				{
					case SettingsPageBase.SettingsPageIndex.Widgets:
					case SettingsPageBase.SettingsPageIndex.RegionLanguage:
					case SettingsPageBase.SettingsPageIndex.OrientationLock:
					case SettingsPageBase.SettingsPageIndex.Reset:
						{
							option.CanHandleEvents = false;
							break;
						}
					case SettingsPageBase.SettingsPageIndex.Sound:
						{
							option.CanHandleEvents = true;
							break;
						}
				}
			}
		}

		private void OnCloseButtonClicked(Button sender)
		{
			Close(PopupResult.Ok);
		}

		/// <summary>
		/// Old pages are unsubscribed and removed before CreatePages builds new ones from the reset
		/// configuration. Relayout then runs again for the new page set.
		/// </summary>
		private void OnConfigReset()
		{
			//remove all pages
			foreach (SettingsPageBase page in _settingsPages)
			{
				page.BackButtonClicked -= OnSettingsPageBackButtonClicked;
				Remove(page);
			}
			CreatePages();
			Relayout();
		}

		private void OnFactoryResetDialogResult(Popup p)
		{
			// Only an OK result resets. Closing afterwards makes Close commit against the freshly
			// built pages.
			if (p.DialogResult == PopupResult.Ok)
			{
				ResetFactorySettings();
				OnConfigReset();
				Close(PopupResult.Ok);
			}
		}

		private void OnOptions_IndexPressed(int i)
		{
			// A press highlights an enabled page row. The sound row and a disabled orientation row
			// get their highlight cleared. An out-of-range index clears the highlight on the
			// list's current selection.
			if (i >= 0 && i < _options.Count)
			{
				if (!_options[i].CanHandleEvents && _options[i].Enabled)
				{
					EnableSelectedBackground(i, true);
				}
				else
				{
					EnableSelectedBackground(i, false);
				}
			}
			else
			{
				EnableSelectedBackground(_options.SelectedIndex, false);
			}
		}

		private void OnSettingsPageBackButtonClicked(SettingsPageBase sender)
		{
			// Hides the page and shows the option list again.
			sender.Visible = false;
			Visible = true;
		}

		private void OrientationLock_StateChanged(bool state)
		{
			AppSettings.Instance.OrientationLock = state;
		}

		private void ResetAllConfigSettings()
		{
			// Resets each settings object, then the EPG data manager, then deletes the EPG folder
			// recursively. Any failure in the EPG part is swallowed.
			ConfigSettings[] all = _config.AllSettings;
			for (int i = 0; i < all.Length; i++)
			{
				ResetConfigSettings(all[i]);
			}
			try
			{
				RoviDataManager.Instance.Reset();
				if (Directory.Exists(NevoResourceManager.NevoEPGFolder))
				{
					try
					{
						Directory.Delete(NevoResourceManager.NevoEPGFolder, true);
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void ResetConfigSettings(ConfigSettings settings)
		{
			settings.HasOverrides = false;
			settings.Order = 0;
			settings.UserEmail = string.Empty;
			TimeZone currentLocalTimeZone = TimeZone.CurrentTimeZone;
			// Picks the region from the current time zone's names. Because && binds tighter than
			// ||, the paired names must match together. For example, "EST" with daylight name
			// "EDT" gives USA, while "EST" with any other daylight name gives EU. Any standard
			// name not listed also gives EU.
			if (
				currentLocalTimeZone.StandardName.Equals("AKST") ||
				currentLocalTimeZone.StandardName.Equals("PST") && currentLocalTimeZone.DaylightName.Equals("PDT") ||
				currentLocalTimeZone.StandardName.Equals("HAST") ||
				currentLocalTimeZone.StandardName.Equals("AST") && currentLocalTimeZone.DaylightName.Equals("ADT") ||
				currentLocalTimeZone.StandardName.Equals("MST") || currentLocalTimeZone.StandardName.Equals("WGT") ||
				currentLocalTimeZone.StandardName.Equals("EGT") || currentLocalTimeZone.StandardName.Equals("HAA") ||
				currentLocalTimeZone.StandardName.Equals("HAC") || currentLocalTimeZone.StandardName.Equals("HAE") ||
				currentLocalTimeZone.StandardName.Equals("HAP") || currentLocalTimeZone.StandardName.Equals("HAR") ||
				currentLocalTimeZone.StandardName.Equals("HAT") || currentLocalTimeZone.StandardName.Equals("HAY") ||
				currentLocalTimeZone.StandardName.Equals("HNA") || currentLocalTimeZone.StandardName.Equals("HNC") ||
				currentLocalTimeZone.StandardName.Equals("HNP") || currentLocalTimeZone.StandardName.Equals("HNR") ||
				currentLocalTimeZone.StandardName.Equals("HNT") || currentLocalTimeZone.StandardName.Equals("HNY") ||
				currentLocalTimeZone.StandardName.Equals("PMST") || currentLocalTimeZone.StandardName.Equals("PT") ||
				currentLocalTimeZone.StandardName.Equals("NST") ||
				currentLocalTimeZone.StandardName.Equals("EST") && currentLocalTimeZone.DaylightName.Equals("EDT") ||
				currentLocalTimeZone.StandardName.Equals("CST") && currentLocalTimeZone.DaylightName.Equals("CDT")
				)
			{
				settings.Region = Regions.USA;
			}
			else
			{
				settings.Region = Regions.EU;
			}
			// Known blasters are replaced with an empty list.
			settings.FoundBlasters = new List<Blaster>();
		}

		/// <summary>
		/// Returns a device to its default name, order, themes, shape, icon and pages.
		/// </summary>
		private static void ResetDevice(Device device)
		{
			device.HasOverrides = false;
			device.Name = string.Empty;
			device.Order = 0;
			device.AutoOpenNavigationOnInput = false;
			device.ButtonThemeID = Device.BUTTON_THEME_ID;
			device.RemoteShapeID = Device.REMOTE_SHAPE_ID;
			device.RemoteThemeID = Device.REMOTE_THEME_ID;
			device.Icon = string.Empty;
			device.Pages = null;
			device.LastPage = 0;
		}

		private void ResetDevices()
		{
			foreach (Device device in _config.AllDevices)
			{
				ResetDevice(device);
			}
		}

		private void ResetFactorySettings()
		{
			// The waiting dialog stays up for the whole reset, and imports are paused while data
			// is cleared.
			NevoSmart.ShowWaitingDialog(true);
			try
			{

				UCEActivityImportManager.Instance.Pause();
				NevoSmart.Instance.ActiveView.SelectedTab = NevoTabControl.TabIndex.Room;
				// Configuration settings are reset first, then app settings, configuration and
				// blasters. The sound switch is then synced from the reset app settings before
				// everything is saved.
				ResetAllConfigSettings();
				AppSettings.Instance.Reset();
				_config.ResetConfiguration();
				BlasterManager.Singleton.Reset();
				ResetOptions();
				SaveConfiguration();

				if (NevoSmart.Instance.ActiveView != null)
				{
					NevoSmart.Instance.ActiveView.ResetRoomList();
					NevoSmart.Instance.ActiveView.OnRoomListIndexSelected(0);
				}

				UCEActivityImportManager.Instance.Resume();
				NevoSmartActivity.Instance.UpdateOrientaionLock();


			}
			catch (Exception ex)
			{
				Debug.WriteLine("ResetFactorySettings: " + ex.ToString());
			}
			// These lines run after the catch, so the flag is set and the waiting dialog is hidden
			// even when a step threw.
			_didfactoryReset = true;
			NevoSmart.ShowWaitingDialog(false);
		}

		private void ResetOptions()
		{
			// Brings the inline sound switch in line with the value now in AppSettings.
			_soundSetting.IsOn = AppSettings.Instance.SoundOn;
		}

		private void ResetRooms()
		{
			// Each room's default becomes its first device, or null if it has none. The first room
			// becomes the default room, or null when there are no rooms.
			Room[] rooms = _config.AllRooms;
			if (rooms != null && rooms.Length != 0)
			{
				for (int i = 0; i < rooms.Length; i++)
				{
					Device[] devices = rooms[i].Devices;
					if (devices != null && devices.Length != 0)
					{
						Device device = devices[0];
						rooms[i].DefaultDevice = device;
						AppSettings.Instance.SetDefaultDevice(rooms[i].RegistrationNumber, device);
					}
					else
					{
						rooms[i].DefaultDevice = null;
						AppSettings.Instance.SetDefaultDevice(rooms[i].RegistrationNumber, null);
					}
				}
				AppSettings.Instance.SetDefaultRoom(rooms[0]);
			}
			else
			{
				AppSettings.Instance.SetDefaultRoom(null);
			}
		}

		private bool SaveChanges()
		{
			// Returns false if either save throws, or whatever the configuration save reports.
			try
			{
				AppSettings.Instance.Save();
				return NevoSmart.Instance.SaveConfiguration();
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void SaveConfiguration()
		{
			NevoSmart.Instance.SaveConfiguration();
		}

		private void SoundSettings_StateChanged(bool state)
		{
			// Sound changes are saved at once instead of waiting for Close.
			AppSettings.Instance.SoundOn = state;
			AppSettings.Instance.Save();
		}

		public override void Close(PopupResult r)
		{
			// Close all pages
			_settingsPages.Where(f => f.Visible).ToList().ForEach(f => f.Visible = false);
			Visible = true;
			OnOptionsIndexSelected(-1);
			base.Close(r);

			// OnBeforeSaveChanges fires once before any commit. Dirty pages are taken as a
			// snapshot, committed, and then everything is saved together.
			if (_settingsPages.Any(f => f.IsDirty))
			{
				if (OnBeforeSaveChanges != null)
				{
					OnBeforeSaveChanges();
				}
				foreach (SettingsPageBase item in _settingsPages.Where(f => f.IsDirty).ToList())
				{
					item.CommitChanges();
				}
				SaveChanges();
			}

			// After a factory reset, the IR accessory wizard is shown when no local IR blaster is
			// present.
			if (_didfactoryReset && !BlasterManager.Singleton.HasLocalIRBlaster)
			{
				NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(true, false);
			}
			_didfactoryReset = false;
		}

		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "For ease of use by the caller")]
		public T GetPage<T>() where T : SettingsPageBase
		{
			// Single throws unless exactly one page is of type T.
			return (T)_settingsPages.Single(f => f is T);
		}

		public SettingsPageBase GetSettingsPage(int index)
		{
			SettingsPageBase result = null;
			// The index is checked against the row count (five) and used as a page index. Sound,
			// which has no page, returns null.
			if (_options != null && index > -1 && index < _options.Count)
			{
				var pageIndex = (SettingsPageBase.SettingsPageIndex)index;
				result = _settingsPages.Where(t => t.Index == pageIndex).FirstOrDefault();
			}
			return result;
		}

		public override void OnOptionsIndexSelected(int i)
		{
			try
			{
				var selectedIndex = i;
				// For an enabled, in-range row, this clears the highlight, opens the row's page
				// and hides the list. The reported index is the row's page index, not its list
				// position; list position 2, for example, reports OrientationLock. Exceptions are
				// swallowed.
				if (_options != null && i > -1 && i < _options.Count && _options[i].Enabled)
				{
					EnableSelectedBackground(i, false);
					var index = (SettingsPageBase.SettingsPageIndex)_options[i].Tag;
					SettingsPageBase page = _settingsPages.Where(t => t.Index == index).FirstOrDefault();
					if (page != null)
					{
						page.Show();
						Visible = false;
					}
					selectedIndex = (int)index;
				}
				if (SettingsOptionIndexSelected != null)
				{
					SettingsOptionIndexSelected(selectedIndex);
				}
			}
			catch (Exception)
			{
			}
		}

		public void Show()
		{
			if (_settingsPages != null && _settingsPages.Count > 0)
			{
				// Each page is sized to the dialog height and reset before the list is shown with
				// no row selected.
				foreach (SettingsPageBase page in _settingsPages)
				{
					page.Height = Height;
					page.Reset();
				}
			   
			}
			OnOptionsIndexSelected(-1);
		}
	}
}
