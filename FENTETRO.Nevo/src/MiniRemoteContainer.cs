/*
 * Hosts a MiniRemote in a ControlContainerBase with a left-opening context menu whose events
 * become KeyEdit or RemoteEdit callbacks, and gates touch input on the remote's Enabled state and
 * device. MiniRemoteListMenu defines a horizontal menu with Edit and Delete bubbles.
 */
using com.fentetro.nevo.render;
using System;
using System.Text;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Views;

namespace FENTETRO.Nevo
{
    public class MiniRemoteListMenu : ContextMenu
    {
        #region Construction
        public MiniRemoteListMenu(NevoTheme theme)
            : base(theme, Direction.Left, Orientation.Horizontal)
        {

        }
        #endregion Construction

        protected override void InitButtons(NevoTheme theme)
        {
            _buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editiconremote, NevoResourceManager.GetString("EditContextMenuLabel"), ContextEvent.Edit));

            _buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editicondelete, NevoResourceManager.GetString("DeleteContextMenuLabel"), ContextEvent.Delete));
        }
    }

    public class MiniRemoteContainer : ControlContainerBase
    {
        public EventHandler KeyEdit;
        public event NevoSmartDelegates.DeviceActionDelegate RemoteEdit;
        #region Construction

        public MiniRemoteContainer(NevoTheme theme, MiniRemote remote)
            : base(theme, remote)
        {
        }
        #endregion Construction

        public MiniRemote Remote
        {
            get
            {
                // Null whenever the hosted control is absent or is not a MiniRemote.
                if (_control != null && _control is MiniRemote)
                {
                    return _control as MiniRemote;
                }

                return null;
            }
        }

        #region Event handling

        private void OnContextMenuEvent(ContextEvent eventType)
        {
            // Edit passes the hosted control to KeyEdit; Customize raises RemoteEdit with the
            // remote's device only when a handler and a remote exist; other events, Delete
            // included, are ignored here.
            switch (eventType)
            {
                case ContextEvent.Edit:
                    KeyEdit(_control, EventArgs.Empty);
                    break;

                case ContextEvent.Customize:
                    {
                        if (RemoteEdit != null && Remote != null)
                        {
                            RemoteEdit(Remote.Device);

                        }
                    }
                    break;
            }
        }

        #endregion Event handling

        protected override void CreateContextMenu()
        {
            _contextMenu = new MiniRemoteMenu(_theme);
            _contextMenu.ContextMenuPosition = Direction.Left;
            _contextMenu.OnContextMenuEvent += new ContextMenuDelegate(OnContextMenuEvent);
        }

        /// <summary>
        /// Shifts the menu right by the drawer's width minus its slide distance, then clamps at 0:
        /// a 400-wide drawer with SlideDistance 300 moves it 100 pixels. Does nothing outside a
        /// DeviceDrawerView.
        /// </summary>
        public void FixContextMenuPosition()
        {
            if(Parent != null && Parent is DeviceDrawerView)
            {
                DeviceDrawerView parent = Parent as DeviceDrawerView;
                _contextMenu.X += parent.Width - parent.SlideDistance;
                if (_contextMenu.X < 0)
                {
                    _contextMenu.X = 0;
                }
            }
        }

        #region Overrides

        public override bool HandleDown(int x, int y)
        {
            // A disabled remote swallows the press without passing it on; an enabled one with a
            // device forwards the press and claims it; with no remote or no device, false is
            // returned so the press can go elsewhere.
            if (Remote != null)
            {
                if (!Remote.Enabled)
                {
                    return true;
                }
                else if (Remote.Enabled && Remote.Device != null)
                {
                    base.HandleDown(x, y);
                    return true;
                }
            }
            return false;
        }

        public override void HandleMove(int x, int y)
        {
            // Moves reach the base only for an enabled remote.
            if (Remote != null && Remote.Enabled)
            {
                base.HandleMove(x, y);
            }
        }
        #endregion Overrides
    }
}
