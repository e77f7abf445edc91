/*
 * Watches a UCE box and keeps the configuration's UCE room in step with it. A single instance owns
 * a System.Threading.Timer. Each tick of the timer reads the box's configuration through
 * BlasterManager and compares its activities with the copy stored on the UCE room. When they
 * differ, HomeActivitiesAvailable is raised. When the box is gone and the device is off the UCE
 * network, the room is removed. SearchAndImportUCEActivities pauses the timer, rebuilds the room
 * from the box's configuration on a worker thread, and then resumes the checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoSmart.Tools.IpDiscovery;
using FENTETRO.Services;
using FENTETRO.Services.Blaster;
using FENTETRO.Services.Managers;
using System.Linq;

namespace FENTETRO.Nevo.Controls.ImportUCEActivities
{
    public class UCEActivityImportManager
    {
        private const int CheckUCEInterval = 300000; //300 seconds.
        private const int InitCheckUCEInterval = 15000; //15 seconds.
        private const int ResumeCheckUCEInterval = 60000; //60 seconds.
        /// <summary>
        /// Created on first read of Instance and reused afterwards, so only one timer exists per
        /// process.
        /// </summary>
        private static UCEActivityImportManager _instance;
         
        /// <summary>
        /// Reloaded from NevoSmart on every tick, so the timer always works on the configuration
        /// that is current at that moment.
        /// </summary>
        private Configuration _config;
        private Timer _timerCheckUCE;

        /// <summary>
        /// Serialises the imports started by SearchAndImportUCEActivities, so two imports never
        /// rebuild the UCE room at the same time.
        /// </summary>
        private object _objLock = new object();

        private UCEActivityImportManager()
        {
            if (_timerCheckUCE == null)
            {
                 // Created stopped, with both times infinite; nothing runs until Start, Resume or
                 // SyncUCEDevices sets a due time.
                 _timerCheckUCE = new Timer(TimerProc, null, Timeout.Infinite, Timeout.Infinite);
            }
        }

        public static UCEActivityImportManager Instance
        {
            get
            {
                if (_instance == null)
                {

                _instance = new UCEActivityImportManager();
             
                }
                return _instance;
            }
        }

        /// <summary>
        /// Keeps the text from the first "&lt;a " onward, or the whole string when that marker is
        /// absent; null or empty input is returned unchanged. For example, "&lt;cfg m=1&gt;&lt;a
        /// x/&gt;" gives "&lt;a x/&gt;".
        /// </summary>
        private string GetPartialConfiguration(string config)
        {
            string result = config;
            if (!string.IsNullOrEmpty(config))
            {
                int index = config.IndexOf("<a ");
                if (index >= 0)
                {
                    result = config.Substring(index);
                }
            }
            return result;
        }

        #region UCERoom Methods

        /// <summary>
        /// Timer callback, run on a thread-pool thread. Exceptions are only logged, and the timer
        /// keeps whatever schedule it had.
        /// </summary>
        private void TimerProc(object data)
        {
           
            try
            {
                _config = NevoSmart.Instance.Config;

                Debug.DebugWriteLine("********** Checking for UCE configuration **********************");
                if (_config != null)
                {
                    // With no UCE room the stored configuration stays empty, so any configuration
                    // the box returns counts as changed.
                    string currentDownloadedConfig = string.Empty;
                    Room room= _config.UCERoom;
                    
                    if (room != null)
                    {
                        currentDownloadedConfig = room.UCEConfiguration;
                    }
                    
                    bool available = false;
               
               
                    // HasUCEConfigurationChanged is the left operand, so it always runs and sets
                    // available before the right side reads it.
                    if (HasUCEConfigurationChanged(currentDownloadedConfig, out available) || (room == null && available))
                    {
                      
                        if (HomeActivitiesAvailable != null)
                        {
                            HomeActivitiesAvailable();
                        }
                    }

                    else if (room != null && !available)
                    {
                        // While on the UCE network an unreachable box is taken as a passing
                        // failure, and the room is kept.
                        if (!FENTETRO.Services.Managers.NevoWiFiManager.IsInUCENetwork)
                        {
                            Debug.DebugWriteLine("######## UCE is not available!!!! Room will be removed! #########");
                            _config.RemoveUCEActivities();
                            NevoSmart.Instance.ActiveView.ResetRoomList();
                        }

                        // Resume restarts the countdown, so the next check comes CheckUCEInterval
                        // after this one rather than on the old schedule.
                        Resume();
                    }
                    else
                    {
                        //// we are still on the other network
                        Resume();
                    }
                }
               
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
             }
        }

        /// <summary>
        /// Fills in icons and display modes for the controls of an imported room.
        /// </summary>
        private void UpdatePages(Room room)
        {
            int funcId;
            BlasterVariant blaster = BlasterVariant.BlasterUCE;
            Device[] devices = room.Devices;
            foreach (Device device in devices)
            {
                var pages = device.Pages;
                foreach (Page page in pages)
                {
                    var controls = page.Controls;
                    foreach (Control control in controls)
                    {
                        // A control without an icon gets one from its current-state event, or from
                        // its first event when it has none. The event's Pick is mapped to a
                        // function id for the UCE blaster variant, and that id is mapped to an
                        // icon resource.
                        if (String.IsNullOrEmpty(control.Icon) && control.Events.Count>0)
                        {
                            //// if current state get the lastest one info
                            Event evt = control.Events.FirstOrDefault(v => v.Anchor == Anchor.CurrentState) ?? control.Events[0];
                            funcId = MasterControl.Instance.GetFuncIdByOutron(blaster, evt.Pick);

                            string uceIcon = FENTETRO.Services.Managers.KeyEditManager.Singleton.GetResourceUCEFunctionIcon(funcId);
                            if (!string.IsNullOrEmpty(uceIcon))
                            {
                                control.Icon = uceIcon;
								control.ShowMode = ShowMode.IconText;
                            }


                        }
                        // Any display mode still unknown is settled here: IconText when there is
                        // an icon, otherwise TextOnly.
                        if (control.ShowMode == ShowMode.Unknown)
                        {
                            if (!string.IsNullOrEmpty(control.Icon))
                            {
                                control.ShowMode = ShowMode.IconText;
                            }
                            else
                            {
                                control.ShowMode = ShowMode.TextOnly;
                            }
                        }
                    }
                }
            }
        }

        public bool HasUCEConfigurationChanged(string currentConfig, out bool available)
        {
            bool result = false;
            available = false;

            // The box answers with its configuration when it is reachable. Only the activities
            // are compared (from the first "<a "), so a changed mode alone is no change.
            string configuration = BlasterManager.Singleton.GetUCEConfiguration();
            if (!string.IsNullOrEmpty(configuration))
            {
                available = true;
                // Both sides are cut the same way. An empty stored configuration against a
                // non-empty reply always gives true.
                result = GetPartialConfiguration(configuration) != GetPartialConfiguration(currentConfig);
            }

            return result;
        }
         
        #endregion

        public void Pause()
        {
            if (_timerCheckUCE != null)
            {
                // Stops further ticks; the timer object is kept so that Resume can restart it.
                _timerCheckUCE.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Resume()
        {
            if (_timerCheckUCE != null)
            {
                _timerCheckUCE.Change(CheckUCEInterval, CheckUCEInterval);
            }

        }

        /// <summary>
        /// Runs on a worker thread: after delay ms the box's configuration is read and its
        /// activities replace the UCE room of config (none when the box lists no activities);
        /// the room list is rebuilt and the configuration saved. The checks resume afterwards.
        /// </summary>
        public void SearchAndImportUCEActivities(Configuration config, int delay)
        {
            // Paused first so that a timer check does not run against the room while it is being
            // replaced.
            Pause();
            new Thread(() =>
            {
                Thread.Sleep(delay);
                lock (_objLock)
                {
                    try
                    {
                        string configuration = BlasterManager.Singleton.GetUCEConfiguration();
                        if (config != null && !string.IsNullOrEmpty(configuration))
                        {
                            Debug.DebugWriteLine("######## Importing UCE activities #########");
                            // The old UCE room is removed before importing, so the imported room
                            // takes its place.
                            config.RemoveUCEActivities();
                            Room room = UCE.Import(new MemoryStream(Encoding.UTF8.GetBytes(configuration)), config);
                            if (room != null)
                            {
                                // The room's blaster is the box, reached where UCEBlaster reaches
                                // it: selecting the room finds the UCE blaster by this address.
                                if (room.Blaster != null)
                                    room.Blaster.Address = UCEBlaster.UCEAddress;
                                // The full reply is stored, and later ticks compare their reply's
                                // activities against it.
                                room.UCEConfiguration = configuration;
                                UpdatePages(room);
                            }
                            NevoSmart.Instance.ActiveView.ResetRoomList();
                            NevoSmart.Instance.SaveConfigurationInBackground();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                }
                // Outside the lock and after the catch, so checks resume even when the box gave
                // nothing or the import threw.
                Resume();
            }) { IsBackground = true, Name = "UCE import" }.Start();
        }

        /// <summary>
        /// Starts the checks for the UCE box: the first after InitCheckUCEInterval, then every
        /// CheckUCEInterval.
        /// </summary>
        public void Start()
        {
            if (_timerCheckUCE != null)
            {
                // The first check after 15 seconds, then every 300 seconds.
                _timerCheckUCE.Change(InitCheckUCEInterval, CheckUCEInterval);
            }
        }

        /// <summary>
        /// Disposes the timer and clears the reference. Afterwards Start, Pause, Resume and
        /// SyncUCEDevices do nothing, because each one checks for null and nothing here creates the
        /// timer again.
        /// </summary>
        public void Stop()
        {
            if (_timerCheckUCE != null)
            {
                _timerCheckUCE.Change(Timeout.Infinite, Timeout.Infinite);
                _timerCheckUCE.Dispose();
                _timerCheckUCE = null;
            }
        }

        /// <summary>
        /// Raised from TimerProc on the timer's thread whenever the box's activities differ from
        /// the stored ones; handlers run on that thread.
        /// </summary>
        public event EmptyDelegate HomeActivitiesAvailable;

        public delegate void HomeActivitiesImportFinished(Room room);


        /// <summary>
        /// Checks the UCE box now, on the timer's thread: a changed or new configuration is
        /// imported, an unreachable box off the UCE network removes the UCE room.
        /// </summary>
        public void SyncUCEDevices()
        {
            if (_timerCheckUCE != null)
            {
                // A due time of 0 runs a check at once, then every CheckUCEInterval.
                _timerCheckUCE.Change(0, CheckUCEInterval);
            }
        }
    }
}
