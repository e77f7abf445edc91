/*
 * Brings up the app's UI toolkit once for the whole class. A static initializer finds the app's
 * asset directory, launches TestActivity through StandInHost, and waits until TestApp's atlases
 * have loaded. TestActivity shows a GLView around the app. Tests then place controls on that app
 * and feed MotionEvents to the view, so they depend on the shared Started instance and the static
 * View.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using com.fentetro.nevo.render;
using Xunit;

namespace NevoSmart.Tests
{
    // The UI toolkit (005) as the app uses it: an App on a GLView, atlases loaded from the app's assets.
    public class ToolkitTests
    {
        public class TestApp : App
        {
            /// <summary>
            /// Both atlases are read from the app's image assets. Loaded is signalled by the
            /// texture callback in OnInit.
            /// </summary>
            public readonly TextureAtlas Atlas = new TextureAtlas("Images/loadingbg.png");
            public readonly FontAtlas Fonts = new FontAtlas("Images/font_HelveticaNeueStd22.png");
            public readonly ManualResetEvent Loaded = new ManualResetEvent(false);
            public TestApp() : base(false) { }
            protected override void OnInit()
            {
                LoadDefaultTexture(Atlas);
                // The callback calls Reloaded before it sets Loaded, so Start resumes only after
                // that call.
                LoadTextures(new Texture[] { Fonts }, () => { Reloaded(); Loaded.Set(); });
            }
            protected override void OnLayout() { }
            protected override void OnPause() { }
            protected override void OnResume() { }
        }

        public class TestActivity : Activity
        {
            /// <summary>
            /// These are static because the host creates the activity from its type alone: the app
            /// is handed in and the view read back through these fields.
            /// </summary>
            public static TestApp App;
            public static GLView View;
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                SetContentView(View = new GLView(this, App));
            }
        }

        /// <summary>
        /// Runs once, the first time the class is used, so every test shares one app and one view.
        /// </summary>
        static readonly TestApp Started = Start();

        static TestApp Start()
        {
            // Walks up from the test's base directory. The loop never breaks, so the topmost
            // ancestor that holds FENTETRO.Nevo/Assets is the one kept.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "FENTETRO.Nevo", "Assets")))
                    StandInHost.AppDirectory = Path.Combine(dir.FullName, "FENTETRO.Nevo");
            TestActivity.App = new TestApp();
            StandInHost.LaunchActivity(typeof(TestActivity));
            // Waits at most 20 s for the atlases, then fails with the message.
            Assert.True(TestActivity.App.Loaded.WaitOne(20000), "the atlases did not load");
            while (GLView.IsLoading)
                Thread.Sleep(20);
            return TestActivity.App;
        }

        /// <summary>
        /// Sends one event at (x, y) with down and event times of 0 and no meta state.
        /// </summary>
        static void Touch(MotionEventActions action, int x, int y)
        {
            TestActivity.View.OnTouchEvent(MotionEvent.Obtain(0, 0, action, x, y, 0));
        }

        [Fact]
        public void ButtonFiresOnATapInsideItOnly()
        {
            var button = new Button(Started.Fonts[0], "Press");
            int clicks = 0;
            button.Clicked += sender => clicks++;
            Started.Add(100, 100, button);

            // A down and an up at the button's centre (it sits at 100,100) count as a tap. A
            // second pair 50 to the right of its right edge must not fire, so clicks ends at 1.
            Touch(MotionEventActions.Down, 100 + button.Width / 2, 100 + button.Height / 2);
            Touch(MotionEventActions.Up, 100 + button.Width / 2, 100 + button.Height / 2);
            Touch(MotionEventActions.Down, 100 + button.Width + 50, 100);
            Touch(MotionEventActions.Up, 100 + button.Width + 50, 100);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void LabelMeasuresItsTextWithItsFont()
        {
            GLFont font = Started.Fonts[0];
            var label = new Label("Living Room", font, 400, 40, Alignment.Near);
            // The label's first child is its Text, whose width must equal the font's measure of
            // the same string.
            Text text = (Text)label[0];
            Assert.Equal(font.MeasureString("Living Room"), text.Width);
        }
    }
}
