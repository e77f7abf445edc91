using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Actions
{
    /// <summary>
    /// Generic worker thread for executing NevoActions.
    /// </summary>
    public class NevoActionManager : IActionManager
    {
        #region Static variables

        /// <summary>
        /// The minimum interval of send ir.
        /// </summary>
        private const int MinimumSendIRInterval = 250;
        #endregion Static variables

        #region Static methods

        /// <summary>
        /// The lazy creation is not locked, so calling this first from two threads at once can
        /// create two instances.
        /// </summary>
        private static NevoActionManager _singleton;
        public static NevoActionManager Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new NevoActionManager();
                }

                return _singleton;
            }
        }

        #endregion Static methods

        #region Events

        private event FENTETRO.NevoCommon.Actions.NevoActionStatusEvent _NevoActionStatusEvent;

        #endregion Events

        #region Private variables

        private Thread _thread;
        private ManualResetEvent _eventThread;
        private bool _threadWorking;
        private int _lastSendIR;
        private NevoAction _lastAction;
        private object _lockObject = new object();
        private Queue<NevoAction> _queue = new Queue<NevoAction>();
        private object _queueLock = new object();
        private ActionResult _lastActionResult = ActionResult.Fail;
        #endregion Private variables

        #region Ctor

        private NevoActionManager()
        {
        }

        #endregion Ctor

        #region Public properties

        public ActionResult LastActionResult
        {
            get
            {
                lock (_lockObject)
                {
                    return this._lastActionResult;
                }
            }
        }

        #endregion  Public properties

        #region Events

        /// <summary>
        /// Occurs when [nevo action status event].
        /// </summary>
        public event FENTETRO.NevoCommon.Actions.NevoActionStatusEvent NevoActionStatusEvent
        {
            // Null handlers are ignored, so adding or removing one does nothing.
            add
            {
                if (value != null)
                {
                    this._NevoActionStatusEvent += value;
                }
            }

            remove
            {
                if (value != null)
                {
                    this._NevoActionStatusEvent -= value;
                }
            }
        }

        #endregion Events

        #region Public methods

        /// <summary>
        /// Starts the worker thread.
        /// </summary>
        public void Start()
        {
            this.StartWorkerThread();
        }

        /// <summary>
        /// Stops the worker thread.
        /// </summary>
        public void Stop()
        {
            // The thread stops before the queue is cleared, so no new action is picked up while
            // the queue empties.
            StopWorkerThread();
            RemoveAllActions();
        }

        /// <summary>
        /// Adds a NevoAction action to the queue.
        /// </summary>
        /// <param name="action">Action to add.</param>
        public bool AddAction(NevoAction action)
        {
            // flag is the return value and means the action was accepted; note that a send IR
            // action can be accepted and still not queued (see below).
            bool flag = false;
            try
            {
                if (action != null)
                {
                    action.BlasterControl = BlasterManager.Singleton;
                    bool flag1 = IsSendIRAction(action);
                    if (flag1)
                    {
                        // Send IR actions are throttled to one per 250 ms. Math.Abs covers
                        // Environment.TickCount wrapping around to negative.
                        if (Math.Abs(Environment.TickCount - this._lastSendIR) >= MinimumSendIRInterval)
                        {
                            this._lastSendIR = Environment.TickCount;
                            flag = true;
                        }
                    }
                    else
                    {
                        lock (this._queueLock)
                        {
                            NevoAction nevoAction = this._queue.LastOrDefault<NevoAction>();
                            // Other actions are accepted only after a queued action that is not
                            // StopIR, or, with an empty queue, after a SendIR; Delay is always
                            // accepted. This stops stray StopIR actions.
                            if (nevoAction != null && nevoAction.ActionType != ActionType.StopIR)
                            {
                                flag = true;
                            }
                            else if (nevoAction == null && this._lastAction != null && this._lastAction.ActionType == ActionType.SendIR)
                            {
                                flag = true;
                            }
                            else if (action.ActionType == ActionType.Delay)
                            {
                                flag = true;
                            }
                        }
                    }

                    if (flag)
                    {
                        try
                        {
                            if (flag1)
                            {
                                if (action.SourceDevice != null)
                                {
                                    var blasterVariant = NevoSmart.Instance.BlasterVariant;
                                    // The key is counted and logged before it is queued, and
                                    // failures here are only logged so they never block sending.
                                    MasterControl.Instance.IncrementKey(blasterVariant, action.SourceDevice.CodeSet, action.KeyId);
                                    MasterControl.Instance.KeyLog.LogKeyDown(action.SourceDevice, action.Pick, action.KeyId);
                                }
                            }
                            else
                            {
                                if (action.ActionType == ActionType.StopIR)
                                {
                                    MasterControl.Instance.KeyLog.LogKeyUp(action.SourceDevice);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }

                        lock (this._queueLock)
                        {
                            // Send IR is queued only when at most one action is waiting, so
                            // held-key repeats cannot pile up; other accepted actions are always
                            // queued.
                            if (!flag1 || this._queue.Count <= 1)
                            {
                                this._lastAction = action;
                                this._queue.Enqueue(action);
                                // _eventThread is null until Start runs; the exception from that
                                // case is caught and logged by the outer catch.
                                this._eventThread.Set();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return flag;
        }

        /// <summary>
        /// Adds multiple Nevo Action objects to the queue.
        /// </summary>
        /// <param name="actionList">The action list.</param>
        public bool AddActions(List<NevoAction> actionList)
        {
            try
            {
                if (actionList != null)
                {
                    lock (this._queueLock)
                    {
                        // A batch is refused while anything is still queued, so two macros never
                        // interleave.
                        if (this._queue.Count > 0)
                        {
                            return false;
                        }
                    }

                    // The actions are queued one at a time, each under the lock, so the worker may
                    // start running them before the whole list is in.
                    foreach (NevoAction action in actionList)
                    {
                        action.BlasterControl = BlasterManager.Singleton;
                        lock (this._queueLock)
                        {
                            this._lastAction = action;
                            this._queue.Enqueue(action);
                            this._eventThread.Set();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            // Returns true even for a null list or when enqueueing threw.
            return true;
        }

        /// <summary>
        /// Executes an IR device.
        /// 1. Retrieves the KeyId from the master code list using the code set.
        /// 2. Create a new NevoAction action with the retrieved KeyId.
        /// 3. Add the action to the queue
        /// 
        /// This method is for executing IR code. Use for macro click that is defined 
        /// with "pick" and is also defined as an IR device in the master code list.
        /// </summary>
        /// <param name="device">Code set of device.</param>
        /// <param name="pick">The pick value associated with the device.</param>
        public void SendIRMacro(Device device, string pick)
        {
            if (device != null && !string.IsNullOrEmpty(device.CodeSet) && !string.IsNullOrEmpty(pick))
            {
                // Only the first character of the code set is passed to Translate, while the
                // validity check uses the full code set.
                int keyId = MasterControl.Instance.Translate(NevoSmart.Instance.BlasterVariant, device.CodeSet[0], pick);
                if (MasterControl.Instance.IsKeyNumberValid(NevoSmart.Instance.BlasterVariant, device.CodeSet, keyId))
                {
                    NevoAction action = NevoAction.CreateSendIRAction(device, keyId, true);
                    action.Pick = pick;
                    AddAction(action);
                }
                else
                {
                    Debug.WriteLine("Key Id is not valid: " + device.CodeSet + " - " + pick + " - " + keyId);
                }
            }
        }

        /// <summary>
        /// Executes an IR device.
        /// 1. Add a new NevoAction action with the retrieved KeyId.
        /// 2. Add the action to the queue
        /// 
        /// This method is for executing IR code. Use for macro click.
        /// </summary>
        /// <param name="device">Code set of device.</param>
        /// <param name="functionId">IR functionId.</param>
        public void SendIRMacro(Device device, int functionId)
        {
            if (device != null)
            {
                AddAction(NevoAction.CreateSendIRAction(device, functionId, true));
            }
        }

        /// <summary>
        /// Executes an IR device.
        /// 1. Retrieves the KeyId from the master code list using the code set.
        /// 2. Create a new NevoAction action with the retrieved KeyId.
        /// 3. Add the action to the queue
        /// 
        /// This method is for executing IR code. Use for button click that is defined 
        /// with "pick" and is also defined as an IR device in the master code list.
        /// </summary>
        /// <param name="device">Code set of device.</param>
        /// <param name="pick">The pick value associated with the device.</param>
        public void SendIR(Device device, string pick)
        {
            if (device == null)
                return;

            // Script devices and unknown strategies send nothing.
            switch (device.ControlStrategy)
            {
                default:
                    break;

                case ControlStrategy.IR:
                case ControlStrategy.IrNetworkOrBluetooth:
                    if (device != null && !string.IsNullOrEmpty(device.CodeSet) && !string.IsNullOrEmpty(pick))
                    {
                        int keyId = MasterControl.Instance.Translate(NevoSmart.Instance.BlasterVariant, device.CodeSet[0], pick);
                        if (MasterControl.Instance.IsKeyNumberValid(NevoSmart.Instance.BlasterVariant, device.CodeSet, keyId))
                        {
                            NevoAction action = NevoAction.CreateSendIRAction(device, keyId, false);
                            action.Pick = pick;
                            AddAction(action);
                        }
                        else
                        {
                            Debug.WriteLine("Key Id is not valid: " + device.CodeSet + " - " + pick + " - " + keyId);
                        }
                    }
                    break;

                case ControlStrategy.Script:
                    break;

                case ControlStrategy.SimpleSerial:
                    if (device != null && !string.IsNullOrEmpty(pick))
                    {
                        NevoAction action = NevoAction.CreateSimpleSerialAction(device, pick);
                        if (action != null)
                        {
                            AddAction(action);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Executes an IR device.
        /// 1. Create a new NevoAction action with the retrieved KeyId.
        /// 2. Add the action to the queue
        /// 
        /// This method is for executing IR code. Use for button click.
        /// </summary>
        /// <param name="device">Device to execute.</param>
        /// <param name="functionId">IR functionId.</param>
        public void SendIR(Device device, int functionId)
        {
            if (device != null)
            {
                AddAction(NevoAction.CreateSendIRAction(device, functionId, false));
            }
        }

        /// <summary>
        /// Stops IR.
        /// </summary>
        public void StopIR(Device device)
        {
            if (device != null)
            {
                if (NeedAddStopIRAction())
                {
                    AddAction(NevoAction.CreateStopIRAction(device));
                }
            }
        }

        public void RemoveAllActions()
        {
            lock (this._queueLock)
            {
                this._queue.Clear();
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Check if send ir activity.
        /// </summary>
        private bool NeedAddStopIRAction()
        {
            var id = false;
            // A stop is needed only when the last queued action was a SendIR.
            if (this._lastAction != null)
            {
                if (this._lastAction.ActionType == ActionType.SendIR)
                {
                    id = true;
                }
            }

            return id;
        }

        /// <summary>
        /// Determines whether the specified action is send ir action.
        /// </summary>
        /// <param name="action">The action.</param>
        private bool IsSendIRAction(NevoAction action)
        {
            var result = (action.ActionType == ActionType.SendIR
                || action.ActionType == ActionType.SendIrDuration
                || action.ActionType == ActionType.SendIRMacro);
            return result;
        }

        private bool IsSendIRMacroOrStopIR(NevoAction action)
        {
            var result = (action.ActionType == ActionType.SendIRMacro
                || action.ActionType == ActionType.SendIrDuration
                || action.ActionType == ActionType.StopIR);
            return result;
        }

        /// <summary>
        /// Gets the next action in the queue and dequeues it.
        /// </summary>
        private NevoAction GetNextAction()
        {
            NevoAction action = null;

            try
            {
                lock (this._queueLock)
                {
                    if (this._queue.Count > 0)
                    {
                        action = this._queue.Dequeue();
                    }

                    // The event is reset under the queue lock so a concurrent Enqueue plus Set
                    // cannot be lost between the dequeue and the reset.
                    if ((this._queue.Count == 0) && (this._eventThread != null))
                    {
                        this._eventThread.Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return action;
        }

        /// <summary>
        /// Starts the worker thread.
        /// </summary>
        private void StartWorkerThread()
        {
            if (_thread == null)
            {
                _thread = new Thread(new ThreadStart(ThreadProc));
                _thread.IsBackground = true;
                // Above-normal priority keeps IR timing responsive.
                _thread.Priority = ThreadPriority.AboveNormal;
                _eventThread = new ManualResetEvent(false);
                _threadWorking = true;
                _thread.Start();
            }
        }

        /// <summary>
        /// Stops the worker thread.
        /// </summary>
        private void StopWorkerThread()
        {
            if (_thread != null)
            {
                // The flag is cleared before the event is set, so the waiting thread wakes, sees
                // false and exits.
                _threadWorking = false;
                _thread = null;
                _eventThread.Set(); // So it can stop the thread
                _eventThread.Close();
                _eventThread = null;
            }
        }

        /// <summary>
        /// Fires the nevo action status event.
        /// </summary>
        /// <param name="status">The status of the action: success, fail, timeout,etc.</param>
        /// <param name="action">The NevoAction that was executed.</param>
        private void FireNevoActionStatusEvent(NevoActionStatus status, NevoAction action)
        {
            if (_NevoActionStatusEvent != null)
            {
                _NevoActionStatusEvent(status, action);
            }
        }

        /// <summary>
        /// Implements a worker thread for executing NevoActions that are in the queue.
        /// </summary>
        private void ThreadProc()
        {
            try
            {
                const int minMacroPrevTime = 50; //in miliseconds
                while (_threadWorking)
                {
                    // This blocks until AddAction or Stop sets the event.
                    _eventThread.WaitOne();
                    // Checked again after waking, because Stop sets the event only to end the
                    // loop.
                    if (!_threadWorking)
                        break;

                    // The timer restarts at 0 on every wake-up, so the gap check below applies
                    // only between actions drained in one batch.
                    var prevActionExecutionTime = 0;
                    NevoAction nextAction = GetNextAction();
                    while (nextAction != null)
                    {
                        if (nextAction.SourceDevice != null && nextAction.SourceDevice.IsUCEDevice)
                        {
                            // The UCE activity import is paused while a UCE device's command runs,
                            // and resumed right after.
                            Controls.ImportUCEActivities.UCEActivityImportManager.Instance.Pause();
                        }

                        if (IsSendIRAction(nextAction))
                        {
                            FireNevoActionStatusEvent(NevoActionStatus.SendIR, nextAction);
                        }

                        // A StopIR that follows an action by less than 50 ms waits first, so the
                        // IR start and stop are not sent back to back.
                        if (nextAction.ActionType == ActionType.StopIR && Math.Abs(System.Environment.TickCount - prevActionExecutionTime) < minMacroPrevTime)
                            System.Threading.Thread.Sleep(Math.Abs(System.Environment.TickCount - prevActionExecutionTime));

                        ActionResult result = nextAction.Execute();
                        prevActionExecutionTime = System.Environment.TickCount;

                        if (nextAction.SourceDevice != null && nextAction.SourceDevice.IsUCEDevice)
                        {
                            Controls.ImportUCEActivities.UCEActivityImportManager.Instance.Resume();
                        }

                        lock (_lockObject)
                        {
                            this._lastActionResult = result;
                        }

                        // Macro, duration and stop actions report Completed on success; other
                        // actions report Success.
                        switch (result)
                        {
                            case ActionResult.Success:
                                if (IsSendIRMacroOrStopIR(nextAction))
                                {
                                    FireNevoActionStatusEvent(NevoActionStatus.Completed, nextAction);
                                }
                                else
                                {
                                    FireNevoActionStatusEvent(NevoActionStatus.Success, nextAction);
                                }
                                break;

                            case ActionResult.Fail:
                                FireNevoActionStatusEvent(NevoActionStatus.Fail, nextAction);
                                break;

                            case ActionResult.Timeout:
                                FireNevoActionStatusEvent(NevoActionStatus.ConnectionTimeout, nextAction);
                                break;
                        }

                        nextAction = GetNextAction();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // After an unhandled exception the thread ends and clears its reference, so a
                // later Start can create a new thread.
                _thread = null;
            }
        }

        public void SendIR(string codeset, int keyId, int duration)
        {
            if (!string.IsNullOrEmpty(codeset) && keyId >= 1)
            {
                // A temporary device carries only the code set, so no key logging happens for it
                // in AddAction.
                var device = new Device();
                device.CodeSet = codeset;

                NevoAction action = null;
                // A positive duration sends a timed press; zero or less sends an ordinary press.
                if (duration > 0)
                {
                    action = NevoAction.CreateSendIRDurationAction(device, keyId, duration);
                }
                else
                {
                    action = NevoAction.CreateSendIRAction(device, keyId, false);
                }
                AddAction(action);
            }
        }

        public void SendIRMacro(string codeset, int keyId)
        {
            if (!string.IsNullOrEmpty(codeset) && keyId >= 1)
            {
                var device = new Device();
                device.CodeSet = codeset;
                AddAction(NevoAction.CreateSendIRAction(device, keyId, true));
            }
        }

        public void StopIR()
        {
            if (NeedAddStopIRAction())
            {
                AddAction(new NevoAction(ActionType.StopIR));
            }
        }
        #endregion Private methods
    }
}
