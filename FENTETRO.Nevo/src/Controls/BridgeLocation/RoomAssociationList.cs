/*
 * A room drop-down for one IR bridge, identified by its MAC address in BlasterId. It swaps the
 * base menu's button for a combo-styled button that shows the selected item's icon and label. It
 * appends setup-later and remove-bridge items to the base's additional items. Selections and both
 * extra items are reported through events that pass the list itself, which lets the owner map it
 * back to its bridge.
 */
using System;
using System.Collections.Generic;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Menu;

namespace FENTETRO.Nevo.Controls.BridgeLocation
{
    public class RoomAssociationList : RoomListMenu
    {
        private const int DefaultMenuWidth = 300;
        /// <summary>
        /// Created in AddDropDownButton. SetSelectedItem, ShowDropDown and PopupClosed all use it,
        /// so that override must have run first.
        /// </summary>
        private Button _btnMenu;

        public RoomAssociationList(Room[] rooms, NevoTheme theme, string blasterId, bool showAddRoomItem,
            int maxItemWidth) : base(rooms, theme, showAddRoomItem)
        {
            // A null, empty or whitespace id throws, since the bridge is found through it.
            if (string.IsNullOrWhiteSpace(blasterId))
            {
                throw new ArgumentNullException("blasterId");
            }
            Width = DefaultMenuWidth;
            MaximumItemWidth = maxItemWidth;
            BlasterId = blasterId;
            _list.IndexSelected += OnListIndexSelected;
            ListAligment = Alignment.Near;
            _allowSorting = false;
            _allowContextMenu = false;
            _includeUCERoom = false;
        }

        public string BlasterId { get; private set; }

        public override int SelectedIndex
        {
            get { return base.SelectedIndex; }
            // Also copies the chosen item's icon and label onto the menu button.
            set
            {
                base.SelectedIndex = value;
                SetSelectedItem(value);
            }
        }

        public Drawable SelectedItem
        {
            get
            {
                if (_selected != null)
                {
                    return _selected.Target;
                }
                return null;
            }
        }

        public event AdditionalItemClickedEventHandler OnIndexSelected;

        public event AdditionalItemClickedEventHandler OnRemoveBridgeClicked;

        public event AdditionalItemClickedEventHandler OnSetupLaterClicked;

        /// <summary>
        /// Raises OnIndexSelected, then shows the picked item on the button and closes the
        /// drop-down.
        /// </summary>
        private void OnListIndexSelected(int index)
        {
            if (OnIndexSelected != null)
            {
                OnIndexSelected(this);
            }
            SetSelectedItem(index);
            ShowDropDown(false);
        }

        private void RemoveBridgeClicked(Button sender)
        {
            ShowDropDown(false);
            SelectAdditionalItem(sender);
            if (OnRemoveBridgeClicked != null)
            {
                OnRemoveBridgeClicked(this);
            }
        }

        /// <summary>
        /// Finds the entry whose container holds the clicked button and selects it, doing nothing
        /// if it is already selected. Setting SelectedIndex updates the menu button.
        /// </summary>
        private void SelectAdditionalItem(Button sender)
        {
            for (var i = 0; i < _list.Count; i++)
            {
                if ((_list[i] == sender.Parent) && (_list.SelectedIndex != i))
                {
                    SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Indices out of range, including -1, leave the button unchanged.
        /// </summary>
        private void SetSelectedItem(int index)
        {
            if ((index >= 0) && (index < Count))
            {
                var drawable = this[index];
                var button = drawable as Button;
                // For a plain item button, the icon is copied as a clone and the label is copied.
                // Caption width is the button width - 40 - icon width, for example 300 - 40 - 24 =
                // 236. The item is then unpressed.
                if (button != null)
                {
                    var val = 0;
                    if (button.Icon != null)
                    {
                        _btnMenu.Icon = (button.Icon.Clone() as Image);
                        val = _btnMenu.Icon.Width;
                    }
                    else
                    {
                        _btnMenu.Icon = null;
                    }
                    _btnMenu.Label = button.Label;
                    _btnMenu.TextControl.Width = (_btnMenu.Width - 40) - val;
                    button.IsPressed = false;
                }
                else
                {
                    // For the container panel of an extra item, the label comes from its first
                    // child and the button shows no icon.
                    var panel = drawable as Panel;
                    if ((panel != null) && (panel[0] is Button))
                    {
                        _btnMenu.Icon = null;
                        _btnMenu.Label = (panel[0] as Button).Label;
                        _btnMenu.TextControl.Width = _btnMenu.Width - 40;
                    }
                }
            }
        }

        private void SetupLaterClicked(Button sender)
        {
            ShowDropDown(false);
            SelectAdditionalItem(sender);
            if (OnSetupLaterClicked != null)
            {
                OnSetupLaterClicked(this);
            }
        }

        public delegate void AdditionalItemClickedEventHandler(RoomAssociationList sender);

        private void _btnMenu_Clicked(Button sender)
        {
            ShowDropDown(true);
        }

        protected override void AddDropDownButton()
        {
            base.AddDropDownButton();
            ShowProxy = false;
            var composite_left = new CompositeDrawable(_theme[NevoTheme.Setup.combo1left],
                _theme[NevoTheme.Setup.combo1tile],
                _theme[NevoTheme.Setup.combo1right]);
            var composite_dropdown = new CompositeDrawable(_theme[NevoTheme.Setup.combo1downleft],
                _theme[NevoTheme.Setup.combo1downtile],
                _theme[NevoTheme.Setup.combo1downright]);
            composite_left.Width = DefaultMenuWidth;
            composite_dropdown.Width = DefaultMenuWidth;
            // Caption text is 260 wide within the 300-wide background.
            _btnMenu = new Button(composite_left, composite_dropdown, null, new Text(_theme.GetFont(14), string.Empty, 260));
            _btnMenu.Margin = 10;
            _btnMenu.Padding = 5;
            _btnMenu.HorizontalAlignment = Alignment.Near;
            _btnMenu.Clicked += _btnMenu_Clicked;
            Add(0, 0, _btnMenu);
        }

        /// <summary>
        /// Setup later is appended right before remove bridge. SelectSetupLater relies on this and
        /// picks the second-to-last entry.
        /// </summary>
        protected override List<Panel> CreateAdditionItems(List<Drawable> items)
        {
            var items2 = base.CreateAdditionItems(items);
            var sender = new Button(null, null, null,
                new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar),
                    NevoResourceManager.GetString("SetupLaterMenuItemCaption")));
            sender.Clicked += SetupLaterClicked;
            var additionalButtonContainer = GetAdditionalButtonContainer(sender, items);
            items2.Add(additionalButtonContainer);
            var button2 = new Button(null, null, null,
                new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar),
                    NevoResourceManager.GetString("RemoveBridgeMenuItemCaption")));
            button2.Clicked += RemoveBridgeClicked;
            var container = GetAdditionalButtonContainer(button2, items);
            items2.Add(container);
            return items2;
        }

        protected override void PopupClosed(Popup p)
        {
            _btnMenu.IsPressed = false;
        }

        public void SelectSetupLater()
        {
            // Needs at least two entries; otherwise nothing is selected.
            if (Count >= 2)
            {
                SelectedIndex = Count - 2;
            }
        }

        public override void ShowDropDown(bool show)
        {
            // When opening, the popup is aligned with the control's left edge and placed at its
            // bottom.
            if (show)
            {
                _popup.X = 0;
                _popup.Y = Bottom;
            }
            base.ShowDropDown(show);
            // The button's pressed state follows the drop-down, and PopupClosed also clears it.
            _btnMenu.IsPressed = show;
        }
    }
}
