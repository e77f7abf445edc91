/*
 * Keeps TV airing and program data for one active service id at a time: a flat list of airings, an
 * index of airings by 30-minute block start ticks, and programs by id, each held per service id in
 * dictionaries on one shared instance. Init switches the service, creates the containers on a
 * thread-pool task and raises InitEnd. Add and the indexer fill the containers, and ClearTimeBlock
 * drops a past block along with any programs no remaining airing uses. AssertUncached queues a
 * block's cache key and waits until a background thread running UncacheAll marks that key done,
 * pausing 2000 ms per key. InitEnd is raised at most once until OnInitStart re-arms it while
 * _initRequired is true.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using FENTETRO.Nevo.Cache;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.EPG
{
    /// <summary>
    /// Most members reach the containers of _serviceId through the dictionary indexer, so they
    /// throw KeyNotFoundException until CreateListsForServiceId has run for that id. The indexer
    /// getter, Contains, ContainsAirings and ClearTimeBlock check or catch first.
    /// </summary>
    public class ProgramManager
    {
        /// <summary>
        /// Flat airing list per service id. Add keeps it free of repeats, and ClearTimeBlock
        /// removes airings that have ended.
        /// </summary>
        private Dictionary<int, TvAirings> _airings = new Dictionary<int, TvAirings>();
        /// <summary>
        /// Per service id, maps the Ticks of each 30-minute block start to the airings overlapping
        /// that block, so one airing can sit under several keys.
        /// </summary>
        private Dictionary<int, Dictionary<long, TvAirings>> _airingsByTime = new Dictionary<int, Dictionary<long, TvAirings>>();
        /// <summary>
        /// Per service id, maps program id to program. The indexer setter fills it and
        /// CleanupAllPrograms prunes it.
        /// </summary>
        private Dictionary<int, Dictionary<string, TvProgram>> _programs = new Dictionary<int, Dictionary<string, TvProgram>>();
        private int _serviceId;
        private DateTime _initTime;
        /// <summary>
        /// Starts false, so the first OnInitEnd raises InitEnd.
        /// </summary>
        private bool _initEndFired;
        /// <summary>
        /// When true, OnInitStart clears _initEndFired so the next OnInitEnd raises InitEnd again.
        /// Init and UncacheProgramAirings set it to true; StartUncachingThread sets it from its
        /// argument.
        /// </summary>
        private bool _initRequired;
        /// <summary>
        /// Block start from which OnBlockUncached also raises InitEnd; set by Init.
        /// </summary>
        private DateTime _initEndTime;
        private int _channelCount;
        private int _cachedPrograms;
        private Thread _thread;
        /// <summary>
        /// Cache keys waiting for the uncaching thread, guarded by locking the queue itself.
        /// </summary>
        private Queue<string> _uncache = new Queue<string>();
        /// <summary>
        /// Cache keys the thread has finished. AssertUncached polls this list to end its wait, and
        /// ResetUncached empties it when the service changes.
        /// </summary>
        private List<string> _uncached = new List<string>();

        private DateTime _uncacheEndTime;

        private const string CacheKeyStart = "airings_{0}"; // = service id
        /// <summary>
        /// ParseCacheKey reads the block back from the last 16 characters of a key, so the
        /// formatted block must end the key at that length.
        /// </summary>
        private const string CacheKeyTemplate = "airings_{0}_{1}"; // = service id, block YYYYMMDDhhmm
        private const string CacheKeyTemplatePrograms = "programs_{0}"; // = service id

        /// <summary>
        /// The pause follows each key in UncacheAll, so a key with three others ahead of it is
        /// marked done about six seconds after the thread starts.
        /// </summary>
        public const int CacheThreadInterval = 2000; // millis

        #region Singleton

        /// <summary>
        /// The runtime runs this nested class's static initializer once, so every caller of
        /// Instance gets the same ProgramManager.
        /// </summary>
        sealed class ProgramManagerInstance
        {
            private static readonly ProgramManager _instance = new ProgramManager();

            public static ProgramManager Instance
            {
                get { return _instance; }
            } 
        }

        public static ProgramManager Instance
        {
            get { return ProgramManagerInstance.Instance; }
        }

        #endregion

        #region Events

        public delegate void BlockUncachedHandler(DateTime block);
        public delegate void InitEndHandler(DateTime initTime, int channelCount);

        /// <summary>
        /// Raised by OnBlockUncached on the calling thread, before the InitEnd check.
        /// </summary>
        public event BlockUncachedHandler BlockUncached;
        /// <summary>
        /// Carries the time and channel count from the latest Init. Subscribers are called from the
        /// Init task or the uncaching thread, not from the thread that called Init.
        /// </summary>
        public event InitEndHandler InitEnd;

        #endregion

        #region Properties

        public List<TvAiring> Airings
        {
            get
            {
                return (_airings[_serviceId].AsList());
            }
        }

        public Dictionary<long, TvAirings> AiringsByTime
        {
            get { return (_airingsByTime[_serviceId]); }
        }

        /// <summary>
        /// The getter logs and returns null when either the service or the program id is missing,
        /// because the catch swallows the dictionary's exception. The setter adds or replaces the
        /// entry under the inner dictionary's lock, but throws if the service has no program
        /// dictionary yet.
        /// </summary>
        public TvProgram this[string programId]
        {
            get
            {
                try
                {
                    return (_programs[_serviceId][programId]);
                }
                catch
                {
                    Debug.WriteLine(string.Format("*** ProgramManager: ERROR: no program with id {0}!", programId));
                }
                return (null);
            }
            set
            {
                lock (_programs[_serviceId])
                {
                    _programs[_serviceId][programId] = value;
                }
            }
        }
        #endregion

        #region Reset/init

        /// <summary>
        /// The thread is stopped and joined first, so no key is dequeued or marked after the queues
        /// are cleared. _initEndFired, the init times and the event subscribers are left as they
        /// are.
        /// </summary>
        public void Reset()
        {
            StopUncachingThread();
            ResetUncached();

            _channelCount = 0;
            _airings.Clear();
            _airingsByTime.Clear();
            _programs.Clear();
            _serviceId = 0;
        }

        /// <summary>
        /// Only a change of service id stops the thread and drops pending keys; a repeat call with
        /// the same id keeps them and the loaded containers. The method returns at once, and its
        /// work runs on a thread-pool task, so callers learn of completion through InitEnd.
        /// </summary>
        public void Init(int serviceId, DateTime initTime, int channelCount) 
        {
            if (_serviceId != serviceId)
            {
                StopUncachingThread();
                ResetUncached();
            }

            _serviceId = serviceId;
            _initTime = initTime;
            // For example, an init time of 10:47 rounds down to 10:30, giving an init end of 11:00
            // and an uncache end of 12:30.
            _initEndTime = TimeUtils.RoundDownTo(initTime, 30).AddMinutes(30);
            _uncacheEndTime = TimeUtils.RoundDownTo(initTime, 30).AddHours(2);
            _channelCount = channelCount;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Debug.DebugWriteLine(string.Format("------- Start ProgramManager.Init({0}, {1}) -------------", _serviceId, _initEndTime));

                try
                {
                    // Taken only for a service with no block index yet, which is the first Init
                    // for that id since creation or Reset.
                    if (!_airingsByTime.ContainsKey(serviceId))
                    {
                        // uncache cached airings
                        UncacheProgramAirings(serviceId);
                    }

                    // After UncacheProgramAirings the index normally exists, so the else branch
                    // runs. The first branch creates containers only if it still does not.
                    if (!_airingsByTime.ContainsKey(serviceId))
                    {
                        // still? create list
                        CreateListsForServiceId(serviceId);
                    }
                    else
                    {
                        // uncached
                        Debug.DebugWriteLine("------- Start ProgramManager.Init: Fire OnInitStart() and OnInitEnd()");
                        // Setting _initRequired before OnInitStart re-arms InitEnd, so it is
                        // raised for this Init even if an earlier call already raised it. For a
                        // new service id, this follows the pair already fired inside
                        // UncacheProgramAirings.
                        _initRequired = true;
                        OnInitStart();
                        OnInitEnd();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions end the task here and are only logged. The caller of Init never
                    // sees them, and InitEnd may not be raised.
                    Debug.WriteLine("ProgramManager.Init exception: " + ex.ToString());
                }

                Debug.DebugWriteLine(string.Format("------- Start ProgramManager.Init({0}, {1}) FINISHED -------------", _serviceId, _initEndTime));
            });
        }

        #endregion

        #region Cache/uncache

        /// <summary>
        /// Creates an empty container in each of the three maps that lacks the service id and keeps
        /// those that exist. Each check is made outside the lock and each assignment inside it,
        /// with the outer dictionary as the lock object.
        /// </summary>
        private void CreateListsForServiceId(int serviceId)
        {
            if (!_programs.ContainsKey(serviceId))
            {
                lock (_programs)
                {
                    _programs[serviceId] = new Dictionary<string, TvProgram>();
                }
            }
            if (!_airings.ContainsKey(serviceId))
            {
                lock (_airings)
                {
                    _airings[serviceId] = new TvAirings();
                }
            }
            if (!_airingsByTime.ContainsKey(serviceId))
            {
                lock (_airingsByTime)
                {
                    _airingsByTime[serviceId] = new Dictionary<long, TvAirings>();
                }
            }
        }

        /// <summary>
        /// Only logs in demo mode and stores nothing otherwise, so UncacheBlock never has cached
        /// data to read.
        /// </summary>
        public void CacheServiceAirings()
        {
            // this does not work in DemoMode!!!
            if (AppSettings.Instance.DemoMode)
            {
                Debug.DebugWriteLine("*** ProgramManager: caching blocks in DEMO mode is off");
                return;
            }
        }

        private void CacheAllPrograms(int serviceId)
        {
        }

        /// <summary>
        /// Body of the uncaching thread: it drains _uncache one key at a time until the queue is
        /// empty, then calls OnInitEnd. A key enqueued while the loop runs is picked up by the same
        /// loop.
        /// </summary>
        private void UncacheAll()
        {
            try
            {
                Debug.DebugWriteLine(string.Format("*** ProgramManager: uncaching service id {0}...", _serviceId));

                OnInitStart();

                // Count is read without the queue lock; DequeueBlock takes the lock.
                while (_uncache.Count > 0)
                {
                    try
                    {
                        // cache item
                        string key = DequeueBlock();
                        UncacheBlock(key);
                        Thread.Sleep(CacheThreadInterval);
                    }
                    catch (ThreadAbortException)
                    {
                        // The runtime raises ThreadAbortException again at the end of this catch,
                        // so an abort still leaves the loop and reaches the outer handler.
                        Debug.WriteLine(string.Format("*** ProgramManager: uncaching stopped for service id {0}: inner loop", _serviceId));
                    }
                    catch (Exception e)
                    {
                        // Any other exception is logged, and the loop goes on with the next key.
                        Debug.WriteLine(e.ToString());
                    }
                }

                // Reached only when the queue was emptied without an abort; InitEnd is raised here
                // only if it is armed.
                OnInitEnd();
            }
            catch (ThreadAbortException)
            {
                Debug.WriteLine(string.Format("*** ProgramManager: uncaching stopped for service id {0}: outer loop", _serviceId));
            }
            finally
            {
                Debug.WriteLine(string.Format("*** ProgramManager: uncaching finished for service id {0}: outer loop", _serviceId));
                // Clearing _thread in finally lets the next StartUncachingThread create a new
                // thread, whether the loop ended normally or by abort.
                _thread = null;
            }
        }

        /// <summary>
        /// Does nothing while a thread exists, so _initRequired changes only when a new thread
        /// starts. IsBackground keeps the thread from holding the process open.
        /// </summary>
        private void StartUncachingThread(bool initRequired)
        {
            if (_thread == null)
            {
                _initRequired = initRequired;
                Debug.DebugWriteLine(string.Format("*** ProgramManager: start uncaching thread for service id {0}", _serviceId));

                _thread = new Thread(UncacheAll);
                _thread.Priority = ThreadPriority.BelowNormal;
                _thread.IsBackground = true;
                _thread.Start();
            }
        }

        /// <summary>
        /// Join waits for UncacheAll's finally to run, so the thread has ended before callers clear
        /// the queues.
        /// </summary>
        private void StopUncachingThread()
        {
            if (_thread != null)
            {
                _thread.Abort();
                _thread.Join();
                _thread = null;
                Debug.DebugWriteLine(string.Format("*** ProgramManager: uncaching thread aborted for service id {0}", _serviceId));
            }
        }

        /// <summary>
        /// Loads nothing from a cache. For a service with no block index, it creates empty
        /// containers and calls OnInitStart then OnInitEnd with _initRequired set, which raises
        /// InitEnd.
        /// </summary>
        private void UncacheProgramAirings(int serviceId)
        {
            Debug.WriteLine("*** ProgramManager: look up keys to uncache...");
            
            if (!_airingsByTime.ContainsKey(serviceId))
            {
                CreateListsForServiceId(serviceId);
                
                _initRequired = true;
                OnInitStart();
                OnInitEnd();
            }
        }

        private void UncacheAllPrograms(int serviceId)
        {
        }

        private void UncacheBlock(string key)
        {
            // No airings are cached to load back (CacheServiceAirings stores none), so the block is
            // only marked done, which ends AssertUncached's wait for it.
            lock (_uncached)
            {
                _uncached.Add(key);
            }
        }

        #endregion
        #region Airings

        /// <summary>
        /// Indexes the airing under every block it overlaps, then appends it to the flat list if it
        /// is not there yet. Requires containers for the current service.
        /// </summary>
        public void Add(TvAiring airing)
        {
            AddAiringByTime(airing);

            // TvAirings not needed to search by id
            if (!_airings[_serviceId].Contains(airing))
            {
                _airings[_serviceId].Add(airing);
            }
        }

        private void AddAiringByTime(TvAiring airing)
        {
            if (airing != null)
            {
                DateTime startRound = TimeUtils.RoundDownTo(airing.AiringTime, 30);

                // The span from the rounded start to the airing end is split into whole 30-minute
                // blocks. For example, a 45-minute airing gives ceil(1.5) = 2 blocks, and a 30-minute
                // airing gives exactly 1.
                int blockCount = (int) Math.Ceiling((airing.AiringTime.Subtract(startRound).TotalMinutes + airing.Duration) / 30d);
                // For example, an airing at 10:50 lasting 20 minutes has startRound 10:30, and (20
                // + 20) / 30 = 1.33 rounds up to 2, so it is indexed under 10:30 and 11:00. An
                // airing at exactly 10:30 with duration 0 gives 0 blocks and is not indexed by
                // time.
                for (int i = 0; i < blockCount; i++)
                {
                    // Keys are the Ticks of block starts, so lookups elsewhere must pass the same
                    // rounded DateTime value.
                    long key = startRound.AddMinutes(30 * i).Ticks;
                    if (!_airingsByTime[_serviceId].ContainsKey(key))
                    {
                        // Only the creation of a block is locked; Contains and Add on the block's
                        // list run without a lock.
                        lock (_airingsByTime[_serviceId])
                        {
                            _airingsByTime[_serviceId][key] = new TvAirings();
                        }
                    }
                    if (!_airingsByTime[_serviceId][key].Contains(airing))
                    {
                        _airingsByTime[_serviceId][key].Add(airing);
                    }
                }
            }
            else
            {
                Debug.WriteLine("*** ProgramManager: AddAiringByTime: TvAiring is invalid!!!");             
            }
        }

        private void AddAll(List<TvAiring> airings)
        {
            // AddRange skips airings already present.
            _airings[_serviceId].AddRange(airings);
        }

        /// <summary>
        /// Puts all the given airings under the single block keyed by blockTime as given, without
        /// spreading them over the blocks they overlap as AddAiringByTime does.
        /// </summary>
        private void AddAllByTime(DateTime blockTime, List<TvAiring> airings)
        {
            if (!_airingsByTime[_serviceId].ContainsKey(blockTime.Ticks))
            {
                lock (_airingsByTime[_serviceId])
                {
                    _airingsByTime[_serviceId][blockTime.Ticks] = new TvAirings();
                }
            }
            // Airings already in the block are skipped.
            _airingsByTime[_serviceId][blockTime.Ticks].AddRange(airings);
        }

        #endregion

        #region Programs

        private void ClearCachedData(int serviceId)
        {
            if (AppSettings.Instance.DemoMode)
            {
                Debug.Write(string.Format("!!! Banana: ProgramManager: Do not clear cached programs for service id {0}", serviceId));
                return;
            }
        }

        /// <summary>
        /// True only when the service has a block index with at least one block, so it stays false
        /// after Init until airings are added.
        /// </summary>
        public bool ContainsAirings(int serviceId)
        {
            lock (_airingsByTime)
            {
                return (_airingsByTime.ContainsKey(serviceId) && _airingsByTime[serviceId] != null && _airingsByTime[serviceId].Count > 0);
            }
        }

        /// <summary>
        /// Checks the current service only, and returns false when that service has no program
        /// dictionary.
        /// </summary>
        public bool Contains(string programId)
        {
            if (_programs.ContainsKey(_serviceId))
            {
                lock (_programs[_serviceId])
                {
                    return _programs[_serviceId].ContainsKey(programId);
                }
            }

            return (false);
        }

        /// <summary>
        /// timeToClear must match a block key exactly, that is, a block start as produced by
        /// AddAiringByTime; any other value changes nothing and only logs. The block leaves the
        /// index under its lock before its airings are pruned from the flat list.
        /// </summary>
        public void ClearTimeBlock(DateTime timeToClear)
        {
            DateTime start = DateTime.Now;

            // remove block clicked
            if (_airingsByTime.ContainsKey(_serviceId) &&
                _airingsByTime[_serviceId].ContainsKey(timeToClear.Ticks))
            {
                TvAirings items = null;
                lock (_airingsByTime[_serviceId])
                {
                    items = _airingsByTime[_serviceId][timeToClear.Ticks];
                    _airingsByTime[_serviceId].Remove(timeToClear.Ticks);
                }
                if (items != null)
                {
                    // remove expired airings
                    DateTime to = timeToClear.AddMinutes(30);
                    foreach (TvAiring airing in items)
                    {
                        // An airing leaves the flat list only if it ends at or before the end
                        // of the cleared block. Airings that run on stay, because they are still
                        // indexed under later blocks.
                        if (airing.AiringEndTime.ToUniversalTime().Ticks <= to.ToUniversalTime().Ticks)
                        {
                            lock (_airings[_serviceId])
                            {
                                _airings[_serviceId].Remove(airing);
                            }
                        }
                    }

                    // items.Count is the size of the removed block, including airings that stayed
                    // in the flat list.
                    Debug.DebugWriteLine(string.Format("*** ProgramManager: cleared {0} expired airing(s)", items.Count));

                    // also remove all programs not in airings
                    CleanupAllPrograms(_serviceId, timeToClear, items);
                }
            }
            Debug.DebugWriteLine(string.Format("*** ProgramManager: cleared time block {0}, seconds: {1}", timeToClear, TimeUtils.Elapsed(start)));
        }

        /// <summary>
        /// Removes the programs of airings that ended by the end of the cleared block, unless an
        /// airing still in the flat list uses the same program id, so it must run after the flat
        /// list is pruned. For example, if the 10:00 block held an airing of program P ending at
        /// 10:20 and another airing of P at 20:00 remains, P is kept; without that second airing, P
        /// is removed.
        /// </summary>
        private void CleanupAllPrograms(int serviceId, DateTime block, TvAirings airings)
        {
            if (_programs.ContainsKey(_serviceId) && _airings.ContainsKey(serviceId))
            {
                DateTime start = DateTime.Now;
                DateTime to = block.AddMinutes(30);

                // Locks programs before airings; other code that takes both locks should keep this
                // order to avoid a deadlock.
                lock (_programs[serviceId])
                {
                    lock (_airings[serviceId])
                    {
                        // program ids to remove
                        Dictionary<string, string> remove = new Dictionary<string, string>();
                        // The dictionary serves as a set of program ids, so a repeated id is
                        // stored once.
                        foreach (TvAiring a in airings)
                        {
                            if (a.AiringEndTime.Ticks <= to.Ticks)
                            {
                                remove[a.ProgramId] = a.ProgramId;
                            }
                        }

                        // Any airing left in the flat list, whatever its time, keeps its program.
                        foreach (TvAiring a in _airings[serviceId])
                        {
                            if (remove.ContainsKey(a.ProgramId))
                            {
                                remove.Remove(a.ProgramId);
                            }
                        }

                        // cleanup
                        if (remove.Count > 0)
                        {
                            foreach (string id in remove.Keys)
                            {
                                Debug.DebugWriteLine(string.Format("*** ProgramManager: removing program {0} for service id {1}", id, serviceId));
                                _programs[_serviceId].Remove(id);
                            }

                            Debug.DebugWriteLine(string.Format("*** ProgramManager: removed {0} programs for service id {1}, seconds: {2}", remove.Count, serviceId, TimeUtils.Elapsed(start)));
                        }
                    }
                }
            }
        }

        #endregion

        #region Fire events

        /// <summary>
        /// For example, after Init at 10:47 the 10:30 block raises only BlockUncached, while the
        /// 11:00 block also raises InitEnd.
        /// </summary>
        private void OnBlockUncached(DateTime block)
        {
            if (BlockUncached != null)
            {
                BlockUncached(block);
            }

            if (block >= _initEndTime)
            {
                OnInitEnd();
            }
        }

        /// <summary>
        /// Raises InitEnd once, then stays silent until OnInitStart clears _initEndFired. The flag
        /// is set even with no subscribers, so a later subscriber gets nothing until the next
        /// re-arm.
        /// </summary>
        private void OnInitEnd()
        {
            if (!_initEndFired)
            {
                Debug.DebugWriteLine("*** ProgramManager: init end");

                if (InitEnd != null)
                {
                    InitEnd(_initTime, _channelCount);
                }

                _initEndFired = true;
            }
        }

        /// <summary>
        /// Re-arms only when _initRequired is true. AssertUncached starts the thread with false, so
        /// that run of UncacheAll raises InitEnd only if it has not been raised since the last
        /// re-arm.
        /// </summary>
        private void OnInitStart()
        {
            Debug.DebugWriteLine("*** ProgramManager: init start: " + _initRequired.ToString());
            if (_initRequired)
            {
                _initEndFired = false;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Blocks the caller until the block's cache key is marked done, then reports whether the
        /// block index holds that block. InCache returns false, so the wait happens only in demo
        /// mode; otherwise the method returns false at once. moveUp puts the key at the front of
        /// the queue instead of the back.
        /// </summary>
        public bool AssertUncached(DateTime block, bool moveUp)
        {
            string key = GetCacheKey(block);

            if (AppSettings.Instance.DemoMode || InCache(block))
            {
                Debug.DebugWriteLine(string.Format("*** ProgramManager: assert uncached for {0}: started, already done: {1}", key, _uncached.Contains(key)));

                if (!_uncached.Contains(key))
                {
                    if (moveUp)
                    {
                        AssertEnqueuedOnTop(key);
                    }
                    else
                    {
                        AssertEnqueued(key);
                    }

                    StartUncachingThread(false);
                    // Polls once a second without a lock. The key appears after the thread reaches
                    // it, about 2 s per key ahead of it, so this can block for a long time when
                    // many keys are queued.
                    while (!_uncached.Contains(key))
                    {
                        Thread.Sleep(1000);
                    }
                }

                // Marking a key loads no airings, so the result reflects only blocks already
                // filled through Add. The lookup throws if the current service has no block index.
                bool succeeded = _airingsByTime[_serviceId].ContainsKey(block.Ticks);
                Debug.DebugWriteLine(string.Format("*** ProgramManager: assert uncached for {0}: succeeded: {1}", key, succeeded));

                return (succeeded);
            }

            Debug.DebugWriteLine(string.Format("*** ProgramManager: assert uncached for {0}: succeeded: {1}", key, false));
            return (false);
        }

        /// <summary>
        /// Includes the service id, so keys of different services never match.
        /// </summary>
        private string GetCacheKey(DateTime block)
        {
            return string.Format(CacheKeyTemplate, _serviceId, TimeUtils.FormatYYYYMMDDHHMM(block, "_"));
        }

        private bool InCache(DateTime block)
        {
            return false;
        }

        private void ResetUncached()
        {
            Debug.DebugWriteLine(string.Format("*** ProgramManager: reset uncached for service id: {0}", _serviceId));
            lock (_uncache)
            {
                _uncache.Clear();
            }
            lock (_uncached)
            {
                _uncached.Clear();
            }
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException on an empty queue; UncacheAll checks
        /// Count first.
        /// </summary>
        private string DequeueBlock()
        {
            string result;
            lock (_uncache)
            {
                result = _uncache.Dequeue();
            }
            return (result);
        }

        /// <summary>
        /// Replaces the queue with its keys in default string order, which drops any front
        /// placement made by AssertEnqueuedOnTop. Keys of one service share their prefix, so the
        /// order follows the formatted block text.
        /// </summary>
        public void ResetUncacheOrder()
        {
            if (_uncache.Count > 0)
            {
                lock (_uncache)
                {
                    string[] items = _uncache.ToArray();
                    Array.Sort(items);

                    _uncache.Clear();
                    foreach (string item in items)
                    {
                        _uncache.Enqueue(item);
                    }

                    Debug.DebugWriteLine(string.Format("*** ProgramManager: reordered items to uncache: {0}", _uncache.Count));
                }
            }
        }

        /// <summary>
        /// Appends the key only if it is not already waiting, so this method queues each key at
        /// most once.
        /// </summary>
        private void AssertEnqueued(string cacheKey)
        {
            lock (_uncache)
            {
                if (!_uncache.Contains(cacheKey))
                {
                    _uncache.Enqueue(cacheKey);
                }
            }
        }

        /// <summary>
        /// Rebuilds the queue with the key first and any earlier copy removed; for example, [b, a,
        /// c] with key a becomes [a, b, c]. The rebuild is skipped when the key is already done.
        /// </summary>
        private void AssertEnqueuedOnTop(string cacheKey)
        {
            lock (_uncache)
            {
                if (!_uncached.Contains(cacheKey))
                {
                    List<string> items = new List<string>();
                    string[] current = _uncache.ToArray();

                    items.Add(cacheKey);
                    for (int i = 0; i < current.Length; i++)
                    {
                        if (current[i] != cacheKey)
                        {
                            items.Add(current[i]);
                        }
                    }

                    _uncache.Clear();
                    foreach (string item in items)
                    {
                        _uncache.Enqueue(item);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the block from the last 16 characters of a key made by GetCacheKey; a key shorter
        /// than 16 characters makes Substring throw.
        /// </summary>
        private DateTime ParseCacheKey(string key)
        {
            return (TimeUtils.ParseYYYYMMDDHHMM(key.Substring(key.Length - 16), "_"));
        }
        #endregion
    }
}
