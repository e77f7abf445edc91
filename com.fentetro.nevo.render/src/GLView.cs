using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Opengl;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Nio;
using OpenTK;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using Action = System.Action;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Android view that runs the OpenGL ES render loop, loads textures and forwards touch and key input to the app.
	/// </summary>
	public class GLView : AndroidGameView, App.ISystemServices, App.ITextureLoader
	{
		private enum LoadingLogoResources
		{
			splashlogo,
			progress_1,
			progress_2,
			progress_3,
			progress_4,
			progress_5,
			progress_6,
			progress_7,
			progress_8
		};

		private static bool _loading = false;
		private static uint _textureCurrent = 0;
		private static int[] vertices = new int[8];
		private BoolDelegate _KeyboardStatusChanged;

		// Hardcoded height for keyboard in Portrait and Landscape, see OnMeasure for implementation if the height is changing
		private const int KeyboardHeight = 375;

		// not sure about the status bar content, we are keeping it constant for now
		private const int StatusBarHeight = 48;
		private const int KeyboardAdditionalOffset = 20;
		private bool _keyboardShowing = false;
		private int _prevWidth;
		private App _app;
		private Texture[] _textures;
		private EmptyDelegate _textureCallback;
		private object _lockExternalTextures = new object();
		private volatile bool _redraw, _eventReceived, _resize;
		private Panel _defaultPanel;
		private BusyAnimation _animation;
		private TextureAtlas _defaultTexture;
		private App.InputType _inputType = App.InputType.Text;
		private Rectangle _rectInput = Rectangle.Empty;
		private List<ExternalTextureInfo> _externalTextures = new List<ExternalTextureInfo>();
		private Dictionary<uint, Texture> _loadedTextures = new Dictionary<uint, Texture>();
		private DateTime _lastDraw = DateTime.Now;
		private bool _initialized = false;
		private static GLView _instance = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GLView"/> class using Java code.
		/// </summary>
		/// <param name="c">The c.</param>
		public GLView(Context c, App app) : base(c)
		{
			Initialize();
			_app = app;
			DebugLine("Create");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GLView"/> class using Android Designer.
		/// </summary>
		/// <param name="c">The c.</param>
		/// <param name="attrs">The attrs.</param>
		public GLView(Context c, IAttributeSet attrs) : base(c, attrs)
		{
			Initialize();
			DebugLine("Create");
		}

		public GLView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
	: base(handle, transfer)
		{
			Initialize();
			DebugLine("Create");
		}

		public App App
		{
			get { return _app; }
			set { _app = value; }
		}

		void Initialize()
		{
			// we are asking for OpenTK GLES v1.1
			this.GLContextVersion = OpenTK.Graphics.GLContextVersion.Gles1_1;
			Focusable = true;
			FocusableInTouchMode = true;

			SoundEffectsEnabled = true;

			_instance = this;
		}

		protected override void CreateFrameBuffer()
		{
			DebugLine("CreateFrameBuffer");

			DebugLine(string.Format("********** Memory Before: {0} used, {1} free, {2} total", Android.OS.Debug.NativeHeapAllocatedSize, Android.OS.Debug.NativeHeapFreeSize, Android.OS.Debug.NativeHeapSize));

			base.CreateFrameBuffer();

		}

		protected override void DestroyFrameBuffer()
		{
			_textures = null;
			_textureCallback = null;

			if (_app != null)
			{
				_app.FrameBufferDestroyed();
			}

			UnloadTextures();

			DebugLine("DestroyFrameBuffer");
			base.DestroyFrameBuffer();		
		}

		protected override void OnLoad(EventArgs e)
		{
			DebugLine("OnLoad");

			base.OnLoad(e);

			this.MakeCurrent();

			Start();
		}


		protected override void OnDisposed(EventArgs e)
		{
			DebugLine("Disposed");

			base.OnDisposed(e);
		}

		public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
		{
			outAttrs.ActionLabel = null;
			switch (_inputType)
			{
				case App.InputType.Text:
					outAttrs.InputType = InputTypes.Null;
					break;

				case App.InputType.Email:
					outAttrs.InputType = InputTypes.TextVariationEmailAddress;
					break;

				case App.InputType.Number:
					outAttrs.InputType = InputTypes.ClassNumber;
					break;

				case App.InputType.Phone:
					outAttrs.InputType = InputTypes.ClassPhone;
					break;

				case App.InputType.URL:
					outAttrs.InputType = InputTypes.TextVariationUri;
					break;

				default:
					outAttrs.InputType = InputTypes.Null;
					break;
			}

			return new BaseInputConnection(this, false);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			try
			{
				var activity = (Android.App.Activity)Context;
				Rect rect = new Rect();
				activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);                
				int statusBarHeight = rect.Top;

			    // The keyboard is treated as gone once the visible frame covers the display except
			    // for 48 px or less (status-bar size). The check runs only while the window has
			    // focus, so losing focus does not count as closing.
			    if ((activity.WindowManager.DefaultDisplay.Height - statusBarHeight - rect.Height()) <= 48  && this._keyboardShowing && activity.HasWindowFocus)
					{
						DebugLine("GLView: keyboard is hidden...");
						if (_KeyboardStatusChanged != null)
							_KeyboardStatusChanged(false);
						this._app.Y = 0;
						this._keyboardShowing = false;
						this._eventReceived = true;
					}
					else if (this._keyboardShowing && this._rectInput != Rectangle.Empty && (this._rectInput.Bottom + KeyboardAdditionalOffset) > rect.Bottom)
					{
					this._app.Y = (rect.Height() - this._rectInput.Bottom - KeyboardAdditionalOffset);
					}
			}
			catch (System.Exception ex)
			{
				DebugLine(ex.StackTrace);
			}
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		public override bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// Input is dropped while a texture batch is loading, since the splash panel is showing
			// instead of the app.
			if (_textures == null)
			{
				switch (e.KeyCode)
				{
					case Keycode.Back:
						// Back is passed as 0 and Delete as -1; other keys pass their Unicode
						// value, which may be 0 for keys with no character.
						_app.HandleKey(0);
						break;

					case Keycode.Del:
						_app.HandleKey(-1);
						break;

					case Keycode.VolumeUp:
					case Keycode.VolumeDown:
					case Keycode.VolumeMute:
					case Keycode.AltLeft:
					case Keycode.AltRight:
					case Keycode.ShiftLeft:
					case Keycode.ShiftRight:
						break;

					default:
						_app.HandleKey(e.UnicodeChar);
						break;
				}
				_eventReceived = true;
			}
			return true;
		}

		public override bool OnKeyMultiple([Android.Runtime.GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
		{
			if (_textures == null)
			{
				switch (e.KeyCode)
				{
					case Keycode.Back:
						_app.HandleKey(0);
						break;

					case Keycode.Del:
						_app.HandleKey(-1);
						break;

					case Keycode.VolumeUp:
					case Keycode.VolumeDown:
					case Keycode.VolumeMute:
					case Keycode.ShiftLeft:
					case Keycode.ShiftRight:
						break;

					default:
						if (e.Characters.Length > 0)
						{
							int chr = e.Characters[0];
							_app.HandleKey(chr);
						}
						break;
				}
				_eventReceived = true;
			}
			return true;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			base.OnTouchEvent(e);

			if (_textures == null)
			{
				try
				{
					int x = (int)e.GetX();
					// Touches are moved back by the keyboard shift, so the app gets coordinates in
					// its own unshifted space.
					int y = (int)e.GetY() - _app.Y;
					switch (e.Action)
					{
						case MotionEventActions.Down:
							// Tapping outside the input box closes the keyboard, and that tap is
							// not passed to the app as a down event.
							if (_keyboardShowing && !_rectInput.Contains(x, y))
							{
								ShowKeyboard(false, Rectangle.Empty, App.InputType.Text);
							}
							else
							{
								_app.HandleDown(x, y);
							}
							break;

						case MotionEventActions.Move:
							_app.HandleMove(x, y);
							break;

						case MotionEventActions.Up:
						case MotionEventActions.Cancel:
							_app.HandleUp(x, y);
							break;
					}
					_eventReceived = true;
				}
				catch (System.Exception exception)
				{
					DebugLine(exception.ToString());
				}
			}
			return true;
		}

		protected override void OnResize(EventArgs e)
		{
			_resize = true;
			DebugLine("OnResize");
			base.OnResize(e);

			try
			{
				this.MakeCurrent();                
				DebugLine("FrameBufferCreated...");
				_app.FrameBufferCreated(this, this, this.Width, this.Height);
			}
			catch (System.Exception ex)
			{
				DebugLine(ex.ToString());
			}

			// These flags are cleared here, but _resize causes a full redraw on the next frame
			// anyway.
			_redraw = false;
			_eventReceived = false;
			_prevWidth = this.Width;
		}

		public override void Resume()
		{
			DebugLine("Resume");

			base.Resume();

			_app.Resume();
		}

		public override void Pause()
		{
			DebugLine("Pause");

			// The app is paused before the GL view pauses, while the context may still be current;
			// Resume runs in reverse order.
			_app.Pause();
			base.Pause();

		}

		private void VerifyPath(string path)
		{
			var dir = System.IO.Path.GetDirectoryName(path);
			var name = System.IO.Path.GetFileName(path);
			foreach (var asset in Context.Assets.List(dir))
			{
				if (asset == name)
					return;
			}

			throw new FileNotFoundException(string.Format("{0} has to be set as AndroidAsset", path));
		}

		private void LoadFonts(FontAtlas parent, int[] buffer)
		{
			if (!parent.Loaded)
			{
				// the characters start at the first available column (x) after the secondary texture width
				// for each columm there will be a texture starting from the first pixel on the left
				// the data is in ARGB format, we set
				// RED as size, GREEN as the first character and BLUE as the last character
				// there could be multiple fonts in the same texture at different offsets (rows), and the end to start
				// row of the characters will be returned by the LoadCharacters method
				int row = 1;
				// Row starts at 1 and each LoadCharacters call returns the next header row, or 0
				// when no further font header is found.
				while (row != 0)
				{
					// Each font in the texture is a clone of the parent atlas, so all of them
					// share the same GL texture id.
					GLFont font = parent.Clone();
					row = LoadCharacters(font, buffer, row);
					// if the row returned is not zero then we have loaded a font so we add it to the TextureAtlas
					if (row != 0)
					{
						parent.Add(font);
					}
				}
			}
		}

		private int LoadCharacters(GLFont font, int[] buffer, int row)
		{
			// Each font header sits at the first pixel of its row, so a row of 40 in a 512-wide
			// texture starts at buffer index 20480.
			int index = row * font.Width;
			int nextRow = 0;
			if (index < buffer.Length)
			{
				// A zero pixel at the start of a row means no more fonts; returning 0 ends the
				// loop in LoadFonts.
				if (buffer[index] != 0)
				{
					// Glyph positions are stored as bytes in units of texture size / 256, so in a
					// 512-wide texture the scale is 2 and a red value of 10 gives x = 20.
					int xPos = font.Width / 256;
					int yPos = font.Height / 256;

					Color color = Color.FromArgb(buffer[index]);
					font.Size = font.OriginalSize = color.R;

					int firstChar = (int)color.G;
					int lastChar = (int)color.B;

					// there are some predefined values such as character height, space after character, space before char
					// at column (index+1)
					// note that not all values are initialized
					color = Color.FromArgb(buffer[index + 1]);
					font.CharacterHeight = (int)color.R;
					font.LeadingSpace = (int)color.G;
					font.TrailingSpace = (int)color.B;

					//---Load character positions and sizes from the next 255 pixels
					for (int charIndex = firstChar, pixIndex = index + 2; charIndex <= lastChar && pixIndex < buffer.Length; charIndex++, pixIndex++)
					{
						//---Each character has x position and y position and its width at the next 255 pixels after pixel 0 which reserved for info
						color = Color.FromArgb(buffer[pixIndex]);
						font.CharacterLocations[charIndex].X = color.R * xPos;
						// The row offset is added so that fonts packed lower in the same texture
						// keep their absolute y position.
						font.CharacterLocations[charIndex].Y = color.G * yPos + row;
						font.CharacterWidths[charIndex] = color.B;
					}

					// The next font header is expected directly below this font's last glyph, so
					// the glyph order within a row matters.
					nextRow = font.CharacterLocations[lastChar].Y + font.CharacterHeight;
				}
			}
			return nextRow;
		}

		/// <summary>
		/// Loads the TextureAtlas with the enclosed textures information.
		/// </summary>
		/// <param name="atlas">The atlas.</param>
		/// <param name="buffer">The buffer.</param>
		private void LoadAtlas(TextureAtlas atlas, int[] buffer)
		{
			if (!atlas.Loaded)
			{
				// The texture count is the red byte of the first pixel, so an atlas holds at most
				// 255 sub-textures.
				int count = (buffer[0] >> 16) & 0xFF;
				for (int i = 0; i < count; i++)
				{
					// Each entry uses two pixels starting at index 2, packing two 12-bit values
					// into each: x/y in the first, width/height in the second. For example,
					// 0x064032 gives x = 100, y = 50.
					int bits = buffer[(i + 1) * 2];
					int bits2 = buffer[((i + 1) * 2) + 1];

					int x = (bits >> 12) & 0xFFF;
					int y = bits & 0xFFF;

					int w = (bits2 >> 12) & 0xFFF;
					int h = bits2 & 0xFFF;
					atlas.AddTexture(x, y, w, h);
				}
			}
		}

		/// <summary>
		/// Loads the id of a texture into the GPU.
		/// </summary>
		/// <param name="t">The texture to be loaded.</param>
		/// <param name="load">Whether to load the enclosed information in the texture.</param>
		private void LoadTexture(Texture t, bool load)
		{
			try
			{
				using (var stream = base.Context.Assets.Open(t.Path))
				{
					var bitmap = BitmapFactory.DecodeStream(stream);
					// GL ES textures here are padded to power-of-two sizes. For example, a 300x200
					// bitmap is copied into a 512x256 buffer, and t.Load still receives the true
					// 300x200 as the content size.
					var width = Texture.Power2roundup(bitmap.Width);
					var height = Texture.Power2roundup(bitmap.Height);
					var buffer = new int[width * height];

					// if size is power of 2 then we can get the direct array access
					// otherwise we have to use the canvas draw method which has lower performance
					if (width == bitmap.Width && height == bitmap.Height)
					{
						try
						{
							bitmap.GetPixels(buffer, 0, width, 0, 0, width, height);
						}
						catch (System.Exception e)
						{
							DebugLine(string.Format("LoadTexture : {0}", t.Path));
							DebugLine(e.ToString());
							// If reading the pixels fails, a full collection and a one-second
							// pause are tried once before retrying. A second failure goes to the
							// outer catch and the texture stays unloaded.
							System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
							DebugLine(string.Format("********** Memory After: {0} used, {1} free, {2} total", Android.OS.Debug.NativeHeapAllocatedSize, Android.OS.Debug.NativeHeapFreeSize, Android.OS.Debug.NativeHeapSize));
							System.Threading.Thread.Sleep(1000);
							bitmap.GetPixels(buffer, 0, width, 0, 0, width, height);
						}
					}
					else
					{
						//---resize the bitmap data to fit into a valid openGL texture					
						var temp = Bitmap.CreateBitmap(width, height, bitmap.GetConfig());
						using (var canvas = new Canvas(temp))
						{
							using (var paint = new Paint())
							{
								canvas.DrawBitmap(bitmap, 0, 0, paint);
								temp.GetPixels(buffer, 0, width, 0, 0, width, height);
							}
						}

						temp.Recycle();
						temp.Dispose();
						temp = null;
					}

					var textureId = new uint[1];

					GL.Enable(All.Blend);
					GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);

					GL.Enable(All.Texture2D);
					GL.GenTextures(1, textureId);
					GL.BindTexture(All.Texture2D, textureId[0]);
					_textureCurrent = textureId[0];

					GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
					GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
					GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
					GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
					// The ES 2.0 binding is used for the upload with BGRA_EXT, because the ARGB
					// ints from GetPixels are laid out as B,G,R,A bytes in little-endian memory.
					OpenTK.Graphics.ES20.GL.TexImage2D(OpenTK.Graphics.ES20.All.Texture2D, 0, (int)OpenTK.Graphics.ES20.All.BgraExt, width, height, 0, OpenTK.Graphics.ES20.All.BgraExt, OpenTK.Graphics.ES20.All.UnsignedByte, buffer);
					GL.Disable(All.Texture2D);

					// Fonts and atlases are parsed from the same buffer only after upload. The
					// header pixels are part of the texture image itself.
					t.Load(textureId[0], 0, 0, bitmap.Width, bitmap.Height, width, height);
					if (load)
					{
						// FontAtlas does not require any other loading after the texture is loaded
						if (t is FontAtlas)
						{
							LoadFonts(t as FontAtlas, buffer);
						}
						else if (t is TextureAtlas)
						{
							LoadAtlas(t as TextureAtlas, buffer);
						}
					}

					buffer = null;
					bitmap.Recycle();
					bitmap.Dispose();
					bitmap = null;
				}
			}
			catch (System.Exception e)
			{
				DebugLine(string.Format("LoadTexture : {0}", t.Path));
				DebugLine(e.ToString());
				DebugLine(string.Format("********** Memory After: {0} used, {1} free, {2} total", Android.OS.Debug.NativeHeapAllocatedSize, Android.OS.Debug.NativeHeapFreeSize, Android.OS.Debug.NativeHeapSize));
			}
		}

		public void PlayClickSound()
		{
			this.PlaySoundEffect(SoundEffects.Click);
		}

		public void ShowKeyboard(bool show, Rectangle textBox, App.InputType inputType)
		{
			try
			{
				var inputMethodManager = ((InputMethodManager)Context.GetSystemService(Context.InputMethodService));
				if (inputMethodManager != null)
				{
					if (show)
					{
						this._keyboardShowing = true;
						RequestFocus();

						// RestartInput is needed only when the type changes, because
						// OnCreateInputConnection reads _inputType only when the connection is
						// rebuilt.
						if (inputType != _inputType)
						{
							_inputType = inputType;
							// forces the method to be recreated unbind and rebind
							inputMethodManager.RestartInput(this);
						}
						
						// ensure the keyboard receive focus by always calling it regardless of current state
						inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.NotAlways);

						//---Give it some time to appear
						// this enables the keyboard to be on top of OpenGl where otherwise it would be behind
						//and not enable the user to click on anything
						Thread.Sleep(100);
						
						// The fixed 375 px keyboard height is used to shift the app before the
						// real frame is measured; OnMeasure corrects it later.
						var height = Height - KeyboardHeight;
						this._rectInput = textBox;
                        if (textBox.Bottom > height)
                        {
                            this._app.Y = height - textBox.Bottom;
                        }
					}
					else if (this._keyboardShowing)
					{
						inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
						Thread.Sleep(100);
						this._app.Y = 0;
						this._keyboardShowing = false;
						this._rectInput = Rectangle.Empty;
					}
				}

				// The event fires with the requested state even when no input manager exists or
				// the keyboard was already hidden.
				if (_KeyboardStatusChanged != null)
					_KeyboardStatusChanged(show);
			}
			catch (System.Exception ex)
			{
				DebugLine(ex.StackTrace);
			}
		}

		private void LoadTexture(ExternalTextureInfo t)
		{
			if (t != null && t.Texture != null)
			{
				// An atlas with no given size comes from packaged assets and is parsed from its
				// own header pixels, so file and buffer handling is skipped.
				if (t.Texture is TextureAtlas && t.Size == Size.Empty)
				{
					LoadTexture(t.Texture, true);
					t.FireTextureLoadedEvent();
					t = null;
					return;
				}

				try
				{
					int contentWidth = t.Size.Width;
					int contentHeight = t.Size.Height;
					int width = contentWidth;
					int height = contentHeight;

					// A file on disk is decoded only when the caller gave no pixel buffer. With
					// neither a buffer nor an existing file, a null buffer is uploaded at t.Size.
					if (t.DataBuffer == null && !string.IsNullOrEmpty(t.Texture.Path) && File.Exists(t.Texture.Path))
					{
						using (var stream = new FileStream(t.Texture.Path, FileMode.Open, FileAccess.Read))
						{
							var bitmap = BitmapFactory.DecodeStream(stream);
							var w = Texture.Power2roundup(bitmap.Width);
							var h = Texture.Power2roundup(bitmap.Height);
							var buffer = new int[w * h];
							width = w;
							height = h;
							contentWidth = bitmap.Width;
							contentHeight = bitmap.Height;

							// if size is power of 2 then we can get the direct array access
							// otherwise we have to use the canvas draw method which has lower performance
							if (w == bitmap.Width && h == bitmap.Height)
							{
								bitmap.GetPixels(buffer, 0, w, 0, 0, w, h);
							}
							else
							{
								//---resize the bitmap data to fit into a valid openGL texture					
								var temp = Bitmap.CreateBitmap(w, h, bitmap.GetConfig());
								using (var canvas = new Canvas(temp))
								{
									using (var paint = new Paint(PaintFlags.FilterBitmap))
									{
										// The source and destination rectangles are equal, so this
										// pads without scaling. The image stays at the top-left of
										// the power-of-two buffer.
										canvas.DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), new Rect(0, 0, bitmap.Width, bitmap.Height), paint);
										temp.GetPixels(buffer, 0, w, 0, 0, w, h);
									}
								}

								temp.Recycle();
								temp.Dispose();
								temp = null;
							}

							t.DataBuffer = buffer;
							bitmap.Recycle();
							bitmap.Dispose();
							bitmap = null;
						}
					}
					else if (t.DataBuffer != null)
					{
						// A caller-supplied buffer may be wider than its content, so the upload
						// uses BufferSize while Load gets Size as the visible part.
						width = t.BufferSize.Width;
						height = t.BufferSize.Height;
					}

					var textureId = new uint[1];

					GL.Enable(All.Blend);
					GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);

					GL.Enable(All.Texture2D);
					GL.GenTextures(1, textureId);
					GL.BindTexture(All.Texture2D, textureId[0]);
					_textureCurrent = textureId[0];

					GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
					GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
					GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
					GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
					OpenTK.Graphics.ES20.GL.TexImage2D(OpenTK.Graphics.ES20.All.Texture2D, 0, (int)OpenTK.Graphics.ES20.All.BgraExt, width, height, 0, OpenTK.Graphics.ES20.All.BgraExt, OpenTK.Graphics.ES20.All.UnsignedByte, t.DataBuffer);
					GL.Disable(All.Texture2D);

					// Every texture loaded through this path is tracked by GL id, so
					// UnloadTextures can free it when the frame buffer is destroyed.
					if (!_loadedTextures.ContainsKey(textureId[0]))
					{
						_loadedTextures.Add(textureId[0], t.Texture);
					}
					else
					{
						_loadedTextures[textureId[0]] = t.Texture;
					}

					t.Texture.Load(textureId[0], 0, 0, contentWidth, contentHeight, width, height);
					if (t.TextureRects != null && t.Texture is TextureAtlas)
					{
						var atlas = t.Texture as TextureAtlas;
						foreach (var rect in t.TextureRects)
						{
							atlas.AddTexture(rect.X, rect.Y, rect.Width, rect.Height);
						}
					}
					t.FireTextureLoadedEvent();
					// The buffer is released only after the loaded callback, so handlers can still
					// read DataBuffer.
					t.DataBuffer = null;
				}
				catch (System.Exception ex)
				{
					DebugOut(ex.ToString());
				}

				
				// The info object is disposed even after a failure, so a texture that failed to
				// load fires no callback.
				t.Dispose();
				t = null;
			}
		}

		public static void Translate(int x, int y, int z)
		{
			GL.Translatex(x, y, z);
		}

		public static void Rotate(float angle, int x, int y, int z)
		{
			GL.Rotate(angle, x, y, z);
		}

		public static void DrawLines(int[] points, int numPts, System.Drawing.Color color, int lineWidth)
		{
			GL.LineWidth(lineWidth);
			GL.Color4(color.R, color.G, color.B, color.A);
			// numPts is the number of coordinates per vertex, not the point count. DrawRectangle
			// passes 2, giving 8 line segments from 16 ints.
			GL.VertexPointer(numPts, All.Fixed, 0, points);
			GL.EnableClientState(All.VertexArray);
			GL.DrawArrays(All.Lines, 0, points.Length / numPts);
			GL.DisableClientState(All.VertexArray);
		}
		public static void DrawTexture(uint id, int[] vertices, float[] textureCoordinates, System.Drawing.Color tint)
		{
			GL.Enable(All.Texture2D);

			// set a color tint instead of dynamic lighting
			GL.Color4(tint.R, tint.G, tint.B, tint.A);
			
			// Binding is skipped when the id matches the cached one, so any direct GL bind
			// elsewhere must also update _textureCurrent.
			if (_textureCurrent != id)
			{
				GL.BindTexture(All.Texture2D, id);
				_textureCurrent = id;
			}

			GL.VertexPointer(2, All.Fixed, 0, vertices);
			GL.EnableClientState(All.VertexArray);
			GL.TexCoordPointer(2, All.Float, 0, textureCoordinates);
			GL.EnableClientState(All.TextureCoordArray);
			GL.DrawArrays(All.TriangleStrip, 0, 4);
			GL.DisableClientState(All.VertexArray);
			GL.DisableClientState(All.TextureCoordArray);

			GL.Disable(All.Texture2D);
		}

		public static void Clear()
		{
			// clears the color buffer
			GL.Clear(0x00004000);
			//---set the current matrix to the model view matrix so we can translate the texture during the render call
			GL.MatrixMode(All.Modelview);
			GL.LoadIdentity();
		}

		public static void Ortho(int width, int height)
		{
			GL.MatrixMode(All.Projection);
			GL.LoadIdentity();
			// Top and bottom are swapped so that y grows downward, in screen pixels.
			GL.Orthox(0, width, height, 0, 0, 1);
			GL.MatrixMode(All.Modelview);

			//---disable the depth buffer since we are doing 2D
			GL.Disable(All.DepthTest);
		}

		public static void Clip(int x, int y, int w, int h)
		{
			// A width or height of zero or less turns clipping off. Scissor coordinates are GL
			// window coordinates, with y counted from the bottom.
			if (w > 0 && h > 0)
			{
				GL.Scissor(x, y, w, h);
				GL.Enable(All.ScissorTest);
			}
			else
			{
				GL.Disable(All.ScissorTest);
			}
		}

		public static void FillRectangle(int x, int y, int w, int h, System.Drawing.Color c)
		{
			// A shared static buffer is used, so this is only safe from the single GL thread.
			vertices[0] = x;
			vertices[1] = y;
			vertices[2] = x + w;
			vertices[3] = y;
			vertices[4] = x;
			vertices[5] = y + h;
			vertices[6] = x + w;
			vertices[7] = y + h;

			GL.Color4(c.R, c.G, c.B, c.A);
			GL.VertexPointer(2, All.Fixed, 0, vertices);
			GL.EnableClientState(All.VertexArray);
			GL.DrawArrays(All.TriangleStrip, 0, 4);
			GL.DisableClientState(All.VertexArray);
			// The color is reset to opaque white, so later texture draws are not tinted by this
			// fill.
			GL.Color4(255, 255, 255, 255);
		}

		public static void DrawRectangle(int x, int y, int w, int h, System.Drawing.Color c, int lineWidth)
		{
			// sets points in clockwise format starting at upper left corner
			var points = new int[] { x,
				y + lineWidth/2,
				x + w,
				y + lineWidth/2,
				x + w - lineWidth/2,
				y + lineWidth/2,
				x + w - lineWidth/2,
				y + h - lineWidth/2,
				x,
				y + h - lineWidth/2,
				x + w,
				y + h - lineWidth/2,
				x + lineWidth/2,
				y + lineWidth/2,
				x + lineWidth/2,
				y + h - lineWidth/2};
			DrawLines(points, 2, c, lineWidth);
		}

		public static int[] CreateCircle(int increments, int radius)
		{
			//---since 2PI is 360 degree, we are dividing it by increments to get the distributes increments in 360 degrees
			double step = 2 * System.Math.PI / increments;

			var points = new int[increments * 2];
			for (int i = 0; i < increments; i++)
			{
				//---we are setting the x and y positions with respect to unit circle with unit in this case being equal to radius
				//---we are adding the radius to the values to make sure that it start from 0,0
				points[i * 2] = (int)(System.Math.Cos(step * i + System.Math.PI) * radius) + radius;
				points[i * 2 + 1] = (int)(System.Math.Sin(step * i + System.Math.PI) * radius) + radius;
			}
			return points;
		}

		public static void DrawRoundRectangle(int x, int y, int w, int h, System.Drawing.Color c, int lineWidth, int radius)
		{
			// top left quadrant of the rectangle
			var points = CreateCircle(radius, radius);
			var dx = w - radius * 2;
			var dy = h - radius * 2;

			// translate the round rectangle by positing each quadrant on each corner from the first one in the top left corner
			for (int i = 0; i < points.Length / 2; i++)
			{
				// Points to the right of or below the centre are pushed out by the straight edge
				// length, which splits the circle into four corner arcs.
				if (points[i * 2] > radius)
				{
					points[i * 2] += dx;
				}
				if (points[i * 2 + 1] > radius)
				{
					points[i * 2 + 1] += dy;
				}
				points[i * 2] += x;
				points[i * 2 + 1] += y;
			}

			GL.Enable(All.LineSmooth);
			GL.Hint(All.LineSmoothHint, All.Nicest);
			GL.LineWidth(lineWidth);
			GL.Color4(c.R, c.G, c.B, c.A);
			GL.VertexPointer(2, All.Fixed, 0, points);
			GL.EnableClientState(All.VertexArray);
			GL.DrawArrays(All.LineLoop, 0, points.Length / 2);
			GL.DisableClientState(All.VertexArray);
			GL.Color4(255, 255, 255, 255);
		}

		public static bool IsLoading
		{
			get
			{
				return GLView._loading;
			}
		}

		public void Initialized()
		{
			_initialized = true;
			_redraw = true;
			DebugLine("-------------- GLView: Initialized");
		}

		/// <summary>
		/// Handle all texture loading without blocking the main thread to create bitmap
		/// </summary>
		/// <param name="e"></param>
		protected override void OnRenderFrame(FrameEventArgs e)
		{
			base.OnRenderFrame(e);
			try
			{
				ExternalTextureInfo tex = null;
				// _loading stays true for every frame except those that render the app itself.
				GLView._loading = true;

				// Only one external texture is uploaded per frame, which keeps frames short.
				// Callers queue the textures from any thread under this lock.
				lock (_lockExternalTextures)
				{
					if (_externalTextures.Count > 0)
					{
						tex = _externalTextures[0];
						_externalTextures.RemoveAt(0);
					}
				}

				if (tex != null)
				{
					this.MakeCurrent();
					LoadTexture(tex);
				}

				DateTime now = DateTime.Now;
				int delta = (int)(now - _lastDraw).TotalMilliseconds;
				if (_resize)
				{
					// ------------- RESIZE
					_resize = false;
					_redraw = true;
					_initialized = false;
					DebugLine(string.Format("Resize: Width: {0}, Height: {1}", this.Width, this.Height));
					Clear();
					GL.Viewport(0, 0, this.Width, this.Height);
					CreateLoadingPanel();
					_app.Resize(this.Width, this.Height);
					DrawLoading(delta, now);
				}
				else if (_textures != null)
				{
					// ------------- TEXTURE LOADING
					// request for loading texture sent from main thread, it has to be performed on the GM thread
					// with OpenGL instructions
					bool loadComplete = true;
					// Each frame loads at most one pending texture, with Id 0 meaning not yet
					// loaded, so the splash animation keeps running between textures.
					DrawLoading(delta, now);
					for (int i = 0; i < _textures.Length; i++)
					{
						var texture = _textures[i];
						if (texture != null && texture.Id == 0)
						{
							DebugLine(string.Format("Load Texture: {0} Id: {1}", texture.Path, texture.Id));
							LoadTexture(texture, true);
							loadComplete = false;
							break;
						}
					}

					if (loadComplete)
					{
						// texture loading complete
						if (_textureCallback != null)
						{
							// The callback is cleared before it is called, so a callback that
							// starts a new LoadTextures is not itself cleared.
							var temp = _textureCallback;
							_textureCallback = null;
							temp();
						}

						// force new frame
						_redraw = true;
					}

					// Loading ends only once the app has called Initialized. Until then the splash
					// panel stays up even when every texture is loaded.
					if (_initialized && loadComplete)
					{
						DebugLine("Done");
						// loading complete
						_textures = null;
						_animation.Stop();
						_defaultPanel.Visible = false;
						_redraw = true;
					}
				}
				else if (_redraw || _eventReceived || _app.RedrawRequested)
				{
					// ------------- NOT ON LOADING
					GLView._loading = false;
					_eventReceived = false;

					// if delta is greater than 200 milliseconds (possibly app was on pause) then ignore
					if (delta > 200)
					{
						delta = 1;
					}

					this.MakeCurrent();
					// The app's return value decides whether the next frame is redrawn without new
					// input.
					_redraw = _app.RenderFrame(delta);
					_lastDraw = now;
					this.SwapBuffers();
				}
				else
				{
					// ------------- HANDLE LOADING
					DrawLoading(delta, now);
				}
			}
			catch (System.Exception ex)
			{
				// On any failure, pending loads and their callback are dropped, so no
				// load-complete callback fires for that batch.
				_eventReceived = _redraw = false;
				_textures = null;
				_textureCallback = null;
				DebugLine(ex.ToString());
			}
		}

		private void DrawLoading(int delta, DateTime now)
		{
			GLView._loading = true;
			// check if we are loading
			if (_defaultPanel.Visible)
			{
				this.MakeCurrent();
				_defaultPanel.Draw(delta, 0, 0);
				this.SwapBuffers();
				_lastDraw = now;
			}
			else
			{
				// With no splash panel visible, a normal app frame is forced on the next tick.
				_redraw = true;
			}
		}

		private void UnloadTextures()
		{
			foreach (var item in _loadedTextures)
			{
				DeleteTexture(item.Value);
			}

			_loadedTextures.Clear();
		}

		private void DeleteTexture(Texture t)
		{
			if (t != null && t.Id > 0)
			{
				var id = new uint[1];
				id[0] = t.Id;
				GL.DeleteTextures(id.Length, id);
				t.Unload();
			}
		}

		#region Public methods

		public void Start()
		{
			DebugLine("Start");
			// The frame-rate argument of 15 sets a target rate, not a limit on texture uploads.
			Run(15);
		}

		public void LoadDefaultTexture(Texture texture)
		{
			_initialized = false;
			_defaultTexture = texture as TextureAtlas;
			LoadTexture(texture, true);
			CreateLoadingPanel();
			DebugLine(" ------------- LoadDefaultTexture -------------------");
		}

		public void LoadTutorialTextures(Texture[] textures)
		{
		}

		private void CreateLoadingPanel()
		{
			if (_defaultTexture != null)
			{
				try
				{
					_defaultPanel = new Panel(this.Width, this.Height);

					//---Add the 2nd layer shape which is seen above the first layer
					var bg = new Shape(this.Width, this.Height, ShapeType.RECTANGLE, Color.FromArgb(45, 45, 45));
					_defaultPanel.Add(0, 0, bg);

					// The atlas must hold the splash logo at index 0 and the eight progress frames
					// at indices 1 to 8, in enum order.
					var splashLogo = new Image(_defaultTexture[(int)LoadingLogoResources.splashlogo]);
					_defaultPanel.Add(_defaultPanel.CenterX - splashLogo.CenterX, _defaultPanel.CenterY - splashLogo.CenterY, splashLogo);

					var resources = new List<Drawable>();
					for (int i = 1; i <= 8; i++)
					{
						resources.Add(new Image(_defaultTexture[i]));
					}
					_animation = new BusyAnimation(48, 48, null, resources.ToArray());
					_defaultPanel.Add(_defaultPanel.CenterX - _animation.CenterX, splashLogo.Bottom + 100, _animation);
					_defaultPanel.Parent = App;
					_animation.Start(5, 100000);
				}
				catch (System.Exception ex)
				{
					DebugLine(ex.ToString());
				}
			}
		}

		public void LoadTextures(Texture[] textures, EmptyDelegate texturesLoaded)
		{
			_textureCallback = texturesLoaded;
			_textures = textures;
			if (_defaultTexture != null && _animation != null)
			{
				// reset the animation to avoid flickering when its just started
				_animation.Start(5, 100000);
			}
		}

		public void Delete(Texture t)
		{
			if (t != null && t.Id > 0)
			{
				if (!string.IsNullOrEmpty(t.Path))
				{
					DebugLine(string.Format("Deleting texture: {0} - {1}",t.Id,t.Path));
				}
				else
				{
					DebugLine(string.Format("Deleting texture: {0}",t.Id));
				}

				// The entry is removed before the GL texture is deleted, because Unload may reset
				// the Id used as the key.
				_loadedTextures.Remove(t.Id);
				DeleteTexture(t);
			}
		}

		
		public static List<Texture> ExternalTextures
		{
			get
			{
				var list = new List<Texture>();
				if (_instance != null && _instance._loadedTextures != null)
				{
					list.AddRange(_instance._loadedTextures.Values);
				}
				return list;
			}
		}

		public static int ExternalTexturesCount
		{
			get
			{
				if (_instance != null && _instance._loadedTextures != null)
				{
					return _instance._loadedTextures.Count;
				}
				return 0;
			}
		}

		public static void LoadExternalTexture(Texture t, string name, TextureLoaded callback)
		{
			if (t != null)
			{
				LoadExternalTexture(t, name, null, Size.Empty, Size.Empty, null, callback);
			}
		}

		public static void LoadExternalTexture(Texture t, string name, int[] buffer, Size size, List<Rectangle> textureRects, TextureLoaded callback)
		{
			if (t != null)
			{
				LoadExternalTexture(t, name, buffer, size, size, textureRects, callback);
			}
		}

		public static void LoadExternalTexture(Texture t, string name, int[] buffer, Size bufferSize, Size size, List<Rectangle> textureRects, TextureLoaded callback)
		{
			if (t != null)
			{
				var tex = new ExternalTextureInfo(t, name, textureRects, size, buffer);
				tex.BufferSize = bufferSize;
				 
				if (callback != null)
				{
					tex.TextureLoadedEvent += callback;
				}

				// _instance is the most recently created GLView, so textures queue on that view's
				// render thread.
				lock (_instance._lockExternalTextures)
				{
					_instance._externalTextures.Add(tex);
				}
			}
		}
        #endregion

		public void DebugLine(string msg)
		{
			DebugOut(msg);
		}

		public static void DebugOut(string msg)
		{
			Log.Debug("GLVIEW", msg);
		}

		public event BoolDelegate KeyboardStatusChanged
		{
			add { this._KeyboardStatusChanged += value; }
			remove { this._KeyboardStatusChanged -= value; }
		}

		public static void DrawGradientShadows(Rectangle rect, Color baseColor, int startAlpha, int endAlpha, bool vertical)
		{
			if (rect.Width > 0 && rect.Height > 0)
			{
				int count = vertical ? rect.Height : rect.Width;
				// Integer division rounds the step toward zero. For example, fading from 0 to 255
				// across 300 px gives a step of 0, so the shade stays flat.
				int increment = (endAlpha - startAlpha) / count;
				
				// load starting offset point
				int x = rect.X;
				int y = rect.Y;
				for (int i = 0; i < count; i++)
				{
					// alpha will never surpass 255 or go below 0
					var color = Color.FromArgb(GetValidRGB(startAlpha + i * increment), baseColor);
					int[] points = new int[4];
					if (vertical)
					{
						points[0] = x;
						points[1] = y + i;
						points[2] = x + rect.Width;
						points[3] = y + i;
					}
					else
					{
						points[0] = x + i;
						points[1] = y;
						points[2] = x + i;
						points[3] = y + rect.Height;
					}
					GLView.DrawLines(points, 2, color, 1);
				}
			}
		}

		private static int GetValidRGB(int val)
		{
			return System.Math.Max(System.Math.Min(255, val), 0);
		}
	}
}
