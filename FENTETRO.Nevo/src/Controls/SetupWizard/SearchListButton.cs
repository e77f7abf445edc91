/*
 * A titled panel with a search box above a ButtonList. UpdateList stores the full row set in
 * _buttons; typing shows a filtered subset while _buttons keeps the full set, and when nothing
 * matches it shows a single "not listed" row whose tag is the typed text. Rows are added with
 * event handling off, so a selection reaches them only through the list's IndexSelected, which
 * calls Click on active rows.
 */
using System;
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
    public class SearchListButton : Panel
    {
        protected ButtonList _buttonPanel = null;
        protected List<ListButtonItem> _buttons = null;
        protected SearchTextBox _input = null;
        protected Label _label = null;
        protected string _inputHint = string.Empty;
        /// <summary>
        /// Read from resources once, when each instance is built.
        /// </summary>
        protected string NOT_LISTED = NevoResourceManager.GetString("NotListedBrandsOptionText");
        protected ThemeManager _themes;

        public event NevoInputText.TextChangedEventHandler TextChanged;
        /// <summary>
        /// Given to each "not listed" row as it is created, so it must be set before the user
        /// types.
        /// </summary>
        public ButtonDelegate ButtonClicked;

        public SearchListButton(int width, int height, ThemeManager themes)
            : base(width, height)
        {
            _themes = themes;

            _label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupTitle), string.Empty), Width, 40);
            _label.LabelAlignnment = Alignment.Center;
            Add<Label>(CenterX - _label.CenterX, 40, _label);

            _input = new SearchTextBox(_themes.AppTheme, 550);
			// _inputHint is still empty here, since subclasses set it only after this constructor
			// returns; the hint shows on later ResetSearchBox or UpdateSearchBox calls.
			ResetSearchBox();
            _input.TextChanged += OnInputTextChanged;
            Add<SearchTextBox>(CenterX - _input.CenterX, _label.Y + _label.Height + 20, _input);

            // 4 px narrower and 160 px shorter than the panel, leaving room for the title and
            // search box.
            _buttonPanel = new ButtonList(width - 4, height - 160, themes);
            _buttonPanel.IsButtonHandleEvents = false;
            _buttonPanel.ButtonListPanel.IndexSelected += ButtonListPanel_IndexSelected;
            Add<ButtonList>(CenterX - _buttonPanel.CenterX - 8, _input.Y + _input.Height + 10, _buttonPanel);
        }

        public System.Drawing.Size ItemSize
        {
            get
            {
                return _buttonPanel.ButtonListPanel.ItemSize;
            }
        }

        public string LabelHint
        {
            get
            {
                return _label.Value;
            }
            set
            {
                _label.Value = value;
            }
        }

        protected void ButtonListPanel_IndexSelected(int i)
        {
            // i indexes the rows currently shown, which may be a filtered subset of _buttons.
            ListButtonItem buttonItem = _buttonPanel.ButtonListPanel[i] as ListButtonItem;
            if (buttonItem != null && buttonItem.IsActiveButton)
            {
                buttonItem.Click();
            }
        }

        protected virtual bool IsMatchSearchCriteria(string itemLabel, string searchText)
        {
            // SearchItems passes the label already lower-cased, so this is a case-insensitive
            // prefix test: "So" matches "Sony".
            return itemLabel.StartsWith(searchText.ToLower());
        }

        protected virtual void OnInputTextChanged(string text)
        {
            if (TextChanged != null)
            {
                TextChanged(text);
            }

            // With no stored rows the list is left as it is. Empty text makes every stored row
            // visible again and shows the full list; UpdateList is called with false so _buttons
            // keeps the full set.
            if (_buttons != null && _buttons.Count > 0)
            {
                List<ListButtonItem> buttonsToAdd = _buttons;
                if (!string.IsNullOrEmpty(text))
                {
                    buttonsToAdd = SearchItems(text);

                    if (buttonsToAdd.Count == 0)
                    {
                        // A new 550 × 50 row is made on each search with no match; it goes only
                        // into the shown list, never into _buttons.
                        ListButtonItem notFoundButton = new ListButtonItem(550, 50, _themes.AppTheme.GetFont(18), this.NOT_LISTED, text, ButtonClicked);
                        buttonsToAdd.Add(notFoundButton);
                    }
                }
                else
                {
                    _buttons.ForEach((r) => { r.Visible = true; });
                }

                UpdateList(buttonsToAdd, false);
            }
        }

        /// <summary>
        /// Sets Visible on every stored row as a side effect, and collects the matches in order.
        /// Inactive rows act as group headers: when a header matches and the previous matching
        /// header had no matching active rows after it, the earlier header is dropped. For matches
        /// [H1, H2, b1], H1 is removed when H2 is reached. The check runs only when a later header
        /// matches, so the last matching header stays.
        /// </summary>
        protected virtual List<ListButtonItem> SearchItems(string text)
        {
            List<ListButtonItem> buttonsToAdd = new List<ListButtonItem>();
            ListButtonItem notSearchedButton = null;
            int visibleRectangles = 0;

            foreach (ListButtonItem button in _buttons)
            {
                string buttonLabelLowerCase = button.Label.ToLower();
                button.Visible = IsMatchSearchCriteria(buttonLabelLowerCase, text);

                if (button.Visible)
                {
                    buttonsToAdd.Add(button);

                    //The condition below makes sense in the "New Components" Wizard ( where there is "NOT LISTED" button for each
                    //category ) - here we check if the button is not "active" ( active button means actual brand, not "NOT LISTED" )
                    //In this case we need to check if we have any other brands found after the search.
                    //Please check the additional constructor for the "ListButtonItem" class.
                    if (!button.IsActiveButton)
                    {
                        //If not, we need to remove this button (the "NOT LISTED" for the same category )
                        if (notSearchedButton != null && visibleRectangles == 0)
                        {
                            buttonsToAdd.Remove(notSearchedButton);
                        }

                        visibleRectangles = 0;
                        notSearchedButton = button;
                    }
                    else
                    {
                        visibleRectangles++;
                    }
                }
            }
            return buttonsToAdd;
        }

        /// <summary>
        /// Only the full-list path replaces _buttons; the filter path passes false to keep it.
        /// </summary>
        protected virtual void UpdateList(List<ListButtonItem> buttons, bool isUpdateFullListItems)
        {
            _buttonPanel.ButtonListPanel.Clear();

            if (isUpdateFullListItems)
            {
                _buttons = buttons;
            }
            _buttonPanel.UpdateList(buttons); 
        }

        /// <summary>
        /// Clears the text and shows the current hint.
        /// </summary>
        public void ResetSearchBox()
        {
            _input.Reset(_inputHint, string.Empty);
        }

        public void UpdateList(List<ListButtonItem> buttons)
        {
            UpdateList(buttons, true);
        }


        public void UpdateSearchBox(string text)
        {
            // Keeps the current hint and puts the given text in the box.
            _input.Reset(_inputHint, text);
        }
    }
}
