/*
 * Base for everything drawn in the tree. It keeps bounds in the parent's coordinates, the
 * visibility, enabled and event flags, and the parent link, and leaves Draw(deltaMs) to
 * subclasses. The positioned Draw overload wraps that call in a GL translation, and the input
 * handlers default to doing nothing. RootApp walks up the parents until App returns itself, and
 * Clone combines a subclass's CreateNew with CloneAttributes.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	public abstract class Drawable: IDisposable
	{
		#region Fields
		public const int BackKey = 0;
		/// <summary>
		/// Key codes passed to HandleKey. Backspace is negative, so it cannot clash with a Unicode
		/// code point.
		/// </summary>
		public const int BackspaceKey = -1;
		public const int EnterKey = 10;
		/// <summary>
		/// Static, so one value applies to the long press of every Button.
		/// </summary>
		public static int LongPressTimeMs = 600;
		/// <summary>
		/// A mutable Rectangle struct held as a field. This is why the property setters can assign
		/// Bounds.Width and similar members in place.
		/// </summary>
		protected Rectangle Bounds;
		protected bool _canHandlesEvents = true;
		protected bool _disposed = false;
		protected bool _enabled = true;
		protected Panel _parent = null;
		protected object _tag = null;
		protected bool _visible = true;
		protected int _xOffset = 0;
		/// <summary>
		/// Shown when Enabled is false: white at low alpha, so the drawable looks faded.
		/// </summary>
		public Color DisabledTint = Color.FromArgb(50, 255, 255, 255);
		#endregion

		#region Constructors
		protected Drawable()
		{
		}
		#endregion

		#region Properties
		public virtual int Bottom
		{
			get
			{
				return Y + Height;
			}
		}

		public bool CanHandleEvents
		{
			get
			{
				return _canHandlesEvents;
			}
			set
			{
				_canHandlesEvents = value;
			}
		}

		public int CenterX
		{
			get
			{
				return Width / 2;
			}
		}

		public int CenterY
		{
			get
			{
				return Height / 2;
			}
		}

		/// <summary>
		/// Margins inside the drawable's bounds; a plain drawable has none.
		/// </summary>
		public virtual int MarginBottom
		{
			get
			{
				return 0;
			}
		}

		public virtual int MarginLeft
		{
			get
			{
				return 0;
			}
		}

		public virtual int MarginRight
		{
			get
			{
				return 0;
			}
		}

		public virtual int MarginTop
		{
			get
			{
				return 0;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		public virtual int Height
		{
			get
			{
				return Bounds.Height;
			}
			set
			{
				Bounds.Height = value;
			}
		}

		public Panel Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		public virtual int Right
		{
			get
			{
				return X + Width;
			}
		}

		public virtual App RootApp
		{
			get
			{
				if (_parent == null)
				{
					return null;
				}
				
				return _parent.RootApp;
			}
		}

		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		public virtual bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}

		public virtual int Width
		{
			get
			{
				return Bounds.Width;
			}
			set
			{
				Bounds.Width = value;
			}
		}

		public virtual int X
		{
			get
			{
				return Bounds.X;
			}
			set
			{
				Bounds.X = value;
			}
		}

		public int XOffset
		{
			get
			{
				return _xOffset;
			}
			set
			{
				_xOffset = value;
			}
		}

		public virtual int Y
		{
			get
			{
				return Bounds.Y;
			}
			set
			{
				Bounds.Y = value;
			}
		}
		#endregion
		
		#region Protected Methods
		protected virtual void CloneAttributes(Drawable d)
		{
			if (d != null)
			{
				d._visible = _visible;
				d._enabled = _enabled;
				d._canHandlesEvents = _canHandlesEvents;
				d._tag = _tag;
				// Rectangle is a struct, so the clone gets its own copy of the bounds. The parent
				// is copied as a reference, but the clone is not added to that parent's children.
				d.Bounds = Bounds;
				d._parent = _parent;
				d._xOffset = _xOffset;
			}
		}
		
		protected virtual Drawable CreateNew()
		{
			// Returning null makes Clone return null for any type that does not override this.
			return null;
		}
		#endregion

		#region Public Methods
		public void ClientToScreen(ref Rectangle rect)
		{
			// upgrade origin to screen coords
			rect.X += X;
			rect.Y += Y;
			// Adds each ancestor's offset in turn. A rectangle at (5, 5) in a drawable at (10, 20)
			// inside a panel at (100, 0) ends up at (115, 25), plus the offsets of any further
			// ancestors.
			if (Parent != null)
			{
				Parent.ClientToScreen(ref rect);
			}
		}

		public object Clone()
		{
			object result = CreateNew();
			
			if (result != null)
			{
				CloneAttributes(result as Drawable);
			}
			
			return result;
		}

		public bool Contains(int x, int y)
		{
			// Half-open test in the parent's coordinates: a point at X + Width is outside.
			return x >= X && x < X + Width && y >= Y && y < Y + Height;
		}

		public virtual void Dispose()
		{
			_disposed = true;
		}
		
		public abstract bool Draw(int deltaMs);
		
		public virtual bool Draw(int deltaMs, int x, int y)
		{
			GLView.Translate(x, y, 0);
			bool result = Draw(deltaMs);
			// Undoing the translation keeps offsets from adding up across the draws of sibling
			// drawables.
			GLView.Translate(-x, -y, 0);
			return result;
		}

		public virtual bool HandleDown(int x, int y)
		{
			return false;
		}

		public virtual bool HandleKey(int unicode)
		{
			return false;
		}

		public virtual void HandleMove(int x, int y)
		{
		}

		public virtual bool HandleUp(int x, int y)
		{
			return false;
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
