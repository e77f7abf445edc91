/*
 * Adds to the searchable list an alphabet strip on the right, one entry per distinct first letter
 * of the rows. CreateList fills the list and then builds the strip, whose letters each carry in
 * Tag the index of the first row starting with them. Pressing a letter shows it in a centred box
 * and scrolls there; selecting hides the box and scrolls again. While search text is present the
 * strip is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
    public class FullBrandList : SearchListButton
    {
        protected const int alphabeticMenuWidth = 30;
        protected const int letterButtonMargin = 3;
        protected const int letterButtonSize = 13;
        protected const int menuHorisontalMargin = 10;
        protected const int menuVerticalMargin = 15;
        /// <summary>
        /// Taken from the list's width at construction, so each rebuild narrows the rows from this
        /// width and not again from a narrowed one.
        /// </summary>
        protected int itemWidth = 0;        
        protected Button _AlphabetIndexBox = null;
        protected ListPanel _menu = null;

        public FullBrandList(int width, int height, ThemeManager themes)
            : base(width, height, themes)
        {
            itemWidth = _buttonPanel.ButtonListPanel.ItemSize.Width;

            GLFont glf = _themes.AppTheme.GetFontFor(NevoTheme.Elements.AlphabetIndex);
            GLFont glf1 = glf.Clone(glf.Size);
            // A clone with no leading or trailing space keeps the single letter centred in the
            // index box.
            glf1.LeadingSpace = 0;
            glf1.TrailingSpace = 0;
            Text txt = new Text(glf1, "A");
            txt.Tint = NevoTheme.ItemSelectedBackgroundColor;

            _AlphabetIndexBox = new Button(new Image(_themes.AppTheme[NevoTheme.ImageResource.alphabetbox]), null, null, txt);
            _AlphabetIndexBox.HorizontalAlignment = Alignment.Center;
            _AlphabetIndexBox.VerticalAlignment = Alignment.Center;
            _AlphabetIndexBox.Visible = false;

            // Centred on the button list and hidden until a letter is pressed.
            _buttonPanel.Add<Button>(_buttonPanel.CenterX - _AlphabetIndexBox.CenterX, _buttonPanel.CenterY - _AlphabetIndexBox.CenterY, _AlphabetIndexBox);

            _inputHint = NevoResourceManager.GetString("Dlg_Brand_Hint");
        }
        
        private void HandleAlphabeticMenuSelected(int i)
        {
            _AlphabetIndexBox.Visible = false;

            _buttonPanel.ButtonListPanel.EnsureItemIsVisible(GetAlphabeticSearchedItemIndex(i));
        }

        private void PrepareAlphabeticMenu(List<ListButtonItem> buttons)
        {
            // Letters are upper-cased first characters in order of first appearance, so the strip
            // follows the row order rather than A–Z.
            List<string> letterList = buttons.Select(bt => bt.Label.Substring(0, 1).ToUpper()).Distinct().ToList();

            if (letterList != null && letterList.Count > 0)
            {
                _buttonPanel.ButtonListPanel.ItemSize = new System.Drawing.Size(itemWidth - alphabeticMenuWidth, _buttonPanel.ButtonListPanel.ItemSize.Height);
                _buttonPanel.ButtonListPanel.Width = itemWidth - alphabeticMenuWidth;

                // Drops the previous strip so a repeated CreateList does not stack strips.
                if (_menu != null)
                {
                    Remove(_menu);
                    _menu = null;
                }

                _menu = CreateAlphabeticMenu(letterList);
                _menu.IndexPressed += HandleAlphabeticMenuIndexPressed;
                _menu.IndexSelected += HandleAlphabeticMenuSelected;

                int menuY = _buttonPanel.Y;
                // The strip's x is the list's right edge minus 30 plus 10, and its y is 15 px
                // below the list's top.
                Add<ListPanel>(_buttonPanel.X + _buttonPanel.Width - alphabeticMenuWidth + menuHorisontalMargin, menuY + menuVerticalMargin, _menu);
            }
        }

        protected virtual ListPanel CreateAlphabeticMenu(List<string> letterList)
        {
            // Each letter gets 15 px when 16 px per letter would not fit in the list height minus
            // 15, else 16 px. For a 400 px list, 26 letters need 416 > 385, giving 15; 10 letters
            // need 160, giving 16.
            int letterItemHeight = _buttonPanel.ButtonListPanel.Height - menuVerticalMargin <= (letterButtonSize + letterButtonMargin) * letterList.Count ? menuVerticalMargin : letterButtonSize + letterButtonMargin;

            AlphabetIndexList menu = new AlphabetIndexList(alphabeticMenuWidth, _buttonPanel.ButtonListPanel.Height);
            menu.DrawScrollPosition = false;
            menu.ItemSize = new System.Drawing.Size(alphabeticMenuWidth, letterItemHeight);

            // The search resumes where the last letter was found, which relies on the rows being
            // grouped by first letter. If no row matches, the letter keeps the previous letter's
            // index.
            int startSearchIndex = 0;
            foreach (var letter in letterList)
            {
                for (int i = startSearchIndex; i < _buttons.Count; i++)
                {
                    if (_buttons[i].Label.ToUpper().StartsWith(letter))
                    {
                        startSearchIndex = i;
                        break;
                    }
                }

                Text txtLetter = new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupInstruction), letter) { Tag = startSearchIndex };
                menu.Add(txtLetter);
            }

            return menu;
        }

        protected virtual int GetAlphabeticSearchedItemIndex(int menuIndex)
        {
            // Tag holds the boxed int stored by CreateAlphabeticMenu.
            return (int)_menu[menuIndex].Tag;
        }

        /// <summary>
        /// Scrolls only when the letter differs from the one already in the box, so repeated
        /// presses on the same letter do not scroll again. An index outside the strip hides the
        /// box.
        /// </summary>
        protected void HandleAlphabeticMenuIndexPressed(int i)
        {
            if (i >= 0 && i < _menu.Count)
            {
                string letter = (_menu[i] as Text).Value;

                _AlphabetIndexBox.Visible = true;
                if (_AlphabetIndexBox.Label != letter)
                {
                    _AlphabetIndexBox.Label = letter;
                    _buttonPanel.ButtonListPanel.EnsureItemIsVisible(GetAlphabeticSearchedItemIndex(i));
                }
            }
            else
            {
                _AlphabetIndexBox.Visible = false;
            }
        }

        protected override void OnInputTextChanged(string text)
        {
            base.OnInputTextChanged(text);
            if (_menu != null)
            {
                // The strip's indices refer to the full list, so it is shown only when the search
                // text is empty.
                _menu.Visible = string.IsNullOrEmpty(text);
            }
        }


        public void CreateList(List<ListButtonItem> buttons)
        {
            // Must come first: it sets _buttons, which CreateAlphabeticMenu searches.
            UpdateList(buttons);
            PrepareAlphabeticMenu(buttons);
        }
    }
}
