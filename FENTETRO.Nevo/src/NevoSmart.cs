/*
 * Acts as the app's top-level App subclass and ties together texture loading, themes, view
 * controllers, room and device tracking, and configuration saving. OnInit loads the main texture
 * atlases and names LayoutViews as the load callback. LayoutViews rebuilds the themes, makes sure
 * every controller exists, and builds the landscape or portrait views for the current size. On the
 * first start, OnLayout loads a splash background instead, and the first-time controller and tour
 * wizard run before the main view is shown. Two worker threads share fields with the public
 * methods: one saves the configuration when signalled, and the other shows or hides the wait
 * dialog. The constructor stores the static instance, and OnApplicationExit clears it and stops
 * both threads.
 */
using com.fentetro.nevo.render;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Settings;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Views.Landscape;
using FENTETRO.Nevo.Views.Portrait;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.Services;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo
{
    public class NevoSmart : App
    {
        #region Fields

        private const string BackgroundResourcePrefix = "backgrounds";
        /// <summary>
        /// Resource name passed through Get in OnInit, so ".png" is appended before it is loaded as
        /// the default loading texture.
        /// </summary>
        private const string DefaultLoadingBackground = "loadingbg";
        /// <summary>
        /// Number of Error statuses, counted only while the app is visible, that sets
        /// HasIRBridgeError; the counter goes back to zero when it reaches this value.
        /// </summary>
        private const int MaxErrorCount = 5;
        /// <summary>
        /// Prefix joined with a screen width in LoadFirstTimeLaunchBackgrounds, for example this
        /// prefix plus 1280.
        /// </summary>
        private const string SplashBGResourcePrefix = "splashbg_";

        /// <summary>
        /// Set by the constructor and read by the static members; once OnApplicationExit nulls it,
        /// ShowWaitingDialog(bool) does nothing.
        /// </summary>
        private static NevoSmart _instance = null;
        /// <summary>
        /// Static lock that lets only one ShowWaitingDialog(bool) caller at a time use the shared
        /// request fields and the completion event.
        /// </summary>
        private static object _lockShowWaiting = new object();

        private CodeTestPanelController _codeSetPanelViewController;
        private Config.Configuration _config;
        private ControlPanelViewController _controlPanelViewController;
        private Device _currentDevice;
        private Room _currentRoom;
        private DeviceCustomizationViewController _deviceCustomizationViewController;
        /// <summary>
        /// Counts Error statuses toward MaxErrorCount; a Success status does not reset it, so
        /// errors add up across successes.
        /// </summary>
        private int _errorCounter;

        /// <summary>
        /// Wakes the save thread; created in StartSaveThread and closed and nulled in
        /// StopSaveThread, which is why SaveConfigurationInBackground checks it for null.
        /// </summary>
        private ManualResetEvent _eventSave;
        /// <summary>
        /// Wakes the wait-dialog thread for each request posted by ShowWaitingDialog(bool).
        /// </summary>
        private ManualResetEvent _eventThreadShowWaiting;
        private FirstTimeLaunchController _FirstTimeLaunchController;
        private FirstTimeLaunchTheme _firstTimeSplashTheme;
        /// <summary>
        /// First-time screen that is visible now, or None; LayoutViews uses it to show the same
        /// screen again after a re-layout.
        /// </summary>
        private FirstTimeScreens _firstTimeViewVisible;
        private FontAtlas _fonts;
        private bool _IRBridgeError;
        private NevoSmartAppViewController _nevoSmartAppViewController;
        private NevoSmartTurnWizardController _nevoSmartTurnWizardController;
        /// <summary>
        /// Show or hide request handed from ShowWaitingDialog(bool) to the wait-dialog thread,
        /// which reads it and then sets it back to false.
        /// </summary>
        private bool _nextShowWaiting;
        private ProgramGuideController _programGuideController;
        private TextureAtlas _resources;
        private TextureAtlas _icons;
        private TextureAtlas _setup;
        private TextureAtlas _remotes;
        private TextureAtlas _buttons;
        private TextureAtlas _miniRemote;
        private TextureAtlas _NevoPortal;

        /// <summary>
        /// Set under _lockObj by SaveConfigurationInBackground; the save thread saves only when
        /// this is set, so several requests made before it runs end in a single save.
        /// </summary>
        private bool _savingRequest;
        private bool _searchingUCEActivities;
        private SettingsDialogViewController _settingsDialogViewController;
        private SetupDeviceController _setupDeviceController;
        private SetupShortcutController _setupShortcutController;
        private SetupIRAccessoryController _setupIRAccessoryController;
        private TextureAtlas _splashbackground;
        private ThemeManager _themes;
        /// <summary>
        /// The thread's finally block sets this back to null when its loop ends, so StartSaveThread
        /// can start a new one.
        /// </summary>
        private Thread _threadBackgroundSaveConfig = null;
        private Thread _threadShowWaiting = null;
        private bool _threadWorking = false;
        /// <summary>
        /// One atlas per TutorialResources entry; an entry counts as loaded once its Id is nonzero.
        /// </summary>
        private TextureAtlas[] _tutorials;
        private TutorialTheme _tutorialTheme;

        private WaitDialog _waitDialog;
        private bool _waitingThread = false;
        /// <summary>
        /// Base names of the tutorial images; Get turns each into a ".png" path.
        /// </summary>
        private readonly string[] TutorialResources = {
                                                          "tutorial1", "tutorial2", "tutorial3", "tutorial4",
                                                          "tutorial5"
                                                      };
        /// <summary>
        /// Guards _savingRequest and serializes saves; the save thread already holds it when it
        /// calls InternalSaveConfiguration, which locks it again, and .NET monitors allow this
        /// re-entry.
        /// </summary>
        private object _lockObj = new object();
        /// <summary>
        /// Serializes showing and hiding _waitDialog between the wait-dialog thread and the
        /// two-argument ShowWaitingDialog.
        /// </summary>
        private object _lockWaiting = new object();

        /// <summary>
        /// Set by the wait-dialog thread after it handles a request; ShowWaitingDialog(bool) resets
        /// it and then waits on it for up to one second.
        /// </summary>
        private ManualResetEvent _waitingDialogEvent = new ManualResetEvent(false);

        #endregion

        #region Constructors

        public NevoSmart( Config.Configuration config )
            : base( false )
        {
            // Init the instance.
            _instance = this;
            // The instance is stored first so that static helpers called during start-up already
            // reach this object.
            _config = config;

            // Hook on the current room changed.
            try
            {
                // Only the first location's room changes are tracked; if the list is empty or
                // null, the exception is only logged and the app runs without room tracking.
                _config.AllLocations[0].RoomChanged += OnRoomChanged;
            }
            catch( Exception e )
            {
                Debug.WriteLine("SERIOUS BUG IN NEVOSMART.CS LINE 117");
            }
            LoadingProgressColor = System.Drawing.Color.FromArgb(0, 110, 204);
            
            //Action status event handler 
            NevoActionManager.Singleton.NevoActionStatusEvent += NevoActionStatusEvent;

            // Init resource manager.
            GuideResourceManager.Instance.Initialize( config );

            // Start Thread Save
            StartSaveThread();

            // At construction no wait-dialog thread exists yet, so the stop call inside this
            // method does nothing and a new thread starts.
            StartThreadShowWaiting();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the current Active NevoSmartView. Either Portrait or Landscape.
        /// </summary>
        internal NevoSmartAppViewBase ActiveView
        {
            get
            {
                // Null until LayoutViews has created the controller, and also null when the
                // current view is not a NevoSmartAppViewBase.
                return _nevoSmartAppViewController != null
                           ? _nevoSmartAppViewController.CurrentView as NevoSmartAppViewBase
                           : null;
            }
        }

        /// <summary>
        /// Get the app theme
        /// </summary>
        public NevoTheme AppTheme
        {
            get
            {
                // _themes is assigned only in InitThemes, so reading this before the first
                // LayoutViews throws a NullReferenceException.
                return _themes.AppTheme;
            }
        }

        public BlasterVariant BlasterVariant
        {
            get
            {
                // Falls back to IR when there is no current room or the room has no blaster.
                return _currentRoom != null && _currentRoom.Blaster != null ? _currentRoom.Blaster.Variant : BlasterVariant.IR;
            }
        }

        /// <summary>
        /// Get the ServerConfiguration
        /// </summary>
        public Config.Configuration Config
        {
            get
            {
                return _config;
            }
        }

        /// <summary>
        /// Get the current selected device.
        /// </summary>
        public Device CurrentDevice
        {
            get
            {
                return _currentDevice;
            }
        }

        /// <summary>
        /// Get the current selected Room.
        /// </summary>
        public Room CurrentRoom
        {
            get
            {
                return _currentRoom;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the NevoCore has the "IRBridge not connected" error.
        /// </summary>
        public bool HasIRBridgeError
        {
            get
            {
                return _IRBridgeError;
            }
            set
            {
                // The event fires on every set, even when the value does not change; listeners
                // receive the new value.
                _IRBridgeError = value;
                if (IRBridgeErrorStatusEvent != null)
                {
                    IRBridgeErrorStatusEvent(_IRBridgeError);
                }
            }
        }

        /// <summary>
        /// Get the current instance.
        /// </summary>
        public static NevoSmart Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Get whether the view is Landscape or not.
        /// </summary>
        /// <returns>True if landscape mode; false if portrait mode.</returns>
        public bool IsLandscapeMode
        {
            get
            {
                // A square screen counts as portrait, which matches the branch LayoutViews takes.
                return Width > Height;
            }
        }

        public NevoSmartAppViewController NevoSmartAppViewController
        {
            get { return _nevoSmartAppViewController; }
        }

        public TutorialTheme NevoTutorialTheme
        {
            get
            {
                // LoadTutorials only starts an asynchronous load, so the first read can still
                // return null; TutorialTextureLoaded assigns the theme once every tutorial texture
                // has arrived.
                if (_tutorialTheme == null)
                    LoadTutorials();

                return _tutorialTheme;
            }
        }

        /// <summary>
        /// Gets the ProgramGuideController
        /// </summary>
        public ProgramGuideController ProgramGuideController
        {
            get
            {
                return _programGuideController;
            }
        }

        /// <summary>
        /// Gets or sets whether the app is searching activities.
        /// </summary>
        public bool SearchingUCEActivities
        {
            get
            {
                return _searchingUCEActivities;
            }
            set
            {
                _searchingUCEActivities = value;
            }
        }

        public SetupDeviceController SetupDeviceControl
        {
            get { return _setupDeviceController; }
        }

        public SetupShortcutController SetupShortcutControl
        {
            get { return _setupShortcutController; }
        }

        public SetupIRAccessoryController SetupIRAccessoryController
        {
            get { return _setupIRAccessoryController; }
        }

        public NevoSmartTurnWizardController TurnWizardController
        {
            get
            {
                // Created on demand because LayoutViews and FrameBufferDestroyed null this field,
                // so the next read builds it against the current themes.
                if (_nevoSmartTurnWizardController == null)
                {
                    Debug.DebugWriteLine(" ----------- Creating Tour wizard controller");
                    _nevoSmartTurnWizardController = new NevoSmartTurnWizardController(_themes);
                    _nevoSmartTurnWizardController.OnTurnFinished += _nevoSmartTurnWizardController_OnTurnFinished;
                }

                return _nevoSmartTurnWizardController;
            }
        }

        #endregion

        #region Events and Delegates

        /// <summary>
        /// Raised with true from OnResume and with false from OnPause.
        /// </summary>
        public event BoolDelegate AppResumedPausedEvent;

        /// <summary>
        /// Raised from the HasIRBridgeError setter with the new value.
        /// </summary>
        public event BoolDelegate IRBridgeErrorStatusEvent;

        #endregion

        #region Methods

        private void CreateMainAppView()
        {
            // A new wait dialog sized to the current Width and Height is made on every call, while
            // the controllers below are created only once and survive later re-layouts.
            _waitDialog = new WaitDialog(_themes.AppTheme, Width, Height);
            if (RunShortcutDialog.Singleton == null)
                RunShortcutDialog.CreateRunShortcutdialog(_themes.AppTheme);

            
            RunShortcutManager r = RunShortcutManager.Singleton;

            if (_deviceCustomizationViewController == null)
                _deviceCustomizationViewController = new DeviceCustomizationViewController();

            if (_codeSetPanelViewController == null)
                _codeSetPanelViewController = new CodeTestPanelController();

            if (_setupDeviceController == null)
                _setupDeviceController = new SetupDeviceController(_config);

            if (_setupShortcutController == null)
                _setupShortcutController = new SetupShortcutController(_config, _themes.AppTheme);

            if (_setupIRAccessoryController == null)
                _setupIRAccessoryController = new SetupIRAccessoryController(_config, _themes.AppTheme);

            if (_programGuideController == null)
                _programGuideController = new ProgramGuideController(_config, _themes);

            if (_nevoSmartAppViewController == null)
                _nevoSmartAppViewController = new NevoSmartAppViewController(_config);


            if (_settingsDialogViewController == null)
                _settingsDialogViewController = new SettingsDialogViewController();
           
           if (_controlPanelViewController == null)
              _controlPanelViewController= new ControlPanelViewController();

            
     
           // The first-time controller is created and started only on the first app start and only
           // when none exists yet; OnFirstTimeFinished clears it when it is done.
           if (AppSettings.Instance.IsFirstTimeAppStart && _FirstTimeLaunchController == null)
           {
               _FirstTimeLaunchController = new FirstTimeLaunchController(_themes, this);
               _FirstTimeLaunchController.OnFirstTimeFinished += OnFirstTimeFinished;
               _FirstTimeLaunchController.OnSubControlVisibilityChanged += OnFirstTimeLaunchControllerSubControlVisibilityChanged;
               _FirstTimeLaunchController.Start();
           }

            // LayoutViews nulls this field right after calling this method, so the
            // TurnWizardController property rebuilds the wizard when it is next needed.
            if (_nevoSmartTurnWizardController == null)
            {
                _nevoSmartTurnWizardController = new NevoSmartTurnWizardController(_themes);
                _nevoSmartTurnWizardController.OnTurnFinished += _nevoSmartTurnWizardController_OnTurnFinished;
            }
        }

        private void InitThemes( TextureAtlas resources, TextureAtlas icons, TextureAtlas setup, FontAtlas fonts,
                                TextureAtlas remotes, TextureAtlas buttons, TextureAtlas miniRemote,
                                TextureAtlas splashbg, TextureAtlas portal, TextureAtlas[] tutorials )
        {
            // The theme is built with the current screen size, which is why InitThemes runs again
            // on every layout.
            NevoTheme nevoTheme = new NevoTheme( resources, icons, setup, miniRemote, buttons, portal, Width, Height );
            _themes = new ThemeManager( nevoTheme );
            // Only the first font in the font atlas is registered with the app theme.
            _themes.AppTheme.Add( fonts[0] );

            // Install remotes.
            Drawable backgroundTheme = nevoTheme.CreateControlBackground( Width, Height, System.Drawing.Color.FromArgb( 34, 34, 34 ) );
            // The remote theme gets a full-screen dark background created for the current size.
            _themes.Add( new RemoteTheme( "Black", remotes, 0, backgroundTheme ) );

            _themes.Add( new ButtonTheme( "Black", buttons, 24, System.Drawing.Color.White ) );


            // The splash and tutorial themes are created only when their atlases are present; on a
            // normal start both are null here.
            if (splashbg != null)
            {
                _firstTimeSplashTheme = new FirstTimeLaunchTheme("Splash", splashbg);
                _themes.Add(_firstTimeSplashTheme);
            }


            if (tutorials != null)
                _tutorialTheme = new TutorialTheme("Tutorials", tutorials);
        }

        private bool InternalSaveConfiguration()
        {
            // Returns true only when Save reports success; a false result or an exception is
            // logged and returns false.
            bool success = false;
            lock (_lockObj)
            {
                try{
                    // A backup of the current file is made before it is overwritten; the returned
                    // backup path is only logged.
                    string backupFile = NevoResourceManager.BackupConfiguration(NevoResourceManager.ConfigurationFile);
                    Debug.DebugWriteLine("Backup config to: " + backupFile);
					Debug.DebugWriteLine("Saving config to: " + NevoResourceManager.ConfigurationFile);
                    if (_config.Save(NevoResourceManager.ConfigurationFile))
                    {
                        success = true;
                    }
                    else
                    {
                        Debug.WriteLine("FAILED to save config....");
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Saving Config: " + e);
                }
                Debug.DebugWriteLine("Internal Saving config done");
            }
            // This runs after the lock is released and whatever the outcome of the save.
            IsConfigDirty = false;
            return success;
        }

        private void LoadTutorials()
        {

            // The work runs on a task because ShowWaitingDialog(true) blocks for up to a second
            // while it waits for the wait-dialog thread.
            Task.Factory.StartNew(() =>
            {
                
                //get hourglass
                ShowWaitingDialog(true);
                try
                {
                    // Atlases are created only while _tutorials is null; each one is queued for
                    // external loading, and TutorialTextureLoaded hides the dialog once all have
                    // loaded.
                    if (_tutorials == null)
                    {
                        _tutorials = new TextureAtlas[TutorialResources.Length];

                        for (int i = 0; i < TutorialResources.Length; i++)
                        {
                            _tutorials[i] = new TextureAtlas(Get(TutorialResources[i]));
                            GLView.LoadExternalTexture(_tutorials[i], TutorialResources[i],
                                                       TutorialTextureLoaded);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.StackTrace);
                }
            });
            
        }

        private void NevoActionStatusEvent( NevoActionStatus status, NevoAction action )
        {
            //Only get and show the error if the server is connected and its not 
            //the configuration view
            if (Visible)
            {
                if (status == NevoActionStatus.Error)
                {
                    // Example: Error, Success, then four more Errors; the counter reaches 5 on the
                    // last Error, the flag is set and the counter starts again at 0.
                    _errorCounter++;
                    if (_errorCounter >= MaxErrorCount)
                    {
                        HasIRBridgeError = true;
                        _errorCounter = 0;
                    }
                }
                else if (status == NevoActionStatus.Success && HasIRBridgeError)
                    HasIRBridgeError = false;
            }

        }

        private void OnConfigurationChanged( object sender, EventArgs e )
        {
            // Only logs which sender changed the configuration.
            Debug.DebugWriteLine(string.Format("*** OnConfigurationChanged from {0}", sender == null ? "null" : (object)sender.GetType().Name));
        }

        /// <summary>
        /// Handles the first time finished event.
        /// </summary>
        private void OnFirstTimeFinished()
        {
            // Dropping the controller makes HandleKey send the back key to the views again and
            // stops LayoutViews from re-showing first-time screens; the tour wizard then starts in
            // first-time mode.
            _FirstTimeLaunchController = null;
            _firstTimeViewVisible = FirstTimeScreens.None;
            TurnWizardController.StartFirstTime();
        }

       private void OnFirstTimeLaunchControllerSubControlVisibilityChanged(FirstTimeScreens screen, bool visible )
        {
            // Hiding any screen records None, so only the last screen that became visible is
            // remembered.
            _firstTimeViewVisible = visible ? screen : FirstTimeScreens.None;
        }

        private void OnRoomChanged( Config.Configuration.ChangeType change, Room room )
        {
            // For Set, the device-change subscription moves to the new room and the default room
            // is saved in AppSettings, but the configuration file is not saved.
            if (change == FENTETRO.Nevo.Config.Configuration.ChangeType.Set)
            {
                //Unregister from previous room events.
                if (_currentRoom != null)
                    _currentRoom.DeviceChanged -= OnRoomDeviceChanged;

                _currentRoom = room;

                //Register to new current room events
                if (_currentRoom != null)
                {
                    Debug.DebugWriteLine("RoomChanged: " + _currentRoom.Label);
                    // Removing before adding keeps a single subscription when the same room is set
                    // again.
                    _currentRoom.DeviceChanged -= OnRoomDeviceChanged;
                    _currentRoom.DeviceChanged += OnRoomDeviceChanged;
                }
                AppSettings.Instance.SetDefaultRoom(room);
            }
            else
            {
                // Other change types save the configuration; for Remove, the room's app settings
                // are also dropped by its registration number.
                if (change == FENTETRO.Nevo.Config.Configuration.ChangeType.Remove && room != null)
                    AppSettings.Instance.RemoveRoom(room.RegistrationNumber);

                Debug.DebugWriteLine("NevoSmart.OnRoomChanged: " + change.ToString() + " - " + (room != null ? room.Label : "Empty room"));
                SaveConfiguration();
            }
        }

        private void OnRoomDeviceChanged( Config.Configuration.ChangeType change, Device device )
        {
            // For Set, the device is remembered and stored as the room's default in AppSettings;
            // other change types save the configuration in the foreground instead.
            if (change == FENTETRO.Nevo.Config.Configuration.ChangeType.Set)
            {
                _currentDevice = device;
                if (_currentRoom != null)
                    AppSettings.Instance.SetDefaultDevice(_currentRoom.RegistrationNumber, device);
                
                Debug.DebugWriteLine("NevoSmart.OnRoomDeviceChanged: " + (device != null ? device.Label : "DEVICE"));
            }
            else
            {
                Debug.DebugWriteLine("NevoSmart.OnRoomDeviceChanged: " + change.ToString() + " - " + (device != null ? device.Label : "Empty device"));
                SaveConfiguration();
            }
        }

        private void OnSplashViewClosed( object sender, EventArgs e )
        {
            // Builds any controllers that do not exist yet, as LayoutViews also does.
            CreateMainAppView();
        }

        private void OnURCConnectionFinished( object sender, EventArgs e )
        {
        }

        private void StartSaveThread()
        {
            // Starts a thread only while no thread reference is held; the thread clears the
            // reference itself when it ends.
            if (_threadBackgroundSaveConfig == null)
            {
                _threadBackgroundSaveConfig = new Thread(ThreadProcSavingConfig);
                // The event is created before Start so that the thread's first WaitOne has an
                // event to block on.
                _eventSave = new ManualResetEvent(false);
                _threadWorking = true;
                // As a background thread it does not keep the process alive at exit.
                _threadBackgroundSaveConfig.IsBackground = true;
                _threadBackgroundSaveConfig.Start();
            }
        }

        private void StartThreadShowWaiting()
        {
            //first stop
            StopthreadShowWaiting();

            if (_threadShowWaiting == null)
            {
                _threadShowWaiting = new Thread(ThreadShowWaiting);
                _threadShowWaiting.Priority = ThreadPriority.AboveNormal;
                _waitingThread = true;
                _eventThreadShowWaiting = new ManualResetEvent(false);

                _threadShowWaiting.Start();

            }
        }

        private void StopSaveThread()
        {
            if (_threadBackgroundSaveConfig != null)
            {
                // The flag is cleared before the event is set, so the woken thread sees it false
                // and leaves its loop.
                _threadWorking = false;
                _eventSave.Set();
                _eventSave.Close();
                _eventSave = null;
            }
        }

        private void StopthreadShowWaiting()
        {
            if (_threadShowWaiting != null)
            {
                // Same order as StopSaveThread: the flag is cleared first, then the event is set
                // so the thread wakes and exits.
                _waitingThread = false;
                _eventThreadShowWaiting.Set();
                _eventThreadShowWaiting.Close();
                _eventThreadShowWaiting = null;
            }
        }

        private void ThreadProcSavingConfig()
        {
            try
            {
                // Each pass blocks on _eventSave, saves only if a request is pending, then resets
                // the event so the next WaitOne blocks until the next request.
                while (_threadWorking)
                {
                    // wait until someone signals the next Work Item
                    _eventSave.WaitOne();

                    if (!_threadWorking)  // stop work?
                        break;

                    lock (_lockObj)
                    {
                        // A wake-up with no pending request, such as the signal sent at stop time,
                        // saves nothing.
                        if (_savingRequest)
                        {
                            Debug.DebugWriteLine("Background Saving config...");
                            InternalSaveConfiguration();
                            _savingRequest = false;
                        }
                    }
                    _eventSave.Reset();
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop, and the finally block clears the thread reference.
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                _threadBackgroundSaveConfig = null;
            }
        }


        private void ThreadShowWaiting()
        {
            try
            {
                // Each pass runs one hand-off: wait for a request, show or hide the dialog, clear
                // the request, then set _waitingDialogEvent to release the waiting caller.
                while (_waitingThread)
                {
                    _eventThreadShowWaiting.WaitOne();

                    if (!_waitingThread)  // stop work?
                        break;

                    ThreadShowWaitingDialog(_nextShowWaiting);
                    // The request goes back to false, so a wake-up without a new request hides the
                    // dialog.
                    _nextShowWaiting = false;
                    _eventThreadShowWaiting.Reset();
                    _waitingDialogEvent.Set();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                _threadShowWaiting = null;
            }
        }

        private void ThreadShowWaitingDialog(bool show)
        {
            try
            {

                // Show is skipped when the dialog already has focus; hide stops its animation and
                // closes it with Cancel.
                lock (_lockWaiting)
                {
                    if (_waitDialog != null)
                    {
                        if (show)
                        {
                            if (_focusedControl != _waitDialog)
                            {
                                // Centered on screen, for example (1280 - 400) / 2 = 440 for a
                                // 400-wide dialog; the base ShowPopup is called here, not this
                                // class's override that hands popups to the active view.
                                base.ShowPopup(_instance._waitDialog, null, (Width - _waitDialog.Width) / 2, (Height - _waitDialog.Height) / 2);
                                _waitDialog.Start();
                            }
                        }
                        else
                        {
                            _waitDialog.Stop();
                            _waitDialog.Close(PopupResult.Cancel);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("ShowWaitingDialog: " + e.ToString());
            }
        }

        private void WaitingdialogResult( Popup popup )
        {


        }

        #region Overrides of Application

        protected string Get( string name )
        {
            // Adds ".png" to the name and resolves it through ImageHelper, so "icons" becomes
            // "icons.png".
            return ImageHelper.Get(name + ".png");
        }

        /// <summary>
        /// Layout views.
        /// </summary>
        protected void LayoutViews()
        {
            // Runs as the texture-load callback or from OnLayout; it rebuilds the themes, tears
            // down the old views, builds new views for the current orientation, and restores
            // dialogs. Any exception is only logged, which can leave a partial layout.
            Debug.WriteLine("$$$$$$$$$$$$$$$ NevoSmart.LayoutView....");
            try{
                InitThemes( _resources, _icons, _setup, _fonts, _remotes, _buttons, _miniRemote, _splashbackground, _NevoPortal, _tutorials);
                CreateMainAppView();
                int x = 0;
                int y = 0;

                Debug.WriteLine(Width + "x" + Height);
                INevoSmartAppView view = null;
                // Popups and focus from the previous layout are dropped here; RestoreOpenedDialogs
                // at the end reopens the dialogs the controller keeps track of.
                _popups.Clear();
                _focusedControl = null;


#region Remove Views/Controls

                //remove Landscape Views
                if (_nevoSmartAppViewController.LandscapeView != null)
                {
                    _nevoSmartAppViewController.LandscapeView.ConfigurationChanged -= OnConfigurationChanged;
                    _nevoSmartAppViewController.LandscapeView.Deactivated();
                }

                if (_codeSetPanelViewController.LandscapeView != null)
                {
                    _codeSetPanelViewController.LandscapeView.Deactivated();
                }

                // The wizard made with the old themes, including one just created by
                // CreateMainAppView, is dropped so the property rebuilds it with the new ones.
                if (_nevoSmartTurnWizardController != null)
                    _nevoSmartTurnWizardController = null;

                // Shortcut dialogs are rebuilt with the new app theme.
                if (_setupShortcutController != null)
                    _setupShortcutController.UpdateDialogs(_themes.AppTheme);
                
                //remove Portrait Views
                if (_nevoSmartAppViewController.PortraitView != null)
                {
                    _nevoSmartAppViewController.PortraitView.ConfigurationChanged -= OnConfigurationChanged;
                    _nevoSmartAppViewController.PortraitView.Deactivated();
                }

                if (_codeSetPanelViewController.PortraitView != null)
                {
                    _codeSetPanelViewController.PortraitView.Deactivated();
                }
#endregion


                // Landscape when Width is greater than Height; square and tall screens take the
                // portrait branch.
                if (Width > Height)      // Landscape (*DEFAULT)
                {

                    _settingsDialogViewController.LandscapeView = new SettingsDialog(_themes, _config);
                    // The subviews get the full width and 60 less than the height, for example a
                    // height of 720 gives 660.
                    _deviceCustomizationViewController.LandscapeView = new DeviceCustomizationLandscapeView(Width, Height - 60, _themes, _themes.AppTheme);
                    _codeSetPanelViewController.LandscapeView = new CodeTestPanelLandscapeView(_themes, Width, Height - 60);
                    view = new NevoSmartAppLandscapeView(_themes, Width, Height, _config, _settingsDialogViewController, _controlPanelViewController);
                    _setupDeviceController.CodeTestController = _codeSetPanelViewController;
                    _setupDeviceController.LandscapeView = new SetupWizardHorizontalView(_themes, Width, Height, _codeSetPanelViewController, _deviceCustomizationViewController); ;
                    // The shortcut wizard's height comes from the main view's ControlPanelHeight,
                    // so the main view must be created first.
                    _setupShortcutController.LandscapeView = new ShortcutWizardHorizontalView(Width, view.ControlPanelHeight, _themes);
                    _setupIRAccessoryController.LandscapeView = new FENTETRO.Nevo.Abstract.View.IRAccessoryWizardViewBase(Width, Height, _themes);
                    if (_programGuideController != null)
                        _programGuideController.CreateLandscapeView(_themes, Width, Height);

                    // Init runs after construction and before the configuration-change handler is
                    // attached and the view is stored in the controller.
                    view.Init(_themes, Width, Height);
                    view.ConfigurationChanged += OnConfigurationChanged;
                    _nevoSmartAppViewController.LandscapeView = view;

                    Debug.WriteLine("Added landscape view");
                }
                else
                {
                    _settingsDialogViewController.PortraitView = new SettingsDialog(_themes, _config);
                    _deviceCustomizationViewController.PortraitView = new DeviceCustomizationPortraitView(Width, Height - 60, _themes, _themes.AppTheme);
                    _codeSetPanelViewController.PortraitView = new CodeTestPanelPortraitView(_themes, Width, Height - 60);
                    view = new NevoSmartAppPortraitView(_themes, Width, Height, _config, _settingsDialogViewController, _controlPanelViewController);
                    _setupDeviceController.CodeTestController = _codeSetPanelViewController;
                    _setupDeviceController.PortraitView = new SetupWizardPortraitView(_themes, Width, Height, _codeSetPanelViewController, _deviceCustomizationViewController);
                    _setupShortcutController.PortraitView = new ShortcutWizardPortraitView(Width, view.ControlPanelHeight, _themes);
                    _setupIRAccessoryController.PortraitView = new FENTETRO.Nevo.Abstract.View.IRAccessoryWizardViewBase(Width, Height, _themes);
                    if (_programGuideController != null)
                        _programGuideController.CreatePortraitView(_themes, Width, Height);

                    view.Init(_themes, Width, Height);
                    view.ConfigurationChanged += OnConfigurationChanged;
                    _nevoSmartAppViewController.PortraitView = view;
                    Debug.WriteLine("Added portrait view");
                }
            

                Add(x, y, view as NevoSmartAppViewBase);
                // When a first-time screen was visible before this layout, the new main view is
                // hidden and the same screen is shown again with the new themes.
                if (_FirstTimeLaunchController != null && _firstTimeViewVisible != FirstTimeScreens.None)
                {
                    FirstTimeLaunch = true;
                    _nevoSmartAppViewController.CurrentView.Visible = false;
                    _FirstTimeLaunchController.Init(_themes, this);
                    _FirstTimeLaunchController.ShowView(_firstTimeViewVisible);
                }
                else
                {
                    // Otherwise the main view is activated right away.
                    view.Activated();
                }

                Reloaded();

                _nevoSmartAppViewController.RestoreOpenedDialogs();
            }

            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the backgrounds for the first time launch.
        /// </summary>
        protected void LoadFirstTimeLaunchBackgrounds()
        {

            // Widths of 1280 and 800 map directly to a splash image. For any other width: one
            // manufacturer gets 768, a 1024x600 landscape screen gets 1024, other landscape
            // screens get 1280, and portrait screens get 800.
            string name = string.Format("{0}{1}",SplashBGResourcePrefix,Width);
            if ((Width != 1280) && (Width != 800))
            {
                if (SystemInfo.Manufacturer == "Vizio")
                {
                    name = string.Format("{0}{1}",SplashBGResourcePrefix,768);
                }
                else if (Width > Height)
                {
                    if (Width == 1024 && Height == 600)
                    {
                        name = string.Format("{0}{1}",SplashBGResourcePrefix,1024);
                    }
                    else
                    {
                        // Example: a 1920x1080 screen is landscape but not 1024x600, so it loads
                        // the 1280 splash image.
                        name = string.Format("{0}{1}" ,SplashBGResourcePrefix,1280);
                    }
                }
                else
                {
                    name = string.Format("{0}{1}",SplashBGResourcePrefix,800);
                }
            }
            _splashbackground = new TextureAtlas(Get(name));
            // LayoutViews runs once the splash texture has loaded.
            LoadTextures(new Texture[] { _splashbackground }, LayoutViews);
        }

        protected override void OnInit()
        {
            // Shows a default loading texture, then loads the main atlases with LayoutViews as the
            // completion callback.
            Clear();
            //Load default texture
            LoadDefaultTexture(new TextureAtlas(Get(DefaultLoadingBackground)));

            List<Texture> texturesToLoad = new List<Texture>();
            // The fields are assigned inside the array initializer, so they already hold the
            // atlases before loading finishes; OnLayout checks the buttons atlas to see whether
            // loading is done.
            texturesToLoad.AddRange(new Texture[] {
                                                      _resources = new TextureAtlas(Get("resources")),
                                                      _icons =
                                                          new TextureAtlas(Get("icons")),

                                                      _setup =
                                                          new TextureAtlas(
                                                              Get("epg")),

                                                      _fonts =
                                                          new FontAtlas(
                                                              Get("font_HelveticaNeueStd22")),
                                                      _miniRemote = new TextureAtlas(Get("miniremote")),
                                                      _remotes = new TextureAtlas(Get("remotes")),
                                                      _buttons = new TextureAtlas(Get("buttons")),
                                                      _NevoPortal = new TextureAtlas(Get("portal"))
                                                  });
            LoadTextures(texturesToLoad.ToArray(), LayoutViews);
            // On the first start the tutorials load alongside the main atlases.
            if (AppSettings.Instance.IsFirstTimeAppStart)
                LoadTutorials();
        }

        /// <summary>
        /// Layout waits for the textures. If the buttons atlas has not loaded yet, LayoutViews runs
        /// later as the LoadTextures callback in OnInit. On the first app start LayoutViews runs
        /// from the splash texture callback instead.
        /// </summary>
        protected override void OnLayout()
        {
            Clear();

            if (AppSettings.Instance.IsFirstTimeAppStart)
            {
                if (_splashbackground != null)
                {
                    // The previous splash texture is deleted before one matching the new size is
                    // loaded.
                    DeleteTexture(_splashbackground);
                    _splashbackground = null;
                }

                LoadFirstTimeLaunchBackgrounds();
                return;
            }

            // The buttons atlas serves as the sign that the main textures are ready.
            if (!_buttons.Loaded)
                return;

            LayoutViews();
        }

        public override bool HandleUp( int x, int y )
        {
            // After the base handles the release, any touch release hides the IR bridge warning
            // dialog.
            bool ret = base.HandleUp(x, y);

            try
            {
                if (ActiveView != null)
                    ActiveView.ShowIRBridgeWarningDialog(false);
            }
            catch( Exception e )
            {
                Debug.WriteLine( e.ToString() );
            }

            return ret;
        }

        protected override void OnPause()
        {
            //On Pause stuff
            if (ActiveView != null)
            {
                // The view is paused first, then listeners are told with false.
                ActiveView.OnPause();
            }

            if (AppResumedPausedEvent != null)
                AppResumedPausedEvent(false);
        }

        protected override void OnResume()
        {
            //On Resume stuff
            if (AppResumedPausedEvent != null)
                AppResumedPausedEvent(true);
        }

        protected void TutorialTextureLoaded( string name, Texture t )
        {
            if (_tutorials != null)
            {
                // Called once per loaded texture; with five tutorial atlases, the first four calls
                // find at least one Id still 0 and do nothing.
                bool allLoaded = true;
                foreach (TextureAtlas texture in _tutorials)
                {
                    if (texture.Id == 0)
                    {
                        allLoaded = false;
                        break;
                    }
                }

                if (allLoaded)
                {
                    // On the last call the dialog is hidden and the tutorial theme is built from
                    // all the atlases.
                    ShowWaitingDialog(false);
                    _tutorialTheme = new TutorialTheme("Tutorials", _tutorials);

                    // The tour starts here only when this is not the first start; on the first
                    // start OnFirstTimeFinished starts it instead.
                    if (_nevoSmartTurnWizardController != null && !AppSettings.Instance.IsFirstTimeAppStart)
                        _nevoSmartTurnWizardController.Start();
                }
            }
        }

        protected void _nevoSmartTurnWizardController_OnTurnFinished()
        {
            // Only a tour started for the first run, with a view present, sets defaults; any tour
            // finishes at the end.
            if (_nevoSmartTurnWizardController.IsFirsTimeStarted && ActiveView != null)
            {
                if (_config.AllRooms != null && _config.AllRooms.Length > 0)
                {
                    // The first room becomes the default room, and its first device becomes the
                    // default when the room has devices and no default device.
                    _config.DefaultLocation.DefaultRoom = _config.AllRooms[0];
                    if (_config.DefaultLocation.DefaultRoom.DefaultDevice == null && _config.DefaultLocation.DefaultRoom.Devices != null && _config.DefaultLocation.DefaultRoom.Devices.Length > 0)
                    {
                        _config.DefaultLocation.DefaultRoom.DefaultDevice = _config.DefaultLocation.DefaultRoom.Devices[0];
                    }
                    else
                    {
                        _config.DefaultLocation.DefaultRoom.DefaultDevice = null;
                    }
                    if (BlasterManager.Singleton.HasLocalIRBlaster)
                    {
                        // When a local IR blaster exists, a default entry labelled LOCALIR that
                        // points at the loopback address is added if it is missing.
                        Blaster blaster = new Blaster { Address = "127.0.0.1", Default = true, Label = "LOCALIR", Variant = BlasterVariant.IR };
                        _config.AddIfNeeded(blaster);
                    }
                }

                //Configuration done
                AppSettings.Instance.IsFirstTimeAppStart = false;
                AppSettings.Instance.Save();

                ActiveView.Visible = true;

                RequestRedraw();

                SaveConfigurationInBackground();
                SaveSystemInfoInBackground();
                // Without a local blaster the IR accessory wizard opens; otherwise the local
                // blaster is selected.
                if (!BlasterManager.Singleton.HasLocalIRBlaster)
                    ActiveView.ShowHideIRAccessoryWizard(true, false);
                else
                    BlasterManager.Singleton.SelectBlaster("LOCALIR", true);

            }

            _nevoSmartTurnWizardController.Finish();
        }

        public void ClearTutorials()
        {
            // Freeing the textures and dropping the references makes NevoTutorialTheme reload the
            // tutorials when next read.
            if (_tutorialTheme != null)
            {
                _tutorialTheme.FreeTextures();
                _tutorialTheme = null;
                _tutorials = null;

             }

            if (_firstTimeSplashTheme != null)
            {
                _firstTimeSplashTheme.FreeTextures();
                _firstTimeSplashTheme = null;
                _splashbackground = null;

            }
        }

        public override void FrameBufferDestroyed()
        {
            try
            {
                // Texture-backed themes and the shortcut dialog are released before the base class
                // handles the lost frame buffer; the tour wizard is nulled so it is created again
                // on demand.
                ClearTutorials();

                //free run shortcutDialog
                if (RunShortcutDialog.Singleton != null)
                    RunShortcutDialog.Singleton.Dispose();

                //CREATE THE TURN LATER
                _nevoSmartTurnWizardController = null;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            base.FrameBufferDestroyed();
        }

        public override bool HandleKey( int unicode )
        {
            // A value of 0 is treated as the back key; during the first-time launch it goes to the
            // base handler.
            if ( unicode == 0)   //back key
            {
                if (_FirstTimeLaunchController == null)
                {

                    // The view is chosen by orientation with the same test LayoutViews uses.
                    NevoSmartAppViewBase view = Width > Height ? _nevoSmartAppViewController.LandscapeView as NevoSmartAppViewBase : _nevoSmartAppViewController.PortraitView as NevoSmartAppViewBase;

                    //if there is a dialog opened, just close the dialog instead od sending the GoBack which will send the app to the background or close the app
                    if (_focusedControl != null && _focusedControl.HandleKey(unicode))
                        return true;

                    if (view != null)
                        view.GoBack();

                    // The key is always consumed here, even when no view is present.
                    return true;
                }
            }

            return base.HandleKey(unicode);
        }


        #endregion
        #endregion
        /// <summary>
        /// Whether the FirstTimeLaunch ( Turn action/ Configured Devices & Database Converted  is running)
        /// </summary>
        public static bool FirstTimeLaunch = false;

        /// <summary>
        /// Cleared after each save attempt in InternalSaveConfiguration.
        /// </summary>
        public static bool IsConfigDirty = false;

        public static bool IsInSetupDeviceWizard()
        {
            // Needs a live instance whose setup controller has been created; otherwise this
            // dereferences null.
            return _instance.SetupDeviceControl.IsInSetup();
        }

        /// <summary>
        /// Exits the application.
        /// </summary>
        public void OnApplicationExit()
        {
			_currentRoom = null;
			_currentDevice = null;
            // Clearing the instance makes later ShowWaitingDialog calls do nothing; both worker
            // threads are then told to stop.
            _instance = null;
            StopSaveThread();
            StopthreadShowWaiting();
        }

        public bool SaveConfiguration()
        {
            bool success = true;
            Debug.DebugWriteLine("Foreground Saving config ...");
            // The save runs on a long-running task between a show and a hide of the waiting
            // dialog, so the blocking dialog hand-offs do not run on the caller's thread.
            Task.Factory.StartNew(() =>
            {
                ShowWaitingDialog(true);


                try
                {
                    success = InternalSaveConfiguration();
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }

                ShowWaitingDialog(false);
                Debug.DebugWriteLine("Foreground Saving config done");
            }
            ,TaskCreationOptions.LongRunning);

            return success;
        }

        public void SaveConfigurationInBackground()
        {
            // The request is recorded under the same lock the save thread checks; if that thread
            // has stopped, the event is null and nothing wakes to save.
            lock (_lockObj)
            {
                _savingRequest = true;
                if (_eventSave != null)
                    _eventSave.Set();
            }
        }
        public void SaveSystemInfoInBackground()
        {
            try{
                // Only logs its start and end.
                Debug.DebugWriteLine("Saving SystemInfo started");
            }
            catch (Exception e)
            {
                Debug.WriteLine("Saving SystemInfo: " + e);
            }
            Debug.DebugWriteLine("Saving SystemInfo done");
        }

        public void ShowMessageBox( string message )
        {
            // The cast requires the active view to be a Panel; the message box is 350 by 300.
            com.fentetro.nevo.render.Panel p1 = (com.fentetro.nevo.render.Panel)ActiveView;
            MessageBox.Show(p1, _themes.AppTheme, message, 350, 300);
        }

        public override void ShowPopup( Popup p, PopupDelegate callback )
        {
            // Popups are hosted by the active view when there is one, and by the base class before
            // the first layout.
            if (ActiveView != null)
            {
                ActiveView.ShowPopup(p, callback);
                return;
            }

            base.ShowPopup(p, callback);
        }

        public static void ShowWaitingDialog(bool show)
        {
            Debug.DebugWriteLine("------ calling ShowWaitingDialog: " + show.ToString());
            // Resets the completion event, posts the request, wakes the thread, then waits up to
            // 1000 ms for it to finish; a second caller waits on the lock until the first is done.
            lock (_lockShowWaiting)
            {
                if (_instance != null)
                {
                    try
                    {
                        _instance._waitingDialogEvent.Reset();
                        _instance._nextShowWaiting = show;
                        _instance._eventThreadShowWaiting.Set();
                        _instance._waitingDialogEvent.WaitOne(1000);
                    }
                    catch (Exception e)
                    {
                        // If the wait-dialog thread has been stopped its event is null, and the
                        // resulting exception is only logged.
                        Debug.WriteLine("ShowWaitingDialog: " + e.ToString());
                    }
                }
            }
            Debug.DebugWriteLine("------ calling ShowWaitingDialog finished");
        }

        public static void ShowWaitingDialog(bool show, string message)
        {
            if (_instance != null)
            {
                try
                {

                    // Unlike the single-argument overload, this works on the caller's thread under
                    // _lockWaiting, starts the dialog with the message, and shows it through the
                    // ShowPopup override.
                    lock (_instance._lockWaiting)
                    {
                        if (show)
                        {
                            if (_instance._focusedControl != _instance._waitDialog)
                            {
                                _instance._waitDialog.Start(message);
                                _instance.ShowPopup(_instance._waitDialog, null);
                            }
                        }
                        else
                        {
                            _instance._waitDialog.Stop();
                            _instance._waitDialog.Close(PopupResult.Cancel);
                        }

                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("ShowWaitingDialog: " + e.ToString());
                }
            }
        }
    }
}
