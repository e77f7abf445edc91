/*
 * Shared base for the add-device code-test states. It loads a codeset into the blaster, keeps
 * per-code test and success counts, and turns the chosen code into a configured device.
 * SetCurrentCodeToBlaster resets a code's counters and tries SetBlasterBinary on local sources
 * first. If no key map results, it downloads the code online. CreateDevice either updates
 * ctx.CurrentDevice or builds, stores and associates a new one, fills missing icons and labels
 * through UpdatePages, and registers the device with the device manager. Handle serves the
 * requests every derived state shares and sets _isHandled so an override knows whether to
 * continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public abstract class CodeTestStateBase : IState
    {
        #region Fields (5)

        /// <summary>
        /// Number of verdicts (worked or failed) per codeset. SetCurrentCodeToBlaster sets a code's
        /// entry to zero before testing, so derived states can increment it with the indexer
        /// without a missing-key exception.
        /// </summary>
        protected Dictionary<String, int> _testedCount = new Dictionary<string, int>();
        /// <summary>
        /// Number of test functions per codeset reported as working; it is also zeroed in
        /// SetCurrentCodeToBlaster.
        /// </summary>
        protected Dictionary<String, int> _workedCount = new Dictionary<string, int>();
        /// <summary>
        /// True when the blaster already held the code under test before SetCurrentCodeToBlaster
        /// ran. Such a code is neither downloaded again nor removed by
        /// RemoveCurrentCodeFromBlaster.
        /// </summary>
        protected bool _isCodeToTestInBlaster = false;
        /// <summary>
        /// Derived Handle accepts a code after this many worked functions, or after all of them
        /// when the code has fewer than four.
        /// </summary>
        protected const int WORKED_COUNT_LIMIT = 4;
        /// <summary>
        /// Set by Handle when one of the shared requests used up the call; overriding Handle
        /// methods check it after base.Handle and stop if it is true.
        /// </summary>
        protected bool _isHandled = false;

        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Gets total number of tested functions
        /// </summary>
        public int TotalTestedCount
        {
            get
            {
                if (_testedCount == null || _testedCount.Count == 0)
                {
                    return 0;
                }

                // Sums the counts over every codeset, e.g. {A:2, B:3} gives 5; a null or empty map
                // gives 0.
                int count = 0;
                foreach (string key in _testedCount.Keys)
                {
                    count += _testedCount[key];
                }
                return count;
            }
        }

        #endregion Properties

        #region Methods (13)

        // Private Methods (1) 

        private void UpdatePages(DeviceContext ctx, Device device)
        {
            // For each control without an icon, looks up the function id that the blaster variant
            // maps the control's event pick to, and fills in its icon and label from the
            // resources; then resolves the Default show mode of every control.
            Page[] pages = device.Pages;
            // Outron is the variant used when the room has no blaster.
            BlasterVariant variant = BlasterVariant.Outron;
            if (ctx.Room.Blaster != null)
            {
                variant = ctx.Room.Blaster.Variant;
            }

            foreach (Page page in pages)
            {
                foreach (Control control in page.Controls)
                {                    
                    if (String.IsNullOrEmpty(control.Icon) && control.Events.Count > 0)
                    {
                        // Prefers the center-anchored event and falls back to the first; the
                        // Events.Count check above keeps Events[0] in range.
                        Event @event = control.Events.FirstOrDefault(v => v.Anchor == Anchor.Center) ?? control.Events[0];
                        int keyId = MasterControl.Instance.GetFuncIdByOutron(variant, @event.Pick);
                        string icon = FENTETRO.Services.Managers.KeyEditManager.Singleton.GetResourceFunctionIcon(keyId);
                        string label = FENTETRO.Services.Managers.KeyEditManager.Singleton.GetResourceFunctionLabel(keyId);
                        // The label is touched only when labels are allowed, the resource has a
                        // label and the control already has one; an empty control label stays
                        // empty.
                        if ((control.EditRestriction & EditRestriction.NoLabel) == 0 && !String.IsNullOrEmpty(label) && !String.IsNullOrEmpty(control.Label))
                        {
                            if ((control.EditRestriction & EditRestriction.LabelChangeRestriction) == 0)
                            {
                                control.Label = label;
                            }
                            else
                            {
                                // With LabelChangeRestriction set, the label is kept and only that
                                // restriction flag is cleared.
                                control.EditRestriction = control.EditRestriction & ~EditRestriction.LabelChangeRestriction;
                            }
                        }
                        if (!String.IsNullOrEmpty(icon))
                        {
                            control.Icon = icon;
                            control.ShowMode = ShowMode.IconLabel;
                        }
                    }
                    // Runs for every control, including those given an icon above: Default becomes
                    // IconLabel when an icon exists, LabelOnly otherwise.
                    if (control.ShowMode == ShowMode.Default)
                    {
                        if (!String.IsNullOrEmpty(control.Icon))
                        {
                            control.ShowMode = ShowMode.IconLabel;
                        }
                        else
                        {
                            control.ShowMode = ShowMode.LabelOnly;
                        }
                    }
                }
            }
        }

        // Protected Methods (9) 

        // Creates device and adds it to the backend store and database
        protected void CreateDevice(DeviceContext ctx)
        {
            // Paired with OnWait(false) at the end; because the catch only logs, the false call
            // also runs after an exception.
            ctx.OnWait(true);
            try
            {
                if (ctx.CurrentDevice != null)
                {
                    // The existing device's properties change while SuppressEvents is set, and
                    // FireUpdate is called once after it is cleared.
                    ctx.CurrentDevice.SuppressEvents = true;
                    ctx.CurrentDevice.Brand = ctx.Brand;
                    // The type letter is the first character of the codeset when one is set, e.g.
                    // codeset "T1234" gives "T"; otherwise the letter chosen earlier in the flow
                    // is used.
                    ctx.CurrentDevice.DeviceType = !String.IsNullOrEmpty(ctx.Codeset) ? ctx.Codeset[0].ToString() : ctx.TypeLetter;
                    // A non-empty subtype name takes precedence over the type name.
                    if (ctx.SubTypeName != null && ctx.SubTypeName != string.Empty)
                    {
                        ctx.CurrentDevice.DeviceTypeName = ctx.SubTypeName;
                    }
                    else
                    {
                        ctx.CurrentDevice.DeviceTypeName = ctx.TypeName;
                    }
                    ctx.CurrentDevice.CodeSet = !String.IsNullOrEmpty(ctx.Codeset) ? ctx.Codeset : string.Empty;
                    ctx.CurrentDevice.SuppressEvents = false;
                    ctx.CurrentDevice.FireUpdate();
                }
                else
                {
                    Device device = new Device();
                    device.Brand = ctx.Brand;
                    device.Label = ctx.TypeName;
                    device.Name = ctx.TypeName;
                    device.CodeSet = !String.IsNullOrEmpty(ctx.Codeset) ? ctx.Codeset : string.Empty;
                    device.DeviceType = !String.IsNullOrEmpty(ctx.Codeset) ? ctx.Codeset[0].ToString() : ctx.TypeLetter;
                    if (ctx.SubTypeName != null && ctx.SubTypeName != string.Empty)
                    {
                        device.DeviceTypeName = ctx.SubTypeName;
                    }
                    else
                    {
                        device.DeviceTypeName = ctx.TypeName;
                    }
                    // Places the new device after the room's existing devices, e.g. three devices
                    // give order 3.
                    device.Order = ctx.Room.Devices.Length;

                    // CurrentDevice is assigned here so the rest of the method works on the same
                    // object in both branches.
                    ctx.CurrentDevice = device;
                    ctx.Config.AddItem(device);
                    device.Associate(ctx.Room, ctx.User);
                }
                if (ctx.CurrentBlaster != null)
                {
                    // When a codeset binary is loaded, it is registered with MasterControl, and
                    // the device is associated with the configured blaster of the same variant, if
                    // there is one.
                    MasterControl.Instance.AddCodeset(ctx.CurrentBlaster); // put current codeset

                    Blaster blaster = ctx.Config.FindBlaster(ctx.CurrentBlaster.Variant);
                    if (blaster != null)
                    {
                        ctx.CurrentDevice.Associate(blaster);
                    }
                }
                Debug.DebugWriteLine(String.Format("Created a new device, room: {0}, device: {1} ({2}, {3})",
                    ctx.Room.Name,
                    ctx.CurrentDevice.Label,
                    ctx.CurrentDevice.CodeSet,
                    ctx.CurrentDevice.Template));

                UpdatePages(ctx, ctx.CurrentDevice);

                // An empty serial number is passed when no codeset binary is loaded.
                string blasterSerialNumber = ctx.CurrentBlaster != null ? ctx.CurrentBlaster.Blaster : string.Empty;
                // A failed AddDevice is only logged; NewDeviceAdded is still set below.
                if (ctx.DevMgr.AddDevice(ctx.CurrentDevice, blasterSerialNumber) == ServiceResult.Success)
                {
                    Debug.DebugWriteLine("New device added to blaster for : " + ctx.Codeset);
                }
                else
                {
                    Debug.WriteLine("Failed to add new device to blaster for : " + ctx.Codeset);
                }
                ctx.NewDeviceAdded = true;
            }
            catch (Exception e)
            {
                Debug.WriteLine("ERROR: CreateDevice: " + e.ToString());
            }
            ctx.OnWait(false);
        }

        // Abstract member
        abstract protected void Initialize(DeviceContext ctx);

        // Removes code from the blaster store and from blaster itself
        protected void RemoveCurrentCodeFromBlaster(DeviceContext ctx, string code)
        {
            // Codes that were already in the blaster before testing are left there. CurrentBlaster
            // is cleared before removal, so after this call no binary is current.
            if (!_isCodeToTestInBlaster)
            {
                try
                {
                    Debug.DebugWriteLine(String.Format("RemoveCodeset {0}", code));
                    ctx.CurrentBlaster = null;
                    ctx.Control.RemoveCodeset(code);
                    
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        // Abstract member
        abstract protected void MoveForward(DeviceContext ctx);

        // Abstract member
        abstract protected bool RetrieveCodes(DeviceContext ctx);

        // Sets current code to blaster. The code should be in MyBlaster store
        // To download from a server, first remove the code it is already there
        protected bool SetCurrentCodeToBlaster(DeviceContext ctx, string code)
        {
            bool retVal = false;
            // Must be read before SetBlasterBinary, which uses it to choose between downloading
            // the code and reusing the resident one.
            _isCodeToTestInBlaster = ctx.Control.HasCodeset(code);
            // Resetting both counters restarts the tallies of a code that is tested again.
            _testedCount[code] = 0;
            _workedCount[code] = 0;

            ctx.OnWait(true);

            Debug.DebugWriteLine(String.Format("Current code: {0}, in blaster: {1}", code, _isCodeToTestInBlaster));

            // First attempt uses local sources: the MasterControl cache, then setup data, or the
            // code already in the blaster.
            retVal = SetBlasterBinary(ctx, true, code);

            try
            {
                // A key map already attached to CurrentBlaster is accepted as is. Otherwise the
                // key map is read from the blaster, and a missing or empty map triggers the online
                // attempt.
                if (ctx.CurrentBlaster != null && ctx.CurrentBlaster.KeyMap == null)
                {
                    ctx.CurrentBlaster.KeyMap = ctx.Control.GetKeyMap(code);

                    if (ctx.CurrentBlaster.KeyMap == null || ctx.CurrentBlaster.KeyMap.Length == 0)
                    {
                        // The online attempt removes the code (unless it was resident) and
                        // downloads the online codeset. The result is true only if a non-empty key
                        // map can then be read.
                        retVal = SetBlasterBinary(ctx, false, code);

                        if (retVal && ctx.CurrentBlaster != null && ctx.Control != null)
                        {
                            ctx.CurrentBlaster.KeyMap = ctx.Control.GetKeyMap(code);
                            if (ctx.CurrentBlaster.KeyMap != null && ctx.CurrentBlaster.KeyMap.Length != 0)
                            {
                                Debug.DebugWriteLine("################### Successful online download for " + code);
                                retVal = true;
                            }
                            else
                            {
                                Debug.WriteLine("*********** Error: could not get keymap!!!");
                                retVal = false;
                            }
                        }
                        else
                        {
                            retVal = false;
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; retVal keeps the last value assigned before the
                // throw.
                Debug.WriteLine(e.ToString());
            }
            ctx.OnWait(false);

            return retVal;
        }

        /// <summary>
        /// Sets ctx.CurrentBlaster to the codeset binary and, unless the code is already resident,
        /// downloads it to the blaster. Returns true on a successful download, or whenever a
        /// resident code is reused.
        /// </summary>
        protected bool SetBlasterBinary(DeviceContext ctx, bool local, string code)
        {
            bool retVal = false;
            BlasterVariant variant = BlasterVariant.Outron;
            if (ctx.Room.Blaster != null)
            {
                variant = ctx.Room.Blaster.Variant;
            }

            if (local)
            {
                if (!_isCodeToTestInBlaster)
                {
                    try
                    {
                        // Lookup order is the MasterControl cache for the variant, then
                        // ctx.Setup.GetCodesetData.
                        BlasterBinary blasterBinary = MasterControl.Instance.GetCodeset(variant, code);
                        if (blasterBinary == null)
                        {
                            ctx.CurrentBlaster = ctx.Setup.GetCodesetData(code);
                            Debug.DebugWriteLine(String.Format("SetCurrentCodeToBlaster: blaster binary retrieved: {0} bytes",
                                ctx.CurrentBlaster.Binary == null ? 0 : ctx.CurrentBlaster.Binary.Length));
                        }
                        else
                        {
                            ctx.CurrentBlaster = blasterBinary;
                            Debug.DebugWriteLine(String.Format("SetCurrentCodeToBlaster: blaster binary exists: {0} bytes",
                                ctx.CurrentBlaster.Binary == null ? 0 : ctx.CurrentBlaster.Binary.Length));
                        }

                        if (ctx.CurrentBlaster != null)
                        {
                            // If no binary was found, retVal stays false; otherwise the result
                            // depends only on the Download result.
                            ServiceResult result = ctx.Control.Download(code, ctx.CurrentBlaster.Binary);
                            if (result == ServiceResult.Success)
                            {
                                retVal = true;
                            }
                            else
                            {
                                retVal = false;
                            }

                            Debug.DebugWriteLine(String.Format("SetCurrentCodeToBlaster: DownloadCodeset result = {0}", result));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("SetCurrentCodeToBlaster: DownloadCodeset result = exception");
                        Debug.WriteLine(e.ToString());
                    }
                }
                else
                {
                    // Nothing is downloaded for a resident code. The binary is reloaded only when
                    // CurrentBlaster is missing or holds a different codeset, and the result is
                    // true whether or not the lookups found anything.
                    if (ctx.CurrentBlaster == null || ctx.CurrentBlaster.Codeset == null || !ctx.CurrentBlaster.Codeset.Equals(code))
                    {
                        BlasterBinary blasterBinary = MasterControl.Instance.GetCodeset(variant, code);
                        if (blasterBinary == null)
                        {
                            ctx.CurrentBlaster = ctx.Setup.GetCodesetData(code);
                        }
                        else
                        {
                            ctx.CurrentBlaster = blasterBinary;
                        }
                    }
                    retVal = true;
                }
            }
            else
            {
                try
                {
                    // The local copy is removed before the server binary is downloaded;
                    // RemoveCurrentCodeFromBlaster skips resident codes.
                    RemoveCurrentCodeFromBlaster(ctx, code);

                    ctx.CurrentBlaster = ctx.Setup.GetOnlineCodesetData(code);
                    if (ctx.CurrentBlaster != null)
                    {
                        ServiceResult result = ctx.Control.Download(code, ctx.CurrentBlaster.Binary);
                        Debug.DebugWriteLine(String.Format("SetCurrentCodeToBlaster ONLINE: DownloadCodeset result = {0}", result));
                        if (result == ServiceResult.Success)
                        {
                            retVal = true;
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("SetCurrentCodeToBlaster: DownloadCodeset result = exception");
                    Debug.WriteLine(e.ToString());
                }
            }
            return retVal;
        }        
        #endregion Methods
        #region IState Members

        public virtual void Handle(IContext context)
        {
            // Reset on every call so an override sees only this call's outcome.
            _isHandled = false;
            DeviceContext ctx = (DeviceContext)context;

            // Requests are checked in a fixed order and only the first set flag is served; each
            // served flag is cleared so the request is not repeated on the next call.
            if (ctx.IsNoConnection)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine("$$$$$$ Add Device : No IR Bridge Connection");
                ctx.OnNoConnection(ctx.IsNoConnection);
                ctx.IsNoConnection = false;
                _isHandled = true;
                return;
            }
            if (ctx.IsCodeSearchSelected)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine("$$$$$$ Add Device : Code Search");
                ctx.IsCodeSearchSelected = false;
                // The state is switched only when needed, then the call is dispatched again
                // through the context.
                if (!(ctx.CurrentState is CodeSearchState))
                {
                    ctx.SetState(new CodeSearchState());
                }

                ctx.Handle();
                _isHandled = true;
                return;
            }
            if (ctx.IsModelSearchSelected)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine("$$$$$$ Add Device : Model Search");
                if (!(ctx.CurrentState is ModelNumberSearchState))
                {
                    ctx.SetState(new ModelNumberSearchState());
                }
                ctx.IsModelSearchSelected = false;
                ctx.Handle();
                _isHandled = true;
                return;
            }
            if (ctx.IsStartIrRequested)
            {
                // The IR send goes through the action manager when one exists, otherwise straight
                // to Control.
                if (ctx.ActionMgr != null)
                {
                    ctx.ActionMgr.SendIR(ctx.Codeset, ctx.FunctionId, 0);
                }
                else
                {
                    ctx.Control.SendIR(ctx.Codeset, ctx.FunctionId, 0);
                }
                ctx.IsStartIrRequested = false;
                _isHandled = true;
                return;
            }
            if (ctx.IsStopIrRequested)
            {
                if (ctx.ActionMgr != null)
                {
                    ctx.ActionMgr.StopIR();
                }
                else
                {
                    ctx.Control.StopIR();
                }
                ctx.IsStopIrRequested = false;
                _isHandled = true;
                return;
            }
        }
        public abstract void OnBack(IContext context, IState fromState);

        #endregion
    }
}
