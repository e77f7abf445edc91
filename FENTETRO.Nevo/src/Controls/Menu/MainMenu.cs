/*
 * Shows the app's main drop-down menu of buttons, where each button's Tag holds a MenuOption that
 * SelectedOption reads back from the current selection. The constructor builds every button once
 * into _listItems, and the drop-down gets only the ones marked Visible. PrepareMenuFor changes
 * which buttons are visible for the active tab and room, then rebuilds the drop-down from the
 * visible subset and restores the previous selection. Before each press, the Add Device button is
 * enabled or disabled again from the location's rooms, and the whole control can be disabled while
 * a macro runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon;
using Diagnostic = FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Nevo.Interfaces;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class MainMenu : DropDownButton, IDisableOnMacro
    {
        /// <summary>
        /// Each value is stored as a button's Tag and is cast back by SelectedOption, so a button's
        /// Tag must always be a MenuOption.
        /// </summary>
        public enum MenuOption
        {
            None,
            AddDevice,
            AddShortcut,
            Settings,
            EditPage,
            ScanIRBridge,
            ScanUCE,
			SetupTVGuide,
            Help,
            About,
            ScanBLE,
            EditPortal,
            OTAPortal,
            VolumeLock
        }
        Location _location;
        private const int IconSize = 48;

        /// <summary>
        /// Holds every button built, hidden ones included; each drop-down rebuild filters this list
        /// by Visible, so hidden buttons can be brought back later.
        /// </summary>
        private List<Drawable> _listItems;
        Button _menuBtnAddDevice;
        Button _menuBtnAddMacro;
        Button _menuBtnEditPage;
        Button _menuBtnVolumeLock;
        Button _menuBtnEditPortalKeys;
        Button _programSetupGuide;
        public MainMenu(NevoTheme theme, Location location)
            : base(theme)
        {
            _list.AllowSorting = false;
            _theme = theme;
            _location = location;
            InitMenuItems();
            UpdateButtonsAvailability();
        }

        public MenuOption SelectedOption
        {
            get
            {
                // If the selected entry is not a Button (the `as` cast gives null), the `is` test
                // below fails and MenuOption.None is returned.
                var menuItem = _list[SelectedIndex] as Button;
                return (menuItem is Button) ? (MenuOption)menuItem.Tag : MenuOption.None;
            }
        }


        void InitMenuItems()
        {
            AllowSorting = false;
            _listItems = new List<Drawable>();
            // This rounded highlight shape is shared by most buttons; only the volume-lock button
            // gets its own, itemHighlightBackground5.
            Shape itemHighlightBackground = new Shape(300, IconSize, ShapeType.RoundedRectangle, NevoTheme.ItemSelectedBackgroundColor);
            Image iconAdd = new Image(_theme[NevoTheme.ImageResource.add]);
            _menuBtnAddDevice = new Button(null, itemHighlightBackground, iconAdd, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuAddDevice")));
            _menuBtnAddDevice.Tag = MenuOption.AddDevice;
            _menuBtnAddDevice.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnAddDevice);
            Shape itemHighlightBackground5 = new Shape(300, IconSize, ShapeType.RoundedRectangle, NevoTheme.ItemSelectedBackgroundColor);
            Image imageVolumeLock = new Image(_theme[NevoTheme.ImageResource.vollock]);
            // Makes the volume-lock icon a square the width of the add icon, so it lines up with
            // the other entries.
            imageVolumeLock.Height = imageVolumeLock.Width = iconAdd.Width;
            _menuBtnVolumeLock = new Button(null, itemHighlightBackground5, imageVolumeLock, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuVolumeLock")));
            _menuBtnVolumeLock.Tag = MenuOption.VolumeLock;
            _menuBtnVolumeLock.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnVolumeLock);
            _menuBtnAddMacro = new Button(null, itemHighlightBackground, new Image(_theme[NevoTheme.Setup.record_now_button]), new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuAddShortcut")));
            _menuBtnAddMacro.Tag = MenuOption.AddShortcut;
            _menuBtnAddMacro.HorizontalAlignment = Alignment.Center;
            // Starts hidden, so the Add Shortcut entry appears only after PrepareMenuFor is called
            // for the Shortcuts tab.
            _menuBtnAddMacro.Visible = false;
            _listItems.Add(_menuBtnAddMacro);
            Button _menuBtnSettings = new Button(null, itemHighlightBackground, new Image(_theme[NevoTheme.ImageResource.settings]), new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuSettings")));
            _menuBtnSettings.Tag = MenuOption.Settings;
            _menuBtnSettings.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnSettings);
            Image image = new Image(_theme[NevoTheme.Setup.bridge]);
            image.Width = image.Height = IconSize;
            // The local variable is reused for several buttons; each one is added to _listItems
            // before the variable is replaced, so no field keeps a reference to it.
            _menuBtnSettings = new Button(null, itemHighlightBackground, image, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuScanIRBridge")));
            _menuBtnSettings.Tag = MenuOption.ScanBLE;
            _menuBtnSettings.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnSettings);
            Image itemHighlightBackground3 = new Image(_theme[NevoTheme.Icons.editiconkeys]);
            itemHighlightBackground3.Width = iconAdd.Width;
            itemHighlightBackground3.Height = iconAdd.Height;
            _menuBtnEditPage = new Button(null, itemHighlightBackground, itemHighlightBackground3, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("EditDevicePage")));
            _menuBtnEditPage.Tag = MenuOption.EditPage;
            _menuBtnEditPage.HorizontalAlignment = Alignment.Center;
            // Starts hidden; PrepareMenuFor shows it only for a room that has a default device
            // with a code set.
            _menuBtnEditPage.Visible = false;
            _listItems.Add(_menuBtnEditPage);
            Image itemHighlightBackground4 = new Image(_theme[NevoTheme.ImageResource.portal_icon]);
            itemHighlightBackground4.Width = itemHighlightBackground4.Height = IconSize;
            _menuBtnEditPortalKeys = new Button(null, itemHighlightBackground, itemHighlightBackground4, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("EditPortalKeys")));
            _menuBtnEditPortalKeys.Tag = MenuOption.EditPortal;
            _menuBtnEditPortalKeys.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnEditPortalKeys);
            _menuBtnSettings = new Button(null, itemHighlightBackground, new Image(_theme[NevoTheme.ImageResource.help]), new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("MenuHelp")));
            _menuBtnSettings.Tag = MenuOption.Help;
            _menuBtnSettings.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnSettings);
            _menuBtnSettings = new Button(null, itemHighlightBackground, new Image(_theme[NevoTheme.ImageResource.about_icon]), new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString("AboutMenu_About")));
            _menuBtnSettings.Tag = MenuOption.About;
            _menuBtnSettings.HorizontalAlignment = Alignment.Center;
            _listItems.Add(_menuBtnSettings);
            // AddShortcut and EditPage start hidden, so the first list holds 7 of the 9 buttons:
            // AddDevice, VolumeLock, Settings, the bridge-scan entry, EditPortal, Help and About.
            SetList(_listItems.Where(t => t.Visible).ToList());
        }
        void UpdateButtonsAvailability()
        {
            // A null Rooms array or an empty one disables Add Device; one room or more enables it.
            _menuBtnAddDevice.Enabled = (_location.Rooms != null && _location.Rooms.Length > 0);
        }
        #region IDisableOnMacro Members

        public void Disable(bool disable)
        {
            Enabled = !disable;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Recomputes Add Device availability on every press, so rooms added since construction are
        /// reflected before the drop-down opens.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            UpdateButtonsAvailability();
            return base.HandleDown(x, y);
        }
        #endregion
        /// <summary>
        /// Example: in Room mode, with a room whose blaster is UUB3 and whose default device has a
        /// CodeSet, VolumeLock, AddDevice, EditPage and EditPortal are shown and AddShortcut is
        /// hidden. In Shortcuts mode, AddDevice is hidden and AddShortcut is shown unless the
        /// device is a Kindle Fire.
        /// </summary>
        public void PrepareMenuFor(NevoTabControl.TabIndex mode, Room currentRoom)
        {
            bool isFireTV = false;
            try
            {
                isFireTV = (SystemInfo.Model == "Kindle Fire" && SystemInfo.Manufacturer == "Amazon");
                _menuBtnVolumeLock.Visible = (mode == NevoTabControl.TabIndex.Room);
                _menuBtnAddDevice.Visible = (mode != NevoTabControl.TabIndex.Shortcuts);
                _menuBtnAddMacro.Visible = (mode == NevoTabControl.TabIndex.Shortcuts && !isFireTV);
                _menuBtnEditPage.Visible = (mode == NevoTabControl.TabIndex.Room && currentRoom != null);
                // Portal key editing only applies to rooms whose blaster is the UUB3 variant, or
                // the Portal itself (a paired Portal is kept as BlasterVariant.Portal).
                _menuBtnEditPortalKeys.Visible = (mode == NevoTabControl.TabIndex.Room && currentRoom != null && currentRoom.Blaster != null && (currentRoom.Blaster.Variant == BlasterVariant.UUB3 || currentRoom.Blaster.Variant == BlasterVariant.Portal));
                // The room check above is not enough; the edit-page entry also needs a default
                // device with a non-empty CodeSet.
                if (_menuBtnEditPage.Visible)
                {
                    if (currentRoom.DefaultDevice != null && !string.IsNullOrEmpty(currentRoom.DefaultDevice.CodeSet))
                        _menuBtnEditPage.Visible = true;
                    else
                        _menuBtnEditPage.Visible = false;
                }
                if (_programSetupGuide != null)
                    _programSetupGuide.Visible = false;
                // A room that is not editable hides Add Device in every tab mode, overriding the
                // mode rule above.
                if ((currentRoom != null) && !currentRoom.IsEditable)
                {
                    _menuBtnAddDevice.Visible = false;
                    if (_programSetupGuide != null)
                        _programSetupGuide.Visible = false;
                }
                // Captures the selection before SetList replaces the items, so SetButton can put
                // it back afterwards.
                Drawable curSelected = _selected.Target;
                List<Drawable> visibleListItems = _listItems.Where(t => t.Visible).ToList();
                _visibleItems = visibleListItems.Count;
                SetList(visibleListItems);
                SetButton(curSelected, 5);
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed. Visibility flags set before the failure
                // stay as they are, and the list may not have been rebuilt.
                Diagnostic.Debug.WriteLine(e.ToString());
            }
        }
    }
}
