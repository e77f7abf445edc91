/*
 * Shows one picture as a fixed 75x110 tile, scaled to fit and centred, with an optional 40-pixel
 * text band beneath it. Init sizes the image from its texture's dimensions at construction time.
 * Because that texture may still be loading, Draw calls UpdateImageSize once after Loaded turns
 * true, redoing the fit with the real size. Dispose frees the texture.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Helpers;

namespace FENTETRO.Nevo.Controls.EPG.About
{
	internal class PictureItem : Panel, IDisposable
	{
		#region Constants

		public const int LabelHeight = 40;
		public const int Margin = 5;
		public const int PictureHeight = 110;
		public const int PictureLabelHeight = 135;
		public const int PictureWidth = 75;

		#endregion

		#region Fields

		protected Image _icon;
		protected string _label;
		protected LoadableTexture _picture;
		/// <summary>
		/// Guards the refit in Draw so that it runs only once per item.
		/// </summary>
		protected bool _pictureUpdated = false;
		protected NevoTheme _theme;

		#endregion

		#region Constructors and Destructors

		public PictureItem(Image image)
			: base(PictureWidth, PictureHeight)
		{
			_icon = image;
			Init();
		}

		/// <summary>
		/// When the label is non-empty, theme must be non-null, because Init asks it for the label
		/// font.
		/// </summary>
		public PictureItem(Image image, NevoTheme theme, string label)
			: base(PictureWidth, PictureHeight + LabelHeight)
		{
			_icon = image;
			_label = label;
			_theme = theme;
			Init();
		}

		#endregion

		#region Methods

		protected virtual void Init()
		{
			if (_icon != null)
			{
				// The size read on the next line comes from this texture, so Init expects the
				// image's texture to be a LoadableTexture.
				_picture = _icon.Texture as LoadableTexture;
				System.Drawing.Size sz = System.Drawing.Size.Empty;
				ImageHelper.CalBitmapAspectRatio(new System.Drawing.Size(_picture.Width, _picture.Height), new System.Drawing.Size(PictureWidth, PictureHeight), true, out sz);

				_icon.Width = sz.Width;
				_icon.Height = sz.Height;

				// Centres the image in the 75x110 box. For example, a fitted height of 80 gives y
				// = (110 - 80) / 2 = 15.
				Insert(CenterX - _icon.CenterX, (PictureHeight - _icon.Height) / 2, _icon, 0);
			}
			if (string.IsNullOrEmpty(_label) == false)
			{
				GLFont font = _theme.GetFont(10);
				Text t = new Text(font, _label, PictureWidth);
				Drawable l = null;
				// Measures the label wrapped to 75 pixels. Text taller than the 40-pixel band
				// scrolls as a marquee; otherwise a centred Label is used.
				if (t.Height > LabelHeight)
				{
					l = new MarqueeText(_label, font, PictureWidth, LabelHeight);
				}
				else
				{
					l = new Label(_label, font, PictureWidth, LabelHeight, Alignment.Center);
				}
				// Centres the label vertically in the band under the picture; a 20-pixel label
				// lands at y = 110 + (40 - 20) / 2 = 120.
				Add(0, PictureHeight + (LabelHeight - l.Height) / 2, l);
			}
		}

		/// <summary>
		/// Repeats the fit from Init against the texture's current size and also moves the existing
		/// image instead of inserting it again.
		/// </summary>
		protected void UpdateImageSize()
		{
			System.Drawing.Size sz = System.Drawing.Size.Empty;
			ImageHelper.CalBitmapAspectRatio(new System.Drawing.Size(_picture.Width, _picture.Height), new System.Drawing.Size(PictureWidth, PictureHeight), true, out sz);

			_icon.Width = sz.Width;
			_icon.Height = sz.Height;
			_icon.X = CenterX - _icon.CenterX;
			_icon.Y = (PictureHeight - _icon.Height) / 2;
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_picture != null)
			{
				_picture.FreeResource();
				_picture = null;
			}
		}

		public override bool Draw(int deltaMs)
		{
			// Waits until the texture has loaded so that the fit uses the real picture size rather
			// than the size it had before loading.
			if (_picture != null && _picture.Loaded && !_pictureUpdated)
			{
				_pictureUpdated = true;
				UpdateImageSize();
			}
			return base.Draw(deltaMs);
		}

		#endregion
	}
}
