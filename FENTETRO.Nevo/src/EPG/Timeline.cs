using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;

namespace FENTETRO.Nevo.EPG
{
    public class Timeline : IDisposable
    {
        // A timeline window is a subset of the time blocks.  It starts on the window start time, which a time block and is 
        // between 0 and MaxTimeBlocks.  The window has a defined size, which is fixed.  When scrolling left or right, the 
        // window start moves.

        // The timeline is made of several time starts, each of the fixed length (represented by TimelineIntervalMinutes).
        // The timeline length is represented by MaxTimeBlocks, and all blocks run in a circular queue.
        // In other words, _startTimes[MaxTimeBlocks - 1] + TimelineIntervalMinutes == _startTimes[0].

        // The _startPresent represents a time block, and it's the time when the timeline was initialised.
        // Since the blocks are circular, the window start can be MaxTimeBlocks blocks after or before the present.
        // _startTimes[_startPresent] is also the minimal time we can represent in this timeline.
        // The present time can be earlier than the minimum - this is an indication that derived objects don't need to hold
        // data for this timeline.  Instead, we move the _startPresent ahead and remove the first (expired) blocks.  This
        // makes _startPresent, which is also the start time of the timeline, to advance.

        // _startWindow is the start time of the window.  _startTimes[_startWindow] is also called the window start.

        // Maintenance thread does these things once:
        // * set the timer with the time difference between the first block and current time + timer interval (30 minutes))
        // * During the first OnTimerElapsed, sets up the timer to the default interval

        // The maintenance thread does these things every N mintues (N=30 by default):
        // * Removes data for blocks at max cache (2 hours) - at least one block - before the present (from _startPresent forward)
        // * Sets the _startPresent one block forward (it becomes _startPresent + 1)
        // * Sets each cleared block to TimelineIntervalMinutes * MaxTimeBlocks after the time it had before clearing

        public const int RoundDownIntervalMinutes = 60;
        public const int DefaultRequestWindow = 2;
        public const int DefaultRequestWindowMinutes = 60;

        /// <summary>
        /// 672 blocks of 30 minutes each cover 14 days (672 * 30 = 20160 minutes), the full span of
        /// the circular timeline.
        /// </summary>
        public const int MaxTimeBlocks = 672;
        public const int TimelineIntervalMinutes = 30;
        public const int DefaultVisibleWindow = 0x04;
        public const int MillisecondsPerMinute = 60000;
        public const int DefaultVisibleWindowMinutes = TimelineIntervalMinutes * DefaultVisibleWindow;
        public const int MaxCacheHours = 2; // 2 hours

        public delegate void BlockMovedToHandler(DateTime block);
        public event BlockMovedToHandler BlockMovedTo;

        protected readonly int _defaultTimerInterval = 30 * 60 * 1000; // 30 minutes

        protected DateTime[] _startTimes;
        protected bool[] _isLoaded;
        protected int _startPresent = 0;

        protected int _startWindow = 0;

        protected Timer _timer;

        public Timeline(DateTime initTime)
        {
            InitTimeBlocks(initTime);
            InitRotationTimer();
        }

        public int BlockCount { get { return _startTimes.Length; } }
        public IEnumerable<DateTime> Blocks
        {
            get
            {
                for (int i = 0; i < MaxTimeBlocks; i++)
                {
                    yield return _startTimes[(_startWindow + i) % MaxTimeBlocks];
                }
            }
        }

        public int CurrentStartWindow { get { return _startWindow; } }
        public DateTime this[int index] { get { return _startTimes[(_startWindow + index) % MaxTimeBlocks]; } }

        #region virtuals and overrides

        protected virtual void ClearBlockData(int blockIndex, DateTime blockTime)
        {
            // implement in derived objects
        }

