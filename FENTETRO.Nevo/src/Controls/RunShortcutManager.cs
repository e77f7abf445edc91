using System;
using System.Collections.Generic;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
    /// <summary>
    /// Runs a shortcut: its events become one batch of NevoActions (each key with its recorded
    /// duration, each delay, each stop) queued in order on NevoActionManager, the same way a
    /// channel macro is sent. The key being sent is reported through ExecutingNevoAction; a null
    /// action reports the end of the run, after which the shortcut's end state is applied.
    /// </summary>
    public class RunShortcutManager
    {
        public delegate void ExecuteNevoAction(NevoAction action);

        private static RunShortcutManager _singleton;
        private readonly object _lock = new object();
        private List<NevoAction> _actions;
        private NevoAction _currentAction;
        private Shortcut _currentShortcut;
        private bool _isExecuting;

        /// <summary>
        /// Raised on the action thread when a key of the running shortcut is sent, and with null
        /// when the run ends or is stopped.
        /// </summary>
        public event ExecuteNevoAction ExecutingNevoAction;

        private RunShortcutManager()
        {
            NevoActionManager.Singleton.NevoActionStatusEvent += OnNevoActionStatus;
        }

        public static RunShortcutManager Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new RunShortcutManager();
                }
                return _singleton;
            }
        }

        public NevoAction CurrentAction
        {
            get { lock (_lock) { return _currentAction; } }
        }

        public Shortcut CurrentShortcut
        {
            get { lock (_lock) { return _currentShortcut; } }
        }

        public bool IsExecuting
        {
            get { lock (_lock) { return _isExecuting; } }
        }

        /// <summary>
        /// Queues the shortcut's events. Devices that no longer exist are skipped. When the action
        /// queue is busy (a key is still being sent) the run ends at once.
        /// </summary>
        public void Start(Shortcut shortcut)
        {
            Close();
            if (shortcut == null)
                return;

            Configuration config = (shortcut.Store as Configuration) ?? NevoSmart.Instance.Config;
            List<NevoAction> actions = new List<NevoAction>();
            Device device = null;
            foreach (KeyLogEvent e in shortcut.Events)
            {
                NevoAction action = null;
                switch (e.EventType)
                {
                    case KeyLogEventType.KeyDown:
                        device = config.FindDevice(e.DeviceRN);
                        action = NevoAction.CreateSendIRDurationAction(device, e.KeyNumber, e.Duration);
                        if (action != null)
                            action.Pick = e.Outron;
                        break;
                    case KeyLogEventType.Delay:
                        action = NevoAction.CreateDelayAction(e.Duration);
                        break;
                    case KeyLogEventType.StopIR:
                        action = NevoAction.CreateStopIRAction(device ?? config.FindDevice(e.DeviceRN));
                        break;
                }
                if (action != null)
                    actions.Add(action);
            }
            actions.Add(NevoAction.CreateCallbackAction(this, OnShortcutFinished));

            lock (_lock)
            {
                _currentShortcut = shortcut;
                _currentAction = null;
                _actions = actions;
                _isExecuting = true;
            }

            if (!NevoActionManager.Singleton.AddActions(actions))
            {
                Debug.WriteLine("RunShortcutManager: action queue busy, shortcut not run: " + shortcut.Label);
                Finish(false, true);
            }
        }

        /// <summary>
        /// Stops a running shortcut: the queued actions are dropped and the IR stopped. The caller
        /// (the dialog's Stop button) closes its dialog itself, so no end is reported.
        /// </summary>
        public void Close()
        {
            if (IsExecuting)
            {
                NevoActionManager.Singleton.RemoveAllActions();
                NevoActionManager.Singleton.StopIR();
                Finish(false, false);
            }
        }

        private void OnNevoActionStatus(NevoActionStatus status, NevoAction action)
        {
            ExecuteNevoAction handler = null;
            lock (_lock)
            {
                if (status == NevoActionStatus.SendIR && _isExecuting && _actions != null && _actions.Contains(action))
                {
                    _currentAction = action;
                    handler = ExecutingNevoAction;
                }
            }
            if (handler != null)
                handler(action);
        }

        private void OnShortcutFinished(object sender)
        {
            Finish(true, true);
        }

        /// <summary>
        /// Ends the run and reports it; a run that went to its end lands on the shortcut's end
        /// state (its target device becomes the current room's device).
        /// </summary>
        private void Finish(bool completed, bool notify)
        {
            Shortcut shortcut;
            ExecuteNevoAction handler;
            lock (_lock)
            {
                if (!_isExecuting)
                    return;
                _isExecuting = false;
                _actions = null;
                _currentAction = null;
                shortcut = _currentShortcut;
                handler = notify ? ExecutingNevoAction : null;
            }

            try
            {
                if (handler != null)
                    handler(null);

                if (completed && shortcut.EndState != null && shortcut.EndState.Target == EndStateType.Device)
                {
                    Room room = NevoSmart.Instance.CurrentRoom;
                    if (room != null)
                    {
                        foreach (Device device in room.Devices)
                        {
                            if (device.RegistrationNumber == shortcut.EndState.TargetDeviceRN)
                            {
                                room.DefaultDevice = device;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RunShortcutManager: " + ex.ToString());
            }
        }
    }
}
