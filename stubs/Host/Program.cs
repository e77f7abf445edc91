// The Host: plays the Android system for the app and no more. It reads the app's manifest, creates the
// Application class and calls OnCreate, starts the launcher activity, runs the main thread's message
// loop, and takes typed commands on standard input (or from a file), as a person's hand on the tablet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using com.fentetro.nevo.render;

namespace Host
{
	static class Program
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		static int Main(string[] args)
		{
			string appDir = FindAppDirectory();
			StandInHost.AppDirectory = appDir;
			var size = (Environment.GetEnvironmentVariable("NEVO_SCREEN") ?? "1280x800").Split('x');
			StandInHost.ScreenLong = Math.Max(int.Parse(size[0]), int.Parse(size[1]));
			StandInHost.ScreenShort = Math.Min(int.Parse(size[0]), int.Parse(size[1]));
			StandInHost.DataDirectory = Environment.GetEnvironmentVariable("NEVO_DATA") ?? StandInHost.DataDirectory;

			System.Reflection.Assembly.Load("NevoSmart");
			var manifest = XDocument.Load(Path.Combine(appDir, "Properties", "AndroidManifest.xml"));
			StandInHost.PackageName = (string)manifest.Root.Attribute("package");
			StandInHost.VersionCode = (int?)manifest.Root.Attribute(AndroidNs + "versionCode") ?? StandInHost.VersionCode;
			StandInHost.VersionName = (string)manifest.Root.Attribute(AndroidNs + "versionName") ?? StandInHost.VersionName;
			var application = manifest.Root.Element("application");
			var launcher = application.Elements("activity").First(a => a.Descendants("action").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.action.MAIN")
				&& a.Descendants("category").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.category.LAUNCHER"));
			Type appType = StandInHost.FindType((string)application.Attribute(AndroidNs + "name"));
			Type launcherType = StandInHost.FindType((string)launcher.Attribute(AndroidNs + "name"));

			// The companion service is installed beside the app, as on the tablet.
			CompanionService.CompanionHost.Start(Environment.GetEnvironmentVariable("NEVO_COMPANION") ?? "com.fentetro.companion", Environment.GetEnvironmentVariable("NEVO_COMPANION_CODES"));

			int exitCode = 0;
			StandInHost.Exiting += code => { exitCode = code; Looper.MainLooper.Quit(); };
			Looper.PrepareMainLooper();
			StandInHost.PostToMain(() =>
			{
				StandInHost.CreateApplication(appType);
				StandInHost.LaunchActivity(launcherType);
			});
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			new Thread(() => ReadCommands(input)) { IsBackground = true, Name = "host-input" }.Start();
			Looper.Loop();
			Environment.Exit(exitCode);
			return exitCode;
		}

		static string FindAppDirectory()
		{
			string env = Environment.GetEnvironmentVariable("NEVO_APP_DIR");
			if (env != null)
				return Path.GetFullPath(env);
			for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "FENTETRO.Nevo", "Properties", "AndroidManifest.xml")))
					return Path.Combine(dir.FullName, "FENTETRO.Nevo");
			throw new DirectoryNotFoundException("FENTETRO.Nevo/Properties/AndroidManifest.xml not found; set NEVO_APP_DIR");
		}

		static void ReadCommands(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				try
				{
					if (!Run(line))
						break;
				}
				catch (Exception e)
				{
					Console.WriteLine("! " + e.Message);
				}
			}
			StandInHost.RunOnMain(() => Looper.MainLooper.Quit());
		}

		static bool Run(string line)
		{
			var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var n = words.Skip(1).Select(w => int.TryParse(w, out int v) ? v : 0).ToArray();
			switch (words[0])
			{
				case "tap": Touch(n[0], n[1], n[0], n[1], 80); break;
				case "longpress": Touch(n[0], n[1], n[0], n[1], 1500); break;
				case "drag": Touch(n[0], n[1], n[2], n[3], 600, n.Length > 4 ? n[4] : 0); break;   // optional: hold MS first
				case "text": StandInHost.TypeText(line.Substring(5)); break;
				case "del":   // the keyboard's delete key, N times (default once)
					for (int i = 0; i < Math.Max(1, n.FirstOrDefault()); i++)
					{
						StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
						StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
					}
					break;
				case "back":
					StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
					StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
					break;
				case "enter":   // the keyboard's Enter key
					StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
					StandInHost.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
					break;
				case "dialog": PressDialogButton(line.Substring(7).Trim()); break;
				case "broadcast": StandInHost.SendBroadcast(new Intent(words[1])); break;
				case "wifi": StandInHost.WifiEnabled = words.Length < 2 || words[1] != "off"; break;
				case "home": StandInHost.PauseTop(); break;
				case "widget" when words[1] == "add": StandInHost.AddAppWidget(WidgetProvider()); break;
				case "widget": case "notification": PressRemoteView(words[0], n[1], words[3]); break;
				case "screen": Screen(); break;
				case "wait": Thread.Sleep(n[0]); break;
				case "quit": return false;
				default: Console.WriteLine("! unknown command: " + words[0]); break;
			}
			Thread.Sleep(100);
			return true;
		}

		static void Touch(int x1, int y1, int x2, int y2, int ms, int hold = 0)
		{
			// A person waits for the loading screen to go (GLView drops touches while it loads textures).
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
			var view = typeof(GLView).GetField("_instance", flags).GetValue(null);
			var textures = typeof(GLView).GetField("_textures", flags);
			for (int i = 0; i < 300 && view != null && textures.GetValue(view) != null; i++)
				Thread.Sleep(50);
			long down = SystemClock.UptimeMillis();
			StandInHost.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, x1, y1, 0));
			Thread.Sleep(hold);   // press and hold before moving (a list's drag to reorder)
			const int steps = 5;
			for (int i = 1; i <= steps; i++)
			{
				Thread.Sleep(ms / steps);
				if (x1 != x2 || y1 != y2)
					StandInHost.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Move, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0));
			}
			StandInHost.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.UptimeMillis(), MotionEventActions.Up, x2, y2, 0));
		}

		// The manifest's receiver that carries the android.appwidget.provider meta-data.
		static Type WidgetProvider()
		{
			var manifest = XDocument.Load(Path.Combine(StandInHost.AppDirectory, "Properties", "AndroidManifest.xml"));
			var receiver = manifest.Root.Element("application").Elements("receiver").First(r => r.Elements("meta-data")
				.Any(m => (string)m.Attribute(AndroidNs + "name") == "android.appwidget.provider"));
			return StandInHost.FindType((string)receiver.Attribute(AndroidNs + "name"));
		}

		// A tap on a view (by id name) of a home-screen widget or a status-bar notification: "widget tap 1 <view>".
		static void PressRemoteView(string where, int id, string view)
		{
			StandInHost.RunOnMain(() =>
			{
				Android.Widget.RemoteViews views;
				if (where == "widget")
					StandInHost.AppWidgets.TryGetValue(id, out views);
				else
					views = StandInHost.Notifications.TryGetValue(":" + id, out Notification note) ? note.ContentView : null;
				int viewId = StandInHost.Application.Resources.GetIdentifier(view, "id", StandInHost.PackageName);
				if (views == null || !views.PerformClick(viewId))
					Console.WriteLine("! no button " + view + " on " + where + " " + id);
			});
		}

		static void PressDialogButton(string text)
		{
			StandInHost.RunOnMain(() =>
			{
				var dialog = StandInHost.Dialogs.OfType<AlertDialog>().LastOrDefault();
				var button = dialog?.Buttons.Values.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
				if (button == null)
					Console.WriteLine("! no dialog button \"" + text + "\"");
				else
					button.PerformClick();
			});
		}

		static void Screen()
		{
			var lines = new List<string>();
			var done = new ManualResetEvent(false);
			StandInHost.RunOnMain(() =>
			{
				lines.AddRange(StandInHost.DescribeScreen());
				var app = FENTETRO.Nevo.NevoSmart.Instance;
				if (app != null)
					Describe(app, 0, 0, "", lines);
				done.Set();
			});
			done.WaitOne(5000);
			foreach (var l in lines)
				Console.WriteLine(l);
		}

		// A panel's own controls (its indexer may hand out others).
		static readonly System.Reflection.FieldInfo PanelControls = typeof(Panel).GetField("_controls", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		// The toolkit's drawable tree as drawn: type, screen bounds, visible, and label or text (a proxy's
		// those of the control it draws in its place); a panel's own controls, not the items its indexer
		// may hand out (a drop-down's list).
		static void Describe(Drawable d, int x, int y, string indent, List<string> lines)
		{
			x += d.X;
			y += d.Y;
			Drawable shown = (d as Proxy)?.Target ?? d;
			string text = (shown as com.fentetro.nevo.render.Button)?.Label ?? (shown as Text)?.Value;
			lines.Add(string.Format("{0}{1} [{2},{3} {4}x{5}]{6}{7}", indent, d.GetType().Name, x, y, d.Width, d.Height,
				d.Visible ? "" : " hidden", string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
			var panel = d as Panel;
			if (panel != null && d.Visible)
			{
				var controls = (IDrawableList)PanelControls.GetValue(panel);
				for (int i = 0; i < controls.Count; i++)
					if (controls[i] != null)
						Describe(controls[i], x, y, indent + "  ", lines);
			}
			// A drop-down list's context menu (edit, delete) is drawn by its popup, not one of its controls.
			var menu = d is FENTETRO.Nevo.Controls.DropDownButton.ListPopup && d.Visible
				? typeof(FENTETRO.Nevo.Controls.DropDownButton.ListPopup).GetField("_contextMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(d) as Drawable : null;
			if (menu != null && menu.Visible)
				Describe(menu, x, y, indent + "  ", lines);
			// The device list's context menu (edit, replace, delete) is drawn by the list, not one of its controls.
			var deviceMenu = d is FENTETRO.Nevo.Views.DeviceListHorizontalView && d.Visible
				? typeof(FENTETRO.Nevo.Views.DeviceListHorizontalView).GetField("_contextMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(d) as Drawable : null;
			if (deviceMenu != null && deviceMenu.Visible)
				Describe(deviceMenu, x, y, indent + "  ", lines);
		}
	}
}