        protected virtual void InitRotationTimer()
        {
            // The first tick fires when block 0 ends, so rotation lines up with a block boundary;
            // e.g. with block 0 at 10:00 and now 10:12, the interval is 18 minutes.
            int interval = (int)_startTimes[0].AddMinutes(TimelineIntervalMinutes).Subtract(DateTime.Now).TotalMilliseconds; // for the first time

            // A negative or zero interval is not accepted by the timer, so a block boundary
            // already passed fires after 1 ms.
            if (interval <= 0) // timer indicates that it's the moment of a block advance
                interval = 1;

            _timer = new Timer(interval); // calls OnTimerElapsedFirstTime
            _timer.Elapsed += OnTimerElapsedFirstTime;
            _timer.Start();
            Debug.DebugWriteLine(string.Format("Start {0} timer: {1}", GetType().Name, _timer.Interval));
        }

        protected virtual void InitTimeBlocks(DateTime initTime)
        {
            _startTimes = new DateTime[MaxTimeBlocks];
            _isLoaded = new bool[MaxTimeBlocks];

            // Block 0 is the init time rounded down to a 30-minute boundary, and every later block
            // follows 30 minutes apart.
            _startTimes[0] = initTime.RoundDownTo((byte)Timeline.TimelineIntervalMinutes);
            for (int i = 1; i < _startTimes.Length; i++)
            {
                _startTimes[i] = _startTimes[i - 1].AddMinutes(Timeline.TimelineIntervalMinutes);
                _isLoaded[i] = false;
            }
        }

        protected void OnBlockMovedTo(DateTime block)
        {
            int n = GetIndex(block);
            Debug.DebugWriteLine(string.Format("*** {0}: moved to block: {1} ({2}), handler: {3}", GetType().Name, n, block, BlockMovedTo));

            if (BlockMovedTo != null)
                BlockMovedTo(block);
        }

        protected virtual void OnTimerElapsed(object source, ElapsedEventArgs e)
        {
            ExpireBlocks(1);
        }

        /// <summary>
        /// The first tick only aligns to the boundary; after it the timer switches to the fixed
        /// 30-minute period and does the first block advance right away.
        /// </summary>
        protected virtual void OnTimerElapsedFirstTime(object source, ElapsedEventArgs e)
        {
            _timer.Interval = _defaultTimerInterval;
            // The handlers are swapped so that later ticks never go through this alignment step
            // again.
            _timer.Elapsed -= OnTimerElapsedFirstTime;
            _timer.Elapsed += OnTimerElapsed;

            OnTimerElapsed(source, e); // make the first move
        }

