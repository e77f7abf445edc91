/*
 * Horizontal list that pages one item at a time, each item as large as the panel. HandleDown
 * records where a drag starts. Both the fling animation and a plain release then call MoveToItem,
 * which snaps one item from that start and raises StepChanged.
 */
using System;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
	public class TourListPanel:ListPanel
	{
		public event IntDelegate StepChanged;
		private const int DublicateRepeatMillisecondsLimit = 40; //40ms - 25 FPS

		int _startOffset;
		int _stepWidth;
		private DateTime _lastDateTimeScroll = DateTime.Now;

		public TourListPanel(int width, int height)
			:base(width,height,Orientation.Landscape)
		{
			_stepWidth = width;
			AllowSorting = false;
			ItemSize = new System.Drawing.Size(width,height);
			DrawScrollPosition = false;
            FitVisibleItems(1);
		}

		void MoveToItem(int dir)
		{
			// Snaps once the fling stops or has travelled a full item width; with items 320 wide,
			// start 640 and dir 1, Offset becomes 960 and item 3.
			if (_scrollSpeed == 0 || Math.Abs(_startOffset - Offset) >= ItemSize.Width)
			{
				_scrollSpeed = 0;
				Offset = _startOffset+ dir * ItemSize.Width;
				int item = Offset / ItemSize.Width;
				EnsureItemIsVisible(item);
				if (StepChanged != null)
					StepChanged(item);
			}

		}

		protected override bool AnimateList(int deltaMs)
		{
			if (!_isMouseDown)
			{
				if (_scrollSpeed == 0)
					return false;

				// Speed decays 10% per frame and is zeroed when the offset stops moving, as at the
				// list's end.
				int offsetBase = _offsetCurrent;
				var dir = _scrollSpeed > 0 ? 1 : -1;
				Offset += (int)(_scrollSpeed * deltaMs);
				_scrollSpeed *= 0.9f;

				if (offsetBase == _offsetCurrent)
					_scrollSpeed = 0;

				MoveToItem(dir);
			}
			return true;
		}

		public override bool HandleDown(int x, int y)
		{
			_startOffset = Offset;
			return base.HandleDown(x, y);
		}

		public override bool HandleUp(int x, int y)
		{
			if (_scrollSpeed == 0 && Offset - _startOffset != 0)
			{
				var dir = (_startOffset - Offset < 0) ? 1 : -1;
				MoveToItem(dir);
			}
			return base.HandleUp(x, y);
		}
	}
}
