/*
 * Tests a list of candidate codesets one function at a time. Initialize loads the first code and
 * its test functions, Handle turns each user verdict into counter updates, and MoveForward
 * advances to the next function, then the next code, then picks the best code. _codesetIx and
 * _functionIx form the shared cursor, and a failed function skips the rest of its code. A code is
 * accepted early at WORKED_COUNT_LIMIT successes, or when all its functions work. When the list
 * runs out, the code with the most successes is used, or the flow goes to model search if none
 * worked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public abstract class CodeTestStateBasic : CodeTestStateBase
    {
        #region Fields (5)

        /// <summary>
        /// _codesetIx indexes _codes, and _functionIx indexes both function arrays; both stay -1
        /// until Initialize sets them.
        /// </summary>
        protected int _codesetIx = -1;
        protected int _functionIx = -1;
        /// <summary>
        /// Candidate codesets in test order, filled by a derived RetrieveCodes.
        /// </summary>
        protected string[] _codes = null;
        /// <summary>
        /// _functionIds and _functionNames are parallel arrays for the current code.
        /// </summary>
        protected int[] _functionIds = null;
        protected string[] _functionNames = null;
        // Set when the next code failed to load; Handle has then reported no connection and cleared
        // ctx.IsNoConnection, so MoveForward stops there.
        private bool _isNoConnectionReported = false;

        #endregion Fields

        #region Properties (1)

        protected bool HasCodes
        {
            get
            {
                return ((_codes != null) && (_codes.Length != 0));
            }
        }


        #endregion Properties

        #region Methods (9)

        // Private Methods (5) 

        private void CompleteSetup(DeviceContext ctx)
        {
            // Creates the device from ctx.Codeset, then switches to the completion state and
            // notifies listeners.
            CreateDevice(ctx);
            ctx.SetState(new CodeTestCompleteState());
            ctx.OnCodeSetupComplete();
        }

        private string FindBestMatchCode()
        {
            // Picks the code with the highest worked count; the strict comparison keeps the
            // earlier of equal counts in enumeration order. A code with zero successes never wins,
            // e.g. {A:1, B:3} gives B but {A:0} gives an empty string.
            string retVal = string.Empty;
            int maxWorked = 0;
            foreach (KeyValuePair<string, int> pair in _workedCount)
            {
                if (pair.Value > maxWorked)
                {
                    maxWorked = pair.Value;
                    retVal = pair.Key;
                }
            }
            Debug.DebugWriteLine(String.Format("Best match is: {0}, worked: {1}", retVal, maxWorked));
            return retVal;
        }

        private bool IsMoveToNextCode(DeviceContext ctx)
        {
            // The finished code is removed before the index advances.
            RemoveCurrentCodeFromBlaster(ctx, _codes[_codesetIx]);

            ++_codesetIx;
            if (_codesetIx < _codes.Length)
            {
                _functionIx = 0;
                if (SetCurrentCodeToBlaster(ctx, _codes[_codesetIx]))
                {
                    RetrieveFunctionsForCurrentCode(ctx);
                    if (_functionIds != null && _functionIds.Length != 0)
                    {
                        ctx.Codeset = _codes[_codesetIx];
                        ctx.FunctionId = _functionIds[_functionIx];
                        ctx.FunctionName = _functionNames[_functionIx];
                        // The per-function counters restart at 1 of 1 each time a function becomes
                        // current.
                        ctx.CurFunctionTestsItteration = 1;
                        ctx.CurFunctionTestsTotal = 1;
                        Debug.DebugWriteLine(String.Format("Current code: {0}, function: {1} ({2}), worked: {3}, tested: {4}",
                            ctx.Codeset, ctx.FunctionId, ctx.FunctionName, _workedCount[ctx.Codeset], _testedCount[ctx.Codeset]));
                        return true;
                    }
                    else
                    {
                        Debug.WriteLine(String.Format("Failed to retrieve current code: {0} for test functions", ctx.Codeset));
                        // A code without test functions is skipped by recursing to the next one;
                        // if it is the last code, the method falls through to false.
                        if (_codesetIx < (_codes.Length - 1))
                        {
                            return IsMoveToNextCode(ctx);
                        }
                    }
                }
                else
                {
                    // A load failure is treated as a lost connection. The flag tells MoveForward
                    // to stop, and Handle reports the connection loss to listeners.
                    _isNoConnectionReported = true;
                    ctx.IsNoConnection = true;
                    Handle(ctx);
                    return false;
                }
            }
            return false;
        }

        private bool IsMoveToNextFunction(DeviceContext ctx)
        {
            // Once the index reaches the array length it returns false; Handle relies on this by
            // setting _functionIx to the length after a failure.
            ++_functionIx;
            if (_functionIx < _functionIds.Length)
            {
                ctx.FunctionId = _functionIds[_functionIx];
                ctx.FunctionName = _functionNames[_functionIx];
                ctx.CurFunctionTestsItteration = 1;
                ctx.CurFunctionTestsTotal = 1;
                Debug.DebugWriteLine(String.Format("Current code: {0}, function: {1} ({2}), worked: {3}, tested: {4}",
                    ctx.Codeset, ctx.FunctionId, ctx.FunctionName, _workedCount[ctx.Codeset], _testedCount[ctx.Codeset]));
                return true;
            }
            return false;
        }

        private void RetrieveFunctionsForCurrentCode(DeviceContext ctx)
        {
            List<int> baseFids = null;
            List<int> ptrFids = null;

            _functionIds = null;
            _functionNames = null;

            // Test functions are the base list followed by the ptr list, e.g. [5,7] and [9] give
            // [5,7,9]. If either list is null, both arrays stay null.
            if (ctx.Setup.GetCodesetTestFunctions(_codes[_codesetIx], out baseFids, out ptrFids))
            {
                if (baseFids != null && ptrFids != null)
                {
                    List<int> list = new List<int>();
                    list.AddRange(baseFids);
                    list.AddRange(ptrFids);
                    if (list.Count > 0)
                    {
                        _functionIds = list.ToArray();
                    }
                    _functionNames = ctx.Control.GetAllFunctionLabels(_functionIds);
                }
            }
            Debug.DebugWriteLine(String.Format("Retrieved keymap: {0} functions", _functionIds == null ? 0 : _functionIds.Length));
        }

        // Protected Methods (2) 

        protected override void Initialize(DeviceContext ctx)
        {
            // Does nothing when there are no codes. The counters of every code are cleared, so a
            // restart forgets earlier results.
            if (HasCodes)
            {
                _codesetIx = 0;
                _functionIx = 0;
                _testedCount.Clear();
                _workedCount.Clear();
                if (SetCurrentCodeToBlaster(ctx, _codes[_codesetIx]))
                {
                    RetrieveFunctionsForCurrentCode(ctx);                    
                    ctx.IsNoConnection = false;
                    // A first code without test functions is skipped through MoveForward; the
                    // empty array makes the function step fail, so the loop goes on to the next
                    // code.
                    if (_functionIds == null || _functionIds.Length == 0)
                    {
                        _functionIds = new int[0];
                        MoveForward(ctx);
                        return;
                    }
                    ctx.Codeset = _codes[_codesetIx];
                    ctx.FunctionId = _functionIds[_functionIx];
                    ctx.FunctionName = _functionNames[_functionIx];
                    ctx.CurFunctionTestsItteration = 1;
                    ctx.CurFunctionTestsTotal = 1;
                    // true signals that a new code is current; MoveForward passes false when only
                    // the function changed.
                    ctx.OnIrFunctionAvailable(true);
                }
                else
                {
                    ctx.IsNoConnection = true;
                    Handle(ctx);
                }
            }
        }

        protected override void MoveForward(DeviceContext ctx)
        {
            // Functions of the current code are exhausted before the next code is tried.
            if (IsMoveToNextFunction(ctx))
            {
                ctx.OnIrFunctionAvailable(false);
                return;
            }
            if (IsMoveToNextCode(ctx))
            {
                ctx.OnIrFunctionAvailable(true);
                return;
            }
            // The lost connection was already reported by Handle, so no best match is picked.
            if (_isNoConnectionReported)
            {
                _isNoConnectionReported = false;
                return;
            }
            ctx.Codeset = FindBestMatchCode();
            if (!string.IsNullOrEmpty(ctx.Codeset))
            {
                CompleteSetup(ctx);
            }
            else
            {
                // No code worked. The higher failure count makes ModelNumberSearchState drop the
                // setup map or offer subtypes.
                ctx.CodeTestFailedCount++;
                ctx.SetState(new ModelNumberSearchState());
                ctx.OnNoCodesWorked();
            }
        }

        // Public Methods (2) 

        public override void Handle(IContext context)
        {
            try
            {
                // Shared requests (connection loss, search switches, IR start and stop) are served
                // first.
                base.Handle(context);

                if (_isHandled)
                {
                    return;
                }
                
                DeviceContext ctx = (DeviceContext)context;

                if (ctx.IsNoConnection)
                {
                    ctx.OnNoConnection(ctx.IsNoConnection);
                }
                else
                if (ctx.IsIrFailed)
                {
                    // A failed function rejects the whole code: the tested count rises and the
                    // function index jumps to the end, so MoveForward goes straight to the next
                    // code.
                    ++_testedCount[ctx.Codeset];
                    _functionIx = _functionIds.Length;
                    Debug.DebugWriteLine(String.Format("Current code: {0}, worked: {1}, tested: {2}",
                        ctx.Codeset, _workedCount[ctx.Codeset], _testedCount[ctx.Codeset]));
                    MoveForward(ctx);
                    ctx.IsIrFailed = false;
                }
                else
                    if (ctx.IsIrWorked)
                    {
                        ++_workedCount[ctx.Codeset];
                        ++_testedCount[ctx.Codeset];
                        Debug.DebugWriteLine(String.Format("Current code: {0}, worked: {1}, tested: {2}",
                            ctx.Codeset, _workedCount[ctx.Codeset], _testedCount[ctx.Codeset]));

                        // E.g. four successes accept any code, and a code with two test functions
                        // is accepted after two; otherwise the next function is tried.
                        if ((_workedCount[ctx.Codeset] == WORKED_COUNT_LIMIT) || ((_functionIds.Length < WORKED_COUNT_LIMIT) && (_workedCount[ctx.Codeset] == _functionIds.Length)))
                        {
                            CompleteSetup(ctx);
                        }
                        else
                        {
                            MoveForward(ctx);
                        }
                        ctx.IsIrWorked = false;
                    }
                    else
                    {
                        // With no verdict pending, the call starts testing: codes are retrieved,
                        // and Initialize runs unless the context's state before retrieval was a
                        // CodeSearchState.
                        IState prevState = ctx.CurrentState;
                        RetrieveCodes(ctx);
                        if (!(prevState is CodeSearchState))
                        {
                            Initialize(ctx);
                        }
                    }
            }
            catch (Exception e)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                // Logged, then rethrown to the caller.
                throw;
            }
        }

        public override void OnBack(IContext context, IState fromState)
        {
            // Codes are fetched only if none are held. With codes, testing restarts from the first
            // one; without them, listeners are sent back to brand choice.
            if (!HasCodes)
            {
                RetrieveCodes((DeviceContext)context);
            }
            if (HasCodes)
            {
                Initialize((DeviceContext)context);
            }
            else
            {
                ((DeviceContext)context).OnTopBrandsRetrieved();
            }
        }

        #endregion Methods
    }
}
