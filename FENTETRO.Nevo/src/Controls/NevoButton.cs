/*
 * Lays out a button's icon and label side by side in landscape or stacked in portrait. It sizes
 * the button to fit, except that an up image fixes the width. Layout first totals the content
 * extent, then sets Width and Height, then places icon and label by the two alignments.
 * UpdateUpDown swaps the state images and re-runs Layout.
 */
namespace FENTETRO.Nevo.Controls
{
	using System;
	using com.fentetro.nevo.render;

	public class NevoButton : Button
	{
		/// <summary>
		/// Icon buttons get margin 20, padding 5 and an untruncated label; horizontal alignment is
		/// Hi when _icon is set, else Lo.
		/// </summary>
		public NevoButton(Drawable u, Drawable d, Drawable i, Text l) : base(u, d, i, l)
		{
			if (i != null)
			{
				this.Margin = 20;
				this.Padding = 5;
				if (l != null)
				{
					l.Truncate = false;
				}
			}
			base.HorizontalAlignment = (this._icon == null) ? Alignment.Lo : Alignment.Hi;
		}

		/// <summary>
		/// Replaces both state images at the origin, then lays out again because Width and Height
		/// depend on _up.
		/// </summary>
		protected void UpdateUpDown(Drawable u, Drawable d)
		{
			if (this._up != null)
			{
				base.Remove(this._up);
			}
			if (this._down != null)
			{
				base.Remove(this._down);
			}
			this._up = u;
			this._down = d;
			base.Add<Drawable>(0, 0, this._up);
			base.Add<Drawable>(0, 0, this._down);
			this.Layout();
		}
		protected override void Layout()
		{
			// val and num2 start at Margin; each element adds its size plus Padding along the flow
			// axis and widens the other axis to fit. Example, landscape, margin 20, padding 5,
			// icon 32×32, label 60×20: val = 20+37+65 = 122, and num2 = 32.
			int val = this.Margin;
			int num2 = this.Margin;
			if (this._icon != null)
			{
				switch (base.DisplayOrientation)
				{
					case Orientation.Landscape:
						val += (this._icon.Width + this.Padding);
						num2 = Math.Max(this._icon.Height, num2);
						break;

					case Orientation.Portrait:
						num2 += (this._icon.Height + this.Padding);
						val = Math.Max(this._icon.Width, val);
						break;
				}
			}
			if ((this._label != null) && !(string.IsNullOrEmpty(this._label.Value)))
			{
				switch (base.DisplayOrientation)
				{
					case Orientation.Landscape:
						val += (this._label.Width + this.Padding);
						num2 = Math.Max(this._label.Height, num2);
						break;

					case Orientation.Portrait:
						num2 += (this._label.Height + this.Padding);
						val = Math.Max(this._label.Width, val);
						break;
				}
			}
			// Drops the padding after the last element and adds the closing margin, so the
			// example's 122 becomes 117, then 137.
			val -= this.Padding;
			val += this.Margin;
			// With an up image, its width is used and the content width is ignored, while the
			// height still grows to fit the content.
			if (this._up != null)
			{
				this.Width = this._up.Width;
				this.Height = Math.Max(this._up.Height, num2);
			}
			else
			{
				if (this._down != null)
				{
					this.Width = Math.Max(this._down.Width, val);
					this.Height = Math.Max(this._down.Height, num2);
				}
				else
				{
					this.Width = val;
					this.Height = num2;
				}
			}
			int num = 0;
			switch (base.DisplayOrientation)
			{
				case Orientation.Landscape:
					switch (base.VerticalAlignment)
					{
						case Alignment.Lo:
							if (this._icon != null)
							{
								this._icon.Y = this.Padding;
							}
							if (this._label != null)
							{
								(this._label).Y = this.Padding;
							}
							break;

						case Alignment.Center:
							if (this._icon != null)
							{
								this._icon.Y = (this.Height - this._icon.Height) / 2;
							}
							if ((this._label != null) && !(string.IsNullOrEmpty(this._label.Value)))
							{
								(this._label).Y = (this.Height - (this._label).Height) / 2;
							}
							break;

						case Alignment.Hi:
							if (this._icon != null)
							{
								this._icon.Y = (this.Height - this._icon.Height) - this.Padding;
							}
							if (this._label != null)
							{
								(this._label).Y = ((this.Height - (this._label).Height) - this.Padding);
							}
							break;
					}
					num = 0;
					switch (base.HorizontalAlignment)
					{
						case Alignment.Lo:
							num = this.Margin;
							break;

						case Alignment.Center:
							// Centres the content without its two margins; with Width 137 and val
							// 137, (137 − 97)/2 = 20.
							num = (this.Width - (val - (this.Margin * 2))) / 2;
							break;

						case Alignment.Hi:
							// Right-aligns so the closing margin ends at the right edge.
							num = (this.Width - val) + this.Margin;
							break;
					}
					if (this._icon != null)
					{
						this._icon.X = num;
						num += this._icon.Width + this.Padding;
					}
					if ((this._label != null) && !(string.IsNullOrEmpty(this._label.Value)))
					{
						(this._label).X = num;
					}
					break;

				case Orientation.Portrait:
					switch (base.HorizontalAlignment)
					{
						case Alignment.Lo:
							if (this._icon != null)
							{
								this._icon.X = this.Padding;
							}
							if (this._label != null)
							{
								(this._label).X = this.Padding;
							}
							break;

						case Alignment.Center:
							if (this._icon != null)
							{
								this._icon.X = (this.Width - this._icon.Width) / 2;
							}
							if (this._label != null)
							{
								(this._label).X = (this.Width - (this._label).Width) / 2;
							}
							break;

						case Alignment.Hi:
							if (this._icon != null)
							{
								this._icon.X = (this.Width - this._icon.Width) - this.Padding;
							}
							if (this._label != null)
							{
								(this._label).X = ((this.Width - (this._label).Width) - this.Padding);
							}
							break;
					}
					num = 0;
					switch (base.VerticalAlignment)
					{
						case Alignment.Lo:
							num = this.Margin;
							break;

						case Alignment.Center:
							// num2 already includes the top margin, so centring uses the whole
							// stack height.
							num = (this.Height - num2) / 2;
							break;

						case Alignment.Hi:
							num = this.Height - num2;
							break;
					}
					if (this._icon != null)
					{
						this._icon.Y = num;
						num += this._icon.Height + this.Padding;
					}
					if (this._label != null)
					{
						// In portrait the label fills the width from its X to one margin short of
						// the edge, and all height below the icon.
						this._label.Truncate = false;
						(this._label).Width = (this.Width - this.Margin) - (this._label).X;
						(this._label).Y = num;
						(this._label).Height = this.Height - num;
					}
					break;
			}
		}
		/// <summary>
		/// Returns null when there is no icon or it is not a T.
		/// </summary>
		public T GetIcon<T>() where T: Drawable
		{
			return (this._icon as T);
		}
	}
}
