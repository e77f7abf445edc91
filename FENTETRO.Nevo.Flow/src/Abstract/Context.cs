/*
 * Holds the services a flow works on, plus a stack of IState objects whose top is the current
 * state. SetState pushes a state. Handle runs the top state's Handle on a background task and then
 * raises RequestRedraw, writing any exception to debug output instead of rethrowing it. Rollback,
 * Reload and RemoveLastState pop the stack, and Rollback then tells the newly exposed state which
 * state was left. Derived classes supply Init.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Flow.Abstract
{
    public abstract class Context : IContext
    {
        #region FIELDS
        /// <summary>
        /// Set only by the longer constructor; it stays null when the shorter constructor is used.
        /// </summary>
        protected IActionManager _actionManager = null;
        protected Configuration _config = null;
        protected IControl _control = null;
        protected IDeviceManager _devmgr = null;     
        protected Location _location = null;
        protected Room _room = null;
        protected ISetup _setup = null;
        protected User _user = null;
        /// <summary>
        /// Neither constructor sets this; it is assigned only through the WiFiManager property.
        /// </summary>
        protected IWiFiManager _wifiManager = null;

        /// <summary>Collection of states. Last used state is on top.</summary>
        protected Stack<IState> _stateCollection = new Stack<IState>();

        public string Icon = String.Empty;
        public string Label;
        public string Name;
        #endregion

        #region CONSTRUCTOR
        protected Context(ISetup setup, IControl control, IDeviceManager devmgr,
            Location location, User user, Room room, Configuration config)
        {
            _setup = setup;
            _control = control;
            _devmgr = devmgr;
            _location = location;
            _user = user;
            _room = room;
            _config = config;
        }

        /// <summary>Constructor with IActionManager for Actions.</summary>
        protected Context(ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr,
            Location location, User user, Room room, Configuration config)
        {
            _setup = setup;
            _control = control;
            _devmgr = devmgr;
            _actionManager = actionMgr;
            _location = location;
            _user = user;
            _room = room;
            _config = config;
        }
        #endregion

        #region PROPERTIES
        public IActionManager ActionMgr
        {
            get { return _actionManager; }
        }

        public Configuration Config
        {
            get { return _config; }
        }

        public IControl Control
        {
            get { return _control; }
        }

        public IState CurrentState
        {
            // Stack.Peek throws InvalidOperationException on an empty stack, so any member that
            // reads CurrentState needs at least one state pushed first.
            get { return _stateCollection.Peek(); }
        }

        public IDeviceManager DevMgr
        {
            get { return _devmgr; }
        }

        public Location Location
        {
            get { return _location; }
        }

        public Room Room
        {
            get { return _room; }
        }

        public ISetup Setup
        {
            get { return _setup; }
        }

        public User User
        {
            get { return _user; }
        }

        public IWiFiManager WiFiManager
        {
            get { return _wifiManager; }
            set { _wifiManager = value; }
        }

        #endregion

        #region METHODS
        public void Handle()
        {
            // The null test only catches a null state that was pushed; an empty stack already
            // throws inside CurrentState.
            Debug.DebugWriteLine("Handle(): " + (CurrentState == null ? String.Empty : CurrentState.ToString()));
            //Run the task to handle
            Task HandleTask = Task.Factory.StartNew(() =>
            {
                // The task is not awaited, so Handle returns before the state has run. Redraw
                // fires on the task's thread, and only when the state's Handle completes without
                // throwing.
                try
                {
                    CurrentState.Handle(this);
                    Redraw();
                }
                catch (Exception ex)
                {
                    Debug.DebugWriteLine(" -- Context.cs Handle(): " + ex.ToString());
                }
            });
        }

        public abstract void Init();

        public virtual void Rollback()
        {
            // Example: with stack [A, B] and B on top, B is popped and A.OnBack(this, B) is
            // called. With only one state, the pop empties the stack and CurrentState throws.
            IState tempState = _stateCollection.Pop();
            this.CurrentState.OnBack(this, tempState);
        }

        public virtual void SetState(IState state)
        {
            _stateCollection.Push(state);
        }
        #endregion

        #region EVENTS
        #region RequestRedraw
        public event RequestRedrawEventHandler RequestRedraw;
        public delegate void RequestRedrawEventHandler();

        public virtual void Redraw()
        {
            // With no subscribers the event is null, so Redraw does nothing.
            if (this.RequestRedraw != null)
                RequestRedraw();
        }
        #endregion

        #region Reload
        /// <summary>
        /// Pops the last state off the stack and re-runs it through Handle()
        /// </summary>
        public virtual void Reload()
        {
            // After the pop, Handle runs whichever state is now on top: with [A, B], A is handled,
            // not B.
            this._stateCollection.Pop();
            this.Handle();
        }
        #endregion

        #region RemoveLastState
        /// <summary>
        /// Pops the last state off the stack and does nothing else
        /// </summary>
        public virtual void RemoveLastState()
        {
            // Nothing is handled or redrawn, so the new top stays current until Handle is called
            // again.
            this._stateCollection.Pop();
        }
        #endregion

        #endregion
    }
}
