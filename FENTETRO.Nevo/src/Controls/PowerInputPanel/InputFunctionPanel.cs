/*
 * Popup listing a device's power and input functions as toggles, with a jog button for direction
 * input and a close button. When the device has no stored list, the constructor seeds one from the
 * parallel key-id and label lists. UpdateInputItems then drops keys that are not valid for the
 * device's code set and shows the remaining keys sorted. Selecting an item raises FunctionUp with
 * its key id. Dragging an item opens a context menu above it; that menu opens an edit dialog for
 * the dragged descriptor, and OK from the dialog rebuilds the list and saves the configuration.
 * Show keeps the popup inside the root app, and closing raises PanelClosed.
 * DropDownButtonContainer gathers DropDownButtons from nested containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.Nevo.Controls.PowerInputPanel.Buttons;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.PowerInputPanel
{
    public class InputFunctionPanel : Popup
    {
        public const int InputListItemWidth = 200;
        public const int InputListItemHeight = 43;
        public const int InputListHeight = 290;

        /// <summary>
        /// The default size only seeds the base; the constructor then takes the border's size.
        /// </summary>
        public const int DefaultWidth = 580;
        public const int DefaultHeight = 380;
        public const int MarginTop = 20;
        public const int MarginLeft = 15;
        public const int MarginBottom = 21;
        public const int MarginRight = 15;

        public delegate void InputFunctionEventHandler(int keyId);
        public event InputFunctionEventHandler FunctionDown;
        public event InputFunctionEventHandler FunctionUp;
        public event NavigationFunctionEventHandler NavFunctionDirChanged;
        public event EmptyDelegate PanelClosed;
        public delegate void NavigationFunctionEventHandler(Direction dir);
        protected NevoTheme _theme;
        protected Device _device;
        protected Drawable _background;
        protected Drawable _border;
        protected Button _btnClose;
        protected ListPanel _listDiscreenInputs;
        protected JogButton _navButton;
        private InputEditMenu _contextMenu;
        private InputEditDialog _editDialog;
        private PowerInputDescriptor _currentSelectedPowerInputDescriptor;

        public InputFunctionPanel(NevoTheme theme, Device device, JogButton jogBtn, List<int> inputBtnKeyIds, List<string> inputBtnLabels)
            : base(DefaultWidth, DefaultHeight)
        {
            _theme = theme;
            _device = device;
            // The panel adopts the size of the drop-down background created for it, so later
            // layout uses the border's dimensions.
            _border = theme.CreateDropDownBackground(Width, Height);

            Width = _border.Width;
            Height = _border.Height;

            // The dark inner background is inset by the margins. At the default size this gives
            // 580 - 30 = 550 by 380 - 41 = 339.
            _background = new Shape(Width - MarginLeft * 2, Height - (MarginTop + MarginBottom), ShapeType.RoundedRectangle, Color.FromArgb(255, 23, 23, 23));

            Add<Drawable>(MarginLeft, MarginTop, _background);
            Add(0, 0, _border);
            Drawable selectBG = theme.CreateSelectListBackground(InputListItemWidth, InputListHeight);

            Panel selectPanel = new Panel(selectBG.Width, selectBG.Height);
            // The selection frame is placed at (25, 30), inside the left margin and below the top
            // margin.
            Add(MarginLeft + 10, 10 + 20, selectPanel);

            Image divider = new Image(theme[NevoTheme.Setup.line_seperator]);

            int bgMarginLeft = selectBG.MarginLeft;
            int bgMarginTop = selectBG.MarginTop;

            selectPanel.Add(0, 0, selectBG);
            // The mask is inset by the frame background's own margins on every side, and the list
            // is later sized to this mask so items stay inside the frame.
            Shape maskShape = new Shape(selectPanel.Width - bgMarginLeft * 2, selectPanel.Height - bgMarginTop * 2, ShapeType.RoundedRectangle, NevoTheme.LandingItemBackgroundColor);
            selectPanel.Add(selectBG.X + bgMarginLeft, selectBG.Y + bgMarginTop, maskShape);

            _editDialog = new InputEditDialog(theme);
            // The dialog and the menu exist before any list event can fire, so the drag, drop and
            // close handlers always find them.
            _editDialog.Closed += new PopupDelegate(_editDialog_Closed);
            _contextMenu = new InputEditMenu(theme);
            _contextMenu.OnContextMenuEvent += new ContextMenuDelegate(OnContextMenuEvent);

            _listDiscreenInputs = new ListPanel(maskShape.Width, maskShape.Height, Orientation.List);
            _listDiscreenInputs.ClipControls = true;
            _listDiscreenInputs.AllowClipping = true;
            _listDiscreenInputs.Divider = divider;
            _listDiscreenInputs.ItemSize = new Size(InputListItemWidth, InputListItemHeight);

            _listDiscreenInputs.IndexSelected += new IntDelegate(_listDiscreenInputs_IndexSelected);
            _listDiscreenInputs.IndexPressed += new IntDelegate(_listDiscreenInputs_IndexPressed);
            _listDiscreenInputs.IndexDragged += new IntDelegate(_listDiscreenInputs_IndexDragged);
            _listDiscreenInputs.IndexDropped += new IntDelegate(_listDiscreenInputs_IndexDropped);

            // Items are built only when both lists are given and have equal length. Otherwise
            // UpdateInputItems is not called and the list stays empty, even if the device already
            // has a stored list.
            if (inputBtnKeyIds != null && inputBtnLabels != null && inputBtnLabels.Count == inputBtnKeyIds.Count)
            {
                // A stored list is kept. Defaults, all enabled, are created only when the device
                // has none.
                if (_device.PowerInputList == null || _device.PowerInputList.Count == 0)
                {
                    List<PowerInputDescriptor> powerInputs = new List<PowerInputDescriptor>();
                    for (int i = 0; i < inputBtnKeyIds.Count; i++)
                    {
                        PowerInputDescriptor descriptor = new PowerInputDescriptor();
                        descriptor.Disabled = false;
                        descriptor.KeyID = inputBtnKeyIds[i];
                        descriptor.Label = inputBtnLabels[i];
                        powerInputs.Add(descriptor);
                    }
                    _device.PowerInputList = powerInputs;
                }

                UpdateInputItems();
            }

            selectPanel.Add(selectBG.X + bgMarginLeft, selectBG.Y + bgMarginTop, _listDiscreenInputs);

            Label title = new Label(new Text(theme.GetFont(14), NevoResourceManager.GetString("PowerInputPanelTitle")), 250, 30);
            Add(selectPanel.Right + 5, MarginTop, title);

            _navButton = jogBtn;
            _navButton.DirectionPressed += new DirectionDelegate(_navButton_DirectionPressed);
            // The jog button is supplied by the caller; its direction presses are forwarded
            // through NavFunctionDirChanged.
            Add(selectPanel.Right + 15, 70, _navButton);

            _btnClose = theme.CreateDialogCloseButton();
            _btnClose.Clicked += new ButtonDelegate(_btnClose_Clicked);
            Add(Width - _btnClose.Width - 10, 5, _btnClose);
            // The context menu is added last. Draw and HandleMove also pass to it explicitly while
            // it is visible.
            Add(0, 0, _contextMenu);

        }

        /// <summary>
        /// Rebuilds the toggles from the device list. It also prunes the device list itself, so
        /// invalid keys are removed from the device as well as from the view.
        /// </summary>
        private void UpdateInputItems()
        {
            _listDiscreenInputs.Clear();

            List<Drawable> drawables = new List<Drawable>();
            // Invalid descriptors are collected and removed after the loop, because removing from
            // a List during foreach over it throws InvalidOperationException.
            List<PowerInputDescriptor> toRemove = new List<PowerInputDescriptor>();

            foreach (PowerInputDescriptor pid in _device.PowerInputList)
            {
                // A key counts as valid only for the current blaster variant and the device's code
                // set.
                if (MasterControl.Instance.IsKeyNumberValid(NevoSmart.Instance.BlasterVariant, _device.CodeSet, pid.KeyID))
                {
                    Shape emptyBg = new Shape(InputListItemWidth, InputListItemHeight, ShapeType.RoundedRectangle, Color.Transparent);
                    Shape fullBg = new Shape(InputListItemWidth, InputListItemHeight, ShapeType.RoundedRectangle, NevoTheme.ItemSelectedBackgroundColor);

                    Text id = new Text(_theme.GetFont(14), pid.Label);
                    // Disabled descriptors stay listed; only their text is shown as disabled.
                    id.Enabled = !pid.Disabled;

                    Toggle newToggle = new Toggle(emptyBg, fullBg, null, id);

                    // The Tag links each toggle back to its descriptor for the selection, drag and
                    // drop handlers.
                    newToggle.Tag = pid;

                    drawables.Add(newToggle);
                }
                else
                {
                    toRemove.Add(pid);
                }

            }

            if (toRemove.Count > 0)
            {
                foreach (PowerInputDescriptor pid in toRemove)
                {
                    _device.PowerInputList.Remove(pid);
                }
            }

            // Enabled items come first and disabled items last, each group ordered by label. For
            // example, TV (enabled), AV1 (disabled) and HDMI (enabled) are ordered HDMI, TV, AV1.
            drawables.Sort(delegate(Drawable t1, Drawable t2)
            {
                PowerInputDescriptor pid1 = t1.Tag as PowerInputDescriptor;
                PowerInputDescriptor pid2 = t2.Tag as PowerInputDescriptor;

                if (!pid1.Disabled && !pid2.Disabled)
                {
                    return pid1.Label.CompareTo(pid2.Label);
                }
                else if (!pid1.Disabled && pid2.Disabled)
                {
                    return -1;
                }
                else if (pid1.Disabled && !pid2.Disabled)
                {
                    return 1;
                }
                else
                {
                    return pid1.Label.CompareTo(pid2.Label); ;
                }

            });
            _listDiscreenInputs.AddRange(drawables);
        }

        /// <summary>
        /// The event type is not inspected. Any menu event edits the descriptor last recorded by a
        /// drag or drop.
        /// </summary>
        private void OnContextMenuEvent(ContextEvent eventType)
        {
            _editDialog.InputDescriptor = _currentSelectedPowerInputDescriptor;
            _contextMenu.RootApp.ShowPopup(_editDialog, null);
        }

        /// <summary>
        /// Only OK rebuilds the list, which re-sorts it and applies changed labels or disabled
        /// flags, and saves the configuration. Cancel changes nothing.
        /// </summary>
        private void _editDialog_Closed(Popup p)
        {
            if (p.DialogResult == PopupResult.OK)
            {
                UpdateInputItems();
                NevoSmart.Instance.SaveConfiguration();
            }
        }

        /// <summary>
        /// The context menu is drawn again after the base pass while it is visible, and the base
        /// pass's result is returned.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            bool result = base.Draw(deltaMs);
            if (_contextMenu.Visible)
            {
                base.Draw(deltaMs, _contextMenu);
            }

            return result;
        }

        /// <summary>
        /// Pointer moves reach the open context menu as well as the panel's children.
        /// </summary>
        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);
            if (_contextMenu.Visible)
            {
                _contextMenu.HandleMove(x, y);
            }
        }

        /// <summary>
        /// On drop, the open menu first gets a HandleUp. Then the dropped item's descriptor is
        /// recorded and its toggle is released. A non-Toggle item causes an exception here, which
        /// is only logged.
        /// </summary>
        void _listDiscreenInputs_IndexDropped(int i)
        {
            if (_contextMenu.Visible)
            {
                _contextMenu.HandleUp(0, 0);
            }

            try
            {
                if (i >= 0 && i < _listDiscreenInputs.Count)
                {
                    _currentSelectedPowerInputDescriptor = (_listDiscreenInputs[i] as Toggle).Tag as PowerInputDescriptor;
                    (_listDiscreenInputs[i] as Toggle).IsPressed = false;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the context menu above the dragged item and records its descriptor for the edit
        /// dialog.
        /// </summary>
        void _listDiscreenInputs_IndexDragged(int i)
        {
            try
            {
                if (i >= 0 && i < _listDiscreenInputs.Count)
                {
                    // Sets y so the menu's bottom sits MarginTop below the item's top. x centres
                    // the menu on the item, shifted 30 px right and clamped at 0. For example, an
                    // item at X 0 with width 200 and a 160 px menu gives 0 + 100 - 80 + 30 = 50.
                    _contextMenu.Y = _listDiscreenInputs[i].Y - _contextMenu.Height + MarginTop;
                    _contextMenu.X = _listDiscreenInputs[i].X + _listDiscreenInputs[i].Width / 2 - _contextMenu.Width / 2 + 30;

                    _currentSelectedPowerInputDescriptor = (_listDiscreenInputs[i] as Toggle).Tag as PowerInputDescriptor;

                    if (_contextMenu.X < 0) _contextMenu.X = 0;

                    _contextMenu.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Closing goes through Show(false), which raises PanelClosed.
        /// </summary>
        private void _btnClose_Clicked(Button sender)
        {
            Show(false);
        }

        /// <summary>
        /// An in-range index presses the currently selected toggle. An out-of-range index releases
        /// the selected toggle, if there is one.
        /// </summary>
        void _listDiscreenInputs_IndexPressed(int i)
        {
            if (i >= 0 && i < _listDiscreenInputs.Count)
            {
                Toggle toggle = _listDiscreenInputs[_listDiscreenInputs.SelectedIndex] as Toggle;

                if (toggle != null)
                {
                    toggle.IsPressed = true;
                }
            }
            else if (_listDiscreenInputs.SelectedIndex >= 0)
            {
                Toggle toggle = _listDiscreenInputs[_listDiscreenInputs.SelectedIndex] as Toggle;
                if (toggle != null)
                {
                    toggle.IsPressed = false;
                }
            }
        }
        /// <summary>
        /// Releases the toggle and sends its descriptor's key id through FunctionUp. Nothing is
        /// raised for a non-Toggle item or an untagged one.
        /// </summary>
        void _listDiscreenInputs_IndexSelected(int i)
        {
            if (i >= 0 && i < _listDiscreenInputs.Count)
            {
                Toggle toggle = _listDiscreenInputs[i] as Toggle;

                if (toggle != null)
                {
                    toggle.IsPressed = false;

                    PowerInputDescriptor pid = toggle.Tag as PowerInputDescriptor;

                    if (FunctionUp != null && pid != null)
                    {
                        FunctionUp(pid.KeyID);
                    }
                }
            }
        }
        /// <summary>
        /// Direction presses from the jog button are passed straight on to subscribers.
        /// </summary>
        void _navButton_DirectionPressed(Drawable sender, Direction dir)
        {
            if (NavFunctionDirChanged != null)
            {
                NavFunctionDirChanged(dir);
            }
        }

        /// <summary>
        /// Passed to ShowPopup as the close callback. It pops the top of the active view's
        /// VisibleViews stack when that stack is non-empty, hides the panel and raises PanelClosed.
        /// </summary>
        protected virtual void PopupClosed(Popup p)
        {
            try
            {
                if (NevoSmart.Instance.ActiveView != null && NevoSmart.Instance.ActiveView.VisibleViews.Count > 0)
                {
                    NevoSmart.Instance.ActiveView.VisibleViews.Pop();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            Visible = false;

            if (PanelClosed != null)
            {
                PanelClosed();
            }
        }

        /// <summary>
        /// Only right and bottom overflow are corrected, by shifting left or up. For example, a
        /// screen rectangle ending at 1300 in a 1280 wide root moves X by -20. The panel is also
        /// made the active view's current visible view before it is shown.
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {
                int adjustedX = X;
                int adjustedY = Y;

                Rectangle r = new Rectangle(X, Y, Width, Height);

                this.Parent.ClientToScreen(ref r);

                if (r.Right > RootApp.Width)
                {
                    adjustedX = adjustedX + RootApp.Width - r.Right;
                }
                if (r.Bottom > RootApp.Height)
                {
                    adjustedY = adjustedY + RootApp.Height - r.Bottom;
                }

                Visible = true;
                (RootApp as NevoSmart).ActiveView.CurrentVisibleView = this;
                Parent.ShowPopup(this, PopupClosed, adjustedX, adjustedY);
                _listDiscreenInputs.ShowScrollBar = true;
            }
            else
            {
                // Hiding closes the popup with a Cancel result and raises PanelClosed directly.
                Close(PopupResult.Cancel);
                Visible = false;

                if (PanelClosed != null)
                {
                    PanelClosed();
                }
            }
        }
    }

    /// <summary>
    /// Panel that can hold DropDownButtons, directly or inside nested containers of the same type.
    /// </summary>
    public class DropDownButtonContainer : Panel
    {
        /// <summary>
        /// Constructor to create a drop dow button container
        /// </summary>
        /// <param name="width">panel width</param>
        /// <param name="height">panel height</param>
        public DropDownButtonContainer(int width, int height) : base(width, height)
        {
        }
        /// <summary>
        /// Returns the drop down buttons controls as a list
        /// </summary>
        public List<DropDownButton> DropDownButtons
        {
            get
            {
                // A new list is built on every read, so changes to the controls show up on the
                // next read.
                List<DropDownButton> list = new List<DropDownButton>();
                FillDropDownbuttonsList(list);
                return list;
            }
        }

        /// <summary>
        /// Walks the children in order and recurses into nested containers, so their buttons are
        /// added at the container's position in the sequence.
        /// </summary>
        protected void FillDropDownbuttonsList(List<DropDownButton> list)
        {
            for (int i = 0; i < _controls.Count; i++)
            {
                if (_controls[i] is DropDownButtonContainer)
                {
                    (_controls[i] as DropDownButtonContainer).FillDropDownbuttonsList(list);
                }

                if (_controls[i] is DropDownButton)
                {
                    list.Add(_controls[i] as DropDownButton);
                }
            }
        }
    }
}
