/*
 * Shows a row or column of page indicators, one per item with one marked as selected, placed
 * against a container.
 */
namespace FENTETRO.Nevo.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using com.fentetro.nevo.render;

	public class SelectedItemIndicator : FlowPanel
	{
		private readonly Panel _container;
		private readonly bool _isHorizontal;
		private readonly NevoTheme _theme;
		private bool _isAllowedClickEvent = true;

		public SelectedItemIndicator(bool isHorizontal, NevoTheme theme, Panel container, bool isAllowedClickEvent = true)
			: base(0, 0)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			this._container = container;
			this._isAllowedClickEvent = isAllowedClickEvent;

			this._theme = theme;
			this._isHorizontal = isHorizontal;
		}

		/// <summary>
		/// When clicks are disallowed, a release is reported unhandled and never reaches the base.
		/// </summary>
		public override bool HandleUp(int x, int y)
		{
			if (!this._isAllowedClickEvent)
			{
				return false;
			}

			return base.HandleUp(x, y);
		}

		/// <summary>
		/// Rebuilds and resizes the indicators. An out-of-range selectedIndex leaves the panel
		/// unchanged, and any exception is caught and ignored.
		/// </summary>
		public void InitIndicatorsPanel(int selectedIndex, int controlsCount)
		{
			try
			{
				var indicatorBorderTowardsFocus = this._isHorizontal
													  ? new Point(20, 20)
													  : new Point(10, 12);

				if (selectedIndex >= 0 && selectedIndex < controlsCount)
				{
					var indicators = new List<Drawable>();
					for (int index = 0; index < controlsCount; index++)
					{
						bool isSelected = (index == selectedIndex);
						var indicator = this._theme.CreateTourPageIndicator(isSelected);
						indicators.Add(indicator);
					}
					int maxWidth = indicators.Select(t => t.Width).Max();
					int maxHeight = indicators.Select(t => t.Height).Max();

					if (this._isHorizontal)
					{
						// Horizontal example: 5 indicators 16 wide give 5·16 + 6·20 = 200, centred
						// along the container's bottom; in vertical mode the column is centred
						// down the left edge.
						this.Width = (indicators.Count * maxWidth) + (indicators.Count + 1) * indicatorBorderTowardsFocus.X;
						this.Height = (maxHeight + indicatorBorderTowardsFocus.Y * 2);
						this.X = (this._container.Width - this.Width) / 2;
						this.Y = this._container.Height - this.Height;
					}
					else
					{
						this.Height = (indicators.Count * maxHeight) + (indicators.Count + 1) * indicatorBorderTowardsFocus.Y;
						this.Width = (maxWidth + indicatorBorderTowardsFocus.X * 2);
						this.Y = (this._container.Height - this.Height) / 2;
						this.X = 0;
					}

					FlowOrientation = this._isHorizontal ? Orientation.Landscape : Orientation.Portrait;
					Padding.Width = indicatorBorderTowardsFocus.X;
					Padding.Height = indicatorBorderTowardsFocus.Y;

					Clear();
					foreach (var indicator in indicators)
					{
						Add(indicator);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Presses only the Toggle at index and releases the rest; out-of-range indices are
		/// ignored, and items that are not Toggles are skipped.
		/// </summary>
		public void SelectIndex(int index)
		{
			if (index >= 0 && index < this.Count)
			{
				for (int i = 0; i < this.Count; i++)
				{
					var item = this[i] as com.fentetro.nevo.render.Toggle;
					if (item != null)
					{
						item.IsPressed = (i == index);
					}
				}
			}
		}
	}
}
