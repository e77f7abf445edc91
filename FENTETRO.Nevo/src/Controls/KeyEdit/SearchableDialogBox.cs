/*
 * Base for dialogs that list options under a text input and filter them as the user types.
 * Subclasses supply the option list, the item labels and, if they choose, their own search. The
 * master list lives in _items and the shown subset in _options, which UpdatedOptions refills. One
 * highlighted option is tracked by index and reset to -1 whenever the options are replaced, and
 * Close clears and hides _menu.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using com.fentetro.nevo.render;
using FENTETRO.Services.Data;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
	public abstract class SearchableDialogBox : DialogBox
	{
		private static readonly String NOT_LISTED = NevoResourceManager.GetString("NotListedBrandsOptionText");
		protected static readonly int WIDTH = 500;
		protected static readonly int HEIGHT = 300;
		protected object _data;
		
		protected bool _filteringCategory;
		protected bool _insertNotListedOnSearch;

		protected List<Drawable> _items;
		protected ListPanel _menu;
		protected int _currentPressedIndex = -1; //Mark the current selected(highlighted) item, so later on other code don't have to traverse all the items and set their status to normal except for one item.
	
		protected SearchableDialogBox(NevoTheme theme, object data)
			: base(theme, NevoResourceManager.GetString("MenuAddRoom"), String.Empty, theme.CreateOkButton(), theme.CreateCancelButton(), WIDTH, HEIGHT)
		{
			_items = new List<Drawable>();
			_input.Visible = true;
			_hint = SearchHint;

			if(data != null)
			{
				_data = data;
				// InitOptionList and SearchHint are virtual calls made from this constructor, so
				// their overrides run before the derived constructor body has set its own fields.
				_items = InitOptionList(_data);
				MaxInputTextLength = 30;
				SetOptions(DialogTitle, _items.ToArray(), SearchHint);
			}
			
			_input.TextChanged += OnInputTextChanged;
		}

		public virtual String DialogTitle
		{
			get { return _title.Value; }
			set { if(!String.IsNullOrEmpty(value)) { _title.Value = value; } }
		}
		
		public bool InsertNotListItem
		{
			set { _insertNotListedOnSearch = value; }
			get { return _insertNotListedOnSearch; }
		}
			
		public abstract String GetItemLabel(Drawable item);
		public abstract List<Drawable> InitOptionList(object data);



		#region Filter item logic etc.
		public virtual String SearchHint
		{
			get { return ""; }
			set { if(!String.IsNullOrEmpty(value)) { _hint = value; _input.Reset(value, ""); } }
		}

		protected virtual bool IsMatchSearchCriteria(string itemLabel, string searchText)
		{
			// itemLabel arrives lowercased from SearchItems, and the search text is lowercased
			// here, so "Liv" matches "living room".
			return itemLabel.StartsWith(searchText.ToLower());
		}

		public event NevoInputText.TextChangedEventHandler TextChanged;
		protected void OnInputTextChanged(string text)
		{
			if (TextChanged != null)
				TextChanged(text);

			if (_menu != null)
			{
				// _menu shows only while the input is empty.
				_menu.Visible = string.IsNullOrEmpty ( text );
			}
			if (_items != null && _items.Count > 0)
			{
				List<Drawable> filteredItems = _items;
				
				if(!String.IsNullOrEmpty(text))
				{
					filteredItems = SearchItems(text);
					
					//If there's no search results, include NotListed option
					if (filteredItems.Count == 0 && _insertNotListedOnSearch)
					{
						// A new not-listed item is created on each keystroke that finds nothing.
						Drawable notListedItem = CreateTextItem(NOT_LISTED, NOT_LISTED, false);
						((Button)(Toggle)notListedItem).HorizontalAlignment = Alignment.Start;
						
						filteredItems.Add(notListedItem);
					}
				}
				else
				{
					// Clearing the text shows every item again after a search has hidden some.
					_items.ForEach(r => r.Visible = true);
				}

				UpdatedOptions(filteredItems);

				// Scrolls the refreshed list back to its start.
				_options.Offset = 0;
			}
		}

		protected override void OnOptionsIndexPressed(int i)
		{
			if(_options != null && _options.Count > 0)
			{
				//Mark the current highlighted item back to normal state
				if(_currentPressedIndex >= 0 && _currentPressedIndex != i)
				{
					Toggle item = _options[_currentPressedIndex] as Toggle;
					if(item!=null)
					{
						item.IsPressed = false;
					}
				}
				_currentPressedIndex = i;
				if(i>=0 && i<_options.Count)
				{
					Toggle item = _options[i] as Toggle;
					if(item!=null)
					{
						item.IsPressed = true;
						this._isNotList = false;

						Object obj = item.Tag;
						if(obj != null)
						{
							// _isNotList is set only when the pressed option's Tag text equals the
							// not-listed label, and any other toggle press clears it.
							if (obj.ToString() == NOT_LISTED)
								this._isNotList = true;
						}
					}
				}
			}
		}
		
		protected virtual List<Drawable> SearchItems(String text)
		{
			List<Drawable> filterItems = new List<Drawable>();
			Drawable lastHeader = null;
			int count = 0;
			// With _filteringCategory set, a visible item whose Tag is set and that cannot handle
			// events counts as an entry under the last other visible item, which acts as a header.
			// A header followed by no such entries is dropped. For example, with headers A and B
			// where only A's entries match, only A is kept.
			foreach(Drawable f in _items)
			{
				String item = GetItemLabel(f).ToLower();
				f.Visible = IsMatchSearchCriteria(item, text);
				if(f.Visible)
				{
					filterItems.Add(f);
					if(_filteringCategory)
					{
						if(f.Tag != null && !f.CanHandleEvents)
						{
							count ++;;
							continue;
						}
					
						if(lastHeader != null && count == 0)
						{
							filterItems.Remove(lastHeader);
						}

						count = 0;
						lastHeader = f;
					}
				}
			}
			
			// Checks the final header, which no later header follows.
			if(lastHeader != null && count == 0)
			{
				filterItems.Remove(lastHeader);
			}

			return filterItems;
		}

		protected void UpdatedOptions(List<Drawable> options)
		{
			// Old indexes do not apply to the new list, so the highlight index resets.
			_currentPressedIndex = -1;

			_options.Clear();

			foreach(Drawable o in options)
			{
				_options.Add(o);
			}
			
			//Restore the object which was hidden by searching match status
			if(_items != null && _filteringCategory)
			{
				 // Items with a null Tag get event handling back after a search.
				 List<Drawable> Cates = _items.Where(g => g.Tag == null).ToList();
				 Cates.ForEach(t => t.CanHandleEvents = true);
			}

		}

		public override void Close(PopupResult r)
		{
			if(_menu != null)
			{
				_menu.Clear();
				_menu.Visible = false;
			}
			base.Close(r);
		}
		
		public override void SetOptions(Drawable[] options)
		{
			// Replaces the master list so later searches filter these options.
			_items = options.ToList();
			_currentPressedIndex = -1;
			base.SetOptions(options);
			_isNotList = false;
		}
		#endregion
	}
}
