// Stand-in of Android.Views: View and ViewGroup (laid out to the window size, touch and key
// dispatch for the Host), the window and its display, input events with Android's key codes and
// actions, the view tree observer, and the layout inflater that builds views from the app's
// Resources/layout/*.xml so FindViewById finds them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum SoundEffects
	{
		Click = 0,
		NavigationLeft = 1,
		NavigationUp = 2,
		NavigationRight = 3,
		NavigationDown = 4,
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		Progress = 2,
		LeftIcon = 3,
		RightIcon = 4,
		IndeterminateProgress = 5,
		ContextMenu = 6,
		CustomTitle = 7,
		ActionBar = 8,
		ActionBarOverlay = 9,
		ActionModeOverlay = 10,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		AllowLockWhileScreenOn = 1,
		Dim_behind = 2,
		BlurBehind = 4,
		NotFocusable = 8,
		NotTouchable = 16,
		NotTouchModal = 32,
		TouchableWhenWaking = 64,
		KeepScreenOn = 128,
		LayoutInScreen = 256,
		LayoutNoLimits = 512,
		Fullscreen = 1024,
		ForceNotFullscreen = 2048,
		Dither = 4096,
		Secure = 8192,
		ScaledFlag = 16384,
		IgnoreCheekPresses = 32768,
		LayoutInsetDecor = 65536,
		AltFocusableIm = 131072,
		WatchOutsideTouch = 262144,
		ShowWhenLocked = 524288,
		ShowWallpaper = 1048576,
		TurnScreenOn = 2097152,
		DismissKeyguard = 4194304,
		HardwareAccelerated = 16777216,
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		HoverMove = 7,
		Mask = 255,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2,
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 1,
		AltOn = 2,
		ShiftLeftOn = 64,
		ShiftRightOn = 128,
		CtrlOn = 4096,
	}

	public enum Keycode
	{
		Unknown = 0,
		SoftLeft = 1,
		SoftRight = 2,
		Home = 3,
		Back = 4,
		Call = 5,
		Endcall = 6,
		Num0 = 7,
		Num1 = 8,
		Num2 = 9,
		Num3 = 10,
		Num4 = 11,
		Num5 = 12,
		Num6 = 13,
		Num7 = 14,
		Num8 = 15,
		Num9 = 16,
		Star = 17,
		Pound = 18,
		DpadUp = 19,
		DpadDown = 20,
		DpadLeft = 21,
		DpadRight = 22,
		DpadCenter = 23,
		VolumeUp = 24,
		VolumeDown = 25,
		Power = 26,
		Camera = 27,
		Clear = 28,
		A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41,
		N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54,
		Comma = 55,
		Period = 56,
		AltLeft = 57,
		AltRight = 58,
		ShiftLeft = 59,
		ShiftRight = 60,
		Tab = 61,
		Space = 62,
		Sym = 63,
		Explorer = 64,
		Envelope = 65,
		Enter = 66,
		Del = 67,
		Grave = 68,
		Minus = 69,
		Equals = 70,
		LeftBracket = 71,
		RightBracket = 72,
		Backslash = 73,
		Semicolon = 74,
		Apostrophe = 75,
		Slash = 76,
		At = 77,
		Num = 78,
		Headsethook = 79,
		Focus = 80,
		Plus = 81,
		Menu = 82,
		Notification = 83,
		Search = 84,
		MediaPlayPause = 85,
		MediaStop = 86,
		MediaNext = 87,
		MediaPrevious = 88,
		Escape = 111,
		ForwardDel = 112,
		VolumeMute = 164,
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float _x, _y;

		MotionEvent() { }

		public static MotionEvent Obtain(long downTime, long eventTime, [GeneratedEnum] MotionEventActions action, float x, float y, [GeneratedEnum] MetaKeyStates metaState)
		{
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y, MetaState = metaState };
		}

		public MotionEventActions Action { get; private set; }
		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public MetaKeyStates MetaState { get; private set; }

		public float GetX() { return _x; }
		public float GetY() { return _y; }
		/// <summary>
		/// pointerIndex is ignored. Only one pointer is kept, so every index gives the single x and
		/// y set by Obtain or SetLocation.
		/// </summary>
		public float GetX(int pointerIndex) { return _x; }
		public float GetY(int pointerIndex) { return _y; }

		public void SetLocation(float x, float y) { _x = x; _y = y; }

		public void Recycle() { }
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent([GeneratedEnum] KeyEventActions action, [GeneratedEnum] Keycode code)
		{
			Action = action;
			KeyCode = code;
			EventTime = DownTime = SystemClock.UptimeMillis();
		}

		/// <summary>An ACTION_MULTIPLE event that carries typed text (KeyCode Unknown).</summary>
		public KeyEvent(long time, string characters, int deviceId, [GeneratedEnum] KeyEventFlags flags)
		{
			// deviceId and flags are dropped, so a SoftKeyboard flag cannot be read back from this
			// event.
			Action = KeyEventActions.Multiple;
			KeyCode = Keycode.Unknown;
			Characters = characters;
			EventTime = DownTime = time;
		}

		public KeyEvent(long downTime, long eventTime, [GeneratedEnum] KeyEventActions action, [GeneratedEnum] Keycode code, int repeat, [GeneratedEnum] MetaKeyStates metaState)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			KeyCode = code;
			RepeatCount = repeat;
			MetaState = metaState;
		}

		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public string Characters { get; private set; }
		public int RepeatCount { get; private set; }
		public MetaKeyStates MetaState { get; private set; }
		public long DownTime { get; private set; }
		public long EventTime { get; private set; }

		/// <summary>The character of a US keyboard for the key and shift state; 0 for keys without one.</summary>
		public int UnicodeChar { get { return GetUnicodeChar(MetaState); } }

		public int GetUnicodeChar([GeneratedEnum] MetaKeyStates metaState)
		{
			bool shift = (metaState & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0;
			var k = KeyCode;
			if (k >= Keycode.A && k <= Keycode.Z)
				return (shift ? 'A' : 'a') + (k - Keycode.A);
			if (k >= Keycode.Num0 && k <= Keycode.Num9)
				return shift ? ")!@#$%^&*("[k - Keycode.Num0] : '0' + (k - Keycode.Num0);
			switch (k)
			{
				case Keycode.Space: return ' ';
				case Keycode.Enter: return '\n';
				case Keycode.Tab: return '\t';
				case Keycode.Comma: return shift ? '<' : ',';
				case Keycode.Period: return shift ? '>' : '.';
				case Keycode.Minus: return shift ? '_' : '-';
				case Keycode.Equals: return shift ? '+' : '=';
				case Keycode.LeftBracket: return shift ? '{' : '[';
				case Keycode.RightBracket: return shift ? '}' : ']';
				case Keycode.Backslash: return shift ? '|' : '\\';
				case Keycode.Semicolon: return shift ? ':' : ';';
				case Keycode.Apostrophe: return shift ? '"' : '\'';
				case Keycode.Slash: return shift ? '?' : '/';
				case Keycode.Grave: return shift ? '~' : '`';
				case Keycode.At: return '@';
				case Keycode.Plus: return '+';
				case Keycode.Star: return '*';
				case Keycode.Pound: return '#';
			}
			return 0;
		}
	}

	[Flags]
	public enum KeyEventFlags
	{
		None = 0,
		SoftKeyboard = 2,
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

		public interface IOnGlobalLayoutListener : IJavaObject, IDisposable
		{
			void OnGlobalLayout();
		}

		public bool IsAlive { get { return true; } }

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener victim) { lock (_listeners) _listeners.Add(victim); }

		public event EventHandler GlobalLayout;

		public void DispatchOnGlobalLayout()
		{
			IOnGlobalLayoutListener[] l;
			lock (_listeners) l = _listeners.ToArray();
			foreach (var x in l)
				x.OnGlobalLayout();
			var h = GlobalLayout;
			if (h != null) h(this, EventArgs.Empty);
		}
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;

		Context _context;
		ViewStates _visibility = ViewStates.Visible;
		int _left, _top, _width, _height;
		int _measuredWidth, _measuredHeight;
		ViewTreeObserver _observer;

		public View(Context context) { _context = context; Id = NoId; }

		/// <summary>
		/// attrs and defStyle are ignored, so XML attributes reach a view only through what
		/// LayoutInflater.Build sets afterwards; Android applies id, visibility and the rest in
		/// this constructor.
		/// </summary>
		public View(Context context, IAttributeSet attrs) : this(context) { }

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			_context = StandInHost.TopActivity ?? (Context)StandInHost.EnsureApplication();
			Id = NoId;
		}

		public Context Context { get { return _context; } }
		public int Id { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public ViewGroup Parent { get; internal set; }
		public ViewStates Visibility { get { return _visibility; } set { _visibility = value; } }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool SoundEffectsEnabled { get; set; } = true;
		public bool KeepScreenOn { get; set; }

		public int Left { get { return _left; } }
		public int Top { get { return _top; } }
		public int Right { get { return _left + _width; } }
		public int Bottom { get { return _top + _height; } }
		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
		public int MeasuredWidth { get { return _measuredWidth; } }
		public int MeasuredHeight { get { return _measuredHeight; } }

		/// <summary>How the layout file sized the view: -1 match_parent, -2 wrap_content, else pixels.</summary>
		public int LayoutWidthSpec { get; set; } = -1;
		public int LayoutHeightSpec { get; set; } = -1;

		public ViewTreeObserver ViewTreeObserver
		{
			get
			{
				var root = this;
				while (root.Parent != null) root = root.Parent;
				return root._observer ?? (root._observer = new ViewTreeObserver());
			}
		}

		public Handler Handler { get { return Looper.MainLooper != null ? new Handler(Looper.MainLooper) : null; } }

		public bool Post(Action action) { StandInHost.PostToMain(action); return true; }

		public bool Post(Java.Lang.IRunnable action) { StandInHost.PostToMain(action.Run); return true; }

		public bool PostDelayed(Action action, long delayMillis)
		{
			var h = Handler;
			if (h == null) action(); else h.PostDelayed(action, delayMillis);
			return true;
		}

		public event EventHandler Click;

		public virtual bool PerformClick()
		{
			var h = Click;
			if (h == null)
				return false;
			PlaySoundEffect(SoundEffects.Click);
			h(this, EventArgs.Empty);
			return true;
		}

		public void PlaySoundEffect([GeneratedEnum] SoundEffects soundConstant) { }

		public bool RequestFocus()
		{
			if (!Focusable || Visibility != ViewStates.Visible)
				return false;
			StandInHost.FocusedView = this;
			return true;
		}

		public void GetWindowVisibleDisplayFrame(Rect outRect)
		{
			// Always the whole screen here; Android leaves out the status bar and an open soft
			// keyboard.
			outRect.Set(0, 0, StandInHost.ScreenWidth, StandInHost.ScreenHeight);
		}

		public View FindViewById(int id) { return FindViewTraversal(id); }

		public T FindViewById<T>(int id) where T : View { return (T)FindViewTraversal(id); }

		internal virtual View FindViewTraversal(int id) { return Id == id ? this : null; }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			_measuredWidth = measuredWidth;
			_measuredHeight = measuredHeight;
		}

		/// <summary>Places the view; a size change calls OnSizeChanged, then OnLayout runs.</summary>
		public void Layout(int l, int t, int r, int b)
		{
			int ow = _width, oh = _height;
			bool changed = l != _left || t != _top || r - l != ow || b - t != oh;
			_left = l; _top = t; _width = r - l; _height = b - t;
			if (_width != ow || _height != oh)
				OnSizeChanged(_width, _height, ow, oh);
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

		protected virtual void OnAttachedToWindow() { }

		protected virtual void OnDetachedFromWindow() { }

		internal void DispatchAttached(bool attached)
		{
			if (attached) OnAttachedToWindow(); else OnDetachedFromWindow();
			var g = this as ViewGroup;
			if (g != null)
				foreach (var c in g.Children)
					c.DispatchAttached(attached);
		}

		public virtual void OnWindowFocusChanged(bool hasWindowFocus) { }

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// A lone Up with a Click handler performs the click, with no earlier Down needed and
			// whether or not Clickable is set; Android clicks only when the view was pressed by a
			// Down on it.
			if (e.Action == MotionEventActions.Up && Click != null && Enabled)
				return PerformClick();
			return Clickable;
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			return Visibility == ViewStates.Visible && OnTouchEvent(e);
		}

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }

		public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e) { return false; }

		/// <summary>Routes a key event to OnKeyDown, OnKeyUp or OnKeyMultiple by its action.</summary>
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			switch (e.Action)
			{
				case KeyEventActions.Down: return OnKeyDown(e.KeyCode, e);
				case KeyEventActions.Up: return OnKeyUp(e.KeyCode, e);
				default: return OnKeyMultiple(e.KeyCode, Math.Max(1, e.RepeatCount), e);
			}
		}

		public virtual Android.Views.InputMethods.IInputConnection OnCreateInputConnection(Android.Views.InputMethods.EditorInfo outAttrs) { return null; }

		/// <summary>One line for the screen: type, id name, bounds, visibility and text.</summary>
		public virtual string Describe()
		{
			string id = null;
			if (Id != NoId)
			{
				try { id = Context.Resources.GetResourceEntryName(Id); } catch { id = "0x" + Id.ToString("x"); }
			}
			return string.Format("{0}{1} [{2},{3} {4}x{5}]{6}", GetType().Name, id != null ? " #" + id : "", Left, Top, Width, Height, Visibility == ViewStates.Visible ? "" : " " + Visibility.ToString().ToLowerInvariant());
		}

		public static class MeasureSpec
		{
			public const int Unspecified = 0;
			public const int Exactly = 1073741824;
			public static int MakeMeasureSpec(int size, int mode) { return (size & 0x3FFFFFFF) | mode; }
			public static int GetSize(int measureSpec) { return measureSpec & 0x3FFFFFFF; }
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal IList<View> Children { get { return _children; } }

		public int ChildCount { get { return _children.Count; } }

		public View GetChildAt(int index) { return index >= 0 && index < _children.Count ? _children[index] : null; }

		public virtual void AddView(View child)
		{
			// The child is not attached to the window here and no new layout is asked for; Android
			// dispatches the attach and requests a layout when the group is already in a window.
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
			_children.Add(child);
			child.Parent = this;
		}

		public virtual void RemoveView(View view)
		{
			if (_children.Remove(view))
				view.Parent = null;
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var c in _children)
			{
				var v = c.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}

		/// <summary>Stacks children: match_parent fills, fixed sizes are kept, wrap_content takes the child's measure.</summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Android's ViewGroup leaves layout to subclasses. Here each child is placed at 0,0 of
			// the group, overlapping the others, and margins and gravity are ignored. wrap_content
			// takes MeasuredWidth from an earlier pass, so a child not measured yet, as on the
			// first layout, gets 0 by 0 unless its own OnMeasure sets a size.
			foreach (var c in _children)
			{
				int w = c.LayoutWidthSpec == -1 ? r - l : c.LayoutWidthSpec >= 0 ? c.LayoutWidthSpec : c.MeasuredWidth;
				int h = c.LayoutHeightSpec == -1 ? b - t : c.LayoutHeightSpec >= 0 ? c.LayoutHeightSpec : c.MeasuredHeight;
				c.Measure(MeasureSpec.MakeMeasureSpec(w, MeasureSpec.Exactly), MeasureSpec.MakeMeasureSpec(h, MeasureSpec.Exactly));
				c.Layout(0, 0, c.MeasuredWidth, c.MeasuredHeight);
			}
		}

		/// <summary>Touches go to the children, topmost first, then to the group itself.</summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (Visibility != ViewStates.Visible)
				return false;
			for (int i = _children.Count - 1; i >= 0; i--)
			{
				var c = _children[i];
				float x = e.GetX(), y = e.GetY();
				if (x < c.Left || x >= c.Right || y < c.Top || y >= c.Bottom)
					continue;
				e.SetLocation(x - c.Left, y - c.Top);
				bool handled = c.DispatchTouchEvent(e);
				e.SetLocation(x, y);
				if (handled)
					return true;
			}
			return OnTouchEvent(e);
		}
	}

	public class SurfaceView : View
	{
		public SurfaceView(Context context) : base(context) { }

		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected SurfaceView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>The activity's window: flags, features and the decor view holding the content.</summary>
	public class Window : Java.Lang.Object
	{
		readonly Context _context;
		readonly ViewGroup _decor;
		View _content;
		readonly HashSet<WindowFeatures> _features = new HashSet<WindowFeatures>();

		internal Window(Context context)
		{
			_context = context;
			_decor = new Android.Widget.FrameLayout(context);
		}

		public Context Context { get { return _context; } }

		public View DecorView { get { return _decor; } }

		public WindowManagerFlags Flags { get; private set; }

		public IList<WindowFeatures> Features { get { return _features.ToList(); } }

		public void SetFlags([GeneratedEnum] WindowManagerFlags flags, [GeneratedEnum] WindowManagerFlags mask)
		{
			Flags = (Flags & ~mask) | (flags & mask);
		}

		public void AddFlags([GeneratedEnum] WindowManagerFlags flags) { Flags |= flags; }

		/// <summary>Features must be asked for before the content is set.</summary>
		public bool RequestFeature([GeneratedEnum] WindowFeatures featureId)
		{
			if (_content != null)
				throw new Android.Util.AndroidRuntimeException("requestFeature() must be called before adding content");
			return _features.Add(featureId);
		}

		public View ContentView { get { return _content; } }

		internal void SetContentView(View view)
		{
			if (_content != null)
			{
				_decor.RemoveView(_content);
				_content.DispatchAttached(false);
			}
			_content = view;
			if (view != null)
			{
				view.LayoutWidthSpec = view.LayoutHeightSpec = -1;
				_decor.AddView(view);
				view.DispatchAttached(true);
			}
			StandInHost.PostToMain(DispatchLayout);
		}

		/// <summary>Lays the decor out to the screen and tells the layout listeners.</summary>
		internal void DispatchLayout()
		{
			_decor.Measure(View.MeasureSpec.MakeMeasureSpec(StandInHost.ScreenWidth, View.MeasureSpec.Exactly), View.MeasureSpec.MakeMeasureSpec(StandInHost.ScreenHeight, View.MeasureSpec.Exactly));
			_decor.Layout(0, 0, StandInHost.ScreenWidth, StandInHost.ScreenHeight);
			_decor.ViewTreeObserver.DispatchOnGlobalLayout();
		}

		public View FindViewById(int id) { return _decor.FindViewById(id); }
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get { return Display.Default; } }
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	public class Display : Java.Lang.Object
	{
		internal static readonly Display Default = new Display();

		[Obsolete("deprecated")]
		public int Width { get { return StandInHost.ScreenWidth; } }

		[Obsolete("deprecated")]
		public int Height { get { return StandInHost.ScreenHeight; } }

		public SurfaceOrientation Rotation { get { return StandInHost.IsPortrait ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0; } }

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.SetToDefaults();
		}
	}

	/// <summary>Builds views from Resources/layout/&lt;name&gt;.xml: the element name picks the widget, android:id gives the id.</summary>
	public static class LayoutInflater
	{
		/// <summary>
		/// A static helper that takes only the layout id, unlike Android's LayoutInflater, whose
		/// Inflate also takes a parent and an attach flag; the view returned here has no parent.
		/// </summary>
		public static View Inflate(Context context, int layoutResId)
		{
			var path = context.Resources.GetFilePath(layoutResId);
			if (path == null)
				throw new Android.Content.Res.Resources.NotFoundException("layout " + context.Resources.GetResourceEntryName(layoutResId) + " has no file under Resources/layout");
			var doc = XDocument.Load(path);
			return Build(context, doc.Root);
		}

		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		static string Attr(XElement e, string name)
		{
			var a = e.Attribute(AndroidNs + name);
			return a == null ? null : a.Value;
		}

		static int ParseSize(string s)
		{
			if (s == null || s == "match_parent" || s == "fill_parent") return -1;
			if (s == "wrap_content") return -2;
			// Every unit is scaled by Density, px and sp included: with Density 2, "12px" gives 24
			// where Android gives 12, and "12.5dp" gives 25. A value with no leading digits, such
			// as a @dimen reference, gives -2, the wrap_content value.
			var digits = new string(s.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
			float v;
			return float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (int)(v * StandInHost.Density) : -2;
		}

		static int ResourceRef(Context context, string value, string type)
		{
			if (value == null || !value.StartsWith("@")) return 0;
			var v = value.Substring(1).TrimStart('+');
			var slash = v.IndexOf('/');
			if (slash < 0) return 0;
			return context.Resources.GetIdentifier(v.Substring(slash + 1), v.Substring(0, slash), null);
		}

		static View Build(Context context, XElement e)
		{
			View v;
			switch (e.Name.LocalName)
			{
				case "LinearLayout": v = new Android.Widget.LinearLayout(context); break;
				case "FrameLayout":
				// merge becomes a FrameLayout that holds the children; Android needs a parent for
				// merge and adds its children straight into that parent.
				case "merge": v = new Android.Widget.FrameLayout(context); break;
				case "RelativeLayout": v = new Android.Widget.RelativeLayout(context); break;
				case "ImageView":
				case "ImageButton": v = new Android.Widget.ImageView(context); break;
				case "TextView": v = new Android.Widget.TextView(context); break;
				case "Button": v = new Android.Widget.Button(context); break;
				// Any other element, such as EditText or a custom view class, gives a plain View,
				// or a ViewGroup when it has child elements, rather than an instance of that class
				// as on Android.
				default: v = e.HasElements ? new ViewGroup(context) : new View(context); break;
			}
			var id = ResourceRef(context, Attr(e, "id"), "id");
			if (id != 0) v.Id = id;
			v.LayoutWidthSpec = ParseSize(Attr(e, "layout_width"));
			v.LayoutHeightSpec = ParseSize(Attr(e, "layout_height"));
			switch (Attr(e, "visibility"))
			{
				case "invisible": v.Visibility = ViewStates.Invisible; break;
				case "gone": v.Visibility = ViewStates.Gone; break;
			}
			var tv = v as Android.Widget.TextView;
			var text = Attr(e, "text");
			if (tv != null && text != null)
			{
				int sid = ResourceRef(context, text, "string");
				tv.Text = sid != 0 ? context.Resources.GetString(sid) : text;
			}
			var iv = v as Android.Widget.ImageView;
			var src = Attr(e, "src");
			if (iv != null && src != null)
			{
				int did = ResourceRef(context, src, "drawable");
				if (did != 0) iv.SetImageResource(did);
			}
			var group = v as ViewGroup;
			if (group != null)
				foreach (var c in e.Elements())
					group.AddView(Build(context, c));
			return v;
		}
	}
}
