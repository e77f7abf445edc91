// Stand-in of OpenTK.Platform.Android.AndroidGameView: the GL view the app's GLView derives from,
// a SurfaceView of the Android stand-in. There is no GPU or surface here. When the host lays the
// view out with a size, the frame buffer is created and OnLoad runs; Run(fps) then starts a frame
// loop on its own thread that calls OnResize after each size change, and OnUpdateFrame and
// OnRenderFrame at the rate asked, until Pause, Stop, detaching from the window or Dispose.
using System;
using System.Diagnostics;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using OpenTK.Graphics;

namespace OpenTK.Platform.Android
{
    public class AndroidGameView : SurfaceView
    {
        private readonly object _lock = new object();
        private Thread _loop;
        private volatile bool _running;
        private volatile bool _paused;
        private volatile bool _resizePending;
        private bool _frameBufferCreated;
        private bool _loaded;
        private bool _disposed;
        private double _framesPerSecond = 60;

        public AndroidGameView(Context context) : base(context)
        {
        }

        public AndroidGameView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AndroidGameView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// The GL ES version the view asks for.
        /// </summary>
        public GLContextVersion GLContextVersion { get; set; }

        /// <summary>
        /// Whether the frame loop is running.
        /// </summary>
        public bool IsRunning
        {
            get { return _running; }
        }

        protected virtual void CreateFrameBuffer()
        {
        }

        protected virtual void DestroyFrameBuffer()
        {
        }

        protected virtual void OnLoad(EventArgs e)
        {
        }

        protected virtual void OnResize(EventArgs e)
        {
        }

        protected virtual void OnUpdateFrame(FrameEventArgs e)
        {
        }

        protected virtual void OnRenderFrame(FrameEventArgs e)
        {
        }

        protected virtual void OnDisposed(EventArgs e)
        {
        }

        /// <summary>
        /// Makes the view's GL context current on the calling thread; there is only one here.
        /// </summary>
        public void MakeCurrent()
        {
        }

        /// <summary>
        /// Shows the frame just drawn; nothing is shown here.
        /// </summary>
        public void SwapBuffers()
        {
        }

        /// <summary>
        /// Starts the frame loop at 60 frames a second.
        /// </summary>
        public void Run()
        {
            Run(60);
        }

        /// <summary>
        /// Starts the frame loop, or changes its rate when it runs already.
        /// </summary>
        /// <param name="updatesPerSecond">Frames a second.</param>
        public void Run(double updatesPerSecond)
        {
            lock (_lock)
            {
                _framesPerSecond = updatesPerSecond > 0 ? updatesPerSecond : 60;
                if (_running)
                    return;
                _running = true;
                _loop = new Thread(Loop) { IsBackground = true, Name = "AndroidGameView" };
                _loop.Start();
            }
        }

        /// <summary>
        /// Ends the frame loop.
        /// </summary>
        public void Stop()
        {
            Thread loop;
            lock (_lock)
            {
                _running = false;
                loop = _loop;
                _loop = null;
                Monitor.PulseAll(_lock);
            }
            if (loop != null && loop != Thread.CurrentThread)
                loop.Join();
        }

        /// <summary>
        /// Holds the frame loop until Resume.
        /// </summary>
        public virtual void Pause()
        {
            _paused = true;
        }

        /// <summary>
        /// Lets a paused frame loop go on.
        /// </summary>
        public virtual void Resume()
        {
            lock (_lock)
            {
                _paused = false;
                Monitor.PulseAll(_lock);
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (w > 0 && h > 0)
                SurfaceSizeChanged();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (Width > 0 && Height > 0 && !_frameBufferCreated)
                SurfaceSizeChanged();
        }

        /// <summary>
        /// The surface goes with the window: the loop ends and the frame buffer is destroyed; the
        /// next size creates it again and runs OnLoad again.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            Stop();
            if (_frameBufferCreated)
            {
                _frameBufferCreated = false;
                _loaded = false;
                DestroyFrameBuffer();
            }
        }

        /// <summary>
        /// Called when the view gets a size: the first time the frame buffer is created and OnLoad
        /// runs, and the frame loop calls OnResize before its next frame.
        /// </summary>
        private void SurfaceSizeChanged()
        {
            if (_disposed)
                return;
            if (!_frameBufferCreated)
            {
                _frameBufferCreated = true;
                CreateFrameBuffer();
            }
            _resizePending = true;
            if (!_loaded)
            {
                _loaded = true;
                OnLoad(EventArgs.Empty);
            }
        }

        private void Loop()
        {
            var clock = Stopwatch.StartNew();
            double last = clock.Elapsed.TotalSeconds;
            double next = last;
            while (_running)
            {
                lock (_lock)
                {
                    while (_running && _paused)
                        Monitor.Wait(_lock);
                }
                if (!_running)
                    break;

                double now = clock.Elapsed.TotalSeconds;
                try
                {
                    if (_resizePending)
                    {
                        _resizePending = false;
                        OnResize(EventArgs.Empty);
                    }
                    var args = new FrameEventArgs(now - last);
                    OnUpdateFrame(args);
                    OnRenderFrame(args);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("AndroidGameView: frame failed: " + e);
                }
                last = now;

                // The next frame is due one period after this one was; a late frame does not
                // bring on a burst of frames to catch up.
                next = Math.Max(next + 1.0 / _framesPerSecond, clock.Elapsed.TotalSeconds);
                int wait = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    lock (_lock)
                    {
                        if (_running)
                            Monitor.Wait(_lock, wait);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                Stop();
                if (_frameBufferCreated)
                {
                    _frameBufferCreated = false;
                    DestroyFrameBuffer();
                }
                OnDisposed(EventArgs.Empty);
            }
            base.Dispose(disposing);
        }
    }
}
