/*
 * Shows a searchable list of key function items, sorted by Compare. Each item is a panel with an
 * optional icon and one text line per function. If CurrentFunctions is set before the list
 * arrives, the first item whose function keys all appear in it is pinned with tinted text and
 * removed from the list, and Relayout places it between the input and the options. Typing keeps
 * the panels whose function texts start with the input. Choosing one stores its KeyFunctionItem in
 * SelectedTag and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.Nevo.Controls;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon;
using FENTETRO.Services.Data;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
	public class KeyFunctionDialog : CodeSetDialogBox, IComparer<KeyFunctionItem>
	{
		private const int DefaultIconSize = 24;
		/// <summary>
		/// These are the visible option counts chosen in CreateCurrentItem. The Short values apply
		/// to screens at most 700 pixels high, and the Multiple values apply when the pinned item
		/// has more than one function.
		/// </summary>
		private const int DefaultvisibleFunctionsShort_Multiple = 3;
		private const int DefaultvisibleFunctionsShort_Single = 6;
		private const int DefaultvisibleFunctions_Multiple = 4;
		private const int DefaultvisibleFunctions_Single = 8;
		private const int HorizontalIconMargin = 5;
		private const int HorizontalTextMargin = 30;
		private const int VerticalPanelItemMargin = 10;
		/// <summary>
		/// This field is static so the nested KeyFunctionPanel can read it for icons, and each new
		/// dialog replaces it.
		/// </summary>
		private static ButtonTheme _btnTheme;
		private int[] _currentFunctions;
		private Drawable _currentItem = null;
		private List<KeyFunctionItem> _dataItems = null;

		public KeyFunctionDialog(ThemeManager theme)
			: base(theme.AppTheme, WIDTH, HEIGHT)
		{
			MaxInputTextLength = 30;
			_defaultVisibleOptionItems = DefaultvisibleFunctions_Single;
			_btnTheme = theme.GetButtonTheme(ConfigConstants.DefaultButtonThemeName);
		}

		public int[] CurrentFunctions
		{
			get { return _currentFunctions; }
			set { _currentFunctions = value; }
		}

		public override String DialogTitle
		{
			get { return NevoResourceManager.GetString("Dlg_KeyFunc_Title"); }
		}

		public override String SearchHint
		{
			get { return NevoResourceManager.GetString("Dlg_KeyFunc_Hint"); }
		}

		/// <summary>
		/// Returns true only if both arrays exist and every value in functions is in
		/// _currentFunctions. For example, current {3, 5} accepts {5} but not {5, 7}, and an empty
		/// functions array passes.
		/// </summary>
		private bool Correspond(int[] functions)
		{
			if(_currentFunctions != null && functions != null)
			{
				for(int i = 0; i < functions.Length; i++)
				{
					if(!_currentFunctions.Contains(functions[i]))
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		private void CreateCurrentItem()
		{
			if(_currentItem != null)
				Remove(_currentItem);
			
			if(_dataItems != null && _currentFunctions != null && _currentFunctions.Length > 0)
			{
				// GetDefaultEmptyItem returns null, so nothing is pinned when no item matches.
				KeyFunctionItem item = _dataItems.FirstOrDefault(t => IsCurrentFunction(t)) ?? GetDefaultEmptyItem();
				if(item != null)
				{
					// We'll calculate visible records base on the bottom line of the KeyFunctionDialog
					if(SystemInfo.Screen.Height <= 700)
					{
						_defaultVisibleOptionItems = item.Functions.Count > 1 ? DefaultvisibleFunctionsShort_Multiple : DefaultvisibleFunctionsShort_Single; 
					}
					else
					{
						_defaultVisibleOptionItems = item.Functions.Count > 1 ? DefaultvisibleFunctions_Multiple : DefaultvisibleFunctions_Single;
					}
					_currentItem = CreateItem(item, true);
					Add(0, 0, _currentItem);
					// Removing the pinned item keeps it from also appearing in the list that
					// GetAlphabeticList builds next.
					_dataItems.Remove(item);
				}
			}
		}

		private Drawable CreateItem(KeyFunctionItem dataItem, bool isDefault = false)
		{
			// Leaves 17 pixels on each side, so a WIDTH of 500 gives 466.
			int width = WIDTH - 17 - 17;

			return new KeyFunctionDialog.KeyFunctionPanel(_theme, dataItem, width, VerticalPanelItemMargin, isDefault);

		}

		private KeyFunctionItem GetDefaultEmptyItem()
		{
			return null;
		}

		private Object GetItemValue(Panel item)
		{
			return item.Tag as KeyFunctionItem;
		}
		
		private bool IsCurrentFunction(KeyFunctionItem item)
		{
			int[] items = item.Functions.Keys.ToArray();
			if(Correspond(items))
				return true;
			
			return false;
		}

		#region implemented abstract members of SearchableDialogBox
		protected override List<Drawable> GetAlphabeticList(object lst, String tagValue, out List<String> abcList)
		{
			List<Drawable> itemsList = new List<Drawable>();
			abcList = null;
			if(lst != null)
			{
				try
				{
					_dataItems = lst as List<KeyFunctionItem>;
					if(_dataItems != null && _dataItems.Count > 0)
					{
						// Sorts the caller's list in place, so the pinned item is the first match
						// in sorted order.
						_dataItems.Sort(this);
						SelectedTag = null;
						
						CreateCurrentItem();

						foreach(KeyFunctionItem item in _dataItems)
						{
							itemsList.Add(CreateItem(item));
						}
					}
				}
				catch(Exception)
				{
				}
			}
			
			return itemsList;
		}

		//We're highlighting the currently selected items here. If a new one is going to be selected, then the current 
		//highlighted one must become non-highlighted before the new one is highlighted.
		protected override void OnOptionsIndexPressed(int i)
		{
			if(_options != null && _options.Count > 0)
			{
				//Mark the current highlighted item back to normal state
				if(_currentPressedIndex >= 0 && _currentPressedIndex != i)
				{
					KeyFunctionPanel item = _options[_currentPressedIndex] as KeyFunctionPanel;
					item.Pressed = false;
				}

				_currentPressedIndex = i;
				if(_currentPressedIndex >= 0 && _currentPressedIndex < _options.Count)
				{
					Drawable itemDrawable = _options[_currentPressedIndex];
					if(itemDrawable.GetType() == typeof(KeyFunctionPanel))
					{
						KeyFunctionPanel item = itemDrawable as KeyFunctionPanel;
						item.Pressed = true;
					}
				}
			}
		}

		protected override void Relayout()
		{
			FitOptions();

			base.Relayout();
			if(_currentItem != null)
			{
				// The pinned panel goes right under the input, and the options shift down by its
				// height. For example, an input at Y 60 that is 40 high puts the panel at 100, and
				// a 54-high panel pushes the options 54 lower. The dialog height then ends at the
				// bottom of the options.
				_currentItem.Y = _input.Y + _input.Height;
				_options.Y = _options.Y + _currentItem.Height;
				_currentItem.X = _options.X;
				SetHeight(_options.Y + _options.Height);
			}
		}

		protected override List<Drawable> SearchItems(String text)
		{
			// The text is lowercased once here because StartWith lowercases only the function
			// texts. Unlike the base search, this leaves item visibility unchanged and casts every
			// item to KeyFunctionPanel.
			string textToSearch = text.ToLower();

			return _items.Where(f => (((KeyFunctionPanel)f).StartWith(textToSearch))).ToList();
		}
		
		public override String GetItemLabel(Drawable item)
		{
			KeyFunctionPanel panel = item as KeyFunctionPanel;
			if (panel != null)
			{
				String label = panel.GetItemLabel();
				return label;
			}
			
			return String.Empty;
		}
		
		public override void OnOptionsIndexSelected(int i)
		{
			// Only panels close the dialog. The highlight is cleared first, and SelectedTag
			// receives the panel's KeyFunctionItem.
			Drawable item = Options[i];
			if(item.GetType() == typeof(KeyFunctionPanel))
			{
				KeyFunctionPanel kfItem = item as KeyFunctionPanel;
				kfItem.Pressed = false;
				
				SelectedTag = GetItemValue(kfItem);
				Close(PopupResult.OK);
			}
		}
		#endregion
		
		/// <summary>
		/// The body is empty, so nothing here changes the visible count that CreateCurrentItem
		/// chose.
		/// </summary>
		public override void RecalculateVisibleItems(int optionHeight)
		{}
		
		#region IComparer<KeyFunctionItem> implementation
		/// <summary>
		/// Null items sort first, and two nulls are equal. Otherwise items compare by the text of
		/// the last entry their Functions enumeration yields, and null or empty Functions count as
		/// an empty string. For example, x {1:"Mute"} against y {2:"Input", 4:"Power"} compares
		/// "Mute" with "Power" and gives a negative result.
		/// </summary>
		public int Compare(KeyFunctionItem x, KeyFunctionItem y)
		{
			int result = 0;
			if(x == null && y != null)
				result = -1;
			else if(x != null && y == null)
				result = 1;
			else if(x != null && y != null)
			{
				string itemx = string.Empty;
				string itemy = string.Empty;

				if (x.Functions != null && x.Functions.Count > 0)
				{
					foreach (KeyValuePair<int, string> kvpx in x.Functions)
					{
						itemx = kvpx.Value;
					}
				}

				if (y.Functions != null && y.Functions.Count > 0)
				{
					foreach (KeyValuePair<int, string> kvpy in y.Functions)
					{
						itemy = kvpy.Value;
					}
				}

				result = string.Compare(itemx, itemy);
			}
			
			return result;
		}
		#endregion

		#region Sub-class
		/// <summary>
		/// A list row that carries its KeyFunctionItem as Tag, with the function texts stacked and
		/// a hidden highlight that shows while Pressed is true.
		/// </summary>
		private class KeyFunctionPanel : Panel
		{
			private com.fentetro.nevo.render.Shape _background;
			private com.fentetro.nevo.render.Image _icon;
			private List<com.fentetro.nevo.render.Text> _functions = new List<Text>();

			public KeyFunctionPanel(NevoTheme theme, KeyFunctionItem dataItem, int width, int height, bool defaultItem) : base(width, height)
			{
				Tag = dataItem;

				int itemY, itemX;
				if (!String.IsNullOrEmpty(dataItem.Icon))
				{
					// Icon names must match a ButtonTheme.Symbol member exactly, including case,
					// because Enum.Parse throws on anything else.
					ButtonTheme.Symbol s = (ButtonTheme.Symbol)Enum.Parse(typeof(ButtonTheme.Symbol), dataItem.Icon, false);
					_icon = new com.fentetro.nevo.render.Image(_btnTheme[s]);
					_icon.Width = _icon.Height = DefaultIconSize;
				} 

				itemY = VerticalPanelItemMargin;
				// The text column starts at 54, which is HorizontalTextMargin plus DefaultIconSize
				// and leaves room for the icon.
				itemX = 30 + 24;

				foreach(KeyValuePair<int, string> f in dataItem.Functions)
				{
					com.fentetro.nevo.render.Text _function = new Text(theme.GetFontFor(NevoTheme.Elements.PopupText), f.Value);
					if (defaultItem)
					{
						_function.Tint = NevoTheme.ItemSelectedBackgroundColor;
					}
					_function.Tag = f.Key;
					// The height starts at the margin passed in, grows by each line, and then adds
					// one more margin. For example, two 20-pixel lines give 10 + 40 + 10 = 60.
					this.Height += _function.Height;
					Add(itemX, itemY, _function);
					_functions.Add(_function);
					itemY = _function.Bottom;
				}

				this.Height += VerticalPanelItemMargin;

				_background = new Shape(this.Width, this.Height, ShapeType.Fill, NevoTheme.ItemSelectedBackgroundColor);
				_background.Visible = false;
				// The background is inserted at position 0 so the highlight draws beneath the
				// texts and the icon.
				Insert(0, 0, _background, 0);

				if (_icon != null)
				{
					Add(HorizontalIconMargin, this.CenterY - _icon.CenterY, _icon);
				}
			}

			public bool Pressed
			{
				get
				{
					return _background.Visible;
				}

				set
				{
					_background.Visible = value;
				}
			}

			public String GetItemLabel()
			{
				return _functions[0].Value;
			}

			public Boolean StartWith(String text)
			{
				bool bFind = false;
				foreach (com.fentetro.nevo.render.Text t in _functions)
				{
					// Callers pass text that is already lowercased, so only the function texts are
					// lowercased here.
					if (t.Value.ToLower().StartsWith(text))
					{
						bFind = true;
						break;
					}
				}

				return bFind;
			}
		}
		#endregion
	}
}
