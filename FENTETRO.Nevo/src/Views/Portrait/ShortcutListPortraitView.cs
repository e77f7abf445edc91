/*
 * Portrait shortcut grid. Init builds a four-column vertical grid of square items that fills the
 * view. The selection methods find an item, mark it, and pass its index to the base selection
 * handler. Dragging an item opens the shared context menu beside it, clamped to the view's width.
 * Portrait adds no side content.
 */
using System;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views.Portrait
{
    public class ShortcutListPortraitView : ShortcutListViewBase
    {

        const int ContextMenuShiftDistance = 0;

        const int CountItemsInRow = 4;

        public ShortcutListPortraitView(FENTETRO.Nevo.Config.Configuration config, int width, int height, NevoTheme theme)
            : base(config, width, height, theme) { }

        protected override void AddContentSides(NevoTheme theme)
        {

        }

        protected override void Init()
        {
            // The grid takes the full view size and lays out four items per row; both item sides
            // use the macro item width, so every cell is square.
            _shortcutList = new com.fentetro.nevo.render.GridListPanel(this.Width, this.Height, com.fentetro.nevo.render.Orientation.Vertical, CountItemsInRow);
            _shortcutList.ScrollPositionColor = _theme.GetSelectionColor(NevoTheme.Elements.DeviceItem);
            _shortcutList.Padding = 0;
            _shortcutList.ItemSize = new System.Drawing.Size(_theme.GetWidth(NevoTheme.Elements.MacroItem),
                _theme.GetWidth(NevoTheme.Elements.MacroItem));

            _ShortcutListLeftOffset = _ShortcutListTopOffset = 0;
        }

        protected override void ShortcutListView_IndexDragged(int i)
        {
            // Nothing happens while a shortcut recording is in progress, or when the item holds a
            // Shortcut with no commands; an item whose tag is not a Shortcut still gets the menu.
            if (i >= 0 && i < _shortcutList.Count)
            {
                if (!Nevo.Config.MasterControl.Instance.IsShortcutRecordingInProgress)
                {
                    FENTETRO.Nevo.Config.Shortcut shrt = _shortcutList[i].Tag as FENTETRO.Nevo.Config.Shortcut;
                    if (shrt != null && !shrt.HasCommands)
                    {
                        return;
                    }

                    (_shortcutList[i] as Controls.MacroItem).Selected = false;
                    // dx is the left shift that centres the menu over the item. For example, a 200
                    // px menu over a 100 px item gives dx = 50. An item at X = 30 pins the menu to
                    // 0, an item whose right edge plus 50 passes Width aligns the menu to the
                    // right edge, and otherwise the menu goes at X - 50.
                    int dx = _contextMenu.Width / 2 - _shortcutList[i].Width / 2;

                    if (_shortcutList[i].X < dx)
                        _contextMenu.X = 0;
                    else if (_shortcutList[i].X + _shortcutList[i].Width + dx > this.Width)
                        _contextMenu.X = (this.Width - _contextMenu.Width);
                    else
                        _contextMenu.X = _shortcutList[i].X - dx;

                    int dy = _contextMenu.Height;
                    // Items in the first row (indices 0 to 3) get the menu one menu height below
                    // their top; items in every later row get it one menu height above.
                    if (i < CountItemsInRow)
                    {
                        _contextMenu.Y = _shortcutList[i].Y + dy;
                    }
                    else
                    {
                        _contextMenu.Y = _shortcutList[i].Y - dy;
                    }
                    _contextMenu.Visible = true;
                }

            }
        }

        public override void SelectShortcut(FENTETRO.Nevo.Config.Shortcut target)
        {
            int foundIndex = -1;
            // Linear search: only the first item whose tag equals the target is marked and
            // forwarded; with no match nothing changes.
            for (int i = 0; i < _shortcutList.Count; i++)
            {
                if (_shortcutList[i].Tag != null && _shortcutList[i].Tag.Equals(target))
                {

                    (_shortcutList[i] as Controls.MacroItem).Selected = true;
                    foundIndex = i;
                    break;

                }
            }
            if (foundIndex >= 0)
            {
                ShortcutListView_IndexSelected(foundIndex);
            }
        }

        public override void SelectShortcut(int index)
        {
            // Slots without a tag are neither marked nor forwarded.
            if (_shortcutList[index].Tag != null)
            {
                (_shortcutList[index] as Controls.MacroItem).Selected = true;
                ShortcutListView_IndexSelected(index);
            }

        }
        public override void SelectGhostedShortcut(int index)
        {
            //Only allow Ghost shortcuts to put the UI into playback mode.
            if (index >= 0 && index < _shortcutList.Count)
            {
                MacroItem item = _shortcutList[index] as MacroItem;
                // Only disabled items are forwarded, and unlike SelectShortcut they are not marked
                // selected.
                if (item != null && item.Enabled == false)
                {
                    ShortcutListView_IndexSelected(index);
                }
            }
        }
    }
}
