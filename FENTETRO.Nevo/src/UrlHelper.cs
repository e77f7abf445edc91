/*
 * Opens a URL through an Android chooser using a Context stored by Initialize, which must run
 * first or OpenUrlInBrowser throws ApplicationException.
 */
using System;
using Android.Content;
using Android.Net;

namespace FENTETRO.Nevo
{
    public static class UrlHelper
    {
        private static object _lock = new object();
        private static Context _context = null;

        public static void Initialize(Context context)
        {
            lock (_lock)
            {
                _context = context;
            }
        }
      
        public static void OpenUrlInBrowser(string urlString)
        {
            lock (_lock)
            {
                if(_context == null) throw new ApplicationException("Not initialized!");
            }

            Android.Net.Uri uri = Android.Net.Uri.Parse(urlString);

            var intent = new Intent(Intent.ActionView, uri);

            // The context is read again under the lock when the activity starts, so an Initialize
            // call made after the check is the one used.
            lock (_lock)
            {
                _context.StartActivity(Intent.CreateChooser(intent, "Open url ..."));
            }
        }
    }
}
