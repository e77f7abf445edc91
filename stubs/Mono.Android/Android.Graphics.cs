// Stand-in of Android.Graphics: Bitmap holds 32-bit ARGB pixels in a System.Drawing bitmap, so
// PNG files decode for real (BitmapFactory) and GetPixel/GetPixels return Android's ARGB ints;
// Canvas draws bitmaps onto bitmaps; Rect and Paint as the app uses them.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Android.Runtime;
using SD = System.Drawing;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		SD.Bitmap _image;
		readonly Config _config;

		internal Bitmap(SD.Bitmap image, Config config)
		{
			_image = image;
			_config = config ?? Config.Argb8888;
		}

		internal SD.Bitmap Image
		{
			get
			{
				if (_image == null)
					throw new Java.Lang.IllegalStateException("Can't call on a recycled bitmap");
				return _image;
			}
		}

		public int Width { get { return Image.Width; } }
		public int Height { get { return Image.Height; } }

		public Config GetConfig() { return _config; }

		public sealed class Config : Java.Lang.Object
		{
			readonly string _name;
			Config(string name) { _name = name; }
			public static readonly Config Argb8888 = new Config("ARGB_8888");
			public override string ToString() { return _name; }
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			readonly string _name;
			CompressFormat(string name) { _name = name; }
			public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
			public static readonly CompressFormat Png = new CompressFormat("PNG");
			public override string ToString() { return _name; }
		}

		/// <summary>A transparent bitmap of the size.</summary>
		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			var img = new SD.Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (var g = SD.Graphics.FromImage(img))
				g.Clear(SD.Color.Transparent);
			return new Bitmap(img, config);
		}

		public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
		{
			var b = CreateBitmap(width, height, config);
			b.SetPixels(colors, 0, width, 0, 0, width, height);
			return b;
		}

		public static Bitmap CreateBitmap(Bitmap src)
		{
			return new Bitmap(src.Image.Clone(new SD.Rectangle(0, 0, src.Width, src.Height), PixelFormat.Format32bppArgb), src._config);
		}

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			return new Bitmap(source.Image.Clone(new SD.Rectangle(x, y, width, height), PixelFormat.Format32bppArgb), source._config);
		}

		/// <summary>The ARGB colour at (x, y).</summary>
		public int GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
				throw new Java.Lang.IllegalArgumentException("x and y must be inside the bitmap");
			return Image.GetPixel(x, y).ToArgb();
		}

		/// <summary>
		/// There is no bounds check, unlike Android, which throws IllegalArgumentException. A point
		/// outside the bitmap throws ArgumentOutOfRangeException from System.Drawing instead.
		/// </summary>
		public void SetPixel(int x, int y, int color)
		{
			Image.SetPixel(x, y, SD.Color.FromArgb(color));
		}

		/// <summary>Copies the ARGB pixels of the area (x, y, width, height) into pixels, row by row stride apart from offset.</summary>
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			// There is no check that the stride is at least the width or that the array is large
			// enough, unlike Android, which throws IllegalArgumentException for both.
			if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > Width || y + height > Height)
				throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
			if (width == 0 || height == 0)
				return;
			var data = Image.LockBits(new SD.Rectangle(x, y, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				var row = new int[width];
				for (int r = 0; r < height; r++)
				{
					Marshal.Copy(data.Scan0 + r * data.Stride, row, 0, width);
					Array.Copy(row, 0, pixels, offset + r * stride, width);
				}
			}
			finally
			{
				Image.UnlockBits(data);
			}
		}

		/// <summary>
		/// There are no checks on the area, stride or array, unlike Android. An area outside the
		/// bitmap fails in LockBits with ArgumentException instead of Android's
		/// IllegalArgumentException.
		/// </summary>
		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			if (width == 0 || height == 0)
				return;
			var data = Image.LockBits(new SD.Rectangle(x, y, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			try
			{
				for (int r = 0; r < height; r++)
					Marshal.Copy(pixels, offset + r * stride, data.Scan0 + r * data.Stride, width);
			}
			finally
			{
				Image.UnlockBits(data);
			}
		}

		/// <summary>Writes the image as PNG or JPEG.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (format == CompressFormat.Jpeg)
			{
				var codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
				var ps = new EncoderParameters(1);
				// A quality outside 0 to 100 is clamped into range, unlike Android, which throws
				// IllegalArgumentException. For example, 150 is treated as 100.
				ps.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(0, Math.Min(100, quality)));
				Image.Save(stream, codec, ps);
			}
			else
			{
				Image.Save(stream, ImageFormat.Png);
			}
			// This is always true, unlike Android, which returns false when compressing fails;
			// here a failure throws from Save instead.
			return true;
		}

		public void Recycle()
		{
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Recycle();
			base.Dispose(disposing);
		}
	}

	public sealed class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		/// <summary>Decodes a PNG, JPEG, GIF or BMP stream; null when the data is no image.</summary>
		public static Bitmap DecodeStream(Stream stream)
		{
			return DecodeStream(stream, null, null);
		}

		/// <summary>
		/// The outPadding argument is ignored, unlike Android, which fills it with a nine-patch's
		/// padding.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null)
				return null;
			try
			{
				var ms = new MemoryStream();
				stream.CopyTo(ms);
				ms.Position = 0;
				using (var decoded = new SD.Bitmap(ms))
				{
					if (opts != null)
					{
						opts.OutWidth = decoded.Width;
						opts.OutHeight = decoded.Height;
						if (opts.InJustDecodeBounds)
							return null;
					}
					var copy = new SD.Bitmap(decoded.Width, decoded.Height, PixelFormat.Format32bppArgb);
					using (var g = SD.Graphics.FromImage(copy))
					{
						g.Clear(SD.Color.Transparent);
						g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
						g.DrawImage(decoded, new SD.Rectangle(0, 0, decoded.Width, decoded.Height));
					}
					return new Bitmap(copy, Bitmap.Config.Argb8888);
				}
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (ExternalException)
			{
				return null;
			}
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			if (data == null)
				return null;
			return DecodeStream(new MemoryStream(data, offset, length));
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			if (data == null)
				return null;
			return DecodeStream(new MemoryStream(data, offset, length), null, opts);
		}
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		FilterBitmap = 2,
		Dither = 4,
		UnderlineText = 8,
		StrikeThruText = 16,
		FakeBoldText = 32,
		LinearText = 64,
		SubpixelText = 128,
	}

	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		public Paint([GeneratedEnum] PaintFlags flags) { Flags = flags; }
		public PaintFlags Flags { get; set; }
		public bool FilterBitmap { get { return (Flags & PaintFlags.FilterBitmap) != 0; } set { Flags = value ? Flags | PaintFlags.FilterBitmap : Flags & ~PaintFlags.FilterBitmap; } }
	}

	public sealed class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public Rect(Rect r) { Set(r.Left, r.Top, r.Right, r.Bottom); }

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
		public int CenterX() { return (Left + Right) / 2; }
		public int CenterY() { return (Top + Bottom) / 2; }
		public bool IsEmpty { get { return Left >= Right || Top >= Bottom; } }
		public bool Contains(int x, int y) { return x >= Left && x < Right && y >= Top && y < Bottom; }
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
		public override string ToString() { return string.Format("Rect({0}, {1} - {2}, {3})", Left, Top, Right, Bottom); }
	}

	/// <summary>Draws onto a mutable bitmap.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap _bitmap;
		SD.Graphics _g;

		public Canvas() { }

		public Canvas(Bitmap bitmap)
		{
			_bitmap = bitmap;
			_g = SD.Graphics.FromImage(bitmap.Image);
			_g.CompositingMode = SD.Drawing2D.CompositingMode.SourceOver;
		}

		SD.Graphics G
		{
			get
			{
				if (_g == null)
					throw new Java.Lang.IllegalStateException("Canvas has no bitmap");
				return _g;
			}
		}

		public int Width { get { return _bitmap == null ? 0 : _bitmap.Width; } }
		public int Height { get { return _bitmap == null ? 0 : _bitmap.Height; } }

		static void Filter(SD.Graphics g, Paint paint)
		{
			g.InterpolationMode = paint != null && paint.FilterBitmap ? SD.Drawing2D.InterpolationMode.HighQualityBilinear : SD.Drawing2D.InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = SD.Drawing2D.PixelOffsetMode.Half;
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			Filter(G, paint);
			G.DrawImage(bitmap.Image, new SD.RectangleF(left, top, bitmap.Width, bitmap.Height));
		}

		/// <summary>Draws the src part (whole bitmap when null) scaled into dst.</summary>
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			Filter(G, paint);
			var s = src == null ? new SD.Rectangle(0, 0, bitmap.Width, bitmap.Height) : new SD.Rectangle(src.Left, src.Top, src.Width(), src.Height());
			G.DrawImage(bitmap.Image, new SD.Rectangle(dst.Left, dst.Top, dst.Width(), dst.Height()), s, SD.GraphicsUnit.Pixel);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _g != null)
			{
				_g.Dispose();
				_g = null;
			}
			base.Dispose(disposing);
		}
	}
}
