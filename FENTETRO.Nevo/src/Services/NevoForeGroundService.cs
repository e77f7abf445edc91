/*
 * Android service that, when started with the start-service action, posts a notification showing
 * the current room and device, whose icon, label and transport buttons send broadcasts to
 * NevoMiniRemoteWidget. OnCreate must run first: it fetches the NotificationManager and looks up
 * the foreground methods by reflection. The compat helpers then choose between
 * startForeground/stopForeground and the older setForeground plus Notify or Cancel, depending on
 * which MethodInfo was found. Both start callbacks funnel into HandleCommand, and OnDestroy
 * removes the notification using the same id HandleCommand posts it under.
 */
using System;
using System.Reflection;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using FENTETRO.Nevo.Controls;
using FENTETRO.NevoCommon.Diagnostic;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Services
{
    /// <summary>
    /// Android background service, supports foreground and backward compatibility
    /// Modeled after, http://android-developers.blogspot.co.uk/2010/02/service-api-changes-starting-with.html
    /// </summary>
    [Service]
    public class NevoForeGroundService : Service
    {
        private const int START_STICKY = 1;
        /// <summary>
        /// Intent actions a caller sets to drive HandleCommand; only a matching start action posts
        /// the notification.
        /// </summary>
        public const string ACTION_STARTSERVICE = "StartNevoXService";
        public const string ACTION_STOPSERVICE = "StopNevoXService";

        /// <summary>
        /// Set in OnCreate and used to post and cancel the notification, so the other members
        /// assume OnCreate has run.
        /// </summary>
        private NotificationManager mNM;

        // In order to use the new startForeground and stopForeground APIs which are available in Android 2+ but not
        // in versions prior, we've got to jump through some hoops to get at them via reflection.
        private object[] mSetForegroundArgs = new object[1];
        /// <summary>
        /// Argument arrays are kept in fields and refilled before each reflective call, so one
        /// array serves every call of its method.
        /// </summary>
        private object[] mStartForegroundArgs = new object[2];
        private object[] mStopForegroundArgs = new object[1];

        // When we have Methodinfo's for the new APIs, we can invoke here:
        private MethodInfo mSetForeground;
        /// <summary>
        /// A null MethodInfo here means the method was not found, which sends the compat helpers
        /// down their fallback paths.
        /// </summary>
        private MethodInfo mStartForeground;
        private MethodInfo mStopForeground;

        #region Overrides
        public override void OnCreate()
        {
            mNM = (NotificationManager)GetSystemService(NotificationService);

            // Setup the Foreground Service methods
            Type serviceClass = typeof(NevoForeGroundService);
            try
            {
                // Type.GetMethod returns null rather than throwing when no public method matches
                // the name and parameter types. A missing method therefore usually leaves the
                // field null without reaching the catch.
                mStartForeground = serviceClass.GetMethod("startForeground", new Type[] { typeof(int), typeof(Notification) });
                mStopForeground = serviceClass.GetMethod("stopForeground", new Type[] { typeof(bool) });
            }
            catch (Exception e)
            {
                // Running on an older platform.
                Debug.WriteLine("Serivce.OnCreate: " + e.ToString());
                // When either lookup throws, both fields are cleared and setForeground is not
                // looked up at all. After that, startForegroundCompat only posts the notification
                // and stopForegroundCompat only cancels it, because InvokeMethod skips a null
                // method.
                mStartForeground = mStopForeground = null;
                return;
            }

            try
            {
                mSetForeground = serviceClass.GetMethod("setForeground", new Type[] { typeof(bool) });
            }
            catch (Exception e)
            {
                // Running on an older platform.
                Debug.WriteLine("Serivce.OnCreate: " + e.ToString());
            }
        }

        /// <summary>
        /// Older start callback, kept so HandleCommand also runs when the platform calls OnStart
        /// instead of OnStartCommand.
        /// </summary>
        public override void OnStart(Intent intent, int startId)
        {
            HandleCommand(intent);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            HandleCommand(intent);
            // Sticky asks Android to recreate the service after it is killed; such a restart can
            // deliver a null intent, which HandleCommand ignores.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            // Make sure our notification is gone.
            stopForegroundCompat(Resource.String.NevoNotification_Notification);
            // Runs the stop helper before base teardown so the notification posted under
            // HandleCommand's id is removed whenever the service is destroyed.
            base.OnDestroy();
        }

        public override IBinder OnBind(Intent intent)
        {
            // Not a bound service: returning null refuses binding, so clients reach it only
            // through start intents.
            return null;
        }
        #endregion

        #region StartStop ForeGround Service
        /// <summary>
        /// Prefers startForeground(id, notification); otherwise it marks the service foreground
        /// through setForeground(true) and posts the notification itself. Any exception is logged,
        /// not thrown.
        /// </summary>
        void startForegroundCompat(int id, Notification notification)
        {
            try
            {
                // If we have the new startForeground API, then use it.
                if (mStartForeground != null)
                {
                    // startForeground takes the notification id first and the Notification second,
                    // matching this array's order.
                    mStartForegroundArgs[0] = id;
                    mStartForegroundArgs[1] = notification;
                    InvokeMethod(mStartForeground, mStartForegroundArgs);
                    return;
                }

                // Fall back on the old API.
                mSetForegroundArgs[0] = true;
                InvokeMethod(mSetForeground, mSetForegroundArgs);
                mNM.Notify(id, notification);
            }
            catch (Exception e)
            {
                Debug.WriteLine("NevoForeGroundService.startForegroundCompat: " + e.ToString());
            }
        }

        /// <summary>
        /// Removes the notification through stopForeground(true) when that method was found,
        /// otherwise by Cancel followed by setForeground(false). Failures are logged.
        /// </summary>
        void stopForegroundCompat(int id)
        {
            try
            {
                // If we have the new stopForeground API, then use it.
                if (mStopForeground != null)
                {
                    // The argument is stopForeground's remove-notification flag, so true also
                    // takes the notification down.
                    mStopForegroundArgs[0] = true;
                    try
                    {
                        // Druing uninstall process, this will fail!, we do not care
                        mStopForeground.Invoke(this, mStopForegroundArgs);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("NevoForeGroundService.stopForegroundCompat: " + e.ToString());
                    }

                    // Returns here even after a failed invoke, so the old-API fallback below never
                    // runs once stopForeground was found.
                    return;
                }

                // Fall back on the old API.  Note to cancel BEFORE changing the
                // foreground state, since we could be killed at that point.
                mNM.Cancel(id);
                mSetForegroundArgs[0] = false;
                InvokeMethod(mSetForeground, mSetForegroundArgs);
            }
            catch (Exception e)
            {
                Debug.WriteLine("NevoForeGroundService.stopForegroundCompat: " + e.ToString());
            }
        }

        /// <summary>
        /// Null-tolerant wrapper: a method that was not found is skipped silently and an exception
        /// from the call is logged, so callers never see a failure.
        /// </summary>
        void InvokeMethod(MethodInfo method, Object[] args)
        {
            try
            {
                if (method != null)
                    method.Invoke(this, args);
            }
            catch (Exception e)
            {
                Debug.WriteLine("NevoForeGroundService.InvokeMethod: " + e.ToString());
            }
        }
        #endregion

        #region Command Handle
        /// <summary>
        /// Handle commands from Activity owner
        /// </summary>
        /// <param name="intent"></param>
        void HandleCommand(Intent intent)
        {
            try
            {
                // Only a non-null intent whose action equals ACTION_STARTSERVICE under a
                // case-sensitive compare enters this block; any other intent does nothing.
                if (intent != null && !string.IsNullOrEmpty(intent.Action) && string.Compare(NevoForeGroundService.ACTION_STARTSERVICE, intent.Action) == 0)
                {
                    // Create Notification
                    Notification notification = new Notification(Resource.Drawable.logo32, "",
                                                                System.Environment.TickCount);

                    // With no application singleton the notification is taken down and the room
                    // and device stay null, so nothing is posted below.
                    FENTETRO.Nevo.Config.Room currentRoom = null;
                    FENTETRO.Nevo.Config.Device currentDevice = null;
                    if (NevoSmartApplication.Singleton != null)
                    {
                        currentRoom = NevoSmartApplication.Singleton.CurrentRoom;
                        currentDevice = NevoSmartApplication.Singleton.CurrentDevice;
                    }
                    else
                    {
                        stopForegroundCompat(Resource.String.NevoNotification_Notification);
                    }

                    // A notification is built only for a current room and a device with a
                    // non-empty CodeSet.
                    if (currentRoom != null && currentDevice != null && !string.IsNullOrEmpty(currentDevice.CodeSet))
                    {
                        string currentRoomName = currentRoom.Label; //start with room name
                        RemoteViews contentView = new RemoteViews(this.PackageName, Resource.Layout.ForegroundNotification);
                        // GetDeviceIconResource returns a drawable id in every case, falling back
                        // to tv1black, so the icon view is never left unset.
                        int deviceRscId = GetDeviceIconResource(currentDevice);
                        contentView.SetImageViewResource(Resource.Id.Icon, deviceRscId);
                        contentView.SetTextViewText(Resource.Id.RoomLabel, currentRoomName);
                        contentView.SetTextViewText(Resource.Id.DeviceLabel, currentDevice.Label);


                        //Home screen widget
                        Intent intent2 = new Intent(this, typeof(NevoMiniRemoteWidget));
                        intent2.SetAction(NevoMiniRemoteWidget.HOME);
                        // Request code 0 and flags 0 are shared by every broadcast here. Android
                        // still keeps a separate PendingIntent per action because the intents
                        // differ by action, while the icon and the device label, both HOME, share
                        // one.
                        PendingIntent hub = PendingIntent.GetBroadcast(this, 0, intent2, 0);

                        // Add device icone listener
                        contentView.SetOnClickPendingIntent(Resource.Id.Icon, hub);

                        intent2 = new Intent(this, typeof(NevoMiniRemoteWidget));
                        intent2.SetAction(NevoMiniRemoteWidget.HOME);
                        hub = PendingIntent.GetBroadcast(this, 0, intent2, 0);

                        // Add device label listener
                        contentView.SetOnClickPendingIntent(Resource.Id.DeviceLabel, hub);

                        //Pause
                        intent2 = new Intent(this, typeof(NevoMiniRemoteWidget));
                        intent2.SetAction(NevoMiniRemoteWidget.PAUSE);
                        hub = PendingIntent.GetBroadcast(this, 0, intent2, 0);

                        contentView.SetOnClickPendingIntent(Resource.Id.PauseImageButton, hub);

                        //Play
                        intent2 = new Intent(this, typeof(NevoMiniRemoteWidget));
                        intent2.SetAction(NevoMiniRemoteWidget.PLAY);
                        hub = PendingIntent.GetBroadcast(this, 0, intent2, 0);

                        contentView.SetOnClickPendingIntent(Resource.Id.PlayImageButton, hub);

                        //Mute
                        intent2 = new Intent(this, typeof(NevoMiniRemoteWidget));
                        intent2.SetAction(NevoMiniRemoteWidget.MUTE);
                        hub = PendingIntent.GetBroadcast(this, 0, intent2, 0);

                        contentView.SetOnClickPendingIntent(Resource.Id.MuteImageButton, hub);

                        notification.ContentView = contentView;
                        // The id is a string resource id reused as the notification id;
                        // stopForegroundCompat cancels with the same value, so the two must stay
                        // in step.
                        mNM.Notify(Resource.String.NevoNotification_Notification, notification);
                    }
                    else if (intent == null || string.Compare(NevoForeGroundService.ACTION_STOPSERVICE, intent.Action) == 0)
                        stopForegroundCompat(Resource.String.NevoNotification_Notification);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("NevoForeGroundService.HandleCommand: " + e.ToString());
            }
        }

        /// <summary>
        /// Maps a device to a drawable id. A non-empty Icon name wins and is parsed into
        /// NevoTheme.Icons; otherwise the first letter of CodeSet chooses a category icon, and
        /// every unmatched case keeps tv1black.
        /// </summary>
        private int GetDeviceIconResource(FENTETRO.Nevo.Config.Device device)
        {
            int remoteIcon = Resource.Drawable.tv1black;

            if (device != null && !string.IsNullOrEmpty(device.Icon))
            {
                try
                {
                    // Enum.Parse throws on a name that is not a member, and the catch logs it and
                    // keeps the default icon. A parsed name missing from this switch also keeps
                    // the default.
                    switch ((NevoTheme.Icons)Enum.Parse(typeof(NevoTheme.Icons), device.Icon))
                    {
                        case NevoTheme.Icons.audio1black:
                            remoteIcon = Resource.Drawable.audio1black;
                            break;
                        case NevoTheme.Icons.audio2black:
                            remoteIcon = Resource.Drawable.audio2black;
                            break;
                        case NevoTheme.Icons.box1:
                            remoteIcon = Resource.Drawable.box1;
                            break;
                        case NevoTheme.Icons.box2:
                            remoteIcon = Resource.Drawable.box2;
                            break;
                        case NevoTheme.Icons.box3:
                            remoteIcon = Resource.Drawable.box3;
                            break;
                        case NevoTheme.Icons.box4:
                            remoteIcon = Resource.Drawable.box4;
                            break;
                        case NevoTheme.Icons.box5:
                            remoteIcon = Resource.Drawable.box5;
                            break;
                        case NevoTheme.Icons.cd1:
                            remoteIcon = Resource.Drawable.cd1;
                            break;
                        case NevoTheme.Icons.dvd1silver:
                            remoteIcon = Resource.Drawable.dvd1silver;
                            break;
                        case NevoTheme.Icons.dvd2black:
                            remoteIcon = Resource.Drawable.dvd2black;
                            break;
                        case NevoTheme.Icons.dvd3black:
                            remoteIcon = Resource.Drawable.dvd3black;
                            break;
                        case NevoTheme.Icons.tv1black:
                            remoteIcon = Resource.Drawable.tv1black;
                            break;
                        case NevoTheme.Icons.tv2black:
                            remoteIcon = Resource.Drawable.tv2black;
                            break;
                        case NevoTheme.Icons.va1:
                            remoteIcon = Resource.Drawable.va1;
                            break;
                        case NevoTheme.Icons.vcrblack:
                            remoteIcon = Resource.Drawable.vcrblack;
                            break;
                        case NevoTheme.Icons.vcrsilver:
                            remoteIcon = Resource.Drawable.vcrsilver;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
            else if (device != null && !string.IsNullOrEmpty(device.CodeSet))
            {
                // Only the first character counts: a CodeSet of "S1234" gives box1 and "A0001"
                // gives audio1black.
                switch (device.CodeSet[0])
                {
                    // These letters, like any letter not listed, keep the tv1black default.
                    case 'B':
                    case 'P':
                    case 'Q':
                    case 'U':
                    case 'W':
                    case 'X':
                        break;
                    case 'A':                       //Audio
                    case 'M':                       //Audio
                    case 'N':                       //Audio
                    case 'R':                       //Audio
                        remoteIcon = Resource.Drawable.audio1black;
                        break;
                    case 'C':                       //STB
                    case 'S':                       //STB
                        remoteIcon = Resource.Drawable.box1;
                        break;
                    case 'D':                       //DVD
                        remoteIcon = Resource.Drawable.cd1;
                        break;
                    case 'Y':                       //Combos
                        remoteIcon = Resource.Drawable.dvd1silver;
                        break;
                    case 'T':                       //TV
                        remoteIcon = Resource.Drawable.tv1black;
                        break;
                    case 'V':                       //VA
                        remoteIcon = Resource.Drawable.va1;
                        break;
                    case 'O':                       //Other
                        // For 'O' the ModeKey picks the icon: 1, 3, 4, 5 and 6 are mapped, 4 and 6
                        // both to vagtv, and any other ModeKey keeps tv1black.
                        switch (device.ModeKey)
                        {
                            case 1:
                                remoteIcon = Resource.Drawable.vaultrav;
                                break;
                            case 4:
                                remoteIcon = Resource.Drawable.vagtv;
                                break;
                            case 3:
                                remoteIcon = Resource.Drawable.vacoolpad;
                                break;
                            case 5:
                                remoteIcon = Resource.Drawable.vaipad;
                                break;
                            case 6:
                                remoteIcon = Resource.Drawable.vagtv;
                                break;
                        }
                        break;
                }
            }

            return remoteIcon;
        }
        #endregion
    }
}
