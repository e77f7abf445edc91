/*
 * Lays out list items in a scrolling grid that is Span cells deep across the fixed axis. With
 * Horizontal orientation, items fill columns top to bottom and the list scrolls sideways; with
 * Vertical, they fill rows and the list scrolls down. Size and span changes go through
 * CalculateMaxOffset, which recomputes the centering margins and the scroll limit before
 * AdjustOffset runs. DrawItems walks the controls under a running GL translation, wraps every Span
 * cells, and leaves a one-cell gap at _insertIndex while an item is being moved. GetIndexAt and
 * EnsureItemIsVisible use the same cell pitch of item size plus Padding.
 */
using System;

namespace com.fentetro.nevo.render {
	public class GridListPanel : ListPanel {
		protected int _marginLeft;
		protected int _marginTop;
		/// <summary>
		/// Number of cells across the non-scrolling axis; the Span setter only accepts positive
		/// values.
		/// </summary>
		protected int _span = 3;

		public GridListPanel(int width, int height, Orientation orientation, int span) : base(width, height, orientation) {
			_span       = span;
			ClipControls = true;
			Padding      = 30;
		}

		public override int Height {
			get {
				return base.Height;
			}
			// Margins and the scroll limit depend on the viewport size, so both are recomputed on
			// every resize.
			set {
				base.Height = value;
				CalculateMaxOffset();
			}
		}

		public int Span {
			get {
				return _span;
			}
			set {
				// Zero or negative values are ignored and the previous span is kept.
				if (value > 0) {
					_span = value;
					CalculateMaxOffset();
				}
			}
		}

		public override int TotalHeight {
			get {
				return CalculateTotalHeight(_controls.Count);
			}
		}

		public override int TotalWidth {
			get {
				return CalculateTotalWidth(_controls.Count);
			}
		}

		public override int Width {
			get {
				return base.Width;
			}
			set {
				base.Width = value;
				CalculateMaxOffset();
			}
		}

		/// <summary>
		/// Centers Span items and the Span-1 gaps between them on the cross axis. For example,
		/// Height 600, item height 150, Padding 30 and span 3 give (600 - 540 + 30) / 2 = 45.
		/// </summary>
		protected void CalculateMargins() {
			_marginTop = (Height - (_span * (ItemSize.Height + Padding)) + Padding) / 2;
			_marginLeft = (Width - (_span * (ItemSize.Width + Padding)) + Padding) / 2;
		}

		protected override void CalculateMaxOffset() {
			CalculateMargins();
			switch (_listOrientation) {
				case Orientation.Horizontal:
					_offsetMax = CalculateTotalWidth(_controls.Count) - Width;
					break;
				case Orientation.Vertical:
					_offsetMax = CalculateTotalHeight(_controls.Count) - Height;
					break;
			}

			// A list shorter than the viewport gets a small negative limit unless items are
			// centered.
			if (_offsetMax < 0 && !CenterItems)
			{
				_offsetMax = -VisibilityMargin;
			}

			AdjustOffset();
		}

		/// <summary>
		/// For Vertical, the result is ceil(count / span) rows plus a leading Padding. For
		/// Horizontal, it is one column of span cells plus the top margin, without the trailing
		/// Padding.
		/// </summary>
		protected int CalculateTotalHeight(int count) {
			int lastY = 0;
			int x = (int)Math.Ceiling(((double)count / (double)_span));

			switch (_listOrientation) {
				case Orientation.Horizontal:
					lastY = _span * (ItemSize.Height + Padding) + _marginTop - Padding;
					break;
				case Orientation.Vertical:
					lastY = (x * (ItemSize.Height + Padding)) + Padding;
					break;
			}

			return lastY;
		}

		/// <summary>
		/// Horizontal example: 7 items, span 3, item width 100 and Padding 30 give ceil(7/3) = 3
		/// columns and 3 * 130 + 30 = 420.
		/// </summary>
		protected int CalculateTotalWidth(int count) {
			int lastX = 0;
			int x = (int)Math.Ceiling(((double)count / (double)_span));

			switch (_listOrientation) {
				case Orientation.Horizontal:
					lastX = (x * (ItemSize.Width + Padding)) + Padding;
					break;
				case Orientation.Vertical:
					lastX = _span * (ItemSize.Width + Padding) + _marginLeft - Padding;
					break;
			}

			return lastX;
		}

