/*
 * Downloads images for textures whose source is only known at runtime, on one dedicated
 * low-priority thread, and periodically frees textures that have gone unreferenced. Callers
 * enqueue work through AddExternalResource, which sets a manual-reset event. The loader thread
 * waits on that event, takes one item at a time, downloads and scales the image into the texture's
 * size, pads it into a power-of-two pixel buffer, optionally saves it as PNG and hands the pixels
 * to the texture. A timer trims old textures once the external count reaches the limit. Start must
 * run before anything is queued, because the event is created there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using Android.Graphics;
using System.Drawing;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
    /// <summary>
    /// Used to load any external resources, that its filename is unknown at the time
    /// of loading configuration or with conent from device user interface.
    /// </summary>
    public class ExternalResourcesManager
    {
        /// <summary>
        /// One queued load request. When LocalFile is set, the texture keeps its preset size and
        /// the scaled bitmap is also written to that path.
        /// </summary>
        private class ExternalResourceInfo
        {
            public string ImageURL;
            public string LocalFile;
            public LoadableTexture Texture;

            public ExternalResourceInfo(LoadableTexture t, string url)
            {
                Texture = t;
                ImageURL = url;
            }

            public ExternalResourceInfo(LoadableTexture t, string url, string file)
            {
                Texture = t;
                ImageURL = url;
                LocalFile = file;
            }
        }

        private class ExternalResourceComparer : IComparer<Texture>
        {
            #region IComparer<Texture> Members

            /// <summary>
            /// Orders least recently referenced textures first, with textures that are not
            /// LoadableTexture ahead of all of them, so the trimming pass in TimerProc meets the
            /// oldest candidates first.
            /// </summary>
            public int Compare(Texture t1, Texture t2)
            {
                LoadableTexture t1Loadable = t1 as LoadableTexture;
                LoadableTexture t2Loadable = t2 as LoadableTexture;

                if (t1Loadable == null)
                {
                    if (t2Loadable == null)
                        return 0;

                    return -1;
                }

                if (t2Loadable == null)
                    return 1;

                if (t1Loadable.LastReferenceTick > t2Loadable.LastReferenceTick)
                    return 1;

                if (t1Loadable.LastReferenceTick < t2Loadable.LastReferenceTick)
                    return -1;

                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Pause in milliseconds after each loaded image, so downloads are spaced out on the loader
        /// thread.
        /// </summary>
        public const int ImageLoaderThreadInterval = 50;
        /// <summary>
        /// TimerProc only trims when GLView reports at least this many external textures.
        /// </summary>
        private const int MaxExternalTextureCount = 512;
        /// <summary>
        /// A texture must have gone unreferenced for longer than this, in milliseconds, before
        /// TimerProc frees it.
        /// </summary>
        private const int ResourceExpiredInterval = 300000; // 5 min

        /// <summary>
        /// Check the status of all external resources every 60 sec.
        /// </summary>
        private const int ThreadCheckInterval = 60000;

        /// <summary>
        /// Pause between downloading images 
        /// </summary>
        private const int ThreadSleepInterval = 3000;

        private static ExternalResourcesManager _instance;
        private Queue<ExternalResourceInfo> _queue = new Queue<ExternalResourceInfo>();
        private System.Threading.Timer _timer;
        /// <summary>
        /// Cleared by Stop so that a trimming pass already running in TimerProc breaks out early.
        /// </summary>
        private bool _working = false;
        private object _lockQueue = new Object();
        private System.Threading.Thread _threadLoadImage;
        /// <summary>
        /// Loop flag for ThreadImageLoader; clearing it and then setting the event lets the thread
        /// wake and leave.
        /// </summary>
        private bool _threadLoadImageWorking = false;
        /// <summary>
        /// Set while the queue may hold work and reset when it is empty, so the loader thread
        /// blocks instead of polling.
        /// </summary>
        private ManualResetEvent _eventQueue = null;

        private ExternalResourcesManager()
        {
            // register for application pause/resume

            NevoSmart.Instance.AppResumedPausedEvent += new BoolDelegate(Instance_AppResumedPausedEvent);
        }

        /// <summary>
        /// Created on first access, which also subscribes the instance to the app's pause and
        /// resume notifications.
        /// </summary>
        public static ExternalResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExternalResourcesManager();
                }

                return _instance;
            }
        }

        public void Start()
        {
            // Stopping first means a repeated Start replaces the old thread and timer rather than
            // running two of each.
            Stop();

            StartLoaderThread();
            _working = true;
            _timer = new System.Threading.Timer(TimerProc, null, ThreadCheckInterval, ThreadCheckInterval);
        }

        public void Stop()
        {
            StopLoaderThread();

            if (_timer != null)
            {
                _working = false;
                // Disables further callbacks before the timer is disposed.
                _timer.Change(-1, -1);
                _timer.Dispose();
                _timer = null;
            }
        }

        public void AddExternalResource(LoadableTexture t, string url, string file)
        {
            lock (_lockQueue)
            {
                _queue.Enqueue(new ExternalResourceInfo(t, url, file));

                // Wakes the loader thread; this throws if Start has not yet created the event.
                _eventQueue.Set();
            }
        }

        public void ClearExternalResources()
        {
            lock (_lockQueue)
            {
                if (_queue != null)
                    _queue.Clear();

                if (_eventQueue != null)
                    _eventQueue.Reset();
            }
        }

        private void Instance_AppResumedPausedEvent(bool resumed)
        {
            if (_timer != null)
            {
                if (resumed)
                {
                    // app went the foreground

                    // fire up the timer
                    _timer.Change(ThreadCheckInterval, ThreadCheckInterval);

                    // fire up the thread for reloaded the lost resources
                    _eventQueue.Set();
                }
                else
                {
                    // app went to the background

                    // pause the timer
                    _timer.Change(-1, -1);

                    // Blocks the loader after its current item, so nothing more downloads while
                    // the app is in the background; queued items stay for resume.
                    _eventQueue.Reset();
                }
            }
        }

        /// <summary>
        /// Returns null when the queue is empty. The event is reset as soon as the last item is
        /// taken, so the loader waits again after processing it.
        /// </summary>
        private ExternalResourceInfo NextExternalResource()
        {
            ExternalResourceInfo info = null;

            lock (_lockQueue)
            {
                if (_queue.Count > 0)
                    info = _queue.Dequeue();

                if (_queue.Count == 0)
                {
                    _eventQueue.Reset();
                }
            }

            return info;
        }

        private void StartLoaderThread()
        {
            StopLoaderThread();
            if (_threadLoadImage == null)
            {
                _threadLoadImage = new Thread(ThreadImageLoader);
                _threadLoadImage.Priority = ThreadPriority.Lowest;
                // A foreground thread keeps the process alive until its loop exits.
                _threadLoadImage.IsBackground = false;

                _eventQueue = new ManualResetEvent(false);
                _eventQueue.Reset();
                _threadLoadImageWorking = true;
                _threadLoadImage.Start();
            }
        }

        private void StopLoaderThread()
        {
            if (_threadLoadImage != null)
            {
                _threadLoadImageWorking = false;

                // clean outstanding resources
                ClearExternalResources();

                // Setting the event before disposing it wakes a loader blocked in WaitOne, so it
                // can see the cleared flag and exit.
                if (_eventQueue != null)
                {
                    _eventQueue.Set();
                    _eventQueue.Dispose();
                    _eventQueue = null;
                }

                // Nulling the field also ends the old thread's loop, which checks that it is still
                // the registered thread.
                _threadLoadImage = null;
            }
        }

        private void TimerProc(object data)
        {
            try
            {
                int c = GLView.ExternalTexturesCount;

                Debug.DebugWriteLine("------- External Resource Manager: " + c);
                if (c >= MaxExternalTextureCount)
                {
                    List<Texture> list = GLView.ExternalTextures;
                    if (list != null)
                    {
                        list.Sort(new ExternalResourceComparer());

                        // Number of entries to consider past the limit; for example, 520 textures
                        // gives 8. Each visited entry uses one count, whether it is freed or not.
                        int c1 = c - MaxExternalTextureCount;
                        foreach (Texture t in list)
                        {
                            if (!_working || c1 <= 0)
                                break;

                            LoadableTexture loadable = t as LoadableTexture;
                            // Only textures idle for more than five minutes are freed; newer ones
                            // among the first c1 entries are left alone.
                            if (loadable != null && Math.Abs(System.Environment.TickCount - loadable.LastReferenceTick) > ResourceExpiredInterval)
                            {
                                Debug.WriteLine("------- Deleting unreferenced texture: " + t.Id);
                                loadable.FreeResource();
                            }

                            c1--;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }

        private void ThreadImageLoader()
        {
            try
            {
                // The identity check lets a newer loader thread supersede this one without both
                // consuming the queue.
                while (_threadLoadImageWorking && _threadLoadImage == Thread.CurrentThread)
                {
                    _eventQueue.WaitOne();

                    // Re-checked after waking, since StopLoaderThread sets the event precisely to
                    // release this wait.
                    if (!_threadLoadImageWorking || _threadLoadImage != Thread.CurrentThread)
                        break;

                    ExternalResourceInfo r = NextExternalResource();
                    if (r != null)
                    {
                        LoadExternalResource(r);
                        System.Threading.Thread.Sleep(ImageLoaderThreadInterval);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                // Clears the field only if no newer thread has already replaced this one.
                if (_threadLoadImage == Thread.CurrentThread)
                    _threadLoadImage = null;
            }
        }

        private void LoadExternalResource(ExternalResourceInfo resource)
        {
            try
            {
                // Requests without a URL are dropped without touching the texture.
                if (!String.IsNullOrEmpty(resource.ImageURL))
                {
                    Bitmap b = null;
                    List<System.Drawing.Rectangle> l = new List<System.Drawing.Rectangle>();

                    // Load image from uri but scale it to original size and fix it
                    // into a power of 2 size texture
                    try
                    {
                        Debug.DebugWriteLine("loading image - " + resource.ImageURL);
                        Bitmap b1 = ImageHelper.DownloadImage(resource.ImageURL);
                        if (b1 != null)
                        {
                            // Without a cache file and without scale-to-fit, the texture takes the
                            // downloaded image's own dimensions.
                            if ((resource.Texture.ScaleToFit == false) && (String.IsNullOrEmpty(resource.LocalFile)))
                            {
                                Debug.DebugWriteLine("loading image ScaleToFit is FALSE : " + b1.Width + "x" + b1.Height);
                                resource.Texture.SetSize(b1.Width, b1.Height);
                            }

                            // calculate power of 2
                            int xpower2 = Texture.Power2roundup(resource.Texture.Width);
                            int ypower2 = Texture.Power2roundup(resource.Texture.Height);

                            int[] pixels = new int[xpower2 * ypower2];

                            // The intermediate bitmap has the texture's used size; the image is
                            // drawn into it with the aspect ratio kept and centered.
                            b = Bitmap.CreateBitmap(resource.Texture.Width, resource.Texture.Height, Bitmap.Config.Argb8888);
                            using (Canvas canvas = new Canvas(b))
                            {
                                using (Paint paint = new Paint(PaintFlags.FilterBitmap))
                                {
                                    Size s1 = System.Drawing.Size.Empty;
                                    ImageHelper.CalBitmapAspectRatio(new Size(b1.Width, b1.Height), new Size(resource.Texture.Width, resource.Texture.Height), out s1);

                                    // Centers the fitted image; for a 256x256 texture, a fitted
                                    // size of 256x128 gives xPos 0 and yPos 64.
                                    int xPos = (resource.Texture.Width - s1.Width) / 2;
                                    int yPos = (resource.Texture.Height - s1.Height) / 2;

                                    canvas.DrawBitmap(b1, new Android.Graphics.Rect(0, 0, b1.Width, b1.Height), new Android.Graphics.Rect(xPos, yPos, xPos + s1.Width, yPos + s1.Height), paint);
                                    b1.Recycle();
                                    b1.Dispose();
                                    b1 = null;

                                    l = new List<System.Drawing.Rectangle>();
                                    // A single rectangle covering the texture's used area, passed
                                    // to LoadResource.
                                    l.Add(new System.Drawing.Rectangle(0, 0, resource.Texture.Width, resource.Texture.Height));
                                }
                            }

                            // When the used size is not already power-of-two, it is copied to the
                            // top-left of a larger bitmap, so the pixel array read with stride
                            // xpower2 matches the padded dimensions.
                            if (xpower2 != b.Width || ypower2 != b.Height)
                            {
                                Bitmap b2 = Bitmap.CreateBitmap(xpower2, ypower2, b.GetConfig());
                                using (Canvas c2 = new Canvas(b2))
                                {
                                    using (Paint p2 = new Paint(PaintFlags.FilterBitmap))
                                    {
                                        c2.DrawBitmap(b, new Android.Graphics.Rect(0, 0, b.Width, b.Height), new Android.Graphics.Rect(0, 0, b.Width, b.Height), p2);
                                        b2.GetPixels(pixels, 0, xpower2, 0, 0, xpower2, ypower2);
                                    }
                                }
                                b2.Recycle();
                                b2.Dispose();
                                b2 = null;
                            }
                            else
                            {
                                b.GetPixels(pixels, 0, xpower2, 0, 0, xpower2, ypower2);
                            }

                            // save the file
                            if (!String.IsNullOrEmpty(resource.LocalFile))
                            {
                                try
                                {
                                    FileStream cacheFS = new FileStream(resource.LocalFile, FileMode.Create, FileAccess.ReadWrite);
                                    b.Compress(Bitmap.CompressFormat.Png, 100, cacheFS);
                                    cacheFS.Flush();
                                    cacheFS.Close();
                                    Debug.DebugWriteLine("Resources: saving image - " + resource.LocalFile);
                                }
                                catch (Exception e)
                                {
                                    Debug.WriteLine(e.ToString());
                                }
                            }

                            // Hands over the padded pixel buffer with both the padded size and the
                            // used size, so the texture knows which part holds the image.
                            resource.Texture.LoadResource(String.Empty, l, new System.Drawing.Size(xpower2, ypower2), new System.Drawing.Size(resource.Texture.Width, resource.Texture.Height), pixels);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.ToString());
                    }

                    // Runs after the inner catch, so the intermediate bitmap is released even when
                    // loading failed after it was created.
                    if (b != null)
                    {
                        b.Recycle();
                        b.Dispose();
                        b = null;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }
    }
}
