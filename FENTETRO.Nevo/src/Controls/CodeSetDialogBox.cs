/*
 * Dialog that lists option items under a text filter and, for plain string lists, adds an
 * alphabetic index column to the right of the list. InitOptionList (grouped device categories) and
 * SetAlphabeticList (flat strings) both build items and pass them to SetOptions. SetOptions
 * rebuilds _items, resets the input and validation, and recalculates how many rows fit. The index
 * menu stores each letter's first item position in its Tag. Pressing or selecting a letter uses
 * that position to scroll the list, while a large letter box echoes the pressed letter. The
 * CheckType setter picks the input rules, and the OK button follows the input's validity after
 * every key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.DataType;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    /// <summary>
    /// Class that defines the DialogBox in order to put alphabeticArray panel that performs 
    /// an indexed search on the data list
    /// </summary>
    public class CodeSetDialogBox : KeyEdit.SearchableDialogBox
    {
        /// <summary>
        /// Both the width of the index column and the amount taken off the options list and its
        /// items to make room for it.
        /// </summary>
        protected const int alphabeticMenuWidth = 30;
        /// <summary>
        /// The default number of option items to be showed
        /// </summary>
        protected const int DefaultOptionItems = 14;
        protected const int letterButtonMargin = 3;
        /// <summary>
        /// Each index row is letterButtonSize + letterButtonMargin = 17 pixels tall.
        /// </summary>
        protected const int letterButtonSize = 14;

        
        protected Button _AlphabetIndexBox;
        protected GLFont _fontIndexMenu;
        /// <summary>
        /// Rebuilt by InitOptionList, mapping each category name to its index letters.
        /// </summary>
        Dictionary<string, List<string>> subtypeMenuDictionary;

        public CodeSetDialogBox(NevoTheme theme, int width, int height) : base(theme, null)
        {
            // OK starts disabled until the input is validated against a CheckType.
            _ok.Enabled = false;
            _fontIndexMenu = theme.GetFontFor(NevoTheme.Elements.SetupInstruction);
            this.Width = width;
            this.Height = height;

            GLFont fnt = theme.GetFontFor(NevoTheme.Elements.AlphabetIndex);
            // The zero leading and trailing spacing is set on this clone, not on the theme font
            // fnt.
            GLFont fntScaled = fnt.Clone(fnt.Size);
            fntScaled.LeadingSpace = 0;
            fntScaled.TrailingSpace = 0;
            Text _text = new Text(fntScaled, "A");
            _text.Tint = NevoTheme.ItemSelectedBackgroundColor;
            _AlphabetIndexBox = new Button(new Image(theme[NevoTheme.ImageResource.alphabetbox]), null, null, _text);
            _AlphabetIndexBox.HorizontalAlignment = Alignment.Center;
            _AlphabetIndexBox.VerticalAlignment = Alignment.Center;
            _AlphabetIndexBox.Visible = false;
            // Hidden until a letter is pressed and centred over the options list.
            // SetAlphabeticList re-centres it after the list narrows.
            Add(_options.CenterX - _AlphabetIndexBox.CenterX, _options.CenterY - _AlphabetIndexBox.CenterY, _AlphabetIndexBox);
            
        }

        public InputTextCheckType CheckType
        {
            set
            {
                // Every value first clears the pattern and length limits, so rules from a previous
                // type don't carry over.
                _input.RegExp = "";
                _input.MaxLength = _input.MinLength = 0;
                switch (value)
                {
                    case InputTextCheckType.DigitEntered:
                        // Exactly four digits: "0427" passes, "427" or "04a7" fails.
                        _input.RegExp = @"^\d{4}$";
                        _input.MinLength = _input.MaxLength = 4;
                        _input.InputType = com.fentetro.nevo.render.App.InputType.Numeric;
                        break;
                    case InputTextCheckType.LeastThreChars:
                        _input.MinLength = 3;
                        _input.MaxLength = 30;
                        _input.RegExp = null;
                        _input.InputType = com.fentetro.nevo.render.App.InputType.Normal;
                        break;
                    // Unknown values fall through to None's rules: up to 30 characters, with the
                    // minimum left at 0 by the reset above.
                    default:
                    case InputTextCheckType.None:
                        _input.MaxLength = 30;
                        _input.RegExp = null;
                        _input.InputType = com.fentetro.nevo.render.App.InputType.Normal;
                        break;
                }
                // The rules just changed, so OK is re-evaluated immediately against the current
                // text.
                _ok.Enabled = _input.IsValueValid;
            }
        }

        /// <summary>
        /// Walks back recursively from index to the nearest item with a null Tag and a label longer
        /// than one character. For example, starting at 5 with such items at 0 and 3, it returns
        /// item 3. Returns null at index -1 or on a null entry. index must be below _items.Count.
        /// </summary>
        private Drawable GetCategoryTitleItem(int index)
        {
            if (index > -1)
            {
                Drawable nextItem = _items[index];
                if (null != nextItem)
                {
                    string lBl = GetItemLabel(nextItem);
                    if(null == nextItem.Tag &&lBl.Length>1)
                    {
                        return nextItem;
                    }
                    else
                    {
                        return GetCategoryTitleItem(index - 1);
                    }
                }
            }
            return null;
        }

        private void HandleAlphabeticMenuSelected(int i)
        {
            // Selecting a letter hides the letter box and scrolls to that letter's first item.
            _AlphabetIndexBox.Visible = false;
            _options.EnsureItemIsVisible(GetAlphabeticSearchedItemIndex(i));
        }

        /// <summary>
        /// Prepare alphabeticArray panel
        /// </summary>
        /// <param name="list"></param>
        private void PrepareAlphabeticMenu(List<string> list)
        {
            // A null or empty letter list leaves the layout untouched and adds no menu.
            if (list != null && list.Count > 0)
            {
                // Narrows the items and the list to free the column on the right. This runs on
                // every call with a non-empty list.
                _options.ItemSize = new Size(_options.ItemSize.Width - alphabeticMenuWidth, _options.ItemSize.Height);
                _options.Width = _options.Width - alphabeticMenuWidth;
                
                // Any previous menu is removed first, so only one index column is attached.
                if (_menu != null)
                {
                    Remove(_menu);
                    _menu = null;
                }
              
                _menu = CreateAlphabeticMenu(list);
                _menu.IndexPressed += HandleAlphabeticMenuIndexPressed;
                _menu.IndexSelected += HandleAlphabeticMenuSelected;                
                int y = _options.Y;
                // If the menu would reach past the list's bottom, it gets its full height and
                // moves up so both bottoms line up. Example: options Y 100, Bottom 500,
                // TotalHeight 450 gives 550 > 500, so y = 50.
                if (y + _menu.TotalHeight > _options.Bottom)
                {
                    _menu.Height = _menu.TotalHeight;
                    y = _options.Bottom - _menu.TotalHeight;
                }
                Add(_options.X + _options.Width, y, _menu);
            }
        }

        #region Methods to be extended in the future
        /// <summary>
        /// Method that creates the alphabetic index menu
        /// </summary>
        /// <param name="letterList"></param>
        /// <returns></returns>
        protected virtual ListPanel CreateAlphabeticMenu(List<string> letterList)
        {
            // The menu is as tall as the options list, and its scroll position indicator is off.
            AlphabetIndexList listPanel = new AlphabetIndexList(alphabeticMenuWidth, _options.Height);
            listPanel.DrawScrollPosition = false;
            listPanel.ItemSize = new Size(alphabeticMenuWidth, letterButtonSize + letterButtonMargin);
            // position carries over from letter to letter, so each search starts where the
            // previous letter matched. Letters must come in item order. Items "apple", "Banana",
            // "cherry" with letters A, B, C get tags 0, 1, 2. A letter that matches nothing reuses
            // the previous position (0 for the first letter).
            int position = 0;         
            foreach (string letter in letterList)
            {
                for (int i = position; i < _items.Count; i++)
                {
                    string itemLabel = GetItemLabel(_items[i]);
                    // The label is upper-cased before comparing, so lower-case items match the
                    // upper-case index letters.
                    if (itemLabel.ToUpper().StartsWith(letter))
                    {
                        position = i;
                        break;
                    }
                }
                // The Tag holds the item index that GetAlphabeticSearchedItemIndex reads back.
                Text text = new Text(_fontIndexMenu, letter) { Tag = position };
                listPanel.Add(text);
            }
            return listPanel;
        }

        protected virtual List<Drawable> GetAlphabeticList(Object lst, string tagValue, out List<string> abcList)
        {
            List<Drawable> normalList = new List<Drawable>();
            // Only a List<string> is accepted. Anything else gives an empty item list and a null
            // abcList.
            if (lst != null && lst is List<string>)
            {
                List<string> list = lst as List<string>;
                // Sorts the caller's list in place, so item order and letter order agree.
                list.Sort();
                abcList = new List<string>();
                bool specialCharHandled = false;
                foreach (string item in list)
                {
                    // Only the first non-letter initial in sorted order gets an index entry.
                    // Letters are upper-cased and added once each. For example, "1TV", "2Box",
                    // "alpha", "Beta" give "1", "A", "B". An empty string throws at item[0].
                    if (!Char.IsLetter(item[0]) && !specialCharHandled)
                    {
                        abcList.Add(item[0].ToString());
                        specialCharHandled = true;
                    }
                    else if (Char.IsLetter(item[0]))
                    {
                        if (!abcList.Contains(item[0].ToString().ToUpper()))
                        {
                            abcList.Add(item[0].ToString().ToUpper());
                        }
                    }
                    // The item Tag is tagValue when given, otherwise the item's own text.
                    Drawable drawable = CreateTextItem(item, string.IsNullOrEmpty(tagValue) ? item : tagValue, true);
                    normalList.Add(drawable);
                }
            }
            else
            {
                abcList = null;
            }
            return normalList;
        }

        protected virtual int GetAlphabeticSearchedItemIndex(int menuIndex)
        {
            // Casts the Tag set by CreateAlphabeticMenu back to an item index.
            return (int)_menu[menuIndex].Tag;
        }
        protected void HandleAlphabeticMenuIndexPressed(int i)
        {
            // An out-of-range index hides the letter box instead of reading _menu.
            if (i >= 0 && i < _menu.Count)
            {
                String letter = (_menu[i] as Text).Value;
                _AlphabetIndexBox.Visible = true;
                // Scrolls only when the letter changes, so repeated presses on the same letter
                // don't scroll again.
                if (_AlphabetIndexBox.Label != letter)
                {
                    _AlphabetIndexBox.Label = letter;
                    _options.EnsureItemIsVisible(GetAlphabeticSearchedItemIndex(i));
                }
            }
            else
            {
                _AlphabetIndexBox.Visible = false;
            }
        }

        protected override bool IsMatchSearchCriteria(string itemLabel, string searchText)
        {
            string ItemLabelStringTelevision = "television";
            // The special matching applies only when the title equals the localized subtypes
            // title. Other dialogs use the base rule.
            if (DialogTitle == NevoResourceManager.GetString("Dlg_Subtypes_Title"))
            {

                // Case-insensitive substring match.
                if (itemLabel.ToLower().Contains(searchText.ToLower()))
                {
                    return true;
                }
                else if (ItemLabelStringTelevision.StartsWith(searchText.ToLower()) && itemLabel.ToLower().Contains("tv"))
                {
                    return true;
                }
                else if (searchText.ToLower().StartsWith("tv") && itemLabel.ToLower() == ItemLabelStringTelevision)
                {
                    return true;
                }
                return false;
            }


            return base.IsMatchSearchCriteria(itemLabel, searchText);
        }
        #endregion



        /// <summary>
        /// Gets the caption of the items of the listbox
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override string GetItemLabel(Drawable item)
        {
           // Items must be Toggle instances; any other type throws ArgumentException.
           if (!(item is com.fentetro.nevo.render.Toggle))
                throw new ArgumentException();
            return (item as com.fentetro.nevo.render.Toggle).Label; 
        }

        public override bool HandleKey(int unicode)
        {
            // Validates after the base has applied the key, so OK reflects the edited text.
            bool handled = base.HandleKey(unicode);
            ValidateInputValue();
            return handled;
        }

        /// <summary>
        /// Initializes the data option list
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override List<Drawable> InitOptionList(Object data)
        {
            // Data must be a List<PrimaryDeviceGroup>, otherwise ArgumentException.
            if (!(data is List<PrimaryDeviceGroup>))
                throw new ArgumentException();

            List<PrimaryDeviceGroup> deviceGroupList = data as List<PrimaryDeviceGroup>;
            List<Drawable> _normalList = new List<Drawable>();
            subtypeMenuDictionary = new Dictionary<string, List<string>>();
            foreach (PrimaryDeviceGroup group in deviceGroupList)
            {
                foreach (SubDeviceCategory category in group.Categories)
                {
                    List<string> subdeviceTypeList = new List<string>();
                    // Each category contributes a heading item followed by its sorted sub-devices,
                    // which are tagged with the category's DeviceType.
                    Drawable drawableCategoryName = CreateCategoryTextItem(category.Name, null);
                    _normalList.Add(drawableCategoryName);

                    List<String> subDeviceCategory = category.SubDevices.Select(sd => sd.Name).ToList();
                    _normalList.AddRange(GetAlphabeticList(subDeviceCategory, category.DeviceType, out subdeviceTypeList));
                    // Dictionary.Add throws if two categories share a name.
                    subtypeMenuDictionary.Add(category.Name, subdeviceTypeList);
                }
            }
            // SetOptions copies the list into _items and clears _filteringCategory, which is why
            // the flag is set only afterwards.
            SetOptions(_normalList.ToArray());
            (from g in _items where g.Tag==null select g).ToList().ForEach( t => t.CanHandleEvents = true);
            _filteringCategory = true;
            return _items;
        }

        /// <summary>
        /// <param name="optionHeight">it must be great than zero</param>
        /// </summary>
        /// <param name="optionHeight"></param>
        public virtual void RecalculateVisibleItems(int optionHeight)
        {
            // Non-positive heights leave the current count unchanged and avoid a division by zero.
            if (optionHeight > 0)
            {
                //Calculates how many visible options can be showed using UI height considerating margins and header height
                int availableHeight = _theme.AppHeight - 100 - 65 - optionHeight - 25;
                // Example: AppHeight 720 and optionHeight 50 give 720-100-65-50-25 = 480, and 480
                // / 50 = 9 rows. Anything above DefaultOptionItems is capped at 14.
                _defaultVisibleOptionItems = availableHeight / optionHeight;
                if (_defaultVisibleOptionItems > DefaultOptionItems)
                    _defaultVisibleOptionItems = DefaultOptionItems;
            }
        }
        /// <summary>
        /// Sets the alphabetic list for the device lists
        /// </summary>
        /// <param name="list"></param>
        public void SetAlphabeticList(Object list)
        {
            // Replaced by the out value. It is null when list is not a List<string>, and then
            // PrepareAlphabeticMenu adds no menu.
            List<string> abcList = new List<string>();
            List<Drawable> normalList = GetAlphabeticList(list, string.Empty, out abcList);
            SetOptions(normalList.ToArray());
            (from g in _items where g.Tag == null select g).ToList().ForEach(t => t.CanHandleEvents = true);



            PrepareAlphabeticMenu(abcList);
            _filteringCategory = true;
            //Verifies initial position of index letter button
            _AlphabetIndexBox.Visible = false;
            // Re-centred because PrepareAlphabeticMenu has just narrowed the options list.
            _AlphabetIndexBox.X = _options.CenterX - _AlphabetIndexBox.CenterX;
            _AlphabetIndexBox.Y = _options.Y + (_options.Height - _AlphabetIndexBox.Height) / 2;
        }
        /// <summary>
        /// Set de list of items options
        /// </summary>
        /// <param name="options"></param>
        public override void SetOptions(Drawable[] options)
        {
            // The row count comes from the first option's height before the base lays out. An
            // empty array keeps the previous count.
            if (options != null && options.Length != 0)
                RecalculateVisibleItems(options[0].Height);
            base.SetOptions(options);
            _title.Value = DialogTitle;
            _input.Reset(_hint, String.Empty);
            _input.Visible = true;
            Relayout();
            // _items becomes a fresh copy of the options. Label lookups and index-menu positions
            // refer to this copy.
            _items = new List<Drawable>();
            _items.AddRange(options);
            _filteringCategory = false;
            // Resets the input rules to None and clears the text, so callers must set CheckType
            // after SetOptions.
            CheckType = InputTextCheckType.None;
            _input.Value = string.Empty;
        }

        public void ValidateInputValue()
        {
            _ok.Enabled = _input.IsValueValid;
        }

        public enum InputTextCheckType
        {
            DigitEntered, // for digit item
            LeastThreChars, // at least 3 chars
            None,  // allow null
        }
    }
}
