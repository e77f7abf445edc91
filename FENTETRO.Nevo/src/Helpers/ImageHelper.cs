/*
 * Builds paths under the Images folder, computes a scaled size that keeps an image's aspect ratio
 * inside a bounding box, and downloads a URL into an Android Bitmap while blocking the caller for
 * up to ten seconds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Android.Graphics;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
  internal static class ImageHelper
  {
    /// <summary>
    /// Relative folder; Get joins a file name to it, e.g. "logo.png" becomes Images/logo.png with
    /// the platform's separator.
    /// </summary>
    internal const string ImagesDir = @"Images";

    internal static string Get(string name)
    {
      return System.IO.Path.Combine(ImagesDir, name);
    }

    /// <summary>
    /// Only shrinks: a source that already fits keeps its own size.
    /// </summary>
    public static void CalBitmapAspectRatio(Size source, Size maxSize, out Size aspSize)
    {
      CalBitmapAspectRatio(source, maxSize, false, out aspSize);
    }

    public static void CalBitmapAspectRatio(Size source, Size maxSize, bool scaleToFit, out Size aspSize)
    {
      aspSize = new Size(maxSize.Width, maxSize.Height);
      float wnd = 1.0f, hnd = 1.0f;
      float ratio = 1.0f;
      // Scaling happens when either side overflows the box, or when scaleToFit asks to enlarge
      // small images too; otherwise ratio stays 1 and the source size is kept.
      if ((source.Width > maxSize.Width || source.Height > maxSize.Height) | scaleToFit)
      {
        // A zero limit leaves that side's factor at 1.
        if (maxSize.Width > 0)
          wnd = (float)source.Width / (float)(maxSize.Width);

        if (maxSize.Height > 0)
          hnd = (float)source.Height / (float)(maxSize.Height);

        // Every branch ends with the larger of the two factors, so the tighter side fits the box:
        // 400x200 into 200x200 gives factors 2 and 1, ratio 2, result 200x100; with scaleToFit,
        // 100x50 gives 0.5 and 0.25, ratio 0.5, result 200x100.
        if (wnd < 1 && hnd >= 1)
          ratio = hnd;
        else if (hnd < 1 && wnd >= 1)
          ratio = wnd;
        else
          ratio = (wnd > hnd ? wnd : hnd);
      }

      // Integer truncation can make a side up to one pixel smaller than the exact scaled value.
      aspSize = new Size((int)(source.Width / ratio), (int)(source.Height / ratio));
    }

    /// <summary>
    /// Download image using provided url and create new Android.Graphics.Bitmap object that represent this image.
    /// The method blocks the caller thread and waites until the image is ready.
    /// </summary>
    /// <param name="url">Image URL.</param>
    /// <returns>Android.Graphics.Bitmap object that represent the downloaded image.</returns>
    public static Bitmap DownloadImage(string url)
    {
      Bitmap image = null;
      ManualResetEvent evt = new ManualResetEvent(false);

      try
      {
        System.Net.WebClient webClient = new System.Net.WebClient();

        // Runs when the download ends; reading e.Result throws if the download failed, which is
        // logged, and the event is set either way so the waiting thread wakes.
        webClient.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(
          (s, e) =>
          {
            try
            {
              image = BitmapFactory.DecodeByteArray(e.Result, 0, e.Result.Length);
            }
            catch (Exception exc) { Debug.WriteLine(exc.ToString()); }
            
            evt.Set();
          }
        );

        webClient.DownloadDataAsync(new Uri(url));
        // Waits at most 10000 ms; on timeout the method returns whatever image holds, which is
        // null if decoding has not finished.
        evt.WaitOne(10000);
      }
      catch (Exception ex)
      {
        Debug.WriteLine(ex.ToString());
        return null;
      }
      return image;
    }  
  }
}