        public void Dispose()
        {
            // Close the timer.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion

        #region Time blocks
        public virtual void ExpireBlocks(short numOfBlocks)
        {
            // Each expired block keeps its slot but moves 14 days ahead, so it becomes the newest
            // block and the array stays in time order around the circle.
            Debug.DebugWriteLine(string.Format("*** {3}: expired {0} blocks from {1} ({2})", numOfBlocks, _startPresent, _startTimes[_startPresent], GetType().Name));
            // clear the first blocks from beginning and move them to the end
            for (int i = 0; i < numOfBlocks; i++)
            {
                int present = (_startPresent + i) % MaxTimeBlocks;
                ClearBlockData(present, _startTimes[present]);
                // 672 * 30 minutes moves the block one full timeline length later; e.g. a 10:00
                // block becomes 10:00 fourteen days on.
                _startTimes[present] = _startTimes[present].AddMinutes(MaxTimeBlocks * TimelineIntervalMinutes);
            }
            // The offset is relative to the window start, so the expired slots are marked not
            // loaded at the same physical indices the loop above just cleared.
            SetIsLoaded(_startPresent - _startWindow, numOfBlocks, false);

            // The present advances by the number of expired blocks and wraps at 672.
            _startPresent = (_startPresent + numOfBlocks) % MaxTimeBlocks;
            Debug.DebugWriteLine(string.Format("*** {2}: present time starts at block {0} ({1})", _startPresent, _startTimes[_startPresent], GetType().Name));
        }

        /// <summary>
        /// Get a collection of empty blocks that are before maxTime.
        /// </summary>
        /// <param name="offset">The location from where to start.</param>
        /// <param name="count">The number of blocks to take from the source.</param>
        /// <param name="maxTime">The maximum time allowed.</param>
        /// <returns></returns>
        public Dictionary<int, DateTime> GetEmptyBlocks(int offset, int count, DateTime? maxTime)
        {
            Dictionary<int, DateTime> emptyBlocks = new Dictionary<int, DateTime>();
            DateTime? previousDate = null;
            for (int i = 0; i < count; i++)
            {
                // Offsets are relative to the window start and wrap around the circular array.
                int index = (_startWindow + offset + i) % MaxTimeBlocks;

                if (maxTime.HasValue)
                {
                    // Scanning stops at the first block that starts at or after maxTime; a null
                    // maxTime means no time limit.
                    if (_startTimes[index].Ticks >= maxTime.Value.Ticks)
                    {
                        break;
                    }
                }

                if (!_isLoaded[index])
                {
                    if (previousDate.HasValue)
                    {
                        // Empty blocks are collected only while they are 30 minutes apart from the
                        // last one taken, so the result is one contiguous run; a wrap back in time
                        // ends the run.
                        if ((int)_startTimes[index].Subtract(previousDate.Value).TotalMinutes != Timeline.TimelineIntervalMinutes)
                        {
                            break;
                        }
                    }

                    Debug.DebugWriteLine(string.Format("*** {0}: Adding EMPTY BLOCK {1} ({2})", GetType().Name, offset + i, _startTimes[index]));
                    // Keys are window-relative offsets, not physical array indices.
                    emptyBlocks.Add(offset + i, _startTimes[index]);
                    previousDate = _startTimes[index];
                }
                else
                {
                    Debug.DebugWriteLine(string.Format("*** {0}: Block already loaded: {1} ({2})", GetType().Name, offset + i, _startTimes[index]));
                }
            }

            if (emptyBlocks.Count > 0)
            {
                Debug.DebugWriteLine(string.Format("------ {0}: EMPTY BLOCKS: start at {1}, max {3}: {2}", GetType().Name, offset, emptyBlocks.Count, maxTime == null ? "null" : maxTime.ToString()));
            }
            else
            {
                Debug.DebugWriteLine(string.Format("------ {0}: EMPTY BLOCKS: start at {1}, max {2}: NONE", GetType().Name, offset, maxTime == null ? "null" : maxTime.ToString()));
            }

            return emptyBlocks;
        }

        /// <summary>
        /// Get a collection of empty blocks that are before maxTime.
        /// </summary>
        /// <param name="count">The number of blocks to take from the source.</param>
        /// <param name="maxTime">The maximum time allowed.</param>
        /// <returns></returns>
        public Dictionary<int, DateTime> GetEmptyBlocks(int count, DateTime? maxTime)
        {
            Dictionary<int, DateTime> emptyBlocks = new Dictionary<int, DateTime>();
            int? offset = null;
            // Finds the first not-loaded block from the window start, then collects a contiguous
            // run from there; if every block is loaded the result is empty.
            for (int i = 0; i < Timeline.MaxTimeBlocks; i++)
            {
                int index = (_startWindow + i) % Timeline.MaxTimeBlocks;
                if (!_isLoaded[index])
                {
                    offset = i;
                    break;
                }
            }

            if (offset != null)
            {
                emptyBlocks = GetEmptyBlocks((int)offset, count, maxTime);
            }
            else
            {
                Debug.DebugWriteLine(string.Format("------ {0}: EMPTY BLOCKS: max {1}: NONE", GetType().Name, maxTime == null ? "null" : maxTime.ToString()));
            }

            return emptyBlocks;
        }

        public int GetIndex(DateTime start)
        {
            // Times before the present are clamped to the present block.
            if (start < _startTimes[_startPresent])
                return _startPresent;

            DateTime minStart = start.RoundDownTo(TimelineIntervalMinutes);

            // The distance from the present in 30-minute steps; e.g. 90 minutes after the present
            // gives index 3.
            int index = (int)minStart.Subtract(_startTimes[_startPresent]).TotalMinutes / TimelineIntervalMinutes;
            // Times beyond the timeline are clamped to the last block, the one just before the
            // present in the circle.
            if (index >= MaxTimeBlocks)
                return (_startPresent + MaxTimeBlocks - 1) % MaxTimeBlocks;

            return (_startPresent + index) % MaxTimeBlocks;
        }

        public DateTime GetMaxCacheTime()
        {
            return _startTimes[_startPresent].AddHours(MaxCacheHours);
        }

        public int GetRelativeIndex(DateTime start)
        {
            int index = GetIndex(start);

            // This can be negative when the index lies before the window start, because the C# %
            // operator keeps the sign of its left operand.
            int rel_index = (index - _startWindow) % MaxTimeBlocks;
            Debug.DebugWriteLine(string.Format("*** {0}: start window is {1}, index is {2}, rel index is {3}", GetType().Name, _startWindow, index, rel_index));

            return rel_index;
        }

        public bool IsLoaded(int index)
        {
            return _isLoaded[(_startWindow + index) % MaxTimeBlocks];
        }

        /// <summary>
        /// The offset is relative to the window start; the range wraps around the end of the array.
        /// </summary>
        public virtual void SetIsLoaded(int offset, short numOfBlocks, bool isLoaded)
        {
            int startInd = (_startWindow + offset) % MaxTimeBlocks;
            int endInd = (_startWindow + offset + numOfBlocks - 1) % MaxTimeBlocks;
            Debug.DebugWriteLine(string.Format("*** {0}: (start window = {6}, offset = {7}) set blocks {1} ({4}) to {2} ({5}) as loaded: {3}", GetType().Name, startInd, endInd, isLoaded, _startTimes[startInd], _startTimes[endInd], _startWindow, offset));

            for (int i = 0; i < numOfBlocks; i++)
            {
                int index = (_startWindow + offset + i) % MaxTimeBlocks;
                _isLoaded[index] = isLoaded;
            }
        }

        public virtual void SlideToWindow(DateTime time)
        {
            int old = _startWindow;

            // Looks up the physical block that contains the time; if no block holds it, the window
            // stays put and no event is raised.
            for (int i = 0; i < MaxTimeBlocks; i++)
            {
                if (_startTimes[i].Ticks <= time.Ticks)
                    if (_startTimes[i].AddMinutes(TimelineIntervalMinutes).Ticks > time.Ticks)
                    {
                        _startWindow = i;
                        Debug.DebugWriteLine(string.Format("*** {0}: SlideToWindow {1} ({2})  - blocks from {3} to {4}", GetType().Name, time.ToString(), _startTimes[i].ToString(), old, _startWindow));
                        OnBlockMovedTo(_startTimes[_startWindow]);
                        break;
                    }
            }
        }

        public virtual void SlideWindowBack(short numOfBlocks)
        {
            int old = _startWindow;
            // The C# % operator can return a negative value, so the adjustment below puts the
            // start back into 0..671.
            _startWindow = (_startWindow - numOfBlocks) % MaxTimeBlocks;
            if (_startWindow < 0)
                _startWindow += MaxTimeBlocks;

            Debug.DebugWriteLine(string.Format("*** {0}: SlideWindowBack {1} blocks from {2} to {3}", GetType().Name, numOfBlocks, old, _startWindow));
            OnBlockMovedTo(_startTimes[_startWindow]);
        }

        public virtual void SlideWindowForward(short numOfBlocks)
        {
            int old = _startWindow;
            _startWindow = (_startWindow + numOfBlocks) % MaxTimeBlocks;
            Debug.DebugWriteLine(string.Format("*** {0}: SlideWindowForward {1} blocks from {2} to {3}", GetType().Name, numOfBlocks, old, _startWindow));

            OnBlockMovedTo(_startTimes[_startWindow]);
        }
        #endregion Time blocks
    }
}
