using System;
using System.Drawing;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Enums;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    /// Mini-remote preview that shows a device's pages and, while a key is dragged on an editable
    /// device, a context menu offering Edit and Customize.
    /// </summary>
    public class MiniRemote : MiniRemoteTemplate
    {
        /// <summary>
        /// Gap between mini-remote and context sensitive menu when visible.
        /// </summary>
        private const int RemoteToMenuDistance = 20;

        #region Fields (4)
        
        /// <summary>
        /// mini-remote context-sensitive menu
        /// </summary>
        protected ContextMenu _contextMenu;

        /// <summary>
        /// color of selected mini-remote page indicator
        /// </summary>
        protected Color _selectedColor;

        /// <summary>
        /// Shape types, used to convert Remote Shape ID to theme index
        /// </summary>
        protected string[] shapes = Enum.GetNames(typeof(RemoteShapeType));

        /// <summary>
        /// color of unselectedmini-remote page indicator
        /// </summary>
        protected Color _unselectedColor = Color.White;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// The base receives the device drawer font; the context menu is built here and sits above
        /// the remote, offset by its own height plus RemoteToMenuDistance.
        /// </summary>
        public MiniRemote(ThemeManager themes) : base(themes, themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer))
        {
            _selectedColor = _themes.AppTheme.GetSelectionColor(NevoTheme.Elements.DeviceDrawer);

            _contextMenu = new MiniRemoteMenu(_themes.AppTheme);
            //extend menu inside mini-remote for remotes that extend past screen edge
            _contextMenu.ContextMenuPosition = Direction.North;
            // The menu is created once, so this handler is attached only once per instance.
            _contextMenu.OnContextMenuEvent += new ContextMenuDelegate(OnContextMenuEvent);

            //place above mini-remote with a gap, the remote's frame will overlay this
            Add(0, Y - _contextMenu.Height - RemoteToMenuDistance, _contextMenu);
            // Set after Add so the menu's event handling is turned on once it is placed in the
            // control tree.
            _contextMenu.CanHandleEvents = true;
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// The selected device
        /// </summary>
        public new Device Device
        {
            get { return _device; }
            set
            {
                try
                {
                    // A null value hides the control but keeps the previous device and its
                    // PageChanged subscription.
                    if (value == null)
                    {
                        Visible = false; 
                    }
                    else
                    {
                        if (_device != null)
                        {
                            // Unsubscribe before replacing the device so the old device no longer
                            // raises page changes here.
                            _device.PageChanged -= new Device.PageDelegate(_device_PageChanged);
                        }
                        _device = value;
                        // Reset to white before the theme is applied, so a failure later in this
                        // block leaves the default color.
                        _unselectedColor = System.Drawing.Color.White;
                        if (_device != null)
                        { 
                            int shapeIndex = 0; 
                            // Matches the shape ID against the RemoteShapeType names; when nothing
                            // matches, index 0 is used.
                            for (int i = 0; i < shapes.Length; ++i)
                            {
                                if (shapes[i] == _device.RemoteShapeID)
                                {
                                    shapeIndex = i; break; 
                                }
                            }
                            string defaultModel = string.Empty;
                            SetTheme(_themes.GetRemoteTheme(_device.RemoteThemeID), _themes.GetButtonTheme(_device.ButtonThemeID), defaultModel, (RemoteShapeType)shapeIndex);
                            // Subscribe before selecting the page, so later page changes on this
                            // device reach the handler.
                            _device.PageChanged += new Device.PageDelegate(_device_PageChanged);
                            if (_device.Pages != null)
                            {
                                // SelectPage also writes the device's DefaultPage, so assigning a
                                // device updates it from LastPage.
                                SelectPage(_device.LastPage);
                            }
                            // Recomputed from the same remote and button themes that were just
                            // applied.
                            _unselectedColor = Controls.MiniRemoteTemplate.GetMoreColor(_themes.GetRemoteTheme(_device.RemoteThemeID), _themes.GetButtonTheme(_device.ButtonThemeID));            
                        }
                        Visible = true;
                    }
                }
                catch(Exception e)
                {
                    // Any failure while applying the theme is only logged; visibility may already
                    // have changed.
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        #endregion Properties

        #region Delegates and Events (2)

        // Events (2) 

        public event NevoSmartDelegates.RemoteKeyEditDelegate EditKeys;

        public event NevoSmartDelegates.DeviceActionDelegate RemoteEdit;

        #endregion Delegates and Events

        #region Methods (7)
        
        /// <summary>
        /// Context-sensitive menu event handler.
        /// </summary>
        /// <param name="eventType"></param>
        private void OnContextMenuEvent(ContextEvent eventType)
        {
            //roll back dragged key
            RollbackUnnecessaryListReorder();
            // Flags that the drag ended through a menu choice; the dragged key has already been
            // rolled back.
            _isFiredContextMenuEvent = true;
            switch (eventType)
            {
                case ContextEvent.Edit:
                    if (EditKeys != null)
                    { EditKeys(this, _draggedIndex); }
                    break;
                case ContextEvent.Customize:
                    if (RemoteEdit != null)
                    { RemoteEdit(Device); }
                    break;
            }
        }
        
        /// <summary>
        /// Catch page changes from external sources and keep UI in sync.
        /// </summary>
        /// <param name="change"></param>
        /// <param name="page"></param>
        private void _device_PageChanged(Configuration.ChangeType change, Page page)
        {
            if (change == Configuration.ChangeType.Selection)
            {
                if (_selectedPage != null)
                {
                    _selectedPage.IsPressed = false;
                }
                
                // The loop does not break, so if several list items share the same page tag, the
                // last one stays selected and each match fires an event.
                for (int i = 0; i < _pages.Count; ++i)
                {
                    if (_pages[i].Tag == page)
                    {
                        _selectedPage = _pages[i] as Toggle;
                        if (_selectedPage != null)
                        {
                            FireIndexSelected(((Page)_selectedPage.Tag).Order);
                        }
                    }
                }

                if (_selectedPage != null)
                {
                    _selectedPage.IsPressed = true;
                }
            }
        }

        /// <summary>
        /// Show pop-up context menu when reordering keys on touch remotes.
        /// </summary>
        /// <param name="i">Starting postion of dragged item.</param>
        protected override void PageList_Dragged(int i)
        {
            // The menu opens only for an editable device and never while shortcut recording is in
            // progress.
            if(_device != null && _device.IsEditable && !MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                _contextMenu.Visible = true; 
            }
            base.PageList_Dragged(i);
        }

        /// <summary>
        /// Hide context sensitive menu once key has been dropped.
        /// </summary>
        /// <param name="i">Resulting postion of key.</param>
        protected override void PageList_Dropped(int i)
        {
            // Ending the menu's touch through HandleUp lets it act on a drop that ended over one
            // of its items.
            if (_contextMenu.Visible)
            {
                _contextMenu.HandleUp(0, 0);
            }
            base.PageList_Dropped(i);
        }

        /// <summary>
        /// Get selected mini-remote page index.
        /// </summary>
        /// <returns>The selected page index.</returns>
        public int GetSelectedPage()
        {
            return _pages.SelectedIndex;
        }

        public override void HandleMove(int x, int y)
        { 
            // Moves are passed on to the menu after the base has handled the drag, so the menu can
            // track the finger.
            base.HandleMove(x, y);

            if (_contextMenu.Visible)
            {               
                _contextMenu.HandleMove(x, y);
            }
        }

        /// <summary>
        /// Select a page by its index.
        /// </summary>
        /// <param name="index">Page number.</param>
        public void SelectPage(int index)
        {
            if (_selectedPage != null)
            {
                _selectedPage.IsPressed = false;
            }

            // An index outside the page range leaves no page pressed and DefaultPage unchanged.
            if (index >= 0 && index < _pages.Count)
            {
                _selectedPage = _pages[index] as Toggle;
                _device.DefaultPage = (_selectedPage.Tag as Page);
                if (_selectedPage != null)
                {
                    _selectedPage.IsPressed = true;
                }
            }
        }
        #endregion Methods        
    }
}