		/// <summary>
		/// x and y mirror the total translation applied so far, so Translate(-x, -y) returns to the
		/// panel origin. i counts the cells filled in the current row or column.
		/// </summary>
		protected override bool DrawItems(int deltaMs) {
			bool needsRedraw = false;
			if (_controls.Count > 0) {
				int i = 0;
				int x = 0, y = 0;
				int incX = 0, incY = 0;
				switch (_listOrientation) {
					case Orientation.Horizontal:
						x  = -_offsetCurrent;
						y  = _marginTop;
						incY = ItemSize.Height + Padding;
						break;
					case Orientation.Vertical:
						x  = _marginLeft;
						y  = -_offsetCurrent;
						incX = ItemSize.Width + Padding;
						break;
				}

				GLView.Translate(x, y, 0);
					
				for (int j = 0; j < _controls.Count; j++)
				{
					Drawable d = _controls[j];

					// When the item moves toward the front, the empty slot is taken before the
					// control at the insert index is drawn.
					if (j == _insertIndex && _insertIndex < _selectedIndex)
					{
						GLView.Translate(incX, incY, 0);
						x += incX;
						y += incY;
						if (++i >= _span)
						{
							WrapRow(ref x, ref y);
							i = 0;
						}
					}

					// The position is stored on the control so Contains can test it before
					// drawing.
					d.X = x;
					d.Y = y;					
					if (Contains(d))
					{						
						if (j == _selectedIndex && SelectedBackground != null)
						{
							DrawSelectedBackground(deltaMs);
						}
						// While an insert index is set, the selected item itself is not drawn;
						// only its background and the gap mark it.
						if (_insertIndex < 0 || j != _selectedIndex)
						{
							needsRedraw |= d.Draw(deltaMs);
						}
					}

					GLView.Translate(incX, incY, 0);
					x += incX;
					y += incY;

					// When the item moves toward the back, the gap follows the control at the
					// insert index, wrapping first if that control completed the row.
					if (j == _insertIndex && _insertIndex > _selectedIndex)
					{
						if (++i >= _span)
						{
							WrapRow(ref x, ref y);
							i = 0;
						}
						GLView.Translate(incX, incY, 0);
						x += incX;
						y += incY;
					}

					i++;
					// After the last control the whole translation is undone, so later drawing
					// starts from the panel origin.
					if (j == _controls.Count - 1)
					{
						GLView.Translate(-x, -y, 0);
					}
					else if (i >= _span)
					{						
						GLView.Translate(-x, -y, 0);
						switch (_listOrientation)
						{
							case Orientation.Horizontal:
								x += ItemSize.Width + Padding;
								y = _marginTop;
								break;
							case Orientation.Vertical:
								x = _marginLeft;
								y += ItemSize.Height + Padding;
								break;
						}
						GLView.Translate(x, y, 0);
						i = 0;
					}
				}
			}
			return needsRedraw;
		}

		/// <summary>
		/// Undoes the running translation, moves to the start of the next column or row at the
		/// margin, then reapplies the new translation.
		/// </summary>
		private void WrapRow(ref int x, ref int y) {
			GLView.Translate(-x, -y, 0);
			switch (_listOrientation)
			{
				case Orientation.Horizontal:
					x += ItemSize.Width + Padding;
					y = _marginTop;
					break;
				case Orientation.Vertical:
					x = _marginLeft;
					y += ItemSize.Height + Padding;
					break;
			}
			GLView.Translate(x, y, 0);
		}

		protected override int GetIndexAt(int x, int y) {
			int index = -1;
			switch (_listOrientation)
			{
				case Orientation.Horizontal:
					// Horizontal example: x 140, offset 0, item width 100 and Padding 30 give
					// column floor(170/130) = 1. If y - _marginTop is 50 with item height 100, the
					// row is 0, so the index is 0 + 1*3 = 3. Taps in margins or past the last item
					// can give indexes outside the list.
					int dx = (int)Math.Floor((((float) (x + _offsetCurrent + Padding)/(float) (ItemSize.Width + Padding))));
					index = (int)Math.Floor((((float) (y - _marginTop)/(float) (ItemSize.Height + Padding)))) + (dx * _span);
					break;
				case Orientation.Vertical:
					int dy = (int)Math.Floor((((float)(y + _offsetCurrent + Padding) / (float)(ItemSize.Height + Padding))));
					index = (int)Math.Floor((((float)(x - _marginLeft) / (float)(ItemSize.Width + Padding)))) + (dy * _span);
					break;
			}
			return index;
		}

		public override void EnsureItemIsVisible(int index) {
			// Scrolls only when the content is longer than the viewport. offsetMin puts the item's
			// row or column VisibilityMargin past the leading edge. offsetMax is the smallest
			// offset that still shows the item's far edge plus the margin, and the current offset
			// is pulled into that window.
			if (_offsetMax > 0)
			{
				int offsetMax = 0;
				int offsetMin = 0;
				switch (_listOrientation)
				{
					case Orientation.Horizontal:
						offsetMin = (index / _span) * (ItemSize.Width + Padding) - VisibilityMargin;
						offsetMax = VisibilityMargin * 2 + offsetMin + ItemSize.Width - Width;
						break;
					case Orientation.Vertical:
						offsetMin = (index / _span) * (ItemSize.Height + Padding) - VisibilityMargin;
						offsetMax = VisibilityMargin * 2 + offsetMin + ItemSize.Height - Height;
						break;
				}
				
				if (_offsetCurrent < offsetMax)
				{
					_offsetCurrent = offsetMax;
				}
				else if (_offsetCurrent > offsetMin)
				{
					_offsetCurrent = offsetMin;
				}
			}
		}

		/// <summary>
		/// Sizes the panel to hold exactly count items; each setter recalculates the scroll limit.
		/// </summary>
		public override void FitVisibleItems(int count) {
			if (count > 0) {
				Height = CalculateTotalHeight(count);
				Width  = CalculateTotalWidth(count);
			}
		}
	}
}
