/*
 * Checks online for a newer build of the app each time the page is shown. Show(true) resets the
 * message and starts a background thread that queries the update service and compares the returned
 * version code with the installed package's. The thread writes the outcome into the message label,
 * and when a newer build exists it also reveals the update button and posts a system notification.
 * Show(false) only stops the busy animation. The update button and the notification both open the
 * market URL, formatted with the package name.
 */
using System;
using System.Text;
using Java.Lang;
using com.fentetro.nevo.render;
using Thread = System.Threading.Thread;
using String = System.String;
using Android.App;
using Android.Content;
using Android.Net;
using FENTETRO.Services;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
    public class CheckForUpdatePage : AboutPageBase
    {
        #region  Private Fields
        /// <summary>
        /// With a fixed notification id, each new update notice replaces the earlier one instead of
        /// adding another.
        /// </summary>
        private const int NewUpdateNotificationId = 1;
        private Button _btnUpdate;
        private BusyAnimation _busy;
        private string _newVersion = "";
        /// <summary>
        /// Holds the worker that runs ThreadCheckForUpdates; its finally block clears this field
        /// whatever the outcome.
        /// </summary>
        private Thread _thread;
        private Label _txtMessage;
        #endregion

        #region Public Constructors
        public CheckForUpdatePage(Drawable parent, ThemeManager themes)
            : base(parent, themes, NevoResourceManager.GetString("AboutMenu_CheckUpdates"))
        {
        }
        #endregion
        #region Public Methods

        #endregion
        #region  Private Fields

        #endregion
        #region Private Methods
        private void CheckForUpdates()
        {
            DoBusyAnimation(true);
            // The thread is marked as background so it does not keep the process alive, and it
            // runs below normal priority.
            _thread = new Thread(ThreadCheckForUpdates);
            _thread.IsBackground = true;
            _thread.Priority = System.Threading.ThreadPriority.BelowNormal;
            _thread.Start();
        }

        void DoBusyAnimation(bool start)
        {
            if (start)
            {
                _busy.Visible = true;
                _busy.Start(8, 30000);
            }
            else
            {
                _busy.Stop();
                _busy.Visible = false;
            }
        }
        private void StopCheckForUpdate()
        {
            DoBusyAnimation(false);
            _btnUpdate.Visible = false;
        }
        private void ThreadCheckForUpdates()
        {
            try
            {
                // Cleared first so that a failed check does not leave an earlier version name for
                // ShowNotification to use.
                _newVersion = string.Empty;
                String currVersion = NevoSmartApplication.ProductVersion;
                int currVersionCode = NevoSmartApplication.Singleton.PackageManager.GetPackageInfo(NevoSmartApplication.Singleton.PackageName, 0).VersionCode;

                SoftwareVersion swVersion = QsOnlineManager.Instance.GetSoftwareVersion(NevoResourceManager.GetString("CheckForUpdateURL"), NevoResourceManager.GetString("ProductOEMId"));
                System.Threading.Thread.Sleep(3000);

                // Example: an installed versionCode of 12 and a response with ResultCode 0 and
                // VersionCode 13 reports the new version name. VersionCode 12 reports no updates.
                // A null response or a nonzero ResultCode reports failure. Only the numeric codes
                // are compared, never the version names.
                if (swVersion != null && swVersion.ResultCode == 0 && swVersion.VersionCode > currVersionCode)
                {
                    _newVersion = swVersion.VersionName;
                    _txtMessage.Value = string.Format(NevoResourceManager.GetString("HasUpdates"), _newVersion);
                    _btnUpdate.Visible = true;
                    ShowNotification();
                }
                else if (swVersion != null && swVersion.ResultCode == 0)
                    _txtMessage.Value = NevoResourceManager.GetString("NoUpdates");
                else
                    _txtMessage.Value = NevoResourceManager.GetString("CheckForUpdatedFailed");

                DoBusyAnimation(false);
            }
            catch (System.Exception e)
            {
                Debug.WriteLine(e.ToString());
                _txtMessage.Value = NevoResourceManager.GetString("CheckForUpdatedFailed");
                DoBusyAnimation(false);
            }
            finally
            {
                _thread = null;
            }
        }

        void _btnUpdate_Clicked(Button sender)
        {
            //launch the google market
            String urlMarket = String.Format(NevoResourceManager.GetString("MarketURL"), NevoSmartApplication.Singleton.PackageName);
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(urlMarket));
            NevoSmartActivity.Instance.LaunchIntent(intent);
        }
        /// <summary>
        /// The layout stacks downward. The message label sits at (30, 125) spanning Width - 60, the
        /// busy animation sits 10 pixels below it, and the update button sits 50 pixels below that;
        /// the animation and the button are centered horizontally.
        /// </summary>
        protected override void InitPage(ThemeManager themes)
        {
            base.InitPage(themes);
            _txtMessage = new Label(new Text(themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint), NevoResourceManager.GetString("SearchingUpdates")), this.Width - 60, 60);
            Add(30, 125, _txtMessage);

            _busy = themes.AppTheme.CreateBusyAnimation();
            this.Add(base.CenterX - _busy.CenterX, _txtMessage.Bottom + 10, _busy);

            _btnUpdate = themes.AppTheme.CreateDialogButton(NevoResourceManager.GetString("Bt_Update"));
            this.Add(base.CenterX - _btnUpdate.CenterX, _busy.Bottom + 50, _btnUpdate);
            _btnUpdate.Clicked+= _btnUpdate_Clicked;

            // The page starts with the animation and the update button hidden until a check finds
            // an update.
            StopCheckForUpdate();

        }

        void ShowNotification()
        {
            NotificationManager manager = (NotificationManager)NevoSmartApplication.Singleton.GetSystemService(Context.NotificationService);
            String title = NevoResourceManager.GetString("NewVersionAvailableTitle");
            String urlMarket = String.Format(NevoResourceManager.GetString("MarketURL"), NevoSmartApplication.Singleton.PackageName);
            String msgNewVersion = String.Format(NevoResourceManager.GetString("NewVersionAvailable"),_newVersion);

            Notification notification = new Notification(2130837516, title, JavaSystem.CurrentTimeMillis());
            // Tapping the notification fires this PendingIntent, which opens the market page; the
            // notification text carries the new version name.
            PendingIntent contentIntent = PendingIntent.GetActivity(NevoSmartApplication.Singleton, 0, new Intent(Intent.ActionView, Android.Net.Uri.Parse(urlMarket)), 0);
            notification.SetLatestEventInfo(NevoSmartApplication.Singleton, title, msgNewVersion, contentIntent);
            manager.Notify(NewUpdateNotificationId, notification);
        }
        #endregion
        #region Overrides
        public override void Show(bool visible)
        {
            if (visible)
            {
                // The message is reset on every showing, since the label still holds the previous
                // check's result.
                _txtMessage.Value = NevoResourceManager.GetString("SearchingUpdates");
                CheckForUpdates();
            }
            else
            {
                DoBusyAnimation(false);
            }
            base.Show(visible);
        }
        #endregion
    }
}
