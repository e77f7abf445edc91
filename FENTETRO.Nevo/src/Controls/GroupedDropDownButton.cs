/*
 * Extends a drop-down so its single flat list holds group caption rows, each followed by that
 * group's indented items. SetList keeps a copy of the grouped input for IsItemExists and rebuilds
 * the flat list. SelectedGroupAndItemIndex and SetSelectedIndex translate between a flat selected
 * index and a (group, item) pair carried in a Point's X and Y. Captions are found by type, so each
 * GroupCaption in the flat list starts a new group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
    public class GroupedDropDownButton : DropDownButton
    {
        protected ThemeManager _themes;

        const int ListItemsLeftMargin = 5;

        /// <summary>
        /// Grouped input as last passed to SetList; IsItemExists checks against this rather than
        /// the flat list.
        /// </summary>
        List<KeyValuePair<string, List<Drawable>>> _items;

        public GroupedDropDownButton(ThemeManager themes) : base(themes.AppTheme)
        {
            if (themes == null)
            {
                throw new ArgumentNullException("themes");
            }

            _themes = themes;
        }

        /// <summary>
        /// Heading row for a group, sized like the button, with its text truncated and vertically
        /// centred.
        /// </summary>
        public class GroupCaption : Panel
        {
           
            Text _label;
            public GroupCaption(GLFont font, string s, int width, int height) : base(width, height)
            {
                _label = new Text(font, s, width);
                _label.Truncate = true;
                Add(0, CenterY - _label.CenterY, _label);
            }
            public string Label
            {
                get { return _label.Value; }
            }
            
        }

        /// <summary>
        /// Defaults to flat index 1, the first row after the first caption, whenever the current
        /// selection is at or before it, including no selection (-1).
        /// </summary>
        protected override int DefaultSelectedIndex
        {
            get
            {
               if(_list.SelectedIndex <= 1)
                   return 1;

               return _list.SelectedIndex;
            }
        }

        public System.Drawing.Point SelectedGroupAndItemIndex
        {
            get
            {
                // Walks back from the selection to the top, counting captions: the nearest caption
                // fixes the item offset, and the total count gives the zero-based group. E.g. with
                // rows [G0, a, b, G1, c] and selection 4, G1 at row 3 gives Y = 4-3-1 = 0, and two
                // captions give X = 1. No selection returns (-1, -1).
                Point selectedGroupAndItem = new Point(-1, -1);

                if (SelectedIndex == -1)
                {
                    return selectedGroupAndItem;
                }

                int gi = -1;

                for (int ii = SelectedIndex; ii > -1; ii--)
                {
                    if (_list[ii] is GroupCaption)
                    {
                        selectedGroupAndItem.X = ++gi;

                        if (selectedGroupAndItem.Y == -1)
                        {
                            selectedGroupAndItem.Y = (SelectedIndex - ii - 1);
                        }
                    }
                }

                return selectedGroupAndItem;
            }
        }

        private GroupCaption GetGroup(int groupIndex)
        {
            // Counts only captions, so groupIndex is a group number, not a flat row; an index past
            // the number of groups makes ElementAt throw.
            Drawable result = _list.Where(f => f is GroupCaption).ElementAt(groupIndex);

            if (result == null)
            {
                throw new InvalidOperationException(string.Format("Group with specified index '{0}' doesn't exist", groupIndex));
            }

            if (!(result is GroupCaption))
            {
                throw new InvalidOperationException(string.Format("There is no group with specified group index '{0}'", groupIndex));
            }

            return result as GroupCaption;
        }

        private Drawable GetItem(int groupIndex, int itemIndex)
        {
            List<Drawable> allItems = _list.ToList();
            int groupDrawableIndex = allItems.IndexOf(GetGroup(groupIndex));
            // Items follow their caption directly, so item n of a group is at caption row + n + 1;
            // e.g. with group 1's caption at row 3, item 0 is row 4.
            int itemDrawableIndex = groupDrawableIndex + itemIndex + 1;

            bool isNextItemOutOfArea = itemDrawableIndex < 0 ||
                                      itemDrawableIndex >= allItems.Count ||
                                      allItems[itemDrawableIndex] is GroupCaption;

            bool isGroupOutOfArea = groupDrawableIndex < 0 ||
                                     groupDrawableIndex >= allItems.Count ||
                                     !(allItems[groupDrawableIndex] is GroupCaption);

            if (isNextItemOutOfArea && isGroupOutOfArea)
            {
                throw new InvalidOperationException(string.Format("Specified item index '{0}' is out of bound", itemIndex));
            }


            // Landing past the end or on the next caption means the group has fewer items. Item 0
            // then resolves to the caption itself, so an empty group can still be selected; any
            // other index throws.
            if (!isGroupOutOfArea && isNextItemOutOfArea)
            {
                if (itemIndex == 0)
                {
                    return allItems[groupDrawableIndex];
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Specified item index '{0}' is out of bound", itemIndex));
                }
            }
           
            Drawable result = allItems[itemDrawableIndex];

            return result;            
        }

        /// <summary>
        /// Horizontal indent applied to items so they sit to the right of their caption.
        /// </summary>
        public virtual int ItemsOffset
        {
            get 
			{
				return 15;
			}
        }

        /// <summary>
        /// Sets every item's XOffset before handing the list to the base control; an empty list
        /// adds nothing.
        /// </summary>
        protected void AddList(List<Drawable> list, int xOffset)
        {
            if (list.Count() > 0)
            {
                foreach (Drawable drawableItem in list)
                {
                    drawableItem.XOffset = xOffset;
                }

                base.AddList(list);
            }
        }

        public virtual void AddList(List<KeyValuePair<string, List<Drawable>>> list)
        {
            foreach(KeyValuePair<string, List<Drawable>> item in list)
            {
                // Each group adds its caption first, then its items indented by ItemsOffset; a
                // null or empty item list leaves just the caption.
                base.AddList(new List<Drawable>() 
                { 
                    new GroupCaption(_themes.AppTheme.GetFontFor(this), item.Key, Width, Height)
                });

                if (item.Value != null && item.Value.Count() > 0)
                {
                    AddList(item.Value, ItemsOffset);
                }
            }
        }

        /// <summary>
        /// Answers from the stored grouped input, not the flat rows: false for negative indexes, no
        /// stored groups, a group beyond the stored count, or a group whose item list is null or
        /// too short.
        /// </summary>
        public bool IsItemExists(int groupIndex, int itemIndex)
        {
            if (groupIndex < 0 || itemIndex < 0)
            {
                return false;
            }

            if (_items == null || _items.Count == 0)
            {
                return false;
            }

            if (_items.Count > groupIndex)
            {
                List<Drawable> groupItems = _items.ElementAt(groupIndex).Value;
                return groupItems != null && groupItems.Count() > itemIndex;
            }

            return false;
        }

        public void SetList(List<KeyValuePair<string, List<Drawable>>> list)
        {
            // The stored copy is reset first, so if copying throws, the exception is only logged
            // and IsItemExists sees no groups.
            _items = new List<KeyValuePair<string, List<Drawable>>>();

            try
            {
                if (list != null && list.Count > 0)
                {
                    _items = list.Select(f => new KeyValuePair<string, List<Drawable>>(f.Key, f.Value)).ToList();
                }
            }
            catch (Exception e)
            {
               Debug.WriteLine(e.ToString());
            }

            // The flat list is cleared before rebuilding so previous captions and items do not
            // remain.
            _list.Clear();
            AddList(list);
        }

        /// <summary>
        /// Inverse of SelectedGroupAndItemIndex: X is the group and Y the item within it, resolved
        /// to a flat row through GetItem, which throws for items out of range.
        /// </summary>
        public void SetSelectedIndex(Point selectedIndex)
        {
            Drawable item = GetItem(selectedIndex.X, selectedIndex.Y);
            SelectedIndex = _list.ToList().IndexOf(item);
        }
    }
}
