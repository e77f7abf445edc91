// Stand-in of OpenTK.Platform.Android.AndroidGameView: the GL view the app's GLView derives from,
// a SurfaceView of the Android stand-in. There is no GPU or surface here. When the host lays the
// view out with a size, the view's render thread starts: it creates the frame buffer and runs
// OnLoad, and once Run(fps) has been called it calls OnResize after each size change and
// OnUpdateFrame and OnRenderFrame at the rate asked, until Pause or Stop. Detaching the view from
// its window or disposing it ends the thread and destroys the frame buffer.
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
        private Thread _thread;
        private bool _surface;          // the view has a size and is not detached or disposed
        private bool _running;          // Run was called and Stop was not
        private bool _paused;
        private volatile bool _resizePending;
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
        /// Runs frames at 60 a second.
        /// </summary>
        public void Run()
        {
            Run(60);
        }

        /// <summary>
        /// Runs frames at the rate asked, or changes the rate when they run already. Frames start
        /// once the view has a size.
        /// </summary>
        /// <param name="updatesPerSecond">Frames a second.</param>
        public void Run(double updatesPerSecond)
        {
            lock (_lock)
            {
                _framesPerSecond = updatesPerSecond > 0 ? updatesPerSecond : 60;
                _running = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Stops running frames until the next Run.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Holds the frames until Resume.
        /// </summary>
        public virtual void Pause()
        {
            lock (_lock)
            {
                _paused = true;
            }
        }

        /// <summary>
        /// Lets paused frames go on.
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
            {
                _resizePending = true;
                StartSurface();
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (Width > 0 && Height > 0)
            {
                _resizePending = true;
                StartSurface();
            }
        }

        /// <summary>
        /// The surface goes with the window: the thread ends and the frame buffer is destroyed; the
        /// next size creates it again and runs OnLoad again.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            EndSurface();
        }

        protected override void Dispose(bool disposing)
        {
            bool first;
            lock (_lock)
            {
                first = !_disposed;
                _disposed = true;
            }
            if (first)
            {
                EndSurface();
                OnDisposed(EventArgs.Empty);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts the render thread when there is none.
        /// </summary>
        private void StartSurface()
        {
            lock (_lock)
            {
                if (_disposed || _surface)
                    return;
                _surface = true;
                _thread = new Thread(RenderThread) { IsBackground = true, Name = "AndroidGameView" };
                _thread.Start();
            }
        }

        /// <summary>
        /// Ends the render thread, which destroys the frame buffer as it ends.
        /// </summary>
        private void EndSurface()
        {
            Thread thread;
            lock (_lock)
            {
                _surface = false;
                thread = _thread;
                _thread = null;
                Monitor.PulseAll(_lock);
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private void RenderThread()
        {
            try
            {
                CreateFrameBuffer();
                OnLoad(EventArgs.Empty);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("AndroidGameView: loading failed: " + e);
            }

            var clock = Stopwatch.StartNew();
            double last = clock.Elapsed.TotalSeconds;
            double next = last;
            while (true)
            {
                double period;
                lock (_lock)
                {
                    while (_surface && (!_running || _paused))
                        Monitor.Wait(_lock);
                    if (!_surface)
                        break;
                    period = 1.0 / _framesPerSecond;
                }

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

                // The next frame is due one period after this one; a late frame brings on one
                // frame at once, not a burst to catch up.
                next = Math.Max(next + period, clock.Elapsed.TotalSeconds);
                int wait = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    lock (_lock)
                    {
                        if (_surface)
                            Monitor.Wait(_lock, wait);
                    }
                }
            }

            try
            {
                DestroyFrameBuffer();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("AndroidGameView: destroying the frame buffer failed: " + e);
            }
        }
    }
}
