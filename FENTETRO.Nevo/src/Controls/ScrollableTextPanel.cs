/*
 * Word-wraps text into one Text item per line inside a portrait list, and re-wraps whenever Text
 * is set.
 */
namespace FENTETRO.Nevo.Controls
{
	using System.Collections.Generic;
	using com.fentetro.nevo.render;
	using System;
	using System.Drawing;

	public class ScrollableTextPanel : ListPanel
	{
		private GLFont _font;
		private string _text = string.Empty;
		public Color Tint;

		public ScrollableTextPanel(string text, GLFont font, int width, int height) : base(width, height, Orientation.Portrait)
		{
			this._font = font;
			this.Text = text;
		}

		private void RefreshList()
		{
			this.Clear();

			if (!string.IsNullOrEmpty(this._text))
			{
				// Line breaks are padded with spaces so they split out as their own tokens. Each
				// one flushes the current line and adds an empty one, so "a\nb" gives "a", "",
				// "b".
				string str = this._text.Replace("\r\n", "\n").Replace("\n", " \n ");

				List<string> list = new List<string>();
				string[] strArray = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string str2 = string.Empty;

				foreach (string str3 in strArray)
				{
					if (str3 == "\n")
					{
						if (!(string.IsNullOrEmpty(str2)))
						{
							list.Add(str2);
						}
						list.Add(string.Empty);
						str2 = string.Empty;
					}
					else
					{
						// A word joins the line only while the joined string measures narrower
						// than ItemSize.Width.
						if (this._font.MeasureString(str2 + " " + str3) < this.ItemSize.Width)
						{
							if (!(string.IsNullOrEmpty(str2)))
							{
								str2 = str2 + " " + str3;
							}
							else
							{
								str2 = str3;
							}
						}
						else
						{
							list.Add(str2);
							str2 = str3;
						}
					}
				}

				if (str2.Length > 0)
				{
					list.Add(str2);
				}

				foreach (string str4 in list)
				{
					Text drawable = new Text(this._font, str4);
					// Tint is read here, so a change to it shows only when Text is next set.
					drawable.Tint = this.Tint;
					this.Add(drawable);
				}
			}
		}

		public string Text
		{
			get
			{
				return this._text;
			}

			set
			{
				this._text = value;
				// The width leaves Padding on both sides and has to be set before RefreshList
				// wraps to it.
				this.ItemSize = new Size(this.Width - (this.Padding * 2), this._font.FontHeight);
				this.RefreshList();
			}
		}
	}
}
