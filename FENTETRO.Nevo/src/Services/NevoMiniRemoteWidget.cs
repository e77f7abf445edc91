/*
 * Home-screen widget provider and broadcast receiver for quick remote buttons. UpdateWidgets fills
 * each widget with buttons that broadcast actions back to this receiver, as do the foreground
 * service's notification buttons. OnReceive turns a media action into a three-letter command for
 * NevoSmartApplication.Singleton.SendIRFromScreenWidget, opens the main activity for HOME or
 * DEVICE, and refreshes all widgets on its own alarm action. OnEnabled starts the repeating
 * refresh alarm and OnDisabled cancels it. The SendingIR flag and the last toast are static,
 * shared across receiver instances.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using FENTETRO.NevoCommon;
using FENTETRO.Nevo.Controls;
using FENTETRO.NevoCommon.Diagnostic;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Services
{
    /// <summary>
    /// The first filter receives the alarm's refresh broadcast. The second matches package
    /// replacement for the listed package, which no case below handles, so it goes to
    /// base.OnReceive.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new[] { NevoMiniRemoteWidget.ACTION_WIDGET_RECEIVER })]
    [IntentFilter(new[] { Intent.ActionPackageReplaced }, DataScheme = "package", DataSchemeSpecificPart = "com.fentetro.NevoSmart")]
    [MetaData("android.appwidget.provider", Resource = "@xml/nevo_mini_remote_widget_provider")]
    public class NevoMiniRemoteWidget : AppWidgetProvider
    {
        // Command codes handed to SendIRFromScreenWidget; OnReceive maps each action string to one
        // of them.
        private class WidgetCommand
        {
            public const string VolumeUp = "VL+";
            public const string VolumeDown = "VL-";
            public const string Mute = "MUT";
            public const string Play = "PLA";
            public const string Pause = "PAU";
        }

        // Action of the implicit refresh broadcast; it must match the IntentFilter above for the
        // alarm to reach OnReceive.
        public const string ACTION_WIDGET_RECEIVER = "NEVOSMART_WIDGET_RECEIVER";

        // Intent actions carried by button PendingIntents and keys for DisplayToastText; OnReceive
        // and the foreground service both rely on these exact strings.
        public const string MUTE = "Mute";
        public const string PLAY = "Play";
        public const string PAUSE = "Pause";
        public const string DEVICE = "CurrentDevice";
        public const string HOME = "Home";
        public const string PLAYPAUSE = "Play/Pause";
        public const string VOLUP = "Volume Up";
        public const string VOLDOWN = "Volume Down";

        // When true, UpdateWidgets shows the autodetect panel; the value is read only at the next
        // widget refresh.
        public static bool SendingIR;
        const int UpdateInterval = 180000; //every 3 minutes
        Android.App.PendingIntent _alarmSender;
        
        // Schedules a repeating, non-waking broadcast of ACTION_WIDGET_RECEIVER on the
        // elapsed-realtime clock, with UpdateInterval as both first trigger and period.
        private void CreateAlarm(Context context)
        {
            try
            {
                var intent = new Intent(NevoMiniRemoteWidget.ACTION_WIDGET_RECEIVER);
                // Kept in an instance field, but receivers are recreated per broadcast, so
                // OnDisabled rebuilds a matching PendingIntent before calling Cancel.
                _alarmSender = PendingIntent.GetBroadcast(context, 0, intent, 0);

                AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                alarmManager.SetRepeating(AlarmType.ElapsedRealtime, UpdateInterval, UpdateInterval, _alarmSender);
            }
            catch (Exception e)
            {
                Debug.WriteLine("CreateAlarm: " + e.ToString());
            }
        }

        // Only logs after the base call; the alarm stays until the last instance triggers
        // OnDisabled.
        public override void OnDeleted(Context context, int[] appWidgetIds)
        {
            base.OnDeleted(context, appWidgetIds);

            Debug.WriteLine("Mini Widget.OnDeleted");
        }

        // Runs when the last widget instance is removed, the counterpart of OnEnabled, which
        // creates the refresh alarm.
        public override void OnDisabled(Context context)
        {
            try
            {
                AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                _alarmSender = PendingIntent.GetBroadcast(context, 0, new Intent(NevoMiniRemoteWidget.ACTION_WIDGET_RECEIVER), 0);
                alarmManager.Cancel(_alarmSender);
            }
            catch (Exception e)
            {
                Debug.WriteLine("NevoMiniRemoteWidget.OnDisabled: " + e.ToString());
            }

            base.OnDisabled(context);
        }
        public override void OnEnabled(Context context)
        {
            Debug.WriteLine("Mini Widget.OnEnabled");

            base.OnEnabled(context);

            // The alarm is created only here, when the first widget instance is added, and lives
            // until OnDisabled cancels it.
            CreateAlarm(context);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // A null action matches no case, so nothing is sent and the intent goes straight to
            // the base handler.
            String action = intent.Action;
            String irCommand = string.Empty;

            Debug.DebugWriteLine("Mini Widget.OnReceive: " + action);
            switch (action)
            {
                case ACTION_WIDGET_RECEIVER:
                    try
                    {
                        AppWidgetManager manager = AppWidgetManager.GetInstance(context);
                        // Queries the ids of every placed instance of this provider, so one alarm
                        // tick refreshes them all; no instances means no update.
                        int[] ids = manager.GetAppWidgetIds(new ComponentName(context, new NevoMiniRemoteWidget().Class));
                        if (ids != null && ids.Length != 0)
                        {
                            UpdateWidgets(context, manager, ids);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.ToString());
                    }
                    break;
                case HOME:
                case DEVICE:
                    // The toast always uses HOME's text, so DEVICE shows the same message.
                    NevoMiniRemoteWidget.DisplayToastText(context, HOME);
                    try
                    {
                        Intent hub = null;
                        hub = new Intent(context, typeof(NevoSmartActivity));
                        // NewTask is required when starting an activity from a receiver's context.
                        // SingleTop avoids a second copy when the activity is already on top.
                        hub.SetFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask | ActivityFlags.BroughtToFront);
                        context.StartActivity(hub);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.ToString());
                    }

                    break;

                case PLAY:
                    irCommand = WidgetCommand.Play;
                    break;

                case PAUSE:
                    irCommand = WidgetCommand.Pause;
                    break;

                // The combined action sends the same command as PLAY.
                case PLAYPAUSE:
                    irCommand = WidgetCommand.Play;
                    break;

                case VOLUP:
                    irCommand = WidgetCommand.VolumeUp;
                    break;

                case VOLDOWN:
                    irCommand = WidgetCommand.VolumeDown;
                    break;

                case MUTE:
                    irCommand = WidgetCommand.Mute;
                    break;
            }

            // Only the media cases set irCommand. Sending needs the app singleton, a current room
            // and a current device with a non-empty CodeSet, and the toast appears only when
            // SendIRFromScreenWidget reports success.
            if (!string.IsNullOrEmpty(irCommand) && NevoSmartApplication.Singleton != null)
            {
                FENTETRO.Nevo.Config.Room room = NevoSmartApplication.Singleton.CurrentRoom;
                var currentDevice = NevoSmartApplication.Singleton.CurrentDevice;
                if (NevoSmartApplication.Singleton.CurrentRoom != null && NevoSmartApplication.Singleton.CurrentDevice != null && !string.IsNullOrEmpty(NevoSmartApplication.Singleton.CurrentDevice.CodeSet))
                {
                    if (NevoSmartApplication.Singleton.SendIRFromScreenWidget(irCommand))
                    {
                        NevoMiniRemoteWidget.DisplayToastText(context, action);
                    }
                }
            }

            // Called last for every action, so the base AppWidgetProvider can still dispatch the
            // standard widget broadcasts to OnUpdate, OnEnabled, OnDisabled and OnDeleted.
            base.OnReceive(context, intent);
        }
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // Rebuilds the views for the ids the system names before the base call.
            UpdateWidgets(context, appWidgetManager, appWidgetIds);

            base.OnUpdate(context, appWidgetManager, appWidgetIds);
        }

        // Rebuilds each listed widget from scratch. With a usable device it wires six broadcast
        // buttons; otherwise it hides them and shows the add image and select text, both wired to
        // HOME.
        public static void UpdateWidgets(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            Android.Util.Log.Debug("FENTETRO.NevoSmart", "Home Screen Widget: OnUpdate...");
            // A null array throws here. OnReceive checks for null before calling, and the system
            // supplies the array to OnUpdate; an empty array updates nothing.
            var count = appWidgetIds.Length;

            for (var i = 0; i < count; i++)
            {
                var widgetId = appWidgetIds[i];
                var Myclass = typeof(NevoMiniRemoteWidget);
                // A fresh RemoteViews per widget, pushed whole by UpdateAppWidget, so settings
                // from an earlier refresh do not carry over.
                RemoteViews remoteViews = new RemoteViews(context.PackageName, Resource.Layout.miniremotewidget);
                bool noDevice = true;

                try
                {
                    //poplate the remove
                    if (NevoSmartApplication.Singleton != null && NevoSmartApplication.Singleton.AppConfiguration != null)
                    {
                        FENTETRO.Nevo.Config.Device theDevice = null;
                        // -1 means no chosen device; the current device is then used, but only
                        // when the configuration lists at least one device.
                        int deviceId = AppSettings.Instance.HomeScreenWidget;
                        if (deviceId != -1)
                        {
                            theDevice = NevoSmartApplication.Singleton.AppConfiguration.FindDevice(deviceId);
                        }
                        else if (NevoSmartApplication.Singleton.AppConfiguration.AllDevices != null && NevoSmartApplication.Singleton.AppConfiguration.AllDevices.Length > 0)
                        {
                            theDevice = NevoSmartApplication.Singleton.CurrentDevice;
                        }

                        // A device counts only with a non-empty CodeSet. A chosen id that resolves
                        // to no device, or a device without codes, leaves noDevice true.
                        if (theDevice != null && theDevice.CodeSet != null && theDevice.CodeSet.Length > 0)
                        {
                            Android.Util.Log.Debug("NevoSmart", "Widget: " + theDevice.Label + " - " + theDevice.CodeSet);
                            noDevice = false;

                            //Home button
                            Intent intent = new Intent(context, Myclass);
                            intent.SetAction(HOME);
                            // Explicit intents to this class with request code 0 still give
                            // distinct PendingIntents because each carries a different action.
                            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button6, pendingIntent);

                            //Play button
                            intent = new Intent(context, Myclass);
                            intent.SetAction(PLAY);
                            pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button3, pendingIntent);

                            //Pause button
                            intent = new Intent(context, Myclass);
                            intent.SetAction(PAUSE);
                            pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button4, pendingIntent);

                            //VOLUME UP
                            intent = new Intent(context, Myclass);
                            intent.SetAction(VOLUP);
                            pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button1, pendingIntent);

                            //VOLUME DOWN
                            intent = new Intent(context, Myclass);
                            intent.SetAction(VOLDOWN);
                            pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button2, pendingIntent);

                            //MUTE
                            intent = new Intent(context, Myclass);
                            intent.SetAction(MUTE);
                            pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
                            remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button5, pendingIntent);
                        }
                        else
                        {
                            Android.Util.Log.Debug("NevoSmart", "Widget: no device and room...");
                        }
                    }
                    else
                    {
                        Android.Util.Log.Debug("NevoSmart", "Widget: no device and room...");
                    }

                    if (noDevice)
                    {
                        Intent switchNevo = new Intent(context, Myclass);
                        switchNevo.SetAction(HOME);
                        // Both no-device views open the app the same way as the HOME button,
                        // through this receiver's HOME case.
                        PendingIntent widgetUpdatePending = PendingIntent.GetBroadcast(context, 0, switchNevo, 0);
                        remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_ImageViewAdd, widgetUpdatePending);

                        switchNevo = new Intent(context, Myclass);
                        switchNevo.SetAction(HOME);
                        widgetUpdatePending = PendingIntent.GetBroadcast(context, 0, switchNevo, 0);
                        remoteViews.SetOnClickPendingIntent(Resource.Id.RemoteWidgetLayout_TextViewSelect, widgetUpdatePending);
                    }

                    //visibility
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button6, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button3, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button4, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button1, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button2, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout1_Button5, noDevice ? ViewStates.Invisible : ViewStates.Visible);
                    // SendingIR alone controls the autodetect panel, whether or not a device was
                    // found.
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_LinearLayout_AUTODETECT, SendingIR ? ViewStates.Visible : ViewStates.Invisible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_ImageViewAdd, noDevice ? ViewStates.Visible : ViewStates.Invisible);
                    remoteViews.SetViewVisibility(Resource.Id.RemoteWidgetLayout_TextViewSelect, noDevice ? ViewStates.Visible : ViewStates.Invisible);
                }
                catch(Exception e)
                {
                    // An exception here is logged and the loop still pushes whatever views were
                    // set, so one failing widget does not stop the others.
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                }

                // Tell the AppWidgetManager to perform an update on the current App Widget
                appWidgetManager.UpdateAppWidget(widgetId, remoteViews);
            }
        }

        // Shows a localized name for a known action, or the text itself for anything else. It
        // cancels the previous toast first so quick taps show only the latest.
        public static void DisplayToastText(Context context, string text)
        {
            string friendlyName = text;
            switch (text)
            {
                case HOME:
                case DEVICE:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_Home");
                    break;
                case PLAY:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_Play");
                    break;
                case PAUSE:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_Pause");
                    break;
                case PLAYPAUSE:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_PlayPause");
                    break;
                case VOLUP:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_VOLUP");
                    break;
                case VOLDOWN:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_VOLDOWN");
                    break;
                case MUTE:
                    friendlyName = NevoResourceManager.GetString("ToastFunction_Mute");
                    break;
            }
            try
            {
                if (_lastToast != null)
                {
                    _lastToast.Cancel();
                }
                // Names shorter than 5 characters get three leading spaces, so a 4-character label
                // becomes 7 characters; longer names are unchanged.
                if (friendlyName.Length < 5)
                {
                    friendlyName = "   " + friendlyName;
                }
                _lastToast = Android.Widget.Toast.MakeText(context, friendlyName, ToastLength.Short);
                _lastToast.Show();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
                // The fallback toast is not kept in _lastToast, so a later call cannot cancel it.
                Android.Widget.Toast.MakeText(context, friendlyName, ToastLength.Short).Show();
            }

        }
        #region constants and variables
        // Static because a new receiver instance handles each broadcast; keeping the toast here
        // lets the next call cancel it.
        static Toast _lastToast;
        #endregion
    }
}
