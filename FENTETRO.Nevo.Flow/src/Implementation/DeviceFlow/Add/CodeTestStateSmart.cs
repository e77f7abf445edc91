/*
 * Runs a guided code search driven by a SetupMap built from the context's setup-map bytes.
 * RetrieveCodes loads the map, and Initialize resets it and the counters. MoveForward asks the map
 * for the next codeset and test key, loads that codeset into the blaster and announces the
 * function to test. Handle then reports each worked or failed result back to the map. From the
 * map's status, it either tests again, finishes with the best codeset or moves to model number
 * search. If the map cannot be loaded, the flow switches to the plain CodeTestState.
 */
using System;
using Device = FENTETRO.Nevo.Config.Device;
using DeviceFlow = FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using SetupMap = FENTETRO.NevoCommon.Setup.SmartSearch.SetupMap;
using CodeSearchStatus = FENTETRO.NevoCommon.Setup.SmartSearch.CodeSearchStatus;
using IContext = FENTETRO.Nevo.Flow.Abstract.IContext;
using IState = FENTETRO.Nevo.Flow.Abstract.IState;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using MasterControl = FENTETRO.Nevo.Config.MasterControl;
using Context = FENTETRO.Nevo.Flow.Implementation.DeviceFlow.DeviceContext;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class CodeTestStateSmart : CodeTestStateBase
    {
        #region Helper Members

        private SetupMap _map;
        /// <summary>
        /// Stays true from load or reset until the first function is announced. It is passed as
        /// isReset to OnIrFunctionAvailable and then cleared.
        /// </summary>
        private bool _noInitialize;

        public bool NoInitialize { get { return _noInitialize; } set { _noInitialize = value; } }
        #endregion

        #region Helper Methods

        protected override void Initialize(Context ctx)
        {
            // Restarts the map's search and clears both result counters, so a restart via OnBack
            // begins with no history.
            _map.ResetSearch();
            Debug.DebugWriteLine(string.Format("Reset map, max match: {0}, total: {1}", _map.MaxMatchTests, _map.MaxTotalTests));
            _testedCount.Clear();
            _workedCount.Clear();
            _noInitialize = true;
            MoveForward(ctx);
        }

        /// <summary>
        /// Called on every step, and re-enters Handle itself when the step cannot run.
        /// </summary>
        protected override void MoveForward(Context ctx)
        {
            string mnemonic;
            string prevCodeset = ctx.Codeset;
            _map.GetNextTest(out ctx.Codeset, out mnemonic);
            // The previous codeset is removed from the blaster only when the map chose a different
            // one. Re-testing the same codeset keeps it loaded.
            if (!string.IsNullOrEmpty(prevCodeset) && prevCodeset != ctx.Codeset)
                RemoveCurrentCodeFromBlaster(ctx, prevCodeset);
            if (ctx.Codeset != null && ctx.Codeset.Length >= 1)
            {
                // A failed load marks IsNoConnection and re-enters Handle. The return stops this
                // pass, so no function is announced.
                if (!SetCurrentCodeToBlaster(ctx, ctx.Codeset))
                {
                    // No connection to blaster
                    ctx.IsNoConnection = true;
                    Handle(ctx);
                    return; // no connection already processed
                }
                else
                {
                    ctx.IsNoConnection = false;
                    // NEVO-2140: if codeset keymap is empty then send IR error
                    if (ctx.Room.Blaster != null && ctx.CurrentBlaster != null && (ctx.CurrentBlaster.KeyMap == null || ctx.CurrentBlaster.KeyMap.Length == 0))
                    {
                        ctx.IsIrFailed = true;
                        Handle(ctx);
                        return; // no IR Failed already processed
                    }
                }
            }
            else
            {
                // An empty codeset from the map is also reported as a failed test.
                ctx.IsIrFailed = true;
                Handle(ctx);
                return; // no IR Failed already processed
            }

            // The map's mnemonic and the first character of the codeset select the function to
            // test.
            ctx.FunctionId = MasterControl.Instance.TranslateSetupMapTestKey(mnemonic, ctx.Codeset[0]);
            var functionLabels = ctx.Control.GetAllFunctionLabels(new[] { ctx.FunctionId });
            // Falls back to the raw mnemonic when the control has no label for the function.
            ctx.FunctionName = (functionLabels != null && functionLabels.Length > 0 && !string.IsNullOrEmpty(functionLabels[0])) ? functionLabels[0] : mnemonic;
            ctx.CurFunctionTestsItteration = _map.GetCurrentItterationForMnemonic();
            int total = _map.GetTotalItterationsForCurentMnemonic();
            // Caps the displayed total at the map limit. For example, 12 iterations with
            // MaxTotalTests 8 show 8.
            ctx.CurFunctionTestsTotal = total > _map.MaxTotalTests ? _map.MaxTotalTests : total;
            ctx.OnIrFunctionAvailable(_noInitialize);
            _noInitialize = false;
        }

        /// <summary>
        /// Builds a fresh map from ctx.SetupMap with the context's limits. The map is restricted to
        /// TypeLetter only when the type is detailed. On a load failure, this method rolls back,
        /// drops SetupMap and hands over to CodeTestState. Returning false then stops the caller
        /// from calling Initialize on the unloaded map.
        /// </summary>
        protected override bool RetrieveCodes(Context ctx)
        {
            ctx.OnWait(true);
            _noInitialize = true;
            
            _map = new SetupMap();
            _map.MaxMatchTests = ctx.SetupMapMaxWorkedFunctions;
            _map.MaxTotalTests = ctx.SetupMapMaxTotalFunctions;
            if (ctx.IsTypeDetailed)
                _map.DedicatedDeviceType = ctx.TypeLetter;
            bool ret = _map.LoadFromData(ctx.SetupMap);
            Debug.DebugWriteLine(string.Format("Loaded map with max match: {0}, total: {1}", _map.MaxMatchTests, _map.MaxTotalTests));
            if (!string.IsNullOrEmpty(ctx.PrimaryMnemonic))
                _map.SetPrimaryMnemonic(ctx.PrimaryMnemonic);
            
            ctx.OnWait(false);
            if (!ret)
            {
                ctx.Rollback();
                ctx.SetupMap = null;
                ctx.SetState(new CodeTestState());
                ctx.Handle();
            }
            return ret;
        }
        #endregion

        #region Global Methods

        public override void Handle(IContext context)
        {
            try
            {
                base.Handle(context);
                // _isHandled, which base.Handle may set, ends processing here.
                if (_isHandled) 
                    return;
                var ctx = (DeviceFlow.DeviceContext)context;
                if (ctx.IsIrFailed || ctx.IsIrWorked)
                {
                    CodeSearchStatus result = CodeSearchStatus.Err;
                    string newCode = string.Empty;
                    // A result is only reported when the codeset is a key in _testedCount.
                    // Otherwise result stays Err and the flow goes to model number search.
                    if (!string.IsNullOrEmpty(ctx.Codeset) && _testedCount.ContainsKey(ctx.Codeset))
                    {
                        _testedCount[ctx.Codeset]++;
                        if (ctx.IsIrWorked) _workedCount[ctx.Codeset]++;
                        string prefix = string.Format("{0}) Current code: {1}, function: {2}, worked: {3}/{4}", TotalTestedCount, ctx.Codeset, ctx.FunctionName, _workedCount[ctx.Codeset], _testedCount[ctx.Codeset]);
                        result = _map.ReportTestResult(ctx.IsIrWorked, out newCode);
                        Debug.DebugWriteLine(string.Format("{0}, result: {1}, best: {2}", prefix, result, newCode));
                    }
                    // Both flags are cleared before dispatch, so a nested Handle from MoveForward
                    // does not see the old result.
                    ctx.IsIrWorked = false;
                    ctx.IsIrFailed = false; 
                    switch (result)
                    {
                        case CodeSearchStatus.ContinueSearch:
                        case CodeSearchStatus.DecreaseAccuracy:
                        case CodeSearchStatus.IncreaseAccuracy:
                            MoveForward(ctx);
                            break;
                        case CodeSearchStatus.ExactMatch:
                        case CodeSearchStatus.ModerateMatch:
                        case CodeSearchStatus.BorderLineMatch:
                            // newCode is the best codeset the map returned with the match, and it
                            // replaces the one just tested.
                            ctx.Codeset = newCode;
                            CreateDevice(ctx);
                            ctx.SetState(new CodeTestCompleteState());
                            ctx.OnCodeSetupComplete();
                            break;
                        case CodeSearchStatus.Err:
                        case CodeSearchStatus.NoMatch:
                            // Counting this failure makes a later CodeTestFailedState.OnBack go
                            // back to brand choice.
                            ctx.CodeTestFailedCount++;
                            ctx.Codeset = string.Empty;
                            ctx.SetState(new ModelNumberSearchState());
                            ctx.OnNoCodesWorked();
                            break;
                    }
                }
                else
                {
                    // Neither flag set means this is the first entry, so the map is loaded and the
                    // first test starts.
                    if (RetrieveCodes(ctx))
                        Initialize(ctx);
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                var ctx = context as DeviceFlow.DeviceContext;
                if (ctx != null)
                {
                    ctx.OnWait(false);
                    ctx.CodeTestFailedCount++;
                    ctx.Codeset = string.Empty;
                    ctx.SetState(new ModelNumberSearchState());
                    ctx.OnNoCodesWorked();
                }
            }
        }

        /// <summary>
        /// Going back restarts the whole search on the map already loaded.
        /// </summary>
        public override void OnBack(IContext context, IState fromState)
        {
            var ctx = (DeviceFlow.DeviceContext)context;
            Initialize(ctx);
        }
        #endregion
    }
}
