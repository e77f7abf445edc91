/*
 * An abstract panel that shows a room's shortcuts as MacroItems in a list panel, which the
 * subclass's Init must create. It rebuilds that list whenever the room reports a shortcut change.
 * It keeps at most one item selected and forwards the selected index. While a shortcut is being
 * recorded, it steers the selection back to the shortcut being recorded. Dragging a shortcut that
 * has commands shows an edit/delete context menu over it. Dropping saves the new order. Menu
 * choices run on a background task, which rolls back the last sort before raising ShortcutEdit or
 * DeleteShortcut.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Nevo.Utils;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    /// Response view for Landing page ShortcutListView
    /// ShortcutListView (i.e. Macro List) based view for Landing
    /// </summary>
    public abstract class ShortcutListViewBase : Panel, IShortcutListView
    {
        /// <summary>
        /// Used both as the gap kept from the right edge and as the number of pixels the context
        /// menu overlaps the dragged item.
        /// </summary>
        protected const int ContextMenuShiftDistance = 20;
        protected const int ShortcutListLeftOffset = 75;
        protected const int ShortcutListTopOffset = 34;
        #region Members

        protected Configuration _config;
        protected ItemEditMenu _contextMenu;
        protected MacroItem _currentItem;

        /// <summary>
        /// Font to be used to construct ShortCut Names.
        /// </summary>
        protected GLFont _font;

        /// <summary>
        /// Current Room.
        /// </summary>
        protected Room _room;

        /// <summary>
        /// Per-instance copies of the offsets, so a subclass's Init can change them before the list
        /// is placed.
        /// </summary>
        protected int _ShortcutListLeftOffset = ShortcutListLeftOffset;
        protected int _ShortcutListTopOffset = ShortcutListTopOffset;

        protected ListPanel _shortcutList;

        /// <summary>
        /// Theme of the current Nevo Interface.
        /// </summary>
        protected NevoTheme _theme;
        #endregion

        #region Events

        protected abstract void Init();

        /// <summary>
        /// Event fired when starts the deletion of a shortcut.
        /// </summary>
        public event EventHandler<ShortcutArgs> DeleteShortcut;

        /// <summary>
        /// Event fired when any shortcut is selected by the user.
        /// </summary>
        public event IntDelegate IndexSelected;
        #endregion

        #region Initialization

        public ShortcutListViewBase(Configuration config, int width, int height, NevoTheme theme)
            : base(width, height)
        {
            _config = config;
            _theme = theme;

            // Font to draw the Shortcut names
            _font = theme.GetFontFor(NevoTheme.Elements.DeviceItem);

            // Init must assign _shortcutList. The next lines subscribe to its events and would
            // throw on null, and the offsets read when the list is added also come after Init.
            Init();

            // event wire up 
            _shortcutList.IndexDragged += ShortcutListView_IndexDragged;
            _shortcutList.IndexDropped += ShortcutListView_IndexDropped;
            _shortcutList.IndexSelected += ShortcutListView_IndexSelected;

            _contextMenu = new ItemEditMenu(_theme);
            _contextMenu.ContextMenuPosition = Direction.Bottom;
            _contextMenu.ContextMenuOrientation = Orientation.Horizontal;

            _contextMenu.OnContextMenuEvent += OnContextMenuEvent;

            // Only the list is added as a child. The context menu is drawn and fed pointer moves
            // by hand in Draw and HandleMove.
            Add(_ShortcutListLeftOffset, _ShortcutListTopOffset, _shortcutList);
        }
        #endregion

        #region Properties

        public ItemEditMenu MacroEditMenu
        {
            get
            {
                return _contextMenu;
            }
            set
            {
                _contextMenu = value;
            }
        }

        /// <summary>
        /// Current selected and visible Room
        /// </summary>
        public Room Room
        {
            get { return _room; }
            set
            {
                if (_room != null)
                    _room.ShortcutChanged -= onRoomChanged;
                _room = value;
                if (_room != null)
                {
                    // The handler is removed from the previous room before it is added to the
                    // current one, so only one subscription exists.
                    _room.ShortcutChanged += onRoomChanged;
                    // Setting the room rebuilds the list at once. Setting null leaves the current
                    // items in place.
                    SetShortcuts(_room.Shortcuts);
                }
            }
        }

        public int SelectedIndex
        {
            get { return _shortcutList.SelectedIndex; }
        }

        public Shortcut SelectedShortcut
        {
            get
            {
                Shortcut s = null;
                // Out-of-range indexes, including -1, give null, and so does a Tag that is not a
                // Shortcut.
                if (_shortcutList.SelectedIndex >= 0 && _shortcutList.SelectedIndex < _shortcutList.Count)
                    s = _shortcutList[_shortcutList.SelectedIndex].Tag as Shortcut;
                return s;
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                // On hiding, a selected shortcut with no commands is deselected when no recording
                // is in progress. If the shortcut wizard is in edit mode, it is cancelled first.
                if (!value && _currentItem != null)
                {
                    Shortcut selectedShortcut = _currentItem.Tag as Shortcut;
                    if (selectedShortcut != null && !selectedShortcut.HasCommands && !MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        if (NevoSmart.Instance.SetupShortcutControl != null && NevoSmart.Instance.SetupShortcutControl.Mode == Enums.WizardViewMode.Edit)
                            NevoSmart.Instance.SetupShortcutControl.CancelWizard();
                        _currentItem.Selected = false;
                    }
                }
                else if (value)
                {
                    // On showing, each item refreshes its own state. Every child of the list must
                    // be a MacroItem, or the cast throws.
                    foreach (MacroItem item in _shortcutList)
                    {
                        item.UpdateState();
                    }
                }

            }
        }
        #endregion

        #region Notification Handlers

        private void onRoomChanged(Configuration.ChangeType change, Shortcut shortcut)
        {
            // Every change type rebuilds the whole list from the room, which replaces all
            // MacroItem instances.
            SetShortcuts(_room.Shortcuts);
            // The shortcut wizard's last step tells of a finished shortcut (as Modify) once it is in the
            // room; its finish's own save runs before that step.
            if (change == Configuration.ChangeType.Modify)
                NevoSmart.Instance.SaveConfigurationInBackground();

            try
            {
                // After a reorder, the first shortcut without commands is selected, or the
                // selection is cleared. Example: [A with commands, B empty] selects index 1.
                if (change == Configuration.ChangeType.Reorder)
                {
                    var selectedShortcut = _room.Shortcuts.FirstOrDefault(t => !t.HasCommands);
                    if (selectedShortcut != null)
                    {
                        ShortcutListView_IndexSelected(_room.Shortcuts.IndexOf(selectedShortcut));
                    }
                    else
                    {
                        ShortcutListView_IndexSelected(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region Helpers

        protected virtual void AddContentSides(NevoTheme theme)
        {
        }

        /// <summary>
        /// Clears Selected on every item and records the last item whose Tag equals the shortcut as
        /// _currentItem. It returns that item's index, or -1. When nothing matches, the earlier
        /// _currentItem is kept and marked selected again.
        /// </summary>
        public int FindShortcutIndex(Shortcut shortcut)
        {
            int i = -1;
            for (int index = 0; index < _shortcutList.Count; index++)
            {
                var mi = _shortcutList[index] as MacroItem;

                mi.Selected = false;
                if (mi != null && mi.Tag != null && mi.Tag.Equals(shortcut))
                {
                    _currentItem = mi;
                    i = index;
                }
            }

            if (_currentItem != null)
                _currentItem.Selected = true;

            return i;
        }

        protected Shortcut GetSelectedShortcut(int i)
        {
            Shortcut s = null;

            if (i >= 0 && i < _shortcutList.Count)
                s = (_shortcutList[i] as MacroItem).Tag as Shortcut;

            return s;
        }
        #endregion

        #region Operations
        protected void OnContextMenuEvent(ContextEvent eventType)
        {
            // The menu event is handled on a task started through Task.Factory.StartNew, not on
            // the calling thread. Exceptions are caught and logged inside the handler.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                ThreadHandleContextMenuEvent(eventType);
            });
        }
        protected void RollBackLastMacroSort()
        {
            // The items are passed to Utils.Config as IOrderable entries, and its result is turned
            // back into shortcuts. SetShortcuts then re-sorts them by Order and rebuilds every
            // item.
            var list = Utils.Config.RollBackLastShortcutsSort(_shortcutList.Cast<MacroItem>().ToList().Cast<IOrderable<Shortcut>>().ToList());
            SetShortcuts(list.Select(f => f.OrderableConfigEntity).ToList());
        }
        protected virtual void ShortcutListView_IndexDragged(int i)
        {
            // The menu appears only for a valid index while no recording is in progress. Shortcuts
            // with no commands return early and get no menu.
            if (i >= 0 && i < _shortcutList.Count && !MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                Shortcut selectedShortcut = _shortcutList[i].Tag as Shortcut;
                if (selectedShortcut != null && !selectedShortcut.HasCommands)
                {
                    return;
                }

                // Half the width difference, used to centre the menu over the item. Example: a
                // 200-wide menu over a 120-wide item gives 40, so an item at X 100 in a list at X
                // 75 puts the menu at 135.
                int offset = (_contextMenu.Width / 2) - (_shortcutList[i].Width / 2);

                if (_shortcutList[i].X < offset)
                {
                    // An item too close to the list's left edge pins the menu to the view's left
                    // edge.
                    _contextMenu.X = 0;
                }
                else if (_shortcutList.X + _shortcutList[i].X + _shortcutList.ItemSize.Width-offset > Width)
                {
                    // An item near the right edge places the menu ContextMenuShiftDistance pixels
                    // in from the view's right edge.
                    _contextMenu.X = (this.Width - _contextMenu.Width) - ContextMenuShiftDistance;
                }
                else
                {
                    _contextMenu.X = _shortcutList.X + _shortcutList[i].X - offset;
                }

                // The result is then clamped so the menu stays within the list's horizontal
                // bounds.
                if (_contextMenu.X < _shortcutList.X)
                {
                    _contextMenu.X = _shortcutList.X;
                }
                else if (_contextMenu.X + _contextMenu.Width > _shortcutList.X + _shortcutList.Width) 
                {
                    _contextMenu.X = _shortcutList.X + _shortcutList.Width - _contextMenu.Width;
                }

                // The menu sits above the item, with its bottom overlapping the item's top by
                // ContextMenuShiftDistance pixels.
                _contextMenu.Y = _shortcutList.Y + _shortcutList[i].Y - _contextMenu.Height + ContextMenuShiftDistance;

                _contextMenu.Visible = true;
            }
        }

        /// <summary>
        /// Hide Context menu on selection and save Macro order
        /// </summary>
        /// <param name="i">Index Dropped</param>
        protected void ShortcutListView_IndexDropped(int i)
        {
            // Ignore SCROLL DROP if Recording
            if (!MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                // Each drop saves the current order, even when the item did not move.
                SortShortcuts();
                if (_contextMenu.Visible)
                    _contextMenu.HandleUp(_shortcutList.X, _shortcutList.Y);
            }
        }

        protected void ShortcutListView_IndexSelected(int i)
        {
            // Ignore SCROLL SELECT if Recording
            if (!MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                // Ensure wizard is cancelled
                if (NevoSmart.Instance.SetupShortcutControl != null && NevoSmart.Instance.SetupShortcutControl.Mode == Enums.WizardViewMode.Edit)
                    NevoSmart.Instance.SetupShortcutControl.CancelWizard();

                // If this is a valid selection and not a drag abort
                if (_currentItem != null)
                    _currentItem.Selected = false;

                // Reset all selections
                foreach (MacroItem item in _shortcutList)
                {
                    item.Selected = false;
                }

                _currentItem = null;

                // The index is set before the range check, so -1 or an out-of-range value still
                // reaches the list.
                _shortcutList.SelectedIndex = i;

                if (i >= 0 && i < _shortcutList.Count)
                {
                    _currentItem = _shortcutList[i] as MacroItem;
                    _currentItem.Selected = true;
                }

                // Listeners receive the raw index, including -1 when the selection is cleared.
                if (IndexSelected != null)
                    IndexSelected(i);

            }
            else
                _shortcutList.SelectedIndex = FindShortcutIndex(NevoSmart.Instance.SetupShortcutControl.CurrentShortcut);
        }

        /// <summary>
        /// Sort Macro order
        /// </summary>
        protected void SortShortcuts()
        {
            // The configuration is saved only when the sort succeeds; on failure the change is
            // logged and nothing is saved.
            if (!Utils.Config.SortShortcuts(_shortcutList.Cast<IOrderable<Shortcut>>().ToList()))
            {
                Debug.WriteLine("Sorting Shortcuts failed!!!");
                return;
            }
            NevoSmart.Instance.SaveConfigurationInBackground();
        }
        
        /// <summary>
        /// Handle the Edit/Delete request
        /// </summary>
        /// <param name="eventType"></param>
        protected void ThreadHandleContextMenuEvent(ContextEvent eventType)
        {
            try
            {
                // The shortcut is captured before the rollback, because RollBackLastMacroSort
                // rebuilds the list and may change what sits at this index.
                Shortcut s = GetSelectedShortcut(_shortcutList.SelectedIndex);
                this.RollBackLastMacroSort();
                switch (eventType)
                {
                    case ContextEvent.Edit:
                        // s is set to null when no handler is attached, so no item is re-selected
                        // afterwards.
                        if (ShortcutEdit != null && s != null)
                        {
                            NevoSmart.Instance.SetupShortcutControl.CurrentShortcut = s;
                            ShortcutEdit(s);
                        }
                        else
                            s = null;
                        break;
                    case ContextEvent.Delete:
                        if (s != null && DeleteShortcut != null)
                        {
                            // The view only raises the request here; the shortcut is not removed
                            // by this code.
                            DeleteShortcut(this,new ShortcutArgs(s));
                        }
                        else
                            s = null;
                        break;
                }

                // Marks the handled shortcut as selected again in the rebuilt list.
                if (s != null)
                    FindShortcutIndex(s);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region Draw

        public override bool Draw(int deltaMs)
        {
            bool re = base.Draw(deltaMs);

            // The menu is drawn after the base content so that it appears on top. Its draw result
            // is not part of the returned value.
            if (_contextMenu.Visible)
                base.Draw(deltaMs, _contextMenu);

            return re;
        }
        #endregion

        #region User Inputs

        /// <summary>
        /// Handle user mouse events
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);

            if (_contextMenu.Visible)
                _contextMenu.HandleMove(x, y);
        }
        #endregion

        #region Handle External Commands

        /// <summary>
        /// Restore List Selection State.
        /// </summary>
        public void ResetSelection()
        {
            try
            {
                if (_currentItem != null)
                {
                    _currentItem.Selected = false;
                    _currentItem = null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            // The list index is cleared even when deselecting the item threw an exception.
            _shortcutList.SelectedIndex = -1;
        }

        /// <summary>
        /// Selects the Macro that matches target.
        /// </summary>
        /// <param name="target"></param>
        public virtual void SelectShortcut(Shortcut target)
        {
            _shortcutList.SelectItemByTag(target);
        }

        /// <summary>
        /// Selects the Macro at the specified index
        /// </summary>
        /// <param name="index">Index in ShortcutList</param>
        public virtual void SelectShortcut(int index)
        {
            _shortcutList.SelectItemByIndex(index);
        }

        /// <summary>
        /// Selects the Macro at the specified index if it is currently not enabled
        /// Used for DND to drop if Macro is currently Ghosted
        /// </summary>
        /// <param name="index">Index in ShortcutList</param>
        public virtual void SelectGhostedShortcut(int index)
        {
            if (index >= 0 && index < _shortcutList.Count)
            {
                var mi = _shortcutList[index] as MacroItem;
                // Only disabled (ghosted) items are selected; enabled items and non-MacroItem
                // children are ignored.
                if (mi != null && !mi.Enabled)
                {
                    _shortcutList.SelectItemByIndex(index);
                }
            }
        }

        /// <summary>
        /// Sets the ShortcutList to newly provided shortcuts
        /// </summary>
        /// <param name="shortcuts">Shortcuts to display</param>
        public void SetShortcuts(List<Shortcut> shortcuts)
        {
            _shortcutList.Clear();

            if (shortcuts != null)
            {
                // Items are added in ascending Order, not in the order of the list given. A null
                // list leaves the panel empty.
                foreach (var shortcut in shortcuts.OrderBy(f => f.Order))
                {
                    _shortcutList.Add(new MacroItem(_theme, shortcut));
                }
            }
        }

        /// <summary>
        /// Handle user requesting Setup to happen
        /// </summary>
        public event NevoSmartDelegates.ShortcutActionDelegate ShortcutEdit;
        #endregion
    }
}
