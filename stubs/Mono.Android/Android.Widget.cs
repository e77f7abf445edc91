// Stand-in of Android.Widget: the layouts and widgets the app's layouts use, RemoteViews (widget
// and notification views, kept so the Host can show them and press their buttons) and Toast
// (printed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>The drawable resource shown (0 for none or a bitmap).</summary>
		public int ImageResource { get; private set; }

		public Android.Graphics.Bitmap ImageBitmap { get; private set; }

		public void SetImageResource(int resId)
		{
			ImageResource = resId;
			ImageBitmap = null;
		}

		public override string Describe()
		{
			string img = null;
			if (ImageResource != 0)
			{
				try { img = Context.Resources.GetResourceEntryName(ImageResource); } catch { img = "0x" + ImageResource.ToString("x"); }
			}
			return base.Describe() + (img != null ? " image=" + img : ImageBitmap != null ? " image=bitmap" : "");
		}
	}

	public class TextView : View
	{
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Text { get; set; }

		public override string Describe() { return base.Describe() + " \"" + Text + "\""; }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		readonly Context _context;

		public Toast(Context context) { _context = context; }

		public string Text { get; private set; }

		public ToastLength Duration { get; set; }

		public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration)
		{
			return new Toast(context) { Text = text, Duration = duration };
		}

		public static Toast MakeText(Context context, int resId, [GeneratedEnum] ToastLength duration)
		{
			return MakeText(context, context.Resources.GetString(resId), duration);
		}

		public void SetText(string s) { Text = s; }

		/// <summary>
		/// Writes the text through StandInHost.Print instead of showing it on screen as Android
		/// does, and Duration has no effect here.
		/// </summary>
		public void Show() { StandInHost.Print("[toast] " + Text); }

		/// <summary>
		/// The body is empty in this stub, while on Android Cancel hides a toast that is showing or
		/// stops one that has not appeared yet.
		/// </summary>
		public void Cancel() { }
	}

	/// <summary>
	/// A view hierarchy for another process (home screen, status bar): the layout and the changes
	/// the app asks for, by view id.
	/// </summary>
	public class RemoteViews : Java.Lang.Object
	{
		readonly Dictionary<int, string> _texts = new Dictionary<int, string>();
		readonly Dictionary<int, int> _images = new Dictionary<int, int>();
		readonly Dictionary<int, ViewStates> _visibility = new Dictionary<int, ViewStates>();
		readonly Dictionary<int, PendingIntent> _clicks = new Dictionary<int, PendingIntent>();

		public RemoteViews(string packageName, int layoutId)
		{
			Package = packageName;
			LayoutId = layoutId;
		}

		public string Package { get; private set; }
		public int LayoutId { get; private set; }

		public IDictionary<int, int> Images { get { return _images; } }
		public IDictionary<int, ViewStates> Visibilities { get { return _visibility; } }
		public IDictionary<int, PendingIntent> ClickIntents { get { return _clicks; } }

		public void SetTextViewText(int viewId, string text) { _texts[viewId] = text; }

		public void SetImageViewResource(int viewId, int srcId) { _images[viewId] = srcId; }

		public void SetViewVisibility(int viewId, [GeneratedEnum] ViewStates visibility) { _visibility[viewId] = visibility; }

		public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) { _clicks[viewId] = pendingIntent; }

		/// <summary>A tap on a view: sends its pending intent; false when the view has none or is not visible.</summary>
		public bool PerformClick(int viewId)
		{
			PendingIntent p;
			ViewStates v;
			if (!_clicks.TryGetValue(viewId, out p) || (_visibility.TryGetValue(viewId, out v) && v != ViewStates.Visible))
				return false;
			p.Send();
			return true;
		}

		static string Name(int id)
		{
			try { return Android.Content.Res.Resources.Instance.GetResourceEntryName(id); }
			catch { return "0x" + id.ToString("x"); }
		}

		/// <summary>One line: layout, texts, images and the views that can be tapped.</summary>
		public string Describe()
		{
			var sb = new StringBuilder();
			sb.Append("layout ").Append(Name(LayoutId));
			foreach (var t in _texts)
				sb.Append(' ').Append(Name(t.Key)).Append("=\"").Append(t.Value).Append('"');
			foreach (var i in _images)
				sb.Append(' ').Append(Name(i.Key)).Append("=@").Append(Name(i.Value));
			var tappable = _clicks.Keys.Where(k => { ViewStates v; return !_visibility.TryGetValue(k, out v) || v == ViewStates.Visible; }).ToList();
			if (tappable.Count > 0)
				sb.Append(" buttons: ").Append(string.Join(" ", tappable.Select(k => Name(k) + "->" + (_clicks[k].Intent.Action ?? "?"))));
			return sb.ToString();
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
		public int DensityDpi { get; set; }
		public int HeightPixels { get; set; }
		public int WidthPixels { get; set; }
		public float ScaledDensity { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }

		/// <summary>
		/// Width and height are set to the host's screen size here, unlike Android, whose
		/// SetToDefaults sets both to 0. The densities come from StandInHost.
		/// </summary>
		public void SetToDefaults()
		{
			Density = StandInHost.Density;
			ScaledDensity = StandInHost.Density;
			DensityDpi = StandInHost.DensityDpi;
			Xdpi = Ydpi = StandInHost.DensityDpi;
			WidthPixels = StandInHost.ScreenWidth;
			HeightPixels = StandInHost.ScreenHeight;
		}
	}

	/// <summary>logcat: "P/tag: message" lines on StandInHost.LogOut.</summary>
	public sealed class Log : Java.Lang.Object
	{
		static int Write(string p, string tag, string msg)
		{
			StandInHost.Log(p + "/" + tag + ": " + msg);
			return msg == null ? 0 : msg.Length;
		}

		static string F(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }

		public static int Debug(string tag, string msg) { return Write("D", tag, msg); }
		public static int Debug(string tag, string format, params object[] args) { return Write("D", tag, F(format, args)); }
		public static int Info(string tag, string msg) { return Write("I", tag, msg); }
		public static int Info(string tag, string format, params object[] args) { return Write("I", tag, F(format, args)); }
		public static int Error(string tag, string msg) { return Write("E", tag, msg); }
		public static int Error(string tag, string format, params object[] args) { return Write("E", tag, F(format, args)); }
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationEmailSubject = 48,
		TextVariationPersonName = 96,
		TextVariationPassword = 128,
		TextFlagCapSentences = 16384,
		TextFlagNoSuggestions = 524288,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		MaskClass = 15,
		MaskVariation = 4080,
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	public interface IInputConnection : IJavaObject
	{
		bool CommitText(string text, int newCursorPosition);
		bool DeleteSurroundingText(int beforeLength, int afterLength);
		bool SendKeyEvent(KeyEvent e);
	}

	public class EditorInfo : Java.Lang.Object
	{
		public Android.Text.InputTypes InputType { get; set; }
		public string ActionLabel { get; set; }
	}

	/// <summary>
	/// The connection of a view that is no full editor: committed text reaches the view as an
	/// ACTION_MULTIPLE key event with the characters, and deletions as Del key presses.
	/// </summary>
	public class BaseInputConnection : Java.Lang.Object, IInputConnection
	{
		readonly View _target;

		/// <summary>
		/// fullEditor is ignored here, while on Android a true value makes the connection keep its
		/// own editable text.
		/// </summary>
		public BaseInputConnection(View targetView, bool fullEditor) { _target = targetView; }

		public virtual bool SendKeyEvent(KeyEvent e)
		{
			StandInHost.RunOnMain(() => _target.DispatchKeyEvent(e));
			return true;
		}

		public virtual bool CommitText(string text, int newCursorPosition)
		{
			if (string.IsNullOrEmpty(text))
				return true;
			return SendKeyEvent(new KeyEvent(Android.OS.SystemClock.UptimeMillis(), text, 0, KeyEventFlags.SoftKeyboard));
		}

		/// <summary>
		/// afterLength is ignored here, unlike Android, which also removes that many characters
		/// after the cursor. Each character before the cursor becomes one Del down and up pair.
		/// </summary>
		public virtual bool DeleteSurroundingText(int beforeLength, int afterLength)
		{
			for (int i = 0; i < beforeLength; i++)
			{
				SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
				SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
			}
			return true;
		}
	}

	/// <summary>The soft keyboard: shown or hidden, serving the focused view through its input connection.</summary>
	public sealed class InputMethodManager : Java.Lang.Object
	{
		bool _shown;
		IInputConnection _connection;
		View _served;

		/// <summary>The connection typed text goes to while the keyboard is shown (Host: CommitText).</summary>
		public IInputConnection CurrentConnection { get { return _shown ? _connection : null; } }

		public EditorInfo CurrentEditorInfo { get; private set; }

		void Connect(View view)
		{
			_served = view;
			var info = new EditorInfo();
			_connection = view == null ? null : view.OnCreateInputConnection(info);
			CurrentEditorInfo = info;
		}

		public void RestartInput(View view) { Connect(view); }

		/// <summary>
		/// Both flag arguments are ignored here, while Android uses them to decide whether to show
		/// or hide. Each call flips the shown state, and first reconnects to the focused view when
		/// it is about to show.
		/// </summary>
		public void ToggleSoftInput([GeneratedEnum] ShowFlags showFlags, [GeneratedEnum] HideSoftInputFlags hideFlags)
		{
			if (!_shown && (_served == null || _served != StandInHost.FocusedView))
				Connect(StandInHost.FocusedView);
			SetShown(!_shown);
		}

		void SetShown(bool shown)
		{
			if (shown == _shown)
				return;
			_shown = shown;
			StandInHost.Print("[keyboard] " + (shown ? "shown (" + (CurrentEditorInfo != null ? CurrentEditorInfo.InputType.ToString() : "Null") + ")" : "hidden"));
		}
	}
}
