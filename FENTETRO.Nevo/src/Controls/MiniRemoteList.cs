/*
 * A vertical list whose items are expected to be MiniRemoteItem entries carrying a Device, with a
 * context menu that appears above an item when it is dragged. Menu Edit and Delete choices act on
 * SelectedIndex: Delete raises RemoteDelete with that device, while Edit goes through IndexEdit to
 * RemoteEdit. Draw and HandleMove pass on to the menu only while it is visible, and
 * EnableContextMenu switches off its display.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Menu;

namespace FENTETRO.Nevo.Controls
{
    public class MiniRemoteList : ListPanel
    {
        protected MiniRemoteListMenu _contextMenu;
        protected NevoTheme _theme;
        protected bool _enableContextMenu = true;

        public MiniRemoteList(int width, int height, NevoTheme theme)
            : base(width, height, Orientation.Vertical)
        {
            _theme = theme;
            _contextMenu = new MiniRemoteListMenu(_theme);
            _contextMenu.ContextMenuPosition = Direction.LeftAndRight;
            _contextMenu.OnContextMenuEvent += OnContextMenuEvent;

            IndexDragged += ListIndexDragged;
            IndexDropped += ListIndexDropped;
            IndexEdit += ListIndexEdit;
        }

        public bool EnableContextMenu
        {
            get
            {
                return _enableContextMenu;
            }
            set
            {
                _enableContextMenu = value;
            }
        }

        public Device SelectedDevice
        {
            get
            {
                // Null when the selected item is not a MiniRemoteItem.
                return GetDeviceFromItem(SelectedIndex);
            }
        }

        void OnContextMenuEvent(ContextEvent eventType)
        {
            switch (eventType)
            {
                case Menu.ContextEvent.Edit:
                    // Editing through the menu raises IndexEdit, whose own handler ListIndexEdit
                    // turns the index into a RemoteEdit with the device.
                    if (IndexEdit != null)
                        IndexEdit(SelectedIndex);
                    break;
                case Menu.ContextEvent.Delete:
                    Device device = GetDeviceFromItem(SelectedIndex);
                    if (device != null && RemoteDelete != null)
                        RemoteDelete(device);
                    break;
            }
        }

        protected virtual Device GetDeviceFromItem(int i)
        {
            MiniRemoteItem itemSender = this[i] as MiniRemoteItem;

            return (itemSender != null) ? itemSender.Device : null;
        }

        protected virtual void ListIndexDragged(int i)
        {
            if (_enableContextMenu)
            {
                // The menu sits above the item, overlapping it by 20 pixels, and is centered on
                // it; X is clamped at 0, e.g. an item at X 10 and width 100 with a 200-wide menu
                // gives -40, so 0.
                _contextMenu.Y = this[i].Y - _contextMenu.Height + 20;
                _contextMenu.X = this[i].X + this[i].Width / 2 - _contextMenu.Width / 2;

                if (_contextMenu.X < 0)
                    _contextMenu.X = 0;

                _contextMenu.Visible = true;
            }
        }

        protected virtual void ListIndexDropped(int i)
        {
            // Passes a release at (0,0) to the open menu when the drag ends.
            if (_enableContextMenu && _contextMenu.Visible)
                _contextMenu.HandleUp(0,0);
        }

        protected virtual void ListIndexEdit(int i)
        {
            Device device = GetDeviceFromItem(i);

            if (device != null && RemoteEdit != null)
                RemoteEdit(device);
        }

        public override bool Draw(int deltaMs)
        {
            bool updated = base.Draw(deltaMs);

            // The menu is drawn after the list so it covers the items; its own update result is
            // not added to the return value.
            if (_contextMenu.Visible)
                base.Draw(deltaMs, _contextMenu);

            return updated;
        }

        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);

            if (_contextMenu.Visible)
                _contextMenu.HandleMove(x, y);
        }

        public event IntDelegate IndexEdit;
        public event NevoSmartDelegates.DeviceActionDelegate RemoteEdit;
        public event NevoSmartDelegates.DeviceActionDelegate RemoteDelete;

    }
}
