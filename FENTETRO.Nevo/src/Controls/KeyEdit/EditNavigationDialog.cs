/*
 * Dialog for assigning a function to each of five navigation keys (left, right, up, down and
 * select). SetFunctionsList has to be called before the properties are used: it builds five
 * drop-downs from the same function list and lays them out as a cross, with select in the middle.
 * Each list item is a Text showing a function's name, with the function's id stored in its Tag.
 * The properties read and write the selection by that id.
 */
using System.Collections.Generic;
using System.Linq;

using com.fentetro.nevo.render;

using FENTETRO.Services.Data;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
    internal class EditNavigationDialog : DialogBox
    {
        private const int DialogHeight = 450;
        private const int DialogWidth = 600;

        #region controls

        private DropDownButton _left;
        private DropDownButton _right;
        private DropDownButton _top;
        private DropDownButton _bottom;
        private DropDownButton _center;

        #endregion

        #region construction and initialization

        public EditNavigationDialog(ThemeManager themes)
            : base(themes.AppTheme, NevoResourceManager.GetString("NavEditDlgTitle"), string.Empty, 
            themes.AppTheme.CreateOkButton(), themes.AppTheme.CreateCancelButton(), DialogWidth, DialogHeight)
        {
            _theme = themes.AppTheme;
            // OK and Cancel share a row 20 pixels above the bottom, with Cancel 17 pixels from the
            // left edge and OK 17 pixels from the right.
            _ok.Y = _cancel.Y = Height - 20 - _cancel.Height;
            _ok.X = Width - _ok.Width - 17;
            _cancel.X = 17;
            _title.X = (Width - _title.Width) / 2;
        }

        #endregion

        #region properties

        public int DownFunction
        {
            get { return GetSelectedFunctionId(_bottom); }
            set { SetSelectedFunction(_bottom, value); }
        }

        public int LeftFunction
        {
            get { return GetSelectedFunctionId(_left); }
            set { SetSelectedFunction(_left, value); }
        }

        public int RightFunction
        {
            get { return GetSelectedFunctionId(_right); }
            set { SetSelectedFunction(_right, value); }
        }

        public int SelectFunction
        {
            get { return GetSelectedFunctionId(_center); }
            set { SetSelectedFunction(_center, value); }
        }

        public int UpFunction
        {
            get { return GetSelectedFunctionId(_top); }
            set { SetSelectedFunction(_top, value); }
        }

        #endregion

        #region helper functions

        private List<Drawable> GetListItems(List<KeyFunctionItem> dataList)
        {
            List<Drawable> res = new List<Drawable>();
            foreach (KeyFunctionItem item in dataList)
            {
                // Uses only the first key and first value of each item's Functions: the value is
                // shown as the label, and the key is kept in Tag as the id; an item with no
                // functions throws at First().
                var txt = new Text(_theme.GetFontFor(NevoTheme.Elements.PopupText), item.Functions.Values.First());
                txt.Tag = item.Functions.Keys.First();
                res.Add(txt);
            }
            return res;
        }

        private int GetSelectedFunctionId(DropDownButton target)
        {
            // The Tag must hold a boxed int, as written by GetListItems, or the cast throws.
            return (int)((target[target.SelectedIndex] as Text).Tag);
        }

        /// <summary>
        /// Virtual, so a subclass can change how each of the five drop-downs is built.
        /// </summary>
        protected virtual DropDownButton CreateButton(List<KeyFunctionItem> items)
        {
            DropDownButton result = new DropDownButton(_theme);
            result.SetList(GetListItems(items));
            
            return result;
        }

        protected void SetSelectedFunction(DropDownButton target, int tag)
        {
            target.SelectItemByTag(tag);
            // An id that is not in the list falls back to the first item, so a drop-down always
            // has a selection as long as it has items.
            if (target.SelectedIndex < 0)
            {
                target.SelectedIndex = 0;
            }
        }

        #endregion

        #region public interface

        // Public:
        public void SetFunctionsList(List<KeyFunctionItem> items)
        {
            //Clean all previous content:
            Remove(_center);
            // The centre drop-down is placed first because the other four are positioned from its
            // X, Y and Bottom.
            _center = CreateButton(items);
            AddControl(_center, Alignment.CenterX, Alignment.CenterY, 0, 0, 0);

            Remove(_left);
            _left = CreateButton(items);
            // Left and right sit at the centre's height, 10 pixels in from each side.
            Add(10, _center.Y, _left);

            Remove(_right);
            _right = CreateButton(items);
            Add(Width - _right.Width - 10, _center.Y, _right);

            Remove(_top);
            _top = CreateButton(items);
            // Top and bottom share the centre's X and sit 50 pixels above and below it.
            Add(_center.X, _center.Y - 50 - _top.Height, _top);

            Remove(_bottom);
            _bottom = CreateButton(items);
            Add(_center.X, _center.Bottom + 50, _bottom);
        }

        #endregion
    }
}
