/*
 * Opens the platform's email app through an Android chooser, with recipient, subject and body
 * filled in, using an Android Context that Initialize must store first. StartEmailNoCodeFound
 * builds a feedback message from localized format strings and device details, then passes it to
 * StartEmail. Failures are logged rather than thrown, and StartEmail also tries to show a
 * localized error box on the active view.
 */
using System;
using System.Text;
using FENTETRO.NevoCommon.Diagnostic;
using Android.Content;

namespace FENTETRO.Nevo.Helpers
{
    /// <summary>
    /// Helper class to send emails.
    /// </summary>
    public static class EmailHelper
    {
        /// <summary>
        /// Serializes access to _context between Initialize and StartEmail.
        /// </summary>
        static readonly object _lock = new object();
        /// <summary>
        /// Null until Initialize runs; StartEmail refuses to send while it is null.
        /// </summary>
        static Context _context = null;

        public static void Initialize(Context context)
        {
            lock (_lock)
            {
                _context = context;
            }
        }

        /// <summary>
        /// Starts email.
        /// </summary>
        /// <param name="to">Recipient email address.</param>
        /// <param name="subject">Email's subject.</param>
        /// <param name="body">Email's body.</param>
        public static void StartEmail(string to, string subject, string body)
        {
            try
            {
                Intent emailIntent;
                // If Initialize was never called this throws, the catch below handles it, and the
                // caller sees an error box instead of an exception.
                lock (_lock)
                  if (_context == null) throw new ApplicationException("Not initialized!");
                emailIntent = new Intent(Intent.ActionSend);
                emailIntent.SetType("plain/text");
                // ExtraEmail takes an array of addresses, so the single recipient is wrapped in a
                // one-element array.
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { to });
                emailIntent.PutExtra(Intent.ExtraSubject, subject);
                emailIntent.PutExtra(Intent.ExtraText, body);
                // The chooser lets the user pick which installed app sends the message.
                lock (_lock)
                  _context.StartActivity(Intent.CreateChooser(emailIntent, "Send using..."));
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());

                // Showing the error box can also fail, so it has its own catch and the method
                // never throws.
                try
                {
                    NevoSmart.Instance.ActiveView.ShowErrorMessageBox(NevoResourceManager.GetString("FailedtoSendEmail"));
                }
                catch (Exception exi) { Debug.WriteLine(exi.ToString()); }
            }
        }

        /// <summary>
        /// Starts email with the default subject.
        /// </summary>
        /// <param name="deviceTypeName">Device Type Name which code was not found for.</param>
        /// <param name="brand">Brand Name which code was not found for.</param>
        /// <param name="model">Vendor device's model.</param>
        public static void StartEmailNoCodeFound(string deviceTypeName, string brand, string model)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Each line comes from a localized format string filled with its values, e.g. the
                // OS line with SystemInfo.OSVersion and the tablet line with both manufacturer and
                // model, giving a five-line body.
                sb.AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_OS"), FENTETRO.NevoCommon.SystemInfo.OSVersion))
                  .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_TabletModel"), FENTETRO.NevoCommon.SystemInfo.Manufacturer, FENTETRO.NevoCommon.SystemInfo.Model))
                  .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_DeviceType"), deviceTypeName))
                  .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_Brand"), brand))
                  .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_Model"), model));

                EmailHelper.StartEmail(NevoResourceManager.GetString("Email_Feedback_To"), NevoResourceManager.GetString("Email_Feedback_Subject"), sb.ToString());
            }
            catch (Exception ex)
            {
                // StartEmail handles its own failures, so this catch only covers resource lookups
                // and formatting above.
                Debug.WriteLine(ex.ToString());
            }
        }
    }
}
