/*
 * A drop-down selector: the button shows the chosen item through a proxy with an arrow image, and
 * releasing the mouse over it opens a ListPopup that wraps a vertical ListPanel. SetList and
 * AddList load the items and size the list, the popup and the button from them. ShowDropDown works
 * out where the popup goes and opens it with PopupClosed as the callback. Picking a row closes the
 * popup with Ok. PopupClosed then retargets the proxy, raises IndexSelected and finally raises the
 * close events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Controls.PowerInputPanel;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
	public class DropDownButton : Panel
	{
		/// <summary>
		/// Lower bound for VisibleItems, and the default number of rows the list is fitted to.
		/// </summary>
		public const int DefaultVisibleItems = 5;
		/// <summary>
		/// Extra list width added when there are more items than visible rows.
		/// </summary>
		public const int MarginScrolling = 30;

		public Alignment ListAligment = Alignment.Right;
		public bool ShowSelection = true;

		protected Drawable _arrow;
		/// <summary>
		/// Minimum row height: AddList never sizes rows below it.
		/// </summary>
		protected int _defaultItemHeight = 0;
		protected ListPanel _list;
		/// <summary>
		/// A value of 0 or less means item width is not capped.
		/// </summary>
		protected int _maxItemWidth = 0;
		protected Point _mouse;
		protected ListPopup _popup;
		/// <summary>
		/// Shows the selected item, or the icon given to SetButton, inside the button.
		/// </summary>
		protected Proxy _selected;
		protected NevoTheme _theme;
		protected bool _showArrow = true;
		protected bool _ShowProxy = true;
		protected int _visibleItems = DefaultVisibleItems;

		public DropDownButton(NevoTheme theme)
			: base(0, 0)
		{
			_theme = theme;

			ClipControls = false;

			_list = new ListPanel(0, 0, Orientation.Vertical);
			_list.ClipControls = true;
			// A selection closes the popup, while a press is only forwarded to IndexPressed.
			_list.IndexSelected += _list_IndexSelected;
			_list.IndexPressed += _list_IndexPressed;

			_popup = new ListPopup(_list, theme);
			_popup.Visible = false;

			// Starts with no target; AddList or SetButton gives it one.
			_selected = new Proxy(null);
			_arrow = new Image(theme[NevoTheme.ImageResource.dropdown_arrow]);

			// Runs before the proxy and arrow are added, so whatever a subclass adds comes before
			// them in the child order.
			AddDropDownButton();
			Add(0, 0, _selected);
			Add(0, 0, _arrow);
		}

		/// <summary>
		/// Returns the outermost DropDownButtonContainer in an unbroken chain of such ancestors, or
		/// null when the direct parent is not one.
		/// </summary>
		protected DropDownButtonContainer Container
		{
			get
			{
				if (Parent != null)
				{
					var parentContainer = Parent as DropDownButtonContainer;
					if (parentContainer != null)
					{
						return GetContainer(parentContainer);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// A negative index (no selection) is read as 0, so AddList points the proxy at the first
		/// item.
		/// </summary>
		protected virtual int DefaultSelectedIndex
		{
			get
			{
				if (_list.SelectedIndex <= 0)
					return 0;

				return _list.SelectedIndex;
			}
		}

		public bool AllowSorting
		{
			get { return _list.AllowSorting; }
			set { _list.AllowSorting = value; }
		}

		public override int Count { get { return _list.Count; } }

		/// <summary>
		/// Can raise the list's row height but never lowers it.
		/// </summary>
		public virtual int DefaultItemHeight {
			get { return _defaultItemHeight; }
			set {
				_defaultItemHeight = value;
				if (value > _list.ItemSize.Height)
					_list.ItemSize = new Size(_list.ItemSize.Width, value);
			}
		}

		public bool IsDropDownVisible
		{
			get { return _popup.Visible; }
		}

		public int MaximumItemWidth {
			get { return _maxItemWidth; }
			set { _maxItemWidth = value; }
		}

		public int PopupHeight
		{
			get { return _popup.Height; }
		}

		public int PopupWidth
		{
			get { return _popup.Width; }
		}

		/// <summary>
		/// An out-of-range index still goes to the list, but the proxy keeps its old target.
		/// </summary>
		public virtual int SelectedIndex {
			get { return _list.SelectedIndex; }
			set {
				_list.SelectedIndex = value;
				if (ShowSelection && value >= 0 && value < _list.Count)
					_selected.Target = _list [_list.SelectedIndex];
				SetArrowPosition();
			}
		}

		public virtual bool ShowArrow {
			get { return _showArrow; }
			set {
				_showArrow = value;
				// Shows or hides the arrow; ShowProxy also sets its visibility.
				_arrow.Visible = value;
			}
		}

		public bool ShowDivider {
			get { return _list.DrawDivider; }
			set { _list.DrawDivider = value; }
		}

		/// <summary>
		/// Also sets the arrow's visibility, overriding whatever ShowArrow last set.
		/// </summary>
		public virtual bool ShowProxy {
			get { return _ShowProxy; }
			set {
				_ShowProxy = value;
				_selected.Visible = value;
				_arrow.Visible = value;
			}
		}

		public override Drawable this [int index] { get { return _list [index]; } }

		/// <summary>
		/// Values below the default are raised, e.g. 3 becomes 5.
		/// </summary>
		public int VisibleItems {
			set {
				if (value < DefaultVisibleItems)
					_visibleItems = DefaultVisibleItems;
				else
					_visibleItems = value;
			}
		}

		public event DropdownClosedDelegate DropdownClosed;

		public event EmptyDelegate DropDownOpening;

		public event IntDelegate IndexPressed;

		public event IntDelegate IndexSelected;

		public event PopupResultDelegate MenuClosed;

		public event SetListCoordinateDelegate SetListCoordinate;

		private static DropDownButtonContainer GetContainer(DropDownButtonContainer currentContainer)
		{
			if (currentContainer.Parent != null)
			{
				var parentContainer = currentContainer.Parent as DropDownButtonContainer;

				if (parentContainer != null)
				{
					return GetContainer(parentContainer);
				}
			}

			return currentContainer;
		}

		protected virtual void AddDropDownButton()
		{
		}

		/// <summary>
		/// Does nothing for an empty list. Row width is the widest x + Width, starting from the
		/// current item width and capped by _maxItemWidth when that is set. Row height is the
		/// tallest item, with a floor of _defaultItemHeight. For example, items 80 and 120 wide at
		/// offset 0 with a cap of 100 give a width of 100.
		/// </summary>
		protected void AddList(List<Drawable> list)
		{
			if (list.Count() > 0) {
				// Read before the items are added, so it reflects the selection made before this
				// call.
				int def = DefaultSelectedIndex;
				int w = _list.ItemSize.Width;
				int h = _defaultItemHeight;
				foreach (Drawable d in list) {
					// The offset is captured before Add and written back afterwards, so the item
					// keeps its indent within its row.
					int x = d.XOffset;
					_list.Add(d);
					d.X = x;
					// The list, not the item, receives input and decides the selection.
					d.CanHandleEvents = false;
					w = Math.Max(x + d.Width, w);
					if (_maxItemWidth > 0)
						w = Math.Min(_maxItemWidth, w);
					h = Math.Max(d.Height, h);
				}
				if (h < _defaultItemHeight)
					h = _defaultItemHeight;
				_list.ItemSize = new Size(w, h);
				// Fits min(Count, _visibleItems) rows: 3 items with 5 visible give 3 rows, and 8
				// items give 5 rows.
				_list.FitVisibleItems(_list.Count < _visibleItems
					                      ? _list.Count
					                      : _visibleItems);
				_list.Width = _list.ItemSize.Width;
				_selected.Target = _list [def];
				if (_list.Count > _visibleItems)
					_list.Width += MarginScrolling;

				// Must follow the final list sizing so the popup frame matches the list.
				_popup.Layout();
				// The button takes the list's width and the height of one row.
				Width = _list.Width;
				Height = _list.ItemSize.Height;

				SetArrowPosition();
			}
		}

		protected virtual void FireMenuClosedEvent(PopupResult result)
		{
			if (MenuClosed != null)
				MenuClosed(result);

			if (DropdownClosed != null)
				DropdownClosed(this);
		}

		/// <summary>
		/// First pops the active view's stack of visible views, logging any error. On Ok it
		/// retargets the proxy when ShowSelection is set and raises IndexSelected. The close events
		/// fire for every result.
		/// </summary>
		protected virtual void PopupClosed(Popup p)
		{
            try
            {
              if (NevoSmart.Instance.ActiveView != null && NevoSmart.Instance.ActiveView.VisibleViews.Count > 0)
                {
                    NevoSmart.Instance.ActiveView.VisibleViews.Pop();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
			_popup.Visible = false;
			var result = _popup.DialogResult;
			if (result == PopupResult.Ok) {
				if (ShowSelection)
					_selected.Target = _list [_list.SelectedIndex];
				SetArrowPosition();
				FireIndexSelected();
			}

			if (_selected.Target is Button)
				(_selected.Target as Button).IsPressed = false;

			// Passes the popup's own result, so listeners also hear about cancellations.
			FireMenuClosedEvent(p.DialogResult);
		}

		protected virtual void _list_IndexPressed(int i)
		{
			if (IndexPressed != null)
				IndexPressed(i);
		}

		protected virtual void _list_IndexSelected(int i)
		{
			// Closing with Ok is what makes PopupClosed treat this as a selection.
			_popup.Close(PopupResult.Ok);
			_popup.Visible = false;
		}

		public void FireIndexSelected()
		{
			if (IndexSelected != null)
				IndexSelected(_list.SelectedIndex);
		}

		/// <summary>
		/// Only shows the pressed state; the drop-down opens in HandleUp.
		/// </summary>
		public override bool HandleDown(int x, int y)
		{
			if (_selected.Target is Button)
				(_selected.Target as Button).IsPressed = true;
			return true;
		}

		public override void HandleMove(int x, int y)
		{
			_mouse.X = x;
			_mouse.Y = y;
			base.HandleMove(x, y);
		}

		public override bool HandleUp(int x, int y)
		{
			// x and y are the button's own; Contains takes the parent's.
			if (_selected.Contains(x, y) || Contains (X + x, Y + y)) {
				// A release outside the button only clears the pressed state.
				ShowDropDown(true);
			}

			if (_selected.Target is Button)
				(_selected.Target as Button).IsPressed = false;
			return true;
		}

		/// <summary>
		/// Compares tags by ToString, so the tag argument must not be null. Items with a null Tag
		/// are skipped, and since the loop does not stop, the last match wins.
		/// </summary>
		public void SelectItemByTag(object tag)
		{
			for (int i = 0; i < _list.Count; i++) {
				if (_list [i].Tag != null && _list [i].Tag.ToString() == tag.ToString()) {
					SelectedIndex = i;
				}
			}
		}

		/// <summary>
		/// Places the arrow at the bottom-right of the selected item. For example, an item at X 0
		/// that is 100 wide, with a 16-wide arrow, puts the arrow at x 84. With no valid selection
		/// it goes to the bottom-right of the button.
		/// </summary>
		public virtual void SetArrowPosition()
		{
			Drawable d = (_list.SelectedIndex > -1) && (_list.SelectedIndex < _list.Count)
				         ? _list [_list.SelectedIndex]
				         : null;
			int x = (d == null) ? Width : _list.X + d.X + d.Width;
			int y = (d == null) ? Height : d.Height;
			_arrow.X = x - _arrow.Width;
			_arrow.Y = y - _arrow.Height;
		}

		/// <summary>
		/// A coordinate of zero or less falls back to the button's bottom-right corner on that
		/// axis.
		/// </summary>
		public void SetArrowPosition(Point point)
		{
			_arrow.X = point.X > 0 ? point.X : Width - _arrow.Width;
			_arrow.Y = point.Y > 0 ? point.Y : Height - _arrow.Height;
		}

		public void SetButton(Drawable icon)
		{
			SetButton(icon, _arrow.Width);
		}

		/// <summary>
		/// When the proxy is shown, the button becomes the icon's width plus addition.
		/// ShowSelection is turned off so later selections do not replace the icon.
		/// </summary>
		public void SetButton(Drawable icon, int addition)
		{
			_selected.Target = icon;
			if (ShowProxy) {
				Width = icon.Width + addition;
				Height = icon.Height;
				SetArrowPosition();
				ShowSelection = false;
			}
		}

		public void SetList(List<Drawable> list)
		{
			_list.Clear();
			AddList(list);
		}


		public virtual void ShowDropDown(bool show)
		{
			if (show) {
				int x = 0;
				int y = 0;
				bool wasCorrection = false;

				int heightIncrement = Height;
				// With the proxy hidden and Y > 0, the popup starts at the button's top instead of
				// below it.
				if (Y > 0 && !_ShowProxy)
				{
					heightIncrement = 0;
				}
				DropDownButtonContainer Container = this.Container;
				
								if (SetListCoordinate != null && Container  != null)
				{
					// The handler starts from these coordinates; when it sets wasCorrection, its x
					// and y are kept, otherwise the alignment below replaces them.
					x = X + Width;
					// This starting y puts the popup's bottom edge where the default position
					// would put its top.
					y = Y + heightIncrement - _popup.Height;					
					SetListCoordinate(ref wasCorrection, ref x, ref y, Container, _popup);
				}

				if (!wasCorrection)
				{
					switch (ListAligment)
					{
						case Alignment.Right:
							// Right-aligns the popup to the button. For example, X 200, Width 100
							// and a popup 150 wide give x 150.
							x = (X + Width) - _popup.Width;
							break;
						case Alignment.Left:
							x = X;
							break;
						case Alignment.Center:
							x = X + ((Width / 2) - (_popup.Width / 2));
							break;
					}

					y = Y + heightIncrement;
				}

				Rectangle rec = new Rectangle(x, y, _popup.Width, _popup.Height);
				// Only the overflow is measured in screen space; x and y stay in parent
				// coordinates and are shifted back by that overflow. For example, a Right of 850
				// on an 800-wide root moves x left by 50.
				Parent.ClientToScreen(ref rec);
				if (rec.Right > RootApp.Width)
					x += (RootApp.Width - rec.Right);
				if (rec.Bottom > RootApp.Height)
					y += (RootApp.Height - rec.Bottom);

				_popup.Visible = true;
                (RootApp as NevoSmart).ActiveView.CurrentVisibleView = _popup;
				Parent.ShowPopup(_popup, new PopupDelegate(PopupClosed), x, y);


			    if (DropDownOpening != null)
			    {
			        DropDownOpening();
			    }
			} else {
				// Closes with Cancel and raises the close events directly.
				_popup.Close(PopupResult.Cancel);
				_popup.Visible = false;
				FireMenuClosedEvent(PopupResult.Cancel);
			}
		}

		#region Nested Type: ListPopup

		/// <summary>
		/// Frames the shared ListPanel with margins, drawing a dark background shape and a themed
		/// border behind it.
		/// </summary>
		public class ListPopup : Popup
		{
			public const int MarginBottom = 21;

			public const int MarginLeft = 20;

			public const int MarginRight = 15;

			public const int MarginTop = 20;

			protected Drawable _background;

			protected Drawable _border;

			protected ContextMenu _contextMenu;

			protected ListPanel _list;

			/// <summary>
			/// Sized from the list as it is at construction; Layout resizes everything once the
			/// list has its final size.
			/// </summary>
			public ListPopup(ListPanel list, NevoTheme theme)
				: base (list.Width + MarginLeft + MarginRight,
				       list.Height + MarginTop + MarginBottom)
			{
				_list = list;
				_list.DrawDivider = true;
				_border = theme.CreateDropDownBackground(Width, Height);
				_background = new Shape(list.Width, list.Height, ShapeType.Rectangle, Color.FromArgb(0xff, 0x17, 0x17, 0x17));
				Add(MarginLeft, MarginTop, _background);
				Add(0, 0, _border);
				Add(MarginLeft, MarginTop, _list);
			}

			public event MouseMoveDelegate MouseMoved;

			public delegate void MouseMoveDelegate(int x, int y);

			/// <summary>
			/// The context menu is drawn after the base content, and its redraw flag is ORed into
			/// the result.
			/// </summary>
			public override bool Draw(int deltaMs)
			{
				var result = base.Draw(deltaMs);

				if (_contextMenu != null && _contextMenu.Visible)
				{
					result |= base.Draw(deltaMs, _contextMenu);
                }

				return result;
			}

			public override void HandleMove(int x, int y)
			{
				base.HandleMove(x, y);
				if (MouseMoved != null)
					MouseMoved(x, y);
			}

			/// <summary>
			/// The background is 10 larger than the list on each axis. The border and the popup are
			/// the list plus the margins, so a 120×250 list gives 155×291.
			/// </summary>
			public void Layout()
			{
				_background.Width = _list.Width + 10;
				_background.Height = _list.Height + 10;
				_border.Width = Width = _list.Width + MarginLeft + MarginRight;
				_border.Height = Height = _list.Height + MarginTop + MarginBottom;
			}

			public void SetContextMenu(ContextMenu menu)
			{
				_contextMenu = menu;
			}
		}

		#endregion

		public delegate void DropdownClosedDelegate(DropDownButton sender);

		/// <summary>
		/// The handler may move x and y; setting wasCorrection keeps its values instead of the
		/// default alignment.
		/// </summary>
		public delegate void SetListCoordinateDelegate(ref bool wasCorrection, ref int x, ref int y, DropDownButtonContainer container, Drawable list);
	}
}
