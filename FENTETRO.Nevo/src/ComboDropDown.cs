/*
 * Wraps a DropDownButton behind a themed button whose height comes from the combo artwork.
 * Clicking the button toggles the list, and choosing an item copies its label and icon onto the
 * button, then re-raises the index as IndexSelected. The list is placed at y = Height so it opens
 * directly below the button. Count and the indexer report the list's items rather than the button
 * and list added to the panel.
 */
using com.fentetro.nevo.render;
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo
{
    public class ComboDropDown : Panel
    {
        protected Button _button;
        protected DropDownButton _dropDownList;

        public ComboDropDown(NevoTheme theme, int width)
            : base(width, theme[NevoTheme.Setup.combo1left].Height)
        {
            Init(theme);
        }

		public event IntDelegate IndexSelected;

		#region Overrides

        public override int Count
        {
            get
            {
                return _dropDownList.Count;
            }
        }

        public DropDownButton DropDownButton
        {
            get
            {
                return _dropDownList;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _dropDownList.SelectedIndex;
            }
            set
            {
                // Setting the index updates the button directly and does not raise IndexSelected;
                // only a pick from the list does.
                _dropDownList.SelectedIndex = value;
                UpdateButton(value);
            }
        }

        public override Drawable this[int index]
        {
            get
            {
                // Returns null only for an empty list; a non-empty list receives the index
                // unchecked, unlike GetItem, which bounds-checks it.
                if(_dropDownList.Count > 0)
                {
                    return _dropDownList[index];
                }
                return null;
            }
        }

        protected virtual void ComboBoxButtonCLicked(Button sender)
        {
            // The button's pressed state is read back from the list after toggling, so it stays
            // pressed exactly while the list is open.
            ShowDropDown(!_dropDownList.IsDropDownVisible);
            _button.IsPressed = _dropDownList.IsDropDownVisible;
        }

        protected void FireIndexSelected(int i)
		{
			if (IndexSelected != null)
			{
				IndexSelected(i);
			}
		}

        protected virtual void Init(NevoTheme theme)
        {
            _button = theme.CreateComboboxButton(Width, 12, Alignment.Left);
            _button.Margin = 10;
            _button.Padding = 5;
            _button.HorizontalAlignment = Alignment.Left;
            _button.Clicked += new ButtonDelegate(ComboBoxButtonCLicked);

            _dropDownList = new DropDownButton(theme);
            _dropDownList.AllowSorting = false;
            _dropDownList.ListAligment = Alignment.Left;
            _dropDownList.Width = Width;
            _dropDownList.ShowSelection = false;
            _dropDownList.ShowProxy = false;
            // MenuClosed releases the button whenever the list's menu closes.
            _dropDownList.MenuClosed += MenuClosed;
            _dropDownList.IndexSelected += _list_IndexSelected;
            _dropDownList.DropDownOpening += _dropDownList_DropDownOpening;
            Add(0, 0, _dropDownList);
            Add(0, 0, _button);
            _dropDownList.X = 0;
            // Puts the list just under the button so its menu opens below it.
            _dropDownList.Y = Height;
        }

        protected virtual void MenuClosed(PopupResult result)
        {
            _button.IsPressed = false;
        }

        /// <summary>
        /// Button items give their label and a cloned icon; Text items give their text and clear
        /// the icon; any other item type leaves the button unchanged, and an out-of-range index
        /// blanks it.
        /// </summary>
        protected virtual void UpdateButton(int i)
        {
            Drawable d = GetItem(i);
            if (d != null)
            {
                if(d is Button)
                {
                    var b = d as Button;
                    _button.Label = b.Label;
                    if (b.Icon != null)
                    {
                        _button.Icon = b.Icon.Clone() as Drawable;
                    }
                    else
                    {
                        _button.Icon = null;
                    }
                }
                else if (d is Text)
                {
                    var text = d as Text;
                    _button.Label = text.Value;
                    _button.Icon = null;
                }
            }
            else
            {
                _button.Label = string.Empty;
                _button.Icon = null;
            }
        }

        protected virtual void _dropDownList_DropDownOpening()
        {
            
        }

        protected virtual void _list_IndexSelected(int i)
        {
            UpdateButton(i);
            FireIndexSelected(i);
        }

        public override void Clear()
        {
            // Only the list is emptied; the button keeps whatever label it last showed.
            _dropDownList.Clear();
        }

        public Drawable GetItem(int index)
        {
            if(index >= 0 && index < _dropDownList.Count)
            {
                return _dropDownList[index];
            }
            return null;
        }

		public void SetList(List<Drawable> list)
		{
            _dropDownList.Clear();
            _dropDownList.SetList(list);
		}

        public void ShowDropDown(bool show)
        {
            _dropDownList.ShowDropDown(show);
        }

        #endregion Overrides
    }
}
