/*
 * Acts as the root panel that a platform host drives through the graphics context's lifecycle.
 * FrameBufferCreated stores the system services and texture loader, sets the projection and runs
 * OnInit on a first call. RenderFrame clears the screen, resets the clip stack and draws the tree
 * each frame, while Resize, Pause and Resume forward to the subclass hooks. Textures loaded
 * through the loader are tracked so that FrameBufferDestroyed can delete them all, after which the
 * next FrameBufferCreated runs OnInit again.
 */
using System.Collections.Generic;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// App is the core calss that handles initialization,
	/// layout, pausing, resuming, event handling, and many
	/// other tasks.  This is the class to override to create
	/// your app.
	/// </summary>
	public abstract class App: Panel
	{
		#region Constructors
		public App(bool is3d): base(0, 0)
		{
			_is3d = is3d;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Called the first time the app is initialized. Create controls, load and resize textures here.
		/// </summary>
		protected abstract void OnInit();

		/// <summary>
		/// Called when the display size changes. Implement to adjust control layout.
		/// </summary>
		protected abstract void OnLayout();

		/// <summary>
		/// Called when app is pausing. Note the graphics context can be destroyed after this point. See FrameBufferDestroyed().
		/// </summary>
		protected abstract void OnPause();

		/// <summary>
		/// Called when app is resuming, after a successful pause.
		/// </summary>
		protected abstract void OnResume();
		#endregion
		
		#region Events
		public event BoolDelegate KeyboardStatusChanged;
		#endregion
	
		#region Interfaces
		public interface ISystemServices
		{
			void DebugLine(string msg);

			void PlayClickSound();

			void ShowKeyboard(bool show, Rectangle textBox, InputType type);

			event BoolDelegate KeyboardStatusChanged;
		}

		public interface ITextureLoader
		{
			void Delete(Texture t);

			void Initialized();

			void LoadDefaultTexture(Texture texture);

			void LoadTextures(Texture[] textures, EmptyDelegate texturesLoaded);
		}
		#endregion

		#region Enums
		public enum InputType
		{
			None = 0, 
			Text, 
			Number, 
			Email, 
			URL, 
			Phone,

			// Other spellings the callers use for the same types.
			Normal = Text, TEXT = Text, NUMBERS = Number, Numeric = Number, PHONE = Phone
		}
		#endregion

		#region Fields
		public int EventX = 0;
		public int EventY = 0;
		public Color LoadingProgressColor = Color.LightBlue;
		private bool _is3d;
		/// <summary>
		/// Stack of clip rectangles in screen coordinates. Clip intersects all of them, and
		/// RenderFrame empties the stack at the start of every frame.
		/// </summary>
		private List<Rectangle> _clipRects = new List<Rectangle>();
		/// <summary>
		/// Set to false by a repeated FrameBufferCreated that has no destroy in between.
		/// RenderFrame then draws nothing until Reloaded sets it back.
		/// </summary>
		private bool _draw = true;
		private bool _init = true;
		private ITextureLoader _loader = null;
		private bool _redraw = false;
		private ISystemServices _system;
		private List<Texture> _textures = new List<Texture>();
		#endregion
		
		#region Properties
		public bool RedrawRequested
		{
			get
			{
				// Reading this property clears the flag, so each RequestRedraw is reported only
				// once.
				bool b = _redraw;

				_redraw = false;

				return b;
			}
		}
		#endregion
		
		#region Properties
		public override App RootApp
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region Private Methods
		private void Clip()
		{
			if (_clipRects.Count > 0)
			{
				Rectangle clip = new Rectangle(0, 0, Width, Height);

				foreach (Rectangle rectNew in _clipRects)
				{
					clip.Intersect(rectNew);
				}

				// If the intersection is empty, no Clip call is made and the scissor from the
				// previous call stays in place.
				if (clip.Width > 0 && clip.Height > 0)
				{
					int x = clip.X;
					// Flips Y because GL scissor coordinates start at the bottom left. With Height
					// 800, a clip at Y 100 that is 200 tall gives y = 800 - 200 - 100 = 500.
					int y = Height - clip.Height - clip.Y;
					int width = clip.Width;
					int height = clip.Height;
					GLView.Clip(x, y, width, height);
				}
			}
			else
			{
				GLView.Clip(0, 0, 0, 0);
			}
		}

		private void Init2d()
		{
			GLView.Ortho(Width, Height);
		}
		
		private void Init3d()
		{
		}
		
		private void _system_KeyboardStatusChanged(bool b)
		{
			if (KeyboardStatusChanged != null)
			{
				KeyboardStatusChanged(b);
			}
		}
		#endregion

		#region Public Methods
		protected void DeleteTexture(Texture texture)
		{
			if (_loader != null)
			{
				_loader.Delete(texture);
				_textures.Remove(texture);
			}
		}
		
		protected virtual void HandlePinch(int size)
		{
			
		}
		
		protected void LoadDefaultTexture(Texture texture)
		{
			if (_loader != null)
			{
				_loader.LoadDefaultTexture(texture);
			}
		}

		protected void LoadTextures(Texture[] textures, EmptyDelegate texturesLoaded)
		{
			if (_loader != null)
			{
				// Tracked textures are deleted in FrameBufferDestroyed. The loader is handed the
				// whole tracked list, not only the new entries. Without a loader, nothing is
				// tracked or loaded.
				_textures.AddRange(textures);
				_loader.LoadTextures(_textures.ToArray(), texturesLoaded);
			}
		}

		protected void Reloaded()
		{
			_draw = true;
			// Expects a loader set by FrameBufferCreated; with none, this throws.
			_loader.Initialized();
		}

		public override void AddClip(Rectangle clip)
		{
			_clipRects.Add(clip);
			Clip();
		}

		public void DebugLine(string msg)
		{
			_system.DebugLine(msg);
		}

		public void DeleteExternal(Texture texture)
		{
			if (texture != null)
			{
				// Deletes a texture that this app does not track, so _textures is left alone. It
				// needs a loader to be set.
				_loader.Delete(texture);
			}
		}
                
		public void FrameBufferCreated(ISystemServices system, ITextureLoader loader, int width, int height)
		{
			_system = system;
			// Removing the handler first keeps a repeated call with the same services from
			// subscribing it twice. Delegate removal matches on target and method, so a new
			// delegate instance still removes the old one.
			_system.KeyboardStatusChanged -= new BoolDelegate(_system_KeyboardStatusChanged);
			_system.KeyboardStatusChanged += _system_KeyboardStatusChanged;
			_loader = loader;
			Width = width;
			Height = height;
			
			if (_is3d)
			{
				Init3d();
			}
			else
			{
				Init2d();
			}
			
			if (_init)
			{
				_init = false;
				_system.DebugLine("Init");
				OnInit();
			}
			else
			{
				_draw = false;
			}
		}

		public virtual void FrameBufferDestroyed()
		{
			if (_loader != null)
			{
				foreach (Texture texture in _textures)
				{
					_loader.Delete(texture);
				}

				_textures.Clear();
			}
			
			_loader = null;
			_system = null;

			// Lets the next FrameBufferCreated run OnInit again, since the textures and the
			// context are gone.
			_init = true;
		}

		public override void HandleMove(int x, int y)
		{
			EventX = x;
			EventY = y;
			base.HandleMove(x, y);
		}

		public void Pause()
		{
			OnPause();
		}

		public void Pinch(int size)
		{
			HandlePinch(size);
		}

		public override void RemoveClip(Rectangle clip)
		{
			_clipRects.Remove(clip);
			Clip();
		}

		public bool RenderFrame(int deltaMs)
		{
			GLView.Clear();
			
			GLView.Translate(X, Y, 0);
			
			// Clip rectangles do not carry over between frames; controls add them again while
			// drawing.
			_clipRects.Clear();
			
			return _draw && Draw(deltaMs);
		}

		public void RequestRedraw()
		{
			_redraw = true;
		}

		public void Resize(int width, int height)
		{
			Width = width;
			Height = height;
			
			if (_is3d)
			{
				Init3d();
			}
			else
			{
				Init2d();
			}

			// Runs after the projection is rebuilt, so the subclass lays out against the new size.
			OnLayout();
		}

		public void Resume()
		{
			OnResume();
		}

		public void ShowKeyboard(bool show, Rectangle textBox, InputType inputType)
		{
			if (_system != null)
			{
				_system.ShowKeyboard(show, textBox, inputType);
			}
		}
		#endregion
	}
}
