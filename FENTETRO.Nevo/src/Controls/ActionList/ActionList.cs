/*
 * Builds a vertical list panel with one item of type T for each ListItemData entry, stacking them
 * top to bottom and sizing each one from its data or from the control's size. Each item is created
 * through a constructor that takes its ListItemData. An item's click event marks that item as the
 * only current one. A selected index coming from the panel is turned into a simulated click on the
 * matching item. UpdateListData swaps in new data and rebuilds every item through the same
 * InitList path that the constructor uses.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.ActionList
{
    /// <summary>
    /// Generic UI List control
    /// </summary>
    /// <typeparam name="T">Type of items in the List</typeparam>
    internal class ActionList<T> : ListPanel where T : ListItem
    {

        #region Members
        /// <summary>
        /// Source entries for the items; InitList writes the computed Width and Height back into
        /// these objects.
        /// </summary>
        protected List<ListItemData> _data;
        /// <summary>
        /// Items in the same order as _data, minus any entry whose creation threw;
        /// ActionList_IndexSelected indexes into this list.
        /// </summary>
        protected List<ListItem> _items;

        protected NevoTheme _theme;

        /// <summary>
        /// Number of rows the control height is divided into; zero or less means use one row per
        /// data entry.
        /// </summary>
        protected int _visibleCount;

        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="theme">Theme of current items</param>
        /// <param name="data">Metadata for all of the items</param>
        /// <param name="width">Width of control</param>
        /// <param name="height">Height of control</param>
        public ActionList(NevoTheme theme, List<ListItemData> data, int width, int height)
            : base(width, height, Orientation.Vertical)
        {
            _data = data;
            _theme = theme;
            _items = new List<ListItem>();

            AllowSorting = false;
            DrawScrollPosition = false;
            // A selection coming from the underlying panel is forwarded as a click on the item, so
            // it runs the item's action just as a pointer press would.
            IndexSelected += new IntDelegate(ActionList_IndexSelected);

            // Create Items
            InitList<T>();
        }

        public int VisibleCount
        {
            // The fallback to _data.Count is cached in _visibleCount, so it stays in place after
            // UpdateListData until set again. Example: Height 300 with 5 entries and no
            // VisibleCount set gives rows of 60.
            get { if (_visibleCount <= 0 && _data != null) _visibleCount = _data.Count; return _visibleCount; }
            set { _visibleCount = value; }
        }


        #region Actions

        private void ActionList_IndexSelected(int i)
        {
            // Negative indexes mean no selection and are ignored.
            if (i >= 0) _items[i].Click();
        }
        #endregion

        #region UI Operations (Show/Hide/Etc)

        protected virtual void InitList<C>() where C : ListItem
        {
            int i = 0;
            _items.Clear();
            // Both the item list and the panel's child controls are emptied, so the items are
            // rebuilt from scratch.
            Clear();

            if (_data != null)
            {
                foreach (var e in _data)
                {
                    try
                    {
                        // A zero or negative height in the data means an even share of the control
                        // height. That value is written back into the data entry.
                        e.Height = e.Height > 0 ? e.Height : Height / VisibleCount;
                        e.Width = e.Width > 0 ? e.Width : Width;
                        // ItemSize is reassigned for every entry, so the panel ends up with the
                        // size of the last item created.
                        ItemSize = new Size(e.Width, e.Height);
                        // The item type must have a public constructor taking ListItemData. If it
                        // does not, or if that constructor throws, the catch below logs the error
                        // and skips the entry.
                        var itm = (C)Activator.CreateInstance(typeof(C), e);

                        itm.onItemClick += onItemClick;

                        _items.Add(itm);
                        // The index only advances after a successful Add, so a skipped entry
                        // leaves no gap. Each item's y is its own height times its index, for
                        // example 0, 60, 120 for 60-pixel rows.
                        base.Add(0, itm.Height * i++, itm);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Handle item click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        protected void onItemClick(object sender, EventArgs arg)
        {
            // A sender that is not a ListItem arrives as null, and UpdateCurrentItem then clears
            // every item.
            UpdateCurrentItem(sender as ListItem);
        }




        #endregion

        #region Item Management

        protected void UpdateCurrentItem(ListItem sender)
        {
            // Sets IsCurrent to true on the sender alone and false on all others, which keeps at
            // most one item current. Each item's button pressed state updates as well.
            _items.ForEach(f => f.IsCurrent = f.Equals(sender));
        }

        #endregion

        #region Activity Handling

        public override bool HandleDown(int x, int y)
        {
            base.HandleDown(x, y);
            // Always reports the press as handled, whatever the base panel returned.
            return true;
        }
        /// <summary>
        /// Select an item form this list using a defined lambda (selector)
        /// </summary>
        /// <typeparam name="R">Type of item being looked for</typeparam>
        /// <param name="selector"></param>
        public void SelectItem<R>(Func<R, bool> selector) where R : ListItem
        {
            // Walks the panel's child controls and casts each one to R. The selector's result
            // becomes each item's IsCurrent, so several items can end up current.
            foreach (var v in _controls)
            {
                var c = (R)v;
                c.IsCurrent = selector(c);
            }
        }
        public void UpdateListData(List<ListItemData> data)
        {
            this.Clear();
            _data = data;

            // Rebuilds with the class's own item type T; overrides of InitList are used here as
            // well.
            InitList<T>();
        }
        #endregion
    }
}
