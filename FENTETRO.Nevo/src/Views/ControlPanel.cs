/*
 * Shows a device's button pages inside a vertical wheel. The constructor builds four fixed page
 * panels, each holding one centred ButtonGroup, and the Device setter binds the device's pages to
 * those groups and adds their panels to the wheel. Room follows its room's DeviceChanged to rebind
 * or clear pages, and the bound Device's page insertion and sorting events keep the groups and the
 * selection in step. Group presses become FunctionPressed/FunctionReleased events plus IR sends or
 * stops through NevoActionManager, and each selection is written back to the device's DefaultPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{
    public class ControlPanel : ListWheel, IView
    {
        /// <summary>
        /// Number of page panels created once in the constructor; a device can be bound with at
        /// most this many pages, since the Device setter indexes _pagePanels by page.
        /// </summary>
        private const int TotalPages = 4;

        protected ButtonTheme _buttonTheme;
        protected Device _device;
        protected List<Panel> _pagePanels;
        protected Room _room;
        protected ThemeManager _themes;
        /// <summary>
        /// Held while the Device setter empties and refills the wheel.
        /// </summary>
        protected object _objLock = new object();

        #region Events

        /// <summary>
        /// buttonGroupIndex is the group's position in ButtonGroups, as found by
        /// GetButtonGroupIndex.
        /// </summary>
        internal delegate void KeyEditControllerDialogVisibilityChangedHandler(ContextEvent contextEvent,
            bool visible, int buttonGroupIndex);

        public event EmptyDelegate FunctionPressed;
        public event EmptyDelegate FunctionReleased;
        public event EmptyDelegate KeyEdit;
        internal event KeyEditControllerDialogVisibilityChangedHandler KeyEditControllerDialogVisibilityChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Rebuilt on every read from the panels currently in the wheel. It takes the first child
        /// of each non-empty panel when that child is a ButtonGroup, so its order matches the
        /// wheel's item order.
        /// </summary>
        public List<ButtonGroup> ButtonGroups
        {
            get
            {
                var buttonGroups = new List<ButtonGroup>();

                foreach (Drawable d in _controls)
                {
                    Panel p = d as Panel;
                    if (p != null && p.Count > 0)
                        if (p[0] is ButtonGroup)
                            buttonGroups.Add(p[0] as ButtonGroup);
                }

                return buttonGroups;
            }
        }

        public ButtonTheme ButtonTheme
        {
            get { return _buttonTheme; }
        }

        public Device Device
        {
            set
            {
                // Any exception while rebinding is caught and only logged, so setting Device never
                // throws.
                try
                {
                    // Handlers are moved off the old device before the new one is stored.
                    if (_device != null)
                    {
                        _device.PageChanged -= _device_PageChanged;
                        _device.PagesSorted -= _device_PagesSorted;
                    }

                    _device = value;
                    if (_device != null)
                        _buttonTheme = _themes.GetButtonTheme(_device.ButtonThemeID);

                    // Clears the Page of each group still in the wheel before Clear removes those
                    // panels.
                    ClearPages();

                    lock (_objLock)
                    {
                        Clear();
                        if (_device != null)
                        {
                            // With no code set, the wheel stays empty and no page events are
                            // attached.
                            if (!string.IsNullOrEmpty(_device.CodeSet))
                            {
                                // create controls for known pages
                                Page[] pages = _device.Pages;
                                // Page i is bound to panel i; the panels are reused across devices
                                // rather than recreated.
                                for (int i = 0; i < pages.Length; i++)
                                {
                                    ButtonGroup bg = _pagePanels[i][0] as ButtonGroup;
                                    if (bg != null)
                                    {
                                        bg.Theme = _themes.GetButtonTheme(_device.ButtonThemeID);
                                        bg.Page = pages[i];
                                        bg.CanHandleEvents = true;
                                    }

                                    Add(_pagePanels[i]);

                                    _pagePanels[i].CanHandleEvents = true;
                                }

                                _device.PageChanged += new Device.PageDelegate(_device_PageChanged);
                                _device.PagesSorted += new Device.DevicePagesSortDelegate(_device_PagesSorted);
                                // Restores the device's last page as the selection.
                                SelectedIndex = _device.LastPage;

                                Debug.WriteLine("- Control panel: " + SelectedIndex);
                            }
                        } //(Device != null)

                        // Before displaying the panel, make sure the default page is set. Otherwise, we'll end up displyaing an empty page.
                        if (_device != null && SelectedIndex < 0 && _device.Pages != null && _device.Pages.Length > 0)
                        {
                            // Both the selection and the device's LastPage are set to the first
                            // page.
                            SelectedIndex = _device.LastPage = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        public Room Room
        {
            get { return _room; }
            set
            {
                if (_room != null)
                    _room.DeviceChanged -= _room_DeviceChanged;
                _room = value;
                // Setting Device to null empties the wheel until the room reports a device.
                Device = null;
                if (_room != null)
                    _room.DeviceChanged += _room_DeviceChanged;
            }
        }

        public ButtonGroup SelectedButtonGroup
        {
            get
            {
                // Out-of-range indexes, including -1, give null; ButtonGroups is built twice here.
                if (SelectedIndex > -1 && SelectedIndex < ButtonGroups.Count)
                    return ButtonGroups[SelectedIndex];
                return null;
            }
        }

        public NevoTheme Theme
        {
            get { return _themes.AppTheme; }
        }

        #endregion Properties

        #region Private Methods

        private void ClearPages()
        {
            // Assumes every item is a Panel whose first child is a ButtonGroup, as the constructor
            // builds them.
            if (_controls != null)
            {
                for (int i = 0; i < _controls.Count; ++i)
                {
                    var pages = this[i] as Panel;
                    var buttonGroup = pages[0] as ButtonGroup;
                    buttonGroup.Page = null;
                }
            }
        }

        /// <summary>
        /// Handler for IndexSelected, also called directly by DoKeyEdit and _device_PagesSorted.
        /// </summary>
        private void ControlPanelView_IndexSelected(int i)
        {
            // Save default page
            if (_device != null && ButtonGroups.Count > 0)
            {
                // An index outside ButtonGroups falls back to the first group's page; for example,
                // i = -1 stores ButtonGroups[0].Page.
                _device.DefaultPage = (i > -1 && i < ButtonGroups.Count) ? ButtonGroups[i].Page : ButtonGroups[0].Page;
            }
        }

        private int GetButtonGroupIndex(KeyEditController keyEditController)
        {
            // Single throws unless exactly one group in the wheel has this controller, so groups
            // whose panels are not in the wheel cannot be found.
            var buttonGroup = ButtonGroups.Single(f => f.KeyEditController == keyEditController);
            return ButtonGroups.IndexOf(buttonGroup);
        }

        private void OnKeyEditControllerDialogVisibilityChanged(KeyEditController sender, ContextEvent contextEvent,
            bool visible)
        {
            if (KeyEditControllerDialogVisibilityChanged != null)
                KeyEditControllerDialogVisibilityChanged(contextEvent, visible, GetButtonGroupIndex(sender));
        }

        private void _device_PageChanged(Configuration.ChangeType change, Page page)
        {
            // Only insertions matter: the group whose Page is the same object as the inserted page
            // becomes selected, and its index is saved as LastPage. Other change types are
            // ignored.
            if (change == Configuration.ChangeType.Inserted)
            {
                for (int i = 0; i < Count; ++i)
                {
                    Panel panel = this[i] as Panel;
                    ButtonGroup group = panel[0] as ButtonGroup;
                    if (group.Page == page)
                    {
                        SelectedIndex = i;
                        if (_device != null)
                            _device.LastPage = i;
                        break;
                    }
                }
            }
        }

        private void _device_PagesSorted()
        {
            if (_device != null)
            {
                // OrderBy is stable, so pages with equal Order keep their array order. Groups are
                // rebound by position, so the wheel must not hold more items than the device has
                // pages.
                var newOrder = _device.Pages.ToList().OrderBy(p => p.Order).ToList();
                for (var i = 0; i < Count; i++)
                {
                    var panel = (Panel)this[i];
                    var group = (ButtonGroup)panel[0];
                    group.Page = newOrder[i];
                }
                // Writes DefaultPage again for the last page's slot, which now holds whatever page
                // sorted into it.
                ControlPanelView_IndexSelected(_device.LastPage);
            }
        }

        private void _room_DeviceChanged(Configuration.ChangeType change, Device device)
        {
            Debug.DebugWriteLine(" --- ControlPanel.DeviceChanged: " + ((device == null) ? "NULL" : device.Label));

            // Changed is ignored, Inserted rebinds to the given device, and every other change
            // type only clears the groups' pages.
            if (change != Configuration.ChangeType.Changed)
            {
                if (change != Configuration.ChangeType.Changed && change != Configuration.ChangeType.Inserted)
                    ClearPages();
                else
                    Device = device;
            }

            Debug.DebugWriteLine(" --- ControlPanel.DeviceChanged: " + ((device == null) ? "NULL" : device.Label) + " END");
        }

        protected void bg_FunctionPressed(string s, bool continuous)
        {
            if (FunctionPressed != null)
                FunctionPressed();

            // When continuous is true the string goes to SendIR; otherwise it is sent as a macro.
            if (continuous)
                NevoActionManager.Singleton.SendIR(_device, s);
            else
                NevoActionManager.Singleton.SendIRMacro(_device, s);
        }

        protected void bg_FunctionReleased()
        {
            if (FunctionReleased != null)
                FunctionReleased();

            // Stops IR on the bound device after FunctionReleased has been raised.
            NevoActionManager.Singleton.StopIR(_device);
        }

        #endregion Private Methods

        #region Public Methods

        public ControlPanel(ThemeManager themes, int controlWidth, int width, int height) : base(width, height, Orientation.Vertical)
        {
            if (themes == null)
                throw new ArgumentNullException("themes");
            _themes = themes;
            // Page size
            ItemSize = new System.Drawing.Size(this.Width, this.Height);

            _pagePanels = new List<Panel>(TotalPages);


            for (int i = 0; i < TotalPages; ++i)
            {
                var buttonGroup = new ButtonGroup(_themes, controlWidth, height);
                buttonGroup.FunctionPressed += bg_FunctionPressed;
                buttonGroup.FunctionReleased += bg_FunctionReleased;
                buttonGroup.KeyEditController.DialogVisibilityChanged += OnKeyEditControllerDialogVisibilityChanged;

                Panel p = new Panel(width, height);
                // The group is centred horizontally at the top; for example, width 480 and a group
                // 400 wide give x 40.
                p.Add((width - buttonGroup.Width) / 2, 0, buttonGroup);
                // base.Add puts the panel straight into the wheel; the Device setter later clears
                // it and re-adds the panels it binds.
                base.Add(p);
                p.CanHandleEvents = true;
                buttonGroup.CanHandleEvents = true;
                _pagePanels.Add(p);
            }

            // Selection starts at 0 through the field itself, before IndexSelected is hooked.
            _selectedIndex = 0;
            IndexSelected += new IntDelegate(ControlPanelView_IndexSelected);
        }

        /// <summary>
        /// Detaches from the room and device and drops both references; the groups keep their
        /// pages.
        /// </summary>
        public override void Deactivated()
        {
            if (_room != null)
            {
                _room.DeviceChanged -= _room_DeviceChanged;
                _room = null;
            }
            if (_device != null)
            {
                _device.PageChanged -= _device_PageChanged;
                _device.PagesSorted -= _device_PagesSorted;
                _device = null;
            }
        }

        public void DoKeyEdit(object sender, int pageIndex)
        {
            // Stores the page at pageIndex as DefaultPage before KeyEdit is raised.
            ControlPanelView_IndexSelected(pageIndex);
            if (KeyEdit != null)
                KeyEdit();
        }

        public override bool Draw(int deltaMs)
        {
            return base.Draw(deltaMs);
        }

        public void HideSelectedItemIndicator()
        {
        }

        public void ShowSelectedItemIndicator()
        {
        }

        #endregion Public Methods

        #region IView

        /// <summary>
        /// These explicit IView members forward to the inherited panel members.
        /// </summary>
        int IView.CenterX { get { return CenterX; } }

        int IView.CenterY { get { return CenterY; } }

        Panel IView.Parent { get { return Parent; } }

        object IView.Tag { get { return Tag; } set { Tag = value; } }

        bool IView.Contains(int x, int y)
        {
            return Contains(x, y);
        }

        #endregion
    }
}
