/*
 * Loads TV guide schedules for the selected service into a ChannelGuide and keeps it filled as the
 * user moves through time. SetServiceId starts a long-running task that sets up the channel
 * lineup, then calls ProgramManager.Init, whose InitEnd event runs InitSchedules; that step
 * rebuilds the guide from cached airings or fetches a first hour through _roviManager, then starts
 * the schedule thread. ThreadGetSchedules drains _queue, the block times posted by the guide's
 * BlockMovedTo event, or else fills preloading blocks from cache or network until none are empty.
 * A second thread takes queued ProgramInfo items and hands image URLs to textures. Both threads
 * are paced and stopped through a working flag and a pair of ManualResetEvents, and demo mode
 * replaces network calls with fixed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Services.Rovi;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Cache;
using FENTETRO.Nevo.Controls.EPG.TitleData;
using System.Threading;
using System.Threading.Tasks;
using FENTETRO.NevoCommon.Diagnostic;
using TimeZone = FENTETRO.Services.Rovi.TimeZoneInfo;

namespace FENTETRO.Nevo.EPG
{
    public class RoviDataManager : IDisposable
    {
        /// <summary>
        /// Fallback locale and service values; in demo mode SetCountryLocale forces
        /// DefaultCountryCode, and SetServiceId forces DefaultServiceCode, which is also the id of
        /// the single service GetDemoServices returns.
        /// </summary>
        public const string DefaultCountryCode = "US";
        public const string DefaultCountryName = "United States";
        public const string DefaultPostalCode = "90210";
        public const int DefaultServiceCode = 889053;
        /// <summary>
        /// Milliseconds. Both worker threads sleep this long between passes, and the stop methods
        /// wait this long for a thread to signal that it has closed before aborting it.
        /// </summary>
        public const int UpdateGuidesThreadInterval = 1000;
        /// <summary>
        /// Shared client for every network call in this class, whichever service is selected.
        /// </summary>
        private static RoviManagerBase _roviManager = RoviEpgRestManager.Instance;

        /// <summary>
        /// Start times of guide blocks the user scrolled to, written by EnqueueBlockToLoad and read
        /// one at a time by LoadEnqueuedSchedules; access to it locks on the queue object itself.
        /// </summary>
        private Queue<DateTime> _queue = new Queue<DateTime>();
        /// <summary>
        /// Pending image requests, guarded by _lockQueue; _evtProgramInfo is set while this queue
        /// has items and reset when NextProgramInfo empties it.
        /// </summary>
        private Queue<ProgramInfo> _queueProgramInfo = new Queue<ProgramInfo>();
        private object _lockQueue = new object();

        /// <summary>
        /// Replaced by CreateGuides and set to null by ReleaseSchedules; the worker paths that use
        /// it run only after a guide has been created.
        /// </summary>
        private ChannelGuide _channelGuide;

        /// <summary>
        /// Currently selected service. Every load compares the service id of the returned schedule
        /// against this field and stops when they differ, so data for a service the user already
        /// left is dropped.
        /// </summary>
        private int _serviceId;
        /// <summary>
        /// Time the user asked to view through PickTime, kept until its block is loaded and
        /// TimePicked has been raised for it.
        /// </summary>
        private DateTime? _startWindow;

        /// <summary>
        /// Chooses between the grid call and the linear call in GetLinearOrGridSchedule; it starts
        /// true and nothing in this class assigns it.
        /// </summary>
        private bool _loadingGridSchedules = true;

        private Thread _thread;
        private Thread _threadProgramImage;

        /// <summary>
        /// Loop conditions for the two worker threads; clearing one and then setting the matching
        /// gate event makes that thread leave its loop.
        /// </summary>
        private bool _threadWorking;
        private bool _threadProgramImageWorking;

        /// <summary>
        /// Gate and close-signal events for the two workers. The first of each pair stays set while
        /// its thread may run; Pause resets it so the thread blocks in WaitOne. The close event is
        /// set in the thread's finally block so the stop method knows the thread has ended.
        /// </summary>
        private ManualResetEvent _evtProgramInfo;
        private ManualResetEvent _evtProgramInfoThreadClose;
        private ManualResetEvent _evtSchedules;
        private ManualResetEvent _evtSchedulesThreadClose;

        /// <summary>
        /// One-shot flags so PreInitializeEnd and InitializeEnd fire at most once per
        /// initialization; OnInitializeStart clears both.
        /// </summary>
        private bool _initEndFired;
        private bool _preInitEndFired;


        public ChannelGuide ChannelGuide
        {
            get { return _channelGuide; }
        }

        /// <summary>
        /// Returns the single instance created by the nested holder class the first time it is
        /// accessed.
        /// </summary>
        public static RoviDataManager Instance
        {
            get { return RoviDataManagerInstance.Instance; }
        }

        public static Dictionary<string, string> RoviCountryCodes
        {
            get { return RoviManagerBase.RoviCountryCodes; }
        }

        public int ServiceId
        {
            get { return _serviceId; }
        }

        /// <summary>
        /// True only while LoadEnqueuedSchedules is reloading or fetching a requested block.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading 
        { 
            get { return _isLoading; } 
        }

        public event AiringEventHandler AiringAdded;
        public event LifecycleEventHandler InitializeStart;
        public event LifecycleEventHandler PreInitializeEnd;
        public event LifecycleEventHandler InitializeEnd;
        public event LifecycleTimeEventHandler TimePicked;
        public event LifecycleEventHandler UpdateEnd;
        public event LifecycleEventHandler UpdateStart;

        /// <summary>
        /// Starts the background schedule loader. It does nothing in demo mode, while a loader is
        /// still marked working, or before a guide exists; each new thread gets fresh events.
        /// </summary>
        private void StartScheduleLoadingThread()
        {
            if (AppSettings.Instance.DemoMode)
            {
                return;
            }
            Debug.DebugWriteLine(string.Format("*** Guide updater thread state: {0}, working: {1}",
                _thread == null ? "null" : "exists", _threadWorking));

            if (_thread != null && _threadWorking)
            {
                return;
            }

            // A thread that has cleared _threadWorking can still be running its finally block, so
            // it is joined before a replacement is created.
            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }

            if (_thread == null && _channelGuide != null)
            {
                _thread = new Thread(ThreadGetSchedules);
                _evtSchedules = new ManualResetEvent(false);
                _evtSchedulesThreadClose = new ManualResetEvent(false);
                _threadWorking = true;
                _thread.Priority = ThreadPriority.BelowNormal;
                _thread.IsBackground = true;
                _thread.Start();
                // Opens the gate right after start so the first CheckForThreadInterrupted in the
                // new thread does not block.
                _evtSchedules.Set();
                Debug.DebugWriteLine(string.Format("*** Guide updater thread: {0}, working: {1}, started", 
                    _thread, _threadWorking));
            }
        }

        /// <summary>
        /// Builds a new guide starting at initTime and subscribes to it; ReleaseSchedules removes
        /// exactly these two handlers, so the two methods must stay in step.
        /// </summary>
        private void CreateGuides(DateTime initTime, int channelCount)
        {
            _channelGuide = new ChannelGuide(initTime, channelCount);
            // Scrolling the guide raises BlockMovedTo, which feeds _queue through
            // EnqueueBlockToLoad.
            _channelGuide.BlockMovedTo += new Timeline.BlockMovedToHandler(EnqueueBlockToLoad);
            _channelGuide.AiringAdded += new ChannelGuide.AiringEventHandler(OnAiringAdded);
        }

        /// <summary>
        /// Handles a guide scroll. Pending requests are thrown away and replaced with the empty
        /// blocks GetEmptyBlocks reports for the new position with the argument 4, so only the
        /// latest scroll target is loaded; if the user scrolls twice quickly, blocks queued for the
        /// first position are discarded. Then the loader thread is started if it is idle.
        /// </summary>
        private void EnqueueBlockToLoad(DateTime block)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return;
            }

            int index = _channelGuide.GetRelativeIndex(block);
            Debug.DebugWriteLine(string.Format("*** Enqueue block {0} ({1}) started", index, block));

            Dictionary<int, DateTime> emptyBlocks = _channelGuide.GetEmptyBlocks(index, 4);

            int enqueued = 0;

            ProgramManager.Instance.ResetUncacheOrder();

            if (_queue.Count > 0)
            {
                lock (_queue)
                {
                    Debug.DebugWriteLine(string.Format("*** Removed previously queued blocks: {0}", _queue.Count));
                    _queue.Clear();
                }
            }

            foreach (KeyValuePair<int, DateTime> emptyBlock in emptyBlocks)
            {
                lock (_queue)
                {
                    // Keeps the same block time from being queued twice.
                    if (!_queue.Contains(emptyBlock.Value))
                    {
                        Debug.DebugWriteLine(string.Format("*** Enqueued block {0} at {1}", emptyBlock.Key,
                            emptyBlock.Value));
                        _queue.Enqueue(emptyBlock.Value);
                        enqueued ++;
                    }
                }
            }
            Debug.DebugWriteLine(string.Format("*** Enqueue block {0}: enqueued {1} block(s)", block,
                enqueued));

            StartScheduleLoadingThread();
        }

        /// <summary>
        /// Offline placeholder with empty text fields and a single empty image URL; only the id
        /// comes from the caller.
        /// </summary>
        private static CelebrityInfo GetDemoCelebrity(string celebrityId)
        {
            CelebrityInfo celebrityInfo = new CelebrityInfo(null);
            celebrityInfo.FirstName = "";
            celebrityInfo.BirthName = "";
            celebrityInfo.BirthPlace = "";
            celebrityInfo.College = "";
            celebrityInfo.CreditName = "";
            celebrityInfo.DateOfBirth = "";
            celebrityInfo.DateOfDeath = "";
            celebrityInfo.Description = "";
            celebrityInfo.Gender = "";
            celebrityInfo.HighSchool = "";
            celebrityInfo.Id = celebrityId;
            celebrityInfo.ImageUrls = new [] { "" };
            celebrityInfo.IsCelebrity = true;
            celebrityInfo.LastName = "";
            celebrityInfo.Profession = "";
            celebrityInfo.Zodiac = "";
            return celebrityInfo;
        }

        /// <summary>
        /// Offline details with fixed episode fields. When ProgramManager already holds the
        /// program, its category, subcategory, caption flag and image are copied; an empty image
        /// URL becomes an empty array rather than an array holding an empty string.
        /// </summary>
        private static TvProgramDetails GetDemoProgramDetails(string programId, DateTime startDate)
        {
            //Demo TV Program Details
            TvProgramDetails demoProgramDetails = new TvProgramDetails();
            demoProgramDetails.Id = programId;
            demoProgramDetails.ProviderId = 2;
            demoProgramDetails.EpisodeNumber = "1";
            demoProgramDetails.EpisodeTitle = "Sample Episode Title";
            if (ProgramManager.Instance.Contains(programId))
            {
                TvProgram prog = ProgramManager.Instance[programId];
                demoProgramDetails.Category = prog.Category;
                demoProgramDetails.Subcategory = prog.Subcategory;
                demoProgramDetails.Cc = prog.CC;
                demoProgramDetails.ImageUrls = String.IsNullOrEmpty(prog.ImageURL)? new string[] {} : new[] { prog.ImageURL };
            }

            return demoProgramDetails;
        }

        /// <summary>
        /// Offline service list with one entry under the key "Satellite", whose id equals
        /// DefaultServiceCode, the id SetServiceId forces in demo mode.
        /// </summary>
        private static IDictionary<string, List<Service>> GetDemoServices()
        {
            Dictionary<string, List<Service>> listSatellite = new Dictionary<string, List<Service>>();
            listSatellite["Satellite"] = new List<Service>();

            //HardCoded LA Area Value
            Service directTv = new Service();
            directTv.ServiceClass = "DBS";
            directTv.ServiceId = DefaultServiceCode;
            directTv.Name = "DirecTV with Los Angeles Area Channels (Pacific)";
            directTv.City = "Los Angeles";
            directTv.Type = "Satellite";
            directTv.MSO = "DirecTV, Inc.";
            directTv.MSOID = "300728";
            directTv.SystemName = "DirecTV";
            directTv.TimeZones = new TimeZone[] { };
            listSatellite["Satellite"].Add(directTv);
            return listSatellite;
        }

        /// <summary>
        /// Tries up to three times and stops at the first non-null schedule; returns null when all
        /// three attempts return null. Exceptions from _roviManager are not caught here. duration
        /// is in minutes, with 30 minutes per guide block as the log line shows: 60 is two blocks,
        /// 150 is five. ToUniversalTime leaves a value whose Kind is already Utc unchanged, so
        /// callers that convert first are not shifted twice.
        /// </summary>
        private TvSchedule GetLinearOrGridSchedule(DateTime startTime, int duration, int[] sourceIds, int[] skipIds)
        {
            TvSchedule schedule = null;

            for (int i = 0; i < 3; i++)
            {
                DateTime ts = DateTime.Now;
                Debug.DebugWriteLine(string.Format("*** GetLinearOrGridSchedule started, duration: {0}, (attempt # {1})", duration, i + 1));
                schedule = _loadingGridSchedules
                    ? _roviManager.GetGridSchedule(_serviceId, startTime.ToUniversalTime(), duration, sourceIds, skipIds)
                    : _roviManager.GetLinearSchedule(_serviceId, startTime.ToUniversalTime(), duration, true, sourceIds, skipIds);
                if (schedule != null)
                {
                    Debug.DebugWriteLine(string.Format("*** GetLinearOrGridSchedule finished, blocks: {0}: seconds: {1}  - COUNT = {2}", 
                        duration / 30, TimeUtils.Elapsed(ts), schedule.Airings.Length));
                    break;
                }
            }

            return schedule;
        }

        /// <summary>
        /// Runs on the image thread. The URL comes from the cached program for the airing; a
        /// program that is not cached or has no URL is skipped, and a texture error is only logged
        /// so the thread keeps going.
        /// </summary>
        private void GetProgramImage(ProgramInfo program)
        {
            string url = string.Empty;

            if (ProgramManager.Instance.Contains(program.Airing.ProgramId))
            {
                url = ProgramManager.Instance[program.Airing.ProgramId].ImageURL;
            }

            if (!string.IsNullOrEmpty(url))
            {
                Debug.DebugWriteLine("Loading image: " + url);
                try
                {
                    program.Texture.SetResourceUrl(url);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(this, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Network path: fetches the channel list for the service, then prepares guide resources
        /// and the lineup. SetChannelsLineup ends by starting ProgramManager.Init, which leads on
        /// to InitSchedules.
        /// </summary>
        private void InitChannelInformation(int serviceId)
        {
            Debug.DebugWriteLine(string.Format("*** Retrieving channels for service {0}", serviceId));

            List<TvChannel> channels = _roviManager.GetServiceDetails(serviceId, true);

            SetGuideResources();

            SetChannelsLineup(channels);

            Debug.DebugWriteLine(string.Format("*** End retrieving channels for service {0}", serviceId));
        }

        /// <summary>
        /// Same as the other overload, but uses channels the caller already has instead of asking
        /// _roviManager.
        /// </summary>
        private void InitChannelInformation(int serviceId, List<TvChannel> channels)
        {
            Debug.DebugWriteLine(string.Format("*** Setting channels for service {0}", serviceId));

            SetGuideResources();

            SetChannelsLineup(channels);

            Debug.DebugWriteLine(string.Format("*** End setting channels for service {0}", serviceId));
        }

        /// <summary>
        /// This ensures that we're exchanging data with the service that matches the passed-in
        /// service id. The basic idea here is that initialization of the data manager is a 
        /// multistep process that can take some time, and during that entire time, the user 
        /// can potentially switch their service back and forth. We never want to be loading up
        /// data for a previously-chosen service after just finishing up with a newly-selected
        /// data source. This method makes that a little easier for us.
        /// </summary>
        /// <param name="initTime"></param>
        /// <param name="channelCount"></param>
        private void InitGuides(DateTime initTime, int channelCount)
        {
            Debug.DebugWriteLine("@@@@@@@@@ Starting InitGuides @@@@@@@@@@");
            DateTime timestamp = DateTime.Now;
            
            //NOTE: Retrieving grid channel images has some weird behavior to it. As of January
            //9, 2014 it has been observed the entire list of 32 channel logos is blank (will
            //result in a check mark in the guide) if only one record is requested. The backend
            //inappropriately fails to complain diue to the malformed request. We have been 
            //asked to initialize the guide in a way that should never happen except due to an 
            //error on Rovi's end, so let's choose a number we're guaranteed to get results for.
            //Obviously, not ideal.
            int eventLoadingBlocks = 2;
            // Minutes per request; 60 covers the two 30-minute blocks marked loaded at the end of
            // this method.
            int gridDuration = 60;
            int firstRequestedService = 0;

            // The first 20 channels by source id are fetched alone so the top rows appear quickly;
            // the second request passes the same ids as skipIds to get everything else.
            var ids = ChannelManager.Instance.Channels.Select(t => t.SourceId).ToArray().Take(20).ToArray();
            TvSchedule schedule = GetLinearOrGridSchedule(initTime.RoundDownTo(60).ToUniversalTime(),
                gridDuration, ids, null);
            // Without a first schedule no guide is built; InitSchedules still goes on to raise
            // InitializeEnd and start the loader thread, which does nothing while no guide exists.
            if (schedule == null || schedule.Airings == null)
            {
                Debug.WriteLine(string.Format("*** InitGuides could not get linear or grid shedule for service id {0}", 
                    _serviceId));
                return;
            }

            firstRequestedService = schedule.ServiceId;

            // The user may have switched service while the request was in flight; the result is
            // dropped instead of replacing the guide.
            if (_serviceId != firstRequestedService)
            {
                Debug.WriteLine(string.Format("*** InitGuides stopped for service id {0}",
                    firstRequestedService));
                return;
            }

            // The old guide is released before the new one is created so its handlers no longer
            // feed this manager.
            ReleaseSchedules();
            CreateGuides(initTime, channelCount);

            Debug.DebugWriteLine("*** InitGuides: created guides");

            LoadSchedule(schedule);

            // Raised once the first rows are in, before the slower request for the remaining
            // channels.
            OnPreInitializeEnd();

            Debug.DebugWriteLine(string.Format("@@@@@@@@@ End PreInitGuides : {0}", TimeUtils.Elapsed(timestamp)));

            TvSchedule schedule2 = GetLinearOrGridSchedule(initTime.RoundDownTo(60).ToUniversalTime(),
                gridDuration, null, ids);
            if (schedule2 != null)
            {
                LoadSchedule(schedule2);
            }

            // Blocks 0 and 1 are marked loaded even when the second request returned nothing.
            _channelGuide.SetIsLoaded(0, (short)eventLoadingBlocks, true);

            // A time picked before the guide existed is applied now and reported once through
            // TimePicked.
            if (_startWindow.HasValue)
            {
                _channelGuide.SlideToWindow(_startWindow.Value);
                OnTimePicked(_startWindow.Value);
                _startWindow = null;
            }

            Debug.DebugWriteLine(string.Format("@@@@@@@@@ End InitGuides : {0}", TimeUtils.Elapsed(timestamp)));
        }

        /// <summary>
        /// Adds every airing to the guide, registering its program in ProgramManager the first time
        /// the program id is seen. Stops at the first airing after the service has changed; an
        /// error on one airing is logged and the rest still load.
        /// </summary>
        private void LoadSchedule(TvSchedule schedule)
        {
            int airings = schedule.Airings == null ? 0 : schedule.Airings.Length;
            Debug.DebugWriteLine(string.Format("*** LoadSchedule: have {0} airings", airings));

            DateTime timestamp = DateTime.Now;
            double in2, in3;
            in2 = 0;
            in3 = 0;
            DateTime ts2 = DateTime.Now;
            if (schedule.Airings != null)
            {
                foreach (TvAiringEx airing in schedule.Airings)
                {
                    if (_serviceId != schedule.ServiceId)
                    {
                        Debug.DebugWriteLine(string.Format("*** LoadSchedule stopped for service id {0}",
                            schedule.ServiceId));
                        return;
                    }

                    try
                    {
                        if (!ProgramManager.Instance.Contains(airing.ProgramId))
                        {
                            ProgramManager.Instance[airing.ProgramId] = airing.Program;
                        }
                        ts2 = DateTime.Now;
                        _channelGuide.Add(airing);
                        in3 += TimeUtils.Elapsed(ts2);
                    }
                    catch (Exception)
                    {
                        Debug.WriteLine(string.Format("*** InitGuides: error loading airings: {0} : {1}",
                            schedule.ServiceId, airing.ChannelKey));
                    }
                }
            }
            Debug.DebugWriteLine(string.Format("*** LoadSchedule: added {0} airings, seconds: {1}, ChannelGuide avg: {2}, ProgramGuide avg: {3}", airings, TimeUtils.Elapsed(timestamp), in3 / airings, in2 / airings));
        }

        /// <summary>
        /// Handler for ProgramManager.InitEnd, subscribed just before ProgramManager.Init is
        /// called. The work runs on a long-running task; the handler unsubscribes itself at once so
        /// each subscription runs it only once.
        /// </summary>
        private void InitSchedules(DateTime initTime, int channelCount)
        {
            Task.Factory.StartNew(() =>
            {
                Debug.DebugWriteLine("------- Start RoviDataManager.InitSchedules -------------");
                try
                {
                    // Stops any loader still working for the previous service before the guide is
                    // rebuilt.
                    StopScheduleLoadingThread();

                    OnInitializeStart();

                    // Cached airings for this service allow a rebuild without the first network
                    // round trip; otherwise InitGuides fetches the opening hour.
                    if (ProgramManager.Instance.ContainsAirings(_serviceId))
                    {
                        ReloadGuides(initTime, channelCount);
                    }
                    else
                    {
                        InitGuides(initTime, channelCount);
                    }

                    // If anything above throws, the catch below only logs, so InitializeEnd is not
                    // raised and the loader thread is not started.
                    OnInitializeEnd();
                    
                    if (!AppSettings.Instance.DemoMode)
                    {
                        StartScheduleLoadingThread();
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("RoviDataManager InitSchedules: " + ex.ToString());
                }
                Debug.DebugWriteLine("------- End RoviDataManager.InitSchedules -------------");
            }, TaskCreationOptions.LongRunning);
                        
            ProgramManager.Instance.InitEnd -= InitSchedules;
            
        }

        /// <summary>
        /// Handles one queued block per call from the loader thread. An already loaded block only
        /// gets a TimePicked check; a block with cached airings is reloaded from cache with
        /// UpdateStart and UpdateEnd around it; otherwise one hour is fetched and two blocks are
        /// marked loaded starting at the block's index.
        /// </summary>
        private void LoadEnqueuedSchedules()
        {
            DateTime timestamp = DateTime.Now;

            Debug.DebugWriteLine("*** Load enqueued schedules started");

            if (_queue.Count > 0)
            {
                DateTime block;
                int index;
                lock (_queue)
                {
                    block = _queue.Dequeue();
                    index = _channelGuide.GetRelativeIndex(block);
                    Debug.DebugWriteLine(string.Format("*** LoadEnqueuedSchedules block index {0} ({1}) ", index, block));
                }

                // Blocks while paused, and returns once Stop has cleared the working flag so no
                // work is done for a stopped loader.
                if (CheckForThreadInterrupted())
                {
                    return;
                }

                // A block can be filled between being queued and being handled, for example from
                // cache by LoadInitialSchedules.
                if (_channelGuide.IsLoaded(index))
                {
                    Debug.DebugWriteLine(string.Format("*** Enqueued block {0} ({1}) already loaded, exiting", index, block));
                    // We should always raise this event. If we get past this point (we 
                    // already had this block loaded when we tried to load it) and we had
                    // 0 empty blocks in our view, then by the time we get here, the user
                    // might have been waiting on something to render when that consequence
                    // above kicked in and honored their request to get that block back. In
                    // any event, this is the right thing to do.
                    RaiseTimePicked();
                    return;
                }

                if (CheckForThreadInterrupted())
                {
                    return;
                }

                _isLoading = true;

                // When this returns true the block's airings are read from ProgramManager's cache
                // rather than fetched.
                if (ProgramManager.Instance.AssertUncached(block, true))
                {
                    OnUpdateStart();
                    ReloadAiringsFromCache(index, block);
                    RaiseTimePicked();
                    OnUpdateEnd();
                }
                else
                {
                    Debug.DebugWriteLine(string.Format("*** Enqueued block {0} ({1}) has no airings, updating", index, block));
                    // One hour from RoundDownTo(60) of the block time; UpdateGuides then marks 2
                    // blocks from index as loaded.
                    TvSchedule schedule =
                        GetLinearOrGridSchedule(block.RoundDownTo(60).ToUniversalTime(),
                                                60, null, null);
                    if (schedule != null)
                    {
                        UpdateGuides(index, 2, schedule, true, true);
                    }
                }  
                              
                _isLoading = false;
            }

            Debug.DebugWriteLine(string.Format("*** Load enqueued schedules ended, seconds: {0}", TimeUtils.Elapsed(timestamp)));
        }

        /// <summary>
        /// If someone's waiting for a given point in time to render so they can move on,
        /// this method ensures that they are notified when that block becomes available.
        /// Params be damned, some things just have to be up right away for the application
        /// to continue movine forward.
        /// </summary>
        private void RaiseTimePicked()
        {
            if (_startWindow != null)
            {
                int index = _channelGuide.GetRelativeIndex(_startWindow.Value);
                if (_channelGuide.IsLoaded(index))
                {
                    OnTimePicked(_startWindow.Value);
                    _startWindow = null;
                }
            }
        }

        /// <summary>
        /// Shared pause-and-stop check for the loader thread. It waits on the gate, which Pause
        /// closes, and then reports whether the loader has been told to stop. Stop clears the flag
        /// before opening the gate, so a paused thread wakes up and sees true.
        /// </summary>
        private bool CheckForThreadInterrupted()
        {
            if (_evtSchedules != null)
            {
                _evtSchedules.WaitOne();
            }

            if (!_threadWorking)
            {
                Debug.DebugWriteLine("*** Guide updater thread: thread stopped, returning");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Background prefill used when no block is queued. Empty blocks before the guide's max
        /// cache time are filled from cache where possible, and the rest are fetched in one
        /// request. Returns true only on a pass that found no empty blocks, which lets the loader
        /// thread end itself.
        /// </summary>
        private bool LoadInitialSchedules()
        {
            DateTime timestamp = DateTime.Now;

            DateTime maxCacheTime = _channelGuide.GetMaxCacheTime();

            Dictionary<int, DateTime> emptyBlocks = _channelGuide.GetEmptyBlocks(ChannelGuide.PreLoadingBlocks, maxCacheTime);
                                                
            List<KeyValuePair<int, DateTime>> uncachedBlocks = new List<KeyValuePair<int, DateTime>>();

            int totalEmptyBlocks = 0;

            if (CheckForThreadInterrupted())
            {
                return false;
            }

            foreach (KeyValuePair<int, DateTime> emptyBlock in emptyBlocks)
            {
                // Blocks at or past the max cache time are left for later; the loop stops at the
                // first one.
                if (_channelGuide[emptyBlock.Key] >= maxCacheTime)
                {
                    break;
                }

                if (CheckForThreadInterrupted())
                {
                    return false;
                }

                // Cached blocks are loaded at once and not counted as uncached; they still count
                // in totalEmptyBlocks.
                if (ProgramManager.Instance.AssertUncached(_channelGuide[emptyBlock.Key], false))
                {
                    ReloadAiringsFromCache(emptyBlock.Key, emptyBlock.Value);
                }
                else
                {
                    uncachedBlocks.Add(emptyBlock);
                }

                totalEmptyBlocks ++;
            }

            // If we found anything that needs to be updated from the network, we want to bail out
            // immediately. The network events live longer than these initial visible events and
            // will attach all the things we need, if needed. This way, when we need stuff fast,
            // the user won't be waiting on a bunch of records they don't want right now.
            if (_queue.Count > 0)
            {
                Debug.DebugWriteLine(string.Format("*** Guide updater thread: have {0} enqueued blocks, returning",
                                                   _queue.Count));
                return false;
            }
           
            if (uncachedBlocks.Count > 0)
            {
                // One request spans from the first to the last uncached index, at least
                // PreLoadingBlocks long; uncached keys 3, 4 and 7 give 7 - 3 + 1 = 5 blocks, 150
                // minutes, and UpdateGuides marks blocks 3 through 7 loaded.
                int nBlock = uncachedBlocks[uncachedBlocks.Count - 1].Key - uncachedBlocks[0].Key + 1;
                if (nBlock < ChannelGuide.PreLoadingBlocks)
                    nBlock = ChannelGuide.PreLoadingBlocks;

                DateTime block = uncachedBlocks[0].Value.RoundDownTo(
                        60).ToUniversalTime();

                TvSchedule schedule =
                       GetLinearOrGridSchedule(block,
                                               nBlock * 30, null, null);
                if (CheckForThreadInterrupted())
                {
                    return false;
                }
				if (schedule != null)
				{
					UpdateGuides(uncachedBlocks[0].Key, (short) nBlock, schedule, true, true);	                   
				}             
            }                          
           
            if (totalEmptyBlocks == 0)
            {
                //PERF: This marks the end of initializing airings and retrieving them the first time around. 
                //It is important to understand that what you're looking at right now is the first time you've 
                //run this application against a particular data set (in this case a service id). If we already 
                //have all the airings for this service id in the cache, this condition will be TRUE 
                //immediately, basically because this method won't need to call for any data over the network. 
                //See ProgramManager.Reset() to understand cache invalidation for switching around between 
                //service ids. It is a combination of custom code at the application level (in this case 
                //AppCacheEntries), lazy code at the service id level (not doing anything about that now) and
                //the CurrentRoom referncing AppCacheEntries{CurrentRoomId}
                Debug.DebugWriteLine(string.Format("Total time taken for all schedules: {0} (max cache time: {1})",
                                                   TimeUtils.Elapsed(timestamp), maxCacheTime));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the next image request or returns null when none is left, as after Clear.
        /// Resetting the event when the queue empties makes the image thread block on its next
        /// WaitOne instead of looping.
        /// </summary>
        private ProgramInfo NextProgramInfo()
        {
            ProgramInfo program = null;

            lock (_lockQueue)
            {
                if (_queueProgramInfo.Count > 0)
                    program = _queueProgramInfo.Dequeue();

                if (_queueProgramInfo.Count == 0)
                    _evtProgramInfo.Reset();
            }

            return program;
        }

        /// <summary>
        /// Forwards each airing the guide adds to this manager's own subscribers.
        /// </summary>
        private void OnAiringAdded(int index, TvAiring airing)
        {
            if (AiringAdded != null)
            {
                AiringAdded(index, airing);
            }
        }

        private void OnPreInitializeEnd()
        {
            Debug.DebugWriteLine("*** OnPreInitializeEnd");
            if (!_preInitEndFired)
            {
                if (PreInitializeEnd != null)
                {
                    Debug.DebugWriteLine("*** RoviDatamanager firing event: PreInitializeEnd");
                    PreInitializeEnd();
                }
                // Set even without subscribers, so a handler attached later in the same cycle is
                // not called.
                _preInitEndFired = true;
            }
        }

        private void OnInitializeEnd()
        {
            Debug.DebugWriteLine("*** OnInitializeEnd");
            if (!_initEndFired)
            {
                if (InitializeEnd != null)
                {
                    Debug.DebugWriteLine("*** RoviDatamanager firing event: InitializeEnd");
                    InitializeEnd();
                }
                _initEndFired = true;
            }
        }

        /// <summary>
        /// Clears the one-shot flags first so this cycle's PreInitializeEnd and InitializeEnd fire
        /// again.
        /// </summary>
        private void OnInitializeStart()
        {
            _initEndFired = false;
            _preInitEndFired = false;
            Debug.DebugWriteLine("*** OnInitializeStart");
            if (InitializeStart != null)
            {
                InitializeStart();
            }
        }

        private void OnTimePicked(DateTime block)
        {
            if (TimePicked != null)
            {
                TimePicked(block);
            }
        }

        private void OnUpdateEnd()
        {
            if (UpdateEnd != null)
            {
                UpdateEnd();
            }
        }

        private void OnUpdateStart()
        {
            if (UpdateStart != null)
            {
                UpdateStart();
            }
        }

        /// <summary>
        /// Handlers are removed before Dispose so the old guide can no longer call
        /// EnqueueBlockToLoad or OnAiringAdded.
        /// </summary>
        private void ReleaseSchedules()
        {
            Debug.DebugWriteLine("*** ReleaseSchedules");
            if (_channelGuide != null)
            {
                _channelGuide.BlockMovedTo -= EnqueueBlockToLoad;
                _channelGuide.AiringAdded -= OnAiringAdded;
                _channelGuide.Dispose();

                _channelGuide = null;
            }
        }

        /// <summary>
        /// Copies every cached airing at blockTime into the guide, holding the lock of that cached
        /// list while it iterates, then marks exactly one block loaded. Callers reach this only
        /// after AssertUncached returned true for the same time.
        /// </summary>
        private void ReloadAiringsFromCache(int blockIndex, DateTime blockTime)
        {
            Debug.DebugWriteLine(String.Format("*** Block {0} has airings, reloading", blockIndex));
            lock (ProgramManager.Instance.AiringsByTime[blockTime.Ticks])
            {
                DateTime timestamp = DateTime.Now;
                foreach (TvAiring airing in ProgramManager.Instance.AiringsByTime[blockTime.Ticks])
                {
                    _channelGuide.Add(airing);
                }
                Debug.WriteLine(string.Format("*** ChannelGuide: added {0} airings for block {1}, seconds: {2}", ProgramManager.Instance.AiringsByTime[blockTime.Ticks].Count, blockIndex, TimeUtils.Elapsed(timestamp)));
            }

            _channelGuide.SetIsLoaded(blockIndex, 1, true);
        }

        /// <summary>
        /// Used when ChannelManager already knows the service: channels come from its cache instead
        /// of the network.
        /// </summary>
        private void ReloadChannelInformation(int serviceId)
        {
            Debug.DebugWriteLine(string.Format("*** Reloading channels for service {0}", serviceId));

            ChannelManager.Instance.Init(_serviceId);
            // Subscribing before ProgramManager.Init ensures InitEnd cannot be raised before
            // InitSchedules is attached.
            ProgramManager.Instance.InitEnd += InitSchedules;

            //Queue async tasks and produce results
            ProgramManager.Instance.Init(_serviceId, CalculateGuideInitTime(), ChannelManager.Instance.Count);

            Debug.DebugWriteLine(string.Format("*** End reloading channels for service {0}", serviceId));
        }

        /// <summary>
        /// Builds a new guide and fills the first PreLoadingBlocks blocks, from cache where
        /// possible and with one network request covering the rest. An error on one block is logged
        /// and the other blocks still load. A pending picked time is applied at the end, even if
        /// loading failed.
        /// </summary>
        private void ReloadGuides(DateTime initTime, int channelCount)
        {
            Debug.DebugWriteLine(string.Format("*** Reloading guides for service {0}", _serviceId));
            
            ReleaseSchedules();
            CreateGuides(initTime, channelCount);

            DateTime timestamp = DateTime.Now;

            Dictionary<int, DateTime> emptyBlocks = _channelGuide.GetEmptyBlocks(0, ChannelGuide.PreLoadingBlocks);
            List<KeyValuePair<int, DateTime>> uncachedBlocks = new List<KeyValuePair<int, DateTime>>();

            try
            {
                foreach (KeyValuePair<int, DateTime> emptyBlock in emptyBlocks)
                {
                    try
                    {
                        if (ProgramManager.Instance.AssertUncached(emptyBlock.Value, false))
                        {
                            ReloadAiringsFromCache(emptyBlock.Key, emptyBlock.Value);
                        }
                        else
                        {
                            uncachedBlocks.Add(emptyBlock);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(string.Format("*** Error reloading guides for block {0}", emptyBlock.Key));
                        Debug.WriteLine(ex.ToString());
                    }
                }

                if (uncachedBlocks.Count > 0)
                {
                    // Because we can't guarantee the end result will be continuous due to 
                    // whacky, non-uniform Rovi data, we need to try relaod in event(1/2 hour), 
                    // not optimize for batch(2 hour). For first load, provide at least 
                    // 1 event as we would not minutes if we empty the event slots just for optimization.
                    int nBlock = uncachedBlocks[uncachedBlocks.Count - 1].Key - uncachedBlocks[0].Key + 1;
                    if (nBlock < ChannelGuide.PreLoadingBlocks)
                        nBlock = ChannelGuide.PreLoadingBlocks;

                    DateTime block = uncachedBlocks[0].Value.RoundDownTo(
                        60).ToUniversalTime();

                    TvSchedule schedule =
                      GetLinearOrGridSchedule(block,
                                              nBlock * 30, null, null);
                    if (schedule != null)
                    {
                        UpdateGuides(uncachedBlocks[0].Key, (short)nBlock, schedule, true, true);
                    }
                }
                                
                Debug.DebugWriteLine(string.Format("*** Reloaded guides for service {0}, seconds: {1}", _serviceId,
                                                   TimeUtils.Elapsed(timestamp)));
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("*** Error reloading guides for service {0}", _serviceId));
                Debug.WriteLine(ex.ToString());
            }

            if (_startWindow.HasValue)
            {
                _channelGuide.SlideToWindow(_startWindow.Value);
                OnTimePicked(_startWindow.Value);
                _startWindow = null;
            }

            Debug.DebugWriteLine(string.Format("*** Reloaded guides for service {0}", _serviceId));
        }

        /// <summary>
        /// Stores the channels in ChannelManager, applies the room's custom channel numbers and
        /// starts ProgramManager.Init for the service. A null list does nothing, so InitSchedules
        /// is not triggered.
        /// </summary>
        private void SetChannelsLineup(List<TvChannel> channels)
        {
            if (channels != null)
            {
                ChannelManager.Instance.Init(_serviceId, channels.Count);

                Dictionary<string, string> channelToNumbers = new Dictionary<string, string>();
                FENTETRO.Nevo.Config.Room currentRoom = NevoSmart.Instance.CurrentRoom;
                // Custom numbers are matched by position, so they are used only when both room
                // lists have the same length; IncludedChannels ["A","B"] and ChannelNumbers
                // ["5","7"] map A to 5 and B to 7.
                if (currentRoom != null &&
                    currentRoom.ChannelGuideSettings != null &&
                    currentRoom.ChannelGuideSettings.ChannelNumbers != null &&
                    currentRoom.ChannelGuideSettings.IncludedChannels != null &&
                    currentRoom.ChannelGuideSettings.ChannelNumbers.Count == currentRoom.ChannelGuideSettings.IncludedChannels.Count)
                {
                    //populate the channelToNumbers dictionary

                    for (int i = 0; i < currentRoom.ChannelGuideSettings.IncludedChannels.Count; i++)
                    {
                        try
                        {
                            // Indexer assignment, so a channel name listed twice keeps the later
                            // number.
                            channelToNumbers[currentRoom.ChannelGuideSettings.IncludedChannels[i]] =                                
                                currentRoom.ChannelGuideSettings.ChannelNumbers[i];
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                    }
                }


                // ChannelManager was just sized to channels.Count, so both lists are walked in
                // step.
                for (int i = 0; i < ChannelManager.Instance.Count; i++)
                {
                    ChannelManager.Instance[i] = channels[i];

                    if (channelToNumbers.ContainsKey(channels[i].ChannelFavoriteName))
                    {
                        // Only channels whose favorite name matches a room entry get a new display
                        // number; the rest keep theirs.
                        channels[i].DisplayChannel = channelToNumbers[channels[i].ChannelFavoriteName];
                        
                    }
                }

                // Subscribed before Init so the InitEnd event reaches InitSchedules.
                ProgramManager.Instance.InitEnd += InitSchedules;

                //Queue async tasks and produce results
                ProgramManager.Instance.Init(_serviceId, CalculateGuideInitTime(), channels.Count);
            }
        }

        /// <summary>
        /// NOTE: By the time this method is called, it is assumed the guide resources 
        /// are associated with the service id. That means that by the time the bootstrap method 
        /// calls us here, the guide resources must initialized for this service id so the initialize 
        /// process knows which set of artwork to check for.
        /// </summary>
        private void SetGuideResources()
        {
            GuideResources guideResources = GuideResourceManager.Instance.GetGuideResources(_serviceId);
            if (!guideResources.ChanLogosLoaded)
            {
                guideResources.SetGuideInfo(_serviceId, ChannelManager.Instance.Channels);
            }
        }

        /// <summary>
        /// Stops the loader with a handshake: close the gate, clear the close signal, clear the
        /// working flag, then open the gate so a paused or waiting thread wakes and leaves. If the
        /// thread has not signaled within UpdateGuidesThreadInterval it is aborted. The events are
        /// then closed and set to null.
        /// </summary>
        private void StopScheduleLoadingThread()
        {
            if (_thread != null)
            {
                _evtSchedules.Reset();
                _evtSchedulesThreadClose.Reset();
                _threadWorking = false;
                _evtSchedules.Set();

                if (!_evtSchedulesThreadClose.WaitOne(UpdateGuidesThreadInterval, false))
                {
                    _thread.Abort();
                }

                _thread = null;

                _evtSchedules.Close();
                _evtSchedules = null;
                _evtSchedulesThreadClose.Close();
                _evtSchedulesThreadClose = null;
            }
        }

        /// <summary>
        /// Image worker loop. It waits for queued requests and handles one per wake-up; the sleep
        /// after each image allows at most about one image per UpdateGuidesThreadInterval.
        /// </summary>
        private void ThreadGetProgramImage()
        {
            try
            {
                while (_threadProgramImageWorking)
                {
                    _evtProgramInfo.WaitOne();

                    // Stop sets the event to wake this thread, so the flag is checked again before
                    // a request is taken.
                    if (!_threadProgramImageWorking)
                        break;

                    ProgramInfo program = NextProgramInfo();
                    if (program != null)
                    {
                        GetProgramImage(program);

                        Thread.Sleep(UpdateGuidesThreadInterval);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // Clears the field only if it still refers to this thread, so a replacement thread
                // started meanwhile is kept.
                Interlocked.CompareExchange(ref _threadProgramImage, null, Thread.CurrentThread);
                if (_evtProgramInfoThreadClose != null)
                    _evtProgramInfoThreadClose.Set();
            }
        }

        /// <summary>
        /// Loader thread loop. Each pass handles one queued block if there is one, otherwise runs
        /// the prefill; afterwards it checks the pending picked time, caches channels and airings,
        /// and sleeps for UpdateGuidesThreadInterval. It ends itself when the prefill reports
        /// nothing left and no block is queued.
        /// </summary>
        private void ThreadGetSchedules()
        {
            try
            {
                while (_threadWorking)
                {
                    if (CheckForThreadInterrupted())
                    {
                        break;
                    }

                    DateTime timestamp = DateTime.Now;
                    Debug.DebugWriteLine(string.Format("*** Guide updater thread: started, requested blocks: {0}", _queue.Count));
                    try
                    {
                        if (_queue.Count > 0)
                        {
                            LoadEnqueuedSchedules();
                        }
                        else
                        {
                            if (LoadInitialSchedules())
                            {
                                // A scroll during the prefill may have queued blocks; the thread
                                // then keeps working so the next pass handles them.
                                if (_queue.Count == 0)
                                {
                                    _threadWorking = false;
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        Debug.WriteLine("*** Guide updater thread: inner loop: aborted");
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("*** Guide updater thread: inner loop: exception");
                        Debug.WriteLine(ex.ToString());
                    }

                    if (CheckForThreadInterrupted())
                    {
                        break;
                    }

                    RaiseTimePicked();

                    Debug.DebugWriteLine(string.Format("*** Guide updater thread: done, seconds: {0}", TimeUtils.Elapsed(timestamp)));

                    ChannelManager.Instance.CacheServiceChannels();
                    ProgramManager.Instance.CacheServiceAirings();

                    Thread.Sleep(UpdateGuidesThreadInterval);
                }
            }
            catch (ThreadAbortException)
            {
                Debug.WriteLine("*** Guide updater thread: outer loop: aborted");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("*** Guide updater thread: outer loop: exception");
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // A thread that exits can still complete a pending pick whose block is now loaded.
                RaiseTimePicked();
                Debug.WriteLine("*** Guide updater thread: thread done, exiting");
                // Clears _thread only when it still refers to this thread, so a newer loader is
                // not lost.
                Interlocked.CompareExchange(ref _thread, null, Thread.CurrentThread);
                if (_evtSchedulesThreadClose != null)
                    _evtSchedulesThreadClose.Set();
            }
        }

        /// <summary>
        /// Adds a fetched schedule to the guide. isStart and isEnd control whether UpdateStart is
        /// raised before and whether blocks are marked and UpdateEnd raised after; callers here
        /// pass true for both. If the service changes partway through, it returns before marking,
        /// so those blocks still count as empty later.
        /// </summary>
        private void UpdateGuides(int startBlock, short numOfBlocks, TvSchedule schedule, bool isStart, bool isEnd)
        {
            if (schedule == null || schedule.Airings == null)
            {
                Debug.WriteLine(string.Format("*** UpdateGuides could not get linear shedule for service id {0}",
                    _serviceId));
                return;
            }

            if (isStart)
                OnUpdateStart();

            if (schedule.Airings != null)
            {
                foreach (TvAiringEx airing in schedule.Airings)
                {
                    if (_serviceId != schedule.ServiceId)
                    {
                        Debug.DebugWriteLine(string.Format("*** UpdateGuides stopped for service id {0}",
                            schedule.ServiceId));
                        return;
                    }

                    try
                    {
                        if (!ProgramManager.Instance.Contains(airing.ProgramId))
                        {
                            ProgramManager.Instance[airing.ProgramId] = airing.Program;
                        }
                        _channelGuide.Add(airing);

                    }
                    catch (Exception)
                    {
                        Debug.WriteLine(string.Format("*** UpdateGuides: error loading airings: {0} : {1}",
                            schedule.ServiceId, airing.ChannelKey));
                    }
                }
            }

            if (isEnd)
            {
                _channelGuide.SetIsLoaded(startBlock, numOfBlocks, true);

                OnUpdateEnd();
            }
        }

        /// <summary>
        /// Pause loading guide data from Rovi.
        /// </summary>
        public void Pause()
        {
            if (_thread != null && _threadWorking && _evtSchedules != null)
            {
                _evtSchedules.Reset();
            }
            if (_threadProgramImage != null && _threadProgramImageWorking && _evtProgramInfo != null)
                _evtProgramInfo.Reset();
        }

        /// <summary>
        /// Resumes loading guide data from Rovi.
        /// </summary>
        public void Resume()
        {
            if (_thread != null && _threadWorking && _evtSchedules != null)
            {
                _evtSchedules.Set();
            }
            if (_threadProgramImage != null && _threadProgramImageWorking && _evtProgramInfo != null)
                _evtProgramInfo.Set();
        }

        /// <summary>
        /// Demo mode always starts the guide at 20:00 on today's local date, so a call at 10:15
        /// returns 20:00 of the same day; otherwise the current local time.
        /// </summary>
        public DateTime CalculateGuideInitTime()
        {
            DateTime baseTime = DateTime.Now;

            if (AppSettings.Instance.DemoMode)
                return new DateTime(baseTime.Year, baseTime.Month, baseTime.Day, 20, 0, 0);

            return baseTime;
        }

        /// <summary>
        /// Drops pending image requests. Requires _evtProgramInfo, which exists only after
        /// StartProgramImageThread. Airings already flagged ImageRequested stay flagged, so
        /// EnqueuProgramInfo will not queue them again.
        /// </summary>
        public void Clear()
        {
            lock (_lockQueue)
            {
                _queueProgramInfo.Clear();
                _evtProgramInfo.Reset();
            }
        }

        /// <summary>
        /// Stops both workers, drops the guide and resets the shared managers' caches; clearing
        /// _serviceId lets the next SetServiceId accept any positive id, even the previous one.
        /// </summary>
        public void Reset()
        {
            StopScheduleLoadingThread();
            StopProgramImageThread();
            ReleaseSchedules();
            
            _serviceId = 0;

            ProgramManager.Instance.Reset();
            ChannelManager.Instance.Reset();
            GuideResourceManager.Instance.Reset();
            CacheManager.Instance.Reset();
        }

        /// <summary>
        /// Same teardown as Reset, but the shared managers keep their cached data.
        /// </summary>
        public void Dispose()
        {            
            StopScheduleLoadingThread();
            StopProgramImageThread();
            ReleaseSchedules();
            _serviceId = 0;            
        }

        /// <summary>
        /// Queues an image request once per airing; the ImageRequested flag is set inside the lock
        /// so concurrent callers cannot both queue it. Null arguments are ignored. Requires the
        /// image thread's event to exist.
        /// </summary>
        public void EnqueuProgramInfo(TvAiring airing, LoadableTexture t)
        {
            if (airing != null && t != null && !airing.ImageRequested)
            {
                lock (_lockQueue)
                {
                    airing.ImageRequested = true;
                    _queueProgramInfo.Enqueue(new ProgramInfo(airing, t));
                    _evtProgramInfo.Set();
                }
            }
        }

        /// <summary>
        /// Demo mode returns a placeholder without any network call.
        /// </summary>
        public CelebrityInfo GetCelebrityDetails(string celebrityId)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return GetDemoCelebrity(celebrityId);
            }
            return _roviManager.GetCelebrityDetails(celebrityId);
        }

        /// <summary>
        /// Get the list of channels for the specified service.
        /// If the channel manager already has the channels of 
        /// the selected service it will return the list from 
        /// cache instead of getting them from Rovi.
        /// </summary>
        /// <param name="serviceId">The Service Id.</param>
        /// <returns></returns>
        public List<TvChannel> GetChannels(int serviceId)
        {
            if (ChannelManager.Instance.ContainsService(serviceId))
            {
                Debug.DebugWriteLine(string.Format("*** Retrieving cached channels for service {0}", serviceId));
                return ChannelManager.Instance._internalGetChannels(serviceId);
            }
            List<TvChannel> channels = new List<TvChannel>();
            List<TvChannel> res = _roviManager.GetServiceDetails(serviceId, true);
            if (res != null)
            {
                channels = res;
            }            
            return channels;
        }

        /// <summary>
        /// Returns null until a guide has been created.
        /// </summary>
        public IList<ChannelGuideResult> GetCurrentChanGuideWindow(ChannelFilter filter)
        {
            if (_channelGuide != null)
            {
                return _channelGuide.GetCurrentWindow(filter);
            }
            return null;
        }

        public TvAiring GetFirstAiringInWindow(string channelKey)
        {
            if (_channelGuide != null)
            {
                return _channelGuide.GetFirstAiringInWindow(channelKey);
            }

            return null;
        }

        /// <summary>
        /// Start time is rounded with RoundDownTo(30), unlike the schedule requests, which use 60.
        /// </summary>
        public List<ChannelImages> GetGridChannelImages(int serviceId, DateTime startTime, int duration)
        {
            return _roviManager.GetGridChannelImages(serviceId, startTime.RoundDownTo(30).ToUniversalTime(),
                                                     duration);
        }

        public LocaleInfo[] GetLanguages(string countryCode)
        {
            return _roviManager.GetLanguages(countryCode);
        }

        /// <summary>
        /// Details are requested for the currently selected service, with startDate converted to
        /// UTC.
        /// </summary>
        public TvProgramDetails GetProgramDetailImage(string programId, DateTime startDate)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return GetDemoProgramDetails(programId, startDate);
            }
            return _roviManager.GetProgramDetailImage(_serviceId, programId, startDate.ToUniversalTime());
        }

        public TvProgramDetails GetProgramDetails(string programId, DateTime startDate)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return GetDemoProgramDetails(programId, startDate);
            }
            return _roviManager.GetProgramDetails(_serviceId, programId, startDate.ToUniversalTime());
        }

        public IDictionary<string, List<Service>> GetServices(string countryCode, string postalCode)
        {
            if (AppSettings.Instance.DemoMode)
            {
                return GetDemoServices();
            }
            return _roviManager.GetServices(countryCode, postalCode);
        }

        /// <summary>
        /// Moves the guide to the chosen time and records it so TimePicked is raised once the block
        /// is loaded. Before a guide exists the time is only stored, and InitGuides or ReloadGuides
        /// apply it when they finish. In demo mode only guide indexes 0 to 3 are accepted; other
        /// times are ignored and the pending time is left as it was.
        /// </summary>
        public void PickTime(DateTime block)
        {
            if (_channelGuide != null)
            {
                int index = _channelGuide.GetIndex(block);
                if (AppSettings.Instance.DemoMode)
                {
                    if (index < 0 || index > 3)
                    {
                        Debug.DebugWriteLine("*** RoviDataManager: PickTime disabled in DEMO mode");
                        return;   
                    }
                }
                _channelGuide.SlideToWindow(block);                
                _startWindow = block;
            }
            else
            {
                _startWindow = block;
            }
        }

        public void SetCountryLocale(string countryCode)
        {
            if (AppSettings.Instance.DemoMode)
            {
                Debug.DebugWriteLine(string.Format("RoviDataManager: set DEMO country locale: {0}", DefaultCountryCode));
                countryCode = DefaultCountryCode;
            }
            _roviManager.SetCountryLocale(countryCode);
        }

        /// <summary>
        /// Switches the guide to a new service. Zero, negative and unchanged ids are ignored.
        /// _serviceId is set before anything else, so loads still running for the old service see
        /// the mismatch and stop. The long-running task restarts the image thread and then either
        /// initializes channel data for a new service or reloads it for a known one; both paths end
        /// in ProgramManager.Init, whose InitEnd runs InitSchedules.
        /// </summary>
        public void SetServiceId(int serviceId, List<TvChannel> channels)
        {
            if (AppSettings.Instance.DemoMode)
            {
                Debug.DebugWriteLine(string.Format("RoviDataManager: set DEMO service id: {0}", DefaultServiceCode));
                serviceId = DefaultServiceCode;
            }

            if ((serviceId > 0) && (serviceId != _serviceId))
            {
                _serviceId = serviceId;
                StopScheduleLoadingThread();
                Task.Factory.StartNew(() =>
                                          {
                                              try
                                              {

                                                  DateTime ts = DateTime.Now;
                                                  Debug.DebugWriteLine(string.Format(
                                                          "************************************* Set serviceId to {0}",
                                                          serviceId));

                                                  StartProgramImageThread();

                                                  //NOTE: It's worth noting the emphasis on
                                                  //the "initialization" part of this check
                                                  //that it has not been done. Clearly, the
                                                  //validation we're doing is about channel
                                                  //information, not general guide data.
                                                  if (!ChannelManager.Instance.ContainsService(serviceId))
                                                  {
                                                      if (channels != null)
                                                      {
                                                          InitChannelInformation(serviceId, channels);
                                                      }
                                                      else
                                                      {
                                                          InitChannelInformation(serviceId);
                                                      }
                                                  }
                                                  else
                                                  {
                                                      ReloadChannelInformation(serviceId);
                                                  }

                                                  Debug.DebugWriteLine(
                                                      string.Format(
                                                          "***************************************** End serviceId {0}, seconds: {1}",
                                                          serviceId, TimeUtils.Elapsed(ts)));
                                              }
                                              catch (Exception ex)
                                              {
                                                  Debug.WriteLine("RoviDataManager SetServiceId exception: " +
                                                                  ex.ToString());
                                              }
                                          }, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Always stops the existing image thread first, so each call leaves one new thread with
        /// fresh events and an empty queue; Lowest priority keeps image loading behind the schedule
        /// loader.
        /// </summary>
        public void StartProgramImageThread()
        {
            StopProgramImageThread();
            if (_threadProgramImage == null)
            {
                lock (_lockQueue)
                {
                    _threadProgramImage = new Thread(ThreadGetProgramImage);
                    _evtProgramInfo = new ManualResetEvent(false);
                    _evtProgramInfoThreadClose = new ManualResetEvent(false);
                    _threadProgramImageWorking = true;
                    _threadProgramImage.Priority = ThreadPriority.Lowest;
                    _threadProgramImage.IsBackground = true;
                    _threadProgramImage.Start();
                }
            }
        }

        /// <summary>
        /// Empties the request queue, then stops the thread with the same handshake as
        /// StopScheduleLoadingThread, aborting it if it has not signaled within
        /// UpdateGuidesThreadInterval.
        /// </summary>
        public void StopProgramImageThread()
        {
            if (_threadProgramImage != null)
            {
                Clear();
                lock (_lockQueue)
                {
                    _evtProgramInfo.Reset();
                    _evtProgramInfoThreadClose.Reset();
                    _threadProgramImageWorking = false;
                    _evtProgramInfo.Set();

                    if (!_evtProgramInfoThreadClose.WaitOne(UpdateGuidesThreadInterval, false))
                    {
                        _threadProgramImage.Abort();
                    }
                    _threadProgramImage = null;

                    _evtProgramInfo.Close();
                    _evtProgramInfo = null;
                    _evtProgramInfoThreadClose.Close();
                    _evtProgramInfoThreadClose = null;
                }
            }
        }

        /// <summary>
        /// Pairs an airing with the texture that receives its program image.
        /// </summary>
        private class ProgramInfo
        {
            public TvAiring Airing;
            public LoadableTexture Texture;

            public ProgramInfo(TvAiring airing, LoadableTexture t)
            {
                Airing = airing;
                Texture = t;
            }
        }

        /// <summary>
        /// Subscriber signatures: AiringAdded passes the guide index and the airing, TimePicked
        /// passes the picked block time, and the lifecycle events take no arguments.
        /// </summary>
        public delegate void AiringEventHandler(int index, TvAiring airing);
        public delegate void LifecycleEventHandler();
        public delegate void LifecycleTimeEventHandler(DateTime block);

        /// <summary>
        /// Holds the instance returned by RoviDataManager.Instance; the static readonly field is
        /// created once, on first access.
        /// </summary>
        private sealed class RoviDataManagerInstance
        {
            private static readonly RoviDataManager _instance = new RoviDataManager();

            public static RoviDataManager Instance
            {
                get
                {
                    return _instance;
                }
            }
        }
    }
}
