/*
 * Builds and runs the single steps a remote-control command is made of: IR key sends, macro sends
 * with delays between keys, IR stop, page jumps, callbacks, and simple IP or serial requests. Each
 * static factory fills only the fields its action type needs, and returns null (or an empty list,
 * for channel macros) when required input is missing. Execute picks a strategy from the source
 * device's ControlStrategy, or IR when there is no device, and then switches on the action type
 * inside that strategy. The caller must assign BlasterControl, and SimpleIPControl for serial
 * devices, before Execute. The result starts as Failed, and only a branch that gets a success or a
 * known failure replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.NevoCommon.Actions
{
    #region NevoAction

    public class NevoAction
    {
        /// <summary>
        /// Either delimiter character in a channel string is sent as the same DLM key, so "7-1" and
        /// "7.1" build the same macro.
        /// </summary>
        public const string ChannelDelimiters_Dash = "-";
        public const string ChannelDelimiters_Period = ".";
        
        const string ChannelEnterOutron = "ENT";
        const string DelimiterOutron = "DLM";
        
        /// <summary>
        /// Indexed by the digit's value. In CreateChannelMacroList, '7' - '0' = 7 selects "DP7",
        /// the name that MasterControl.Translate turns into a key id.
        /// </summary>
        public static readonly string[] DigitOutrons = new string[] { "DP0", "DP1", "DP2", "DP3", "DP4",
                                                                   "DP5", "DP6", "DP7", "DP8", "DP9" };

        /// <summary>
        /// Default key id of actions that send no key, such as delays, page jumps and callbacks.
        /// </summary>
        public const int InvalidId = -1;
        /// <summary>
        /// Milliseconds of the Delay action placed after each key of a channel macro. Executing a
        /// three-key channel therefore sleeps 3 × 350 = 1050 ms in delays alone.
        /// </summary>
        public const int MacroActionDelay = 350;

        /// <summary>
        /// Public so the caller can assign it before Execute. While it is null, the IR send, macro
        /// and stop branches leave the result at Failed.
        /// </summary>
        public FENTETRO.NevoCommon.Interfaces.IControl BlasterControl;
        /// <summary>
        /// Checked by the serial strategy before it sends. While it is null, that strategy sends
        /// nothing and the result stays Failed.
        /// </summary>
        public FENTETRO.NevoCommon.Interfaces.IIPControl SimpleIPControl;

        ActionType _actionType;
        NevoActionCallback _callback;
        object _callbackSender;
        int _duration = 0;
        int _keyId = InvalidId;
        bool _macroMode = false;
        string _pick = string.Empty;
        string _targetPageName = String.Empty;
        string _url = String.Empty;
        Device _sourceDevice = null;

		/// <summary>
		/// Filled only by CreateSimpleSerialAction; every other action keeps the empty string and a
		/// port of -1.
		/// </summary>
		string _ip = string.Empty;
		int _port = -1;
        #region Constructors

        /// <summary>
        /// The type stays ActionType.None until a factory sets it. Execute has no branch for None
        /// and returns Failed.
        /// </summary>
        public NevoAction()
        {
        }

        public NevoAction(ActionType actionType)
        {
            _actionType = actionType;
        }

        #endregion

		public string IP
		{
			get
			{
				return this._ip;
			}
		}
		
		public int Port
		{
			get
			{
				return this._port;
			}
		}

        #region Properties

        public ActionType ActionType
        {
            get
            {
                return _actionType;
            }
        }

        public int Duration
        {
            get
            {
                return _duration;
            }
        }

        /// <summary>
        /// True for CreateSendIRAction with macro set, and for CreateSendIRDurationAction when the
        /// duration is exactly 0.
        /// </summary>
        public bool IsMacro
        {
            get
            {
                return _macroMode;
            }
        }

        public string JumpPageName
        {
            get
            {
                return _targetPageName;
            }
        }

        public int KeyId
        {
            get
            {
                return _keyId;
            }
        }

        /// <summary>
        /// Settable after creation; among the factories, only the simple IP and serial ones fill
        /// it.
        /// </summary>
        public string Pick
        {
            get
            {
                return _pick;
            }
            set
            {
                _pick = value;
            }
        }

        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public Device SourceDevice
        {
            get
            {
                return _sourceDevice;
            }
        }
        
        #endregion // Properties

        #region Factory

        /// <summary>
        /// Returns null unless both sender and callback are given. The action carries no device, so
        /// Execute runs it through the IR strategy, which invokes the callback with the stored
        /// sender.
        /// </summary>
        public static NevoAction CreateCallbackAction(object sender, NevoActionCallback callback)
        {
            NevoAction action = null;

            if (sender != null && callback != null)
            {
                action = new NevoAction(ActionType.Callback);

                action._callbackSender = sender;
                action._callback = callback;
            }

            return action;
        }

        /// <summary>
        /// Turns a channel string into alternating key-send and 350 ms delay actions, all as
        /// SendIRMacro. Example with "7.1": DP7 send, delay, DLM send, delay, DP1 send, delay, then
        /// the enter key and a delay if the tuning behavior names one.
        /// </summary>
        public static List<NevoAction> CreateChannelMacroList(Device device, string channel, TuningBehavior tuningBehavior)
        {
            List<NevoAction> actions = new List<NevoAction>();

            if (device != null &&
                device.CodeSet != null &&
                tuningBehavior != null &&
                !string.IsNullOrEmpty(channel))
            {
                // Stays Unknown when the device has no blaster; Translate still receives it.
                BlasterVariant blasterVariant = BlasterVariant.Unknown;
                Blaster blaster = device.GetBlaster();
                if (blaster != null)
                {
                    blasterVariant = blaster.Variant;
                } //if

                // Characters that are neither digits nor delimiters add nothing, so "12 A" yields
                // only the keys for 1 and 2.
                foreach (char ch in channel)
                {
                    if (Char.IsDigit(ch))
                    {
                        string outron = DigitOutrons[ch - '0'];
                        // Digit keys are added whatever id Translate returns. Delimiter and enter
                        // keys, below, are added only when their id is positive.
                        int keyId =
                            MasterControl.Instance.Translate(blasterVariant,
                                                             device.CodeSet[0],
                                                             outron);
                        actions.Add(NevoAction.CreateSendIRAction(device, keyId, true)); 
                        actions.Add(CreateDelayAction(MacroActionDelay));
                        Debug.DebugWriteLine("+ ++++++++++ CreateChannelMacroList: adding KeyId = " + keyId);
                    }
                    else if (ChannelDelimiters_Period.Contains(ch) || ChannelDelimiters_Dash.Contains(ch))
                    {
                        int keyId =  MasterControl.Instance.Translate(blasterVariant,
                                                                      device.CodeSet[0],
                                                                      DelimiterOutron);

                        // When the code set maps DLM to no positive id, the delimiter is skipped,
                        // so "7.1" sends 7 and then 1 directly.
                        if (keyId > 0)
                        {
                            actions.Add(CreateSendIRAction(device, keyId, true));
                            actions.Add(CreateDelayAction(MacroActionDelay));
                            Debug.DebugWriteLine("+ ++++++++++ CreateChannelMacroList: adding KeyId = " + keyId);
                        }
                    }
                }

                // The enter key is appended last, after all channel characters.
                if (!string.IsNullOrEmpty(tuningBehavior.EnterKeyPick))
                {
                    int keyId =
                        MasterControl.Instance.Translate(blasterVariant,
                                                         device.CodeSet[0],
                                                         tuningBehavior.EnterKeyPick);
                    if (keyId > 0)
                    {
                        actions.Add(CreateSendIRAction(device, keyId, true));
                        actions.Add(CreateDelayAction(MacroActionDelay));
                        Debug.DebugWriteLine("+ ++++++++++ CreateChannelMacroList: adding KeyId = " + keyId);
                    }
                }
            }

            // Empty, never null, when the device, its CodeSet, the tuning behavior or the channel
            // is missing.
            return actions;
        }

        /// <summary>
        /// A delay action has no device, so Execute runs it through the IR strategy, where it
        /// sleeps for the given milliseconds.
        /// </summary>
        public static NevoAction CreateDelayAction(int delay)
        {
            return new NevoAction() { _actionType = ActionType.Delay, _duration = delay };
        }
        
        /// <summary>
        /// Returns null when the device is null or the page name is empty. The name is matched
        /// exactly against the device's pages only at Execute time.
        /// </summary>
        public static NevoAction CreatePageJumpAction(Device device, string pageName)
        {
            NevoAction action = null;

            if (device != null &&
                !string.IsNullOrEmpty(pageName))
            {
                action = new NevoAction();

                action._sourceDevice = device;
                action._targetPageName = pageName;

                action._actionType = ActionType.PageJump;
            }

            return action;
        }

        /// <summary>
        /// The macro flag chooses SendIRMacro, which is sent without a duration, over SendIR, which
        /// passes _duration (0 here) to the blaster.
        /// </summary>
        public static NevoAction CreateSendIRAction(Device device, int keyId, bool macro)
        {
            NevoAction action = null;

            if (device != null)
            {
                action = new NevoAction();

                action._actionType = macro ? ActionType.SendIRMacro : ActionType.SendIR;

                action._sourceDevice = device;

                action._keyId = keyId;

                action._macroMode = macro;
            }

            return action;
        }

        /// <summary>
        /// A positive duration gives SendIRDuration, which carries the duration. Zero or less gives
        /// SendIRMacro, and IsMacro is true only for exactly 0: with -5 the type is SendIRMacro but
        /// IsMacro is false.
        /// </summary>
        public static NevoAction CreateSendIRDurationAction(Device device, int keyId, int duration)
        {
            NevoAction action = null;

            if (device != null)
            {
                action = new NevoAction();

                action._actionType = duration > 0 ? ActionType.SendIRDuration : ActionType.SendIRMacro;

                action._sourceDevice = device;

                action._keyId = keyId;

                action._duration = duration;

                action._macroMode = (duration == 0); // NOTE: not exactly a reliable way to determine
            }

            return action;
        }

        /// <summary>
        /// No source device is stored, so Execute falls back to the IR strategy and sends StopIR
        /// through BlasterControl.
        /// </summary>
        public static NevoAction CreateStopIRAction(Device device)
        {
            NevoAction action = null;

            if (device != null)
            {
                action = new NevoAction();

                action._actionType = ActionType.StopIR;
            }

            return action;
        }

        /// <summary>
        /// Stores pick and URL as given, with no check that either is set; only a null device
        /// yields null.
        /// </summary>
        public static NevoAction CreateSimpleIPAction(Device device, string pick, string URL)
        {
            if (device == null)
            {
                return null;
            }

            NevoAction action = new NevoAction()
            {
                _actionType = ActionType.SendSimpleHTTP,
                _sourceDevice = device,
                _pick = pick,
                _url = URL
            };
            return action;
        }

        /// <summary>
        /// Builds the request text with MasterControl.MakeSimple and takes the address and port
        /// from the device and MasterControl.
        /// </summary>
        public static NevoAction CreateSimpleSerialAction(Device device, string pick)
        {
            if (device == null)
            {
                return null;
            }

            NevoAction action = new NevoAction()
            {
                _actionType = ActionType.SendSimpleSerial,
                _sourceDevice = device,
                _pick = pick,
                _url = MasterControl.Instance.MakeSimple(device, pick)

            };
			action._ip = device.IPAddress;
			action._port = MasterControl.Instance.GetSimplePort(device);	
			// The action is kept only when the IP is non-null, the port is not -1 and the built
			// text is non-null; otherwise the caller gets null.
			if (action._ip != null && action._port != -1 && action._url != null)
			{
				return action;
			}
			else
			{
				return null;
			}
		}

        #endregion // Factory

        #region Execution

        /// <summary>
        /// Maps the blaster's ServiceResult onto ActionResult. Success becomes Success,
        /// connection-type errors become NoConnection, and any other result (for example
        /// BlasterError) keeps the incoming Failed.
        /// </summary>
        void ExecuteIRStrategy(ref ActionResult result)
        {
            try
            {
                switch (_actionType)
                {
                    case ActionType.SendIR:
                    case ActionType.SendIRDuration:
					{	if (BlasterControl != null)
						{
	                        ServiceResult serviceResult = BlasterControl.SendIR(_sourceDevice.CodeSet, _keyId, _duration);
							if (serviceResult == ServiceResult.Success)
							{
								result = ActionResult.Success;
							}
							else
							if (serviceResult == ServiceResult.WiFiConnectionError ||
								serviceResult == ServiceResult.ServiceError ||
								serviceResult == ServiceResult.Error)
							{
								result = ActionResult.NoConnection;
							}
						} //if BlasterControl
                    }  //case ActionType.SendIR || ActionType.SendIRDuration
                    break;

                    case ActionType.SendIRMacro:
                    {
						if (BlasterControl != null)
						{
	                        ServiceResult serviceResult = BlasterControl.SendIRMacro(_sourceDevice.CodeSet, _keyId);
	 						if (serviceResult == ServiceResult.Success)
							{
								result = ActionResult.Success;
							}
							else
							if (serviceResult == ServiceResult.WiFiConnectionError ||
								serviceResult == ServiceResult.ServiceError ||
								serviceResult == ServiceResult.Error)
							{
								result = ActionResult.NoConnection;
							}
						}	// if (BlasterControl != null)
                    } // case ActionType.SendIRMacro:
                    break;

                    case ActionType.StopIR:
                    {
						if (BlasterControl != null)
						{
	                        // For StopIR, only WiFiConnectionError and ServiceError count as
	                        // NoConnection; a plain Error leaves Failed.
	                        ServiceResult serviceResult = BlasterControl.StopIR();
							if (serviceResult == ServiceResult.Success)
							{
								result = ActionResult.Success;
							}
							else
							if (serviceResult == ServiceResult.WiFiConnectionError || serviceResult == ServiceResult.ServiceError)
							{
								result = ActionResult.NoConnection;
							}
						} //if BlasterControl
					}  //case ActionType.StopIR
                    break;

                    case ActionType.Delay:
                    {
                        // Blocks the calling thread for the whole duration, so a macro list run on
                        // one thread takes the sum of its delays.
                        System.Threading.Thread.Sleep(_duration);
                        result = ActionResult.Success;
                    }	// case ActionType.Delay
                    break;

                    case ActionType.PageJump:
                    {
                        if (_sourceDevice != null)
                        {
                            Page[] pages = _sourceDevice.Pages;
                            if (pages != null)
                            {
                                // Takes the first page whose Name is exactly equal. With no match,
                                // DefaultPage is left unchanged and the result stays Failed.
                                Page page = pages.Where(page1 => page1.Name == _targetPageName).FirstOrDefault();
                                if (page != null)
                                {
                                    _sourceDevice.DefaultPage = page;
                                    result = ActionResult.Success;
                                }
                            }
                        }
                    }	// case ActionType.PageJump
                    break;

                    case ActionType.Callback:
                    {
                        // Runs synchronously on the calling thread; the result is not changed by
                        // the callback.
                        if (_callback != null)
                            _callback(_callbackSender);
                    }	// case ActionType.Callback
                    break;
                } // switch (_actionType)
            } // try
            catch (Exception exception)
            {
                // Any exception is only logged; the result keeps whatever value it had when the
                // exception was thrown.
                Debug.WriteLine(exception.ToString());
            }
        }

        void ExecuteSimpleHTTPStrategy(ref ActionResult result)
        {
        }

        /// <summary>
        /// Handles the three IR send types, Delay and Callback; other action types leave the result
        /// unchanged.
        /// </summary>
        void ExecuteSimpleSerialStrategy(ref ActionResult result)
        {
            try
            {
                switch (_actionType)
                {
                    case ActionType.SendIR:
                    case ActionType.SendIRMacro:
                    case ActionType.SendIRDuration:
                    {
						if (SimpleIPControl != null)
						{

	                        ServiceResult serviceResult = BlasterControl.SendIR(_sourceDevice.CodeSet, _keyId, _duration);
							if (serviceResult == ServiceResult.Success)
							{
								result = ActionResult.Success;
							}
							else
							if (serviceResult == ServiceResult.WiFiConnectionError ||
								serviceResult == ServiceResult.ServiceError ||
								serviceResult == ServiceResult.Error)
							{
								result = ActionResult.NoConnection;
							}
						}
                    }  //case ActionType.SendIR || ActionType.SendIRMacro || ActionType.SendIRDuration
                    break;

                    case ActionType.Delay:
                    {
                        System.Threading.Thread.Sleep(_duration);
                        result = ActionResult.Success;
                    }	
					break;	// case ActionType.Delay

                    case ActionType.Callback:
					{
                        if (_callback != null)
                        {
                            _callback(_callbackSender);
                        }                    
                    }	// case ActionType.Callback
                    break;
                } // switch
            } // try
            catch (Exception exception)
            {
                Debug.WriteLine(exception.ToString());
            }                
        }	// private void ExecuteSimpleSerialStrategy(ref ActionResult result) 

        /// <summary>
        /// Returns Failed for action types the chosen strategy does not handle, and for any branch
        /// that ends without a known outcome.
        /// </summary>
        public ActionResult Execute()
        {
            ActionResult result = ActionResult.Failed;

            // Actions built without a device (delay, stop, callback) always take the IR path.
            ControlStrategy controlStrategy = ControlStrategy.IR;
            if (_sourceDevice != null)
            {
                controlStrategy = _sourceDevice.ControlStrategy;
            }

            switch (controlStrategy)
            {
                case ControlStrategy.SimpleHTTP:
                    ExecuteSimpleHTTPStrategy(ref result);
                    break;
                case ControlStrategy.SimpleSerial:
                    ExecuteSimpleSerialStrategy(ref result);
                    break;
                case ControlStrategy.IR:
                case ControlStrategy.NetworkPlayer: // should not happened
                    ExecuteIRStrategy(ref result);
                    break;
            }

            return result;
        }
        #endregion // Execution

        #region Nested Types

		/// <summary>
		/// Receives the sender stored by CreateCallbackAction.
		/// </summary>
		public delegate void NevoActionCallback(object sender);

        #endregion // Nested Types
    }

    #endregion // NevoAction
}
