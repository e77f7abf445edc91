/*
 * Places a panel's controls in a grid that is Span cells deep across one axis, centering each
 * control inside its cell. Every change to the cell size, the span or the child list calls
 * Relayout, which recomputes all positions from each control's index. The cell size starts empty,
 * so positions only become meaningful once CellWidth and CellHeight are set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace com.fentetro.nevo.render {
	public class GridPanel : Panel {
		protected Size _cellSize = Size.Empty;
		protected int _margin = 10;
		protected Orientation _orientation = Orientation.Vertical;
		protected int _span = 3;

		public GridPanel(int width, int height, Orientation orientation, int span) : base(width, height) {
			_orientation = orientation;
			_span        = span;
		}

		public int CellHeight {
			get {
				return _cellSize.Height;
			}
			set {
				_cellSize.Height = value;
				Relayout();
			}
		}

		public int CellWidth {
			get {
				return _cellSize.Width;
			}
			set {
				_cellSize.Width = value;
				Relayout();
			}
		}

		public int Span {
			get {
				return _span;
			}
			set {
				if (value > 0) {
					_span = value;
					Relayout();
				}
			}
		}

		/// <summary>
		/// Horizontal fills columns, with column i / span and row i % span; Vertical swaps the two.
		/// The cross axis is centered by the pad, and the other axis starts at _margin. For
		/// example, Height 400, span 3 and cell height 100 give ypad 50, so in Horizontal mode
		/// control 4 with height 60 lands at Y = 20 + 100 + 50 = 170.
		/// </summary>
		protected void Relayout() {
			int ypad = ((Height - (_span*_cellSize.Height))/2);
			int xpad = ((Width - (_span*_cellSize.Width))/2);
			switch (_orientation) 
			{
				case Orientation.Horizontal:
		            for (int i=0; i<_controls.Count; i++)
			        {
				        Drawable d = _controls[i];
					    d.X = (_cellSize.Width-d.Width)/2 + (i/_span) * _cellSize.Width + _margin;
					    d.Y = (_cellSize.Height-d.Height)/2 + (i%_span) * _cellSize.Height + ypad;
			        }
					break;
				case Orientation.Vertical:
		            for (int i=0; i<_controls.Count; i++)
			        {
				        Drawable d = _controls[i];
					    d.X = (_cellSize.Width -d.Width) /2 + (i%_span) * _cellSize.Width + xpad;
					    d.Y = (_cellSize.Height - d.Height)/2 + (i/_span) * _cellSize.Height + _margin;
			        }
					break;
			}
		}
		
		public void Add(Drawable d)
		{		
			Add(0, 0, d);
			Relayout();
		}

		/// <summary>
		/// Positions are computed once, after every control has been added; a null list is ignored.
		/// </summary>
		public void Add(List<Drawable> controls) {
			if (controls != null) {
				foreach (var c in controls) {
					Add(0, 0, c);
				}

				Relayout();
			}
		}
	}
}
