/*
 * Sets up a device from a four-digit code the user typed in CodeSearch. Each device letter in
 * TypeLetter is joined with the code, and the result is looked up first in local codeset data and
 * then online. The first match is downloaded to the control and its key map is stored in
 * CurrentBlaster. The device is then created and the flow moves to CodeTestCompleteState. A
 * malformed code, no match or a failed download raises NoCodesFound and leaves the state in place.
 */
using System.Text.RegularExpressions;
using BlasterBinary = FENTETRO.Nevo.Config.BlasterBinary;
using CodeTestStateBasic = FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add.CodeTestStateBasic;
using IContext = FENTETRO.Nevo.Flow.Abstract.IContext;
using IState = FENTETRO.Nevo.Flow.Abstract.IState;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using ServiceResult = FENTETRO.NevoCommon.ServiceResult;
using System;
using Device = FENTETRO.Nevo.Config.Device;
using CodeSearchStatus = FENTETRO.NevoCommon.Setup.SmartSearch.CodeSearchStatus;
using SetupMap = FENTETRO.NevoCommon.Setup.SmartSearch.SetupMap;
using Context = FENTETRO.Nevo.Flow.Implementation.DeviceFlow.DeviceContext;
using MasterControl = FENTETRO.Nevo.Config.MasterControl;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class CodeSearchState : CodeTestStateBasic
    {
        #region Helper Constants & Members

        /// <summary>
        /// Regex to match 4 digits 
        /// </summary>
        readonly Regex ReCode = new Regex(@"\d{4}");

        #endregion

        #region Helper Methods

        /// <summary>
        /// Checks the candidates in order and tries the local lookup before the online one for
        /// each. The first candidate whose data has a non-null Binary wins, and the loop stops
        /// there. Returns null when nothing matches. In that case the out value may still hold the
        /// last lookup result, so callers must decide by the return value only.
        /// </summary>
        private string IsCodeExists(Context ctx, string[] searchCodes, out BlasterBinary blasterBinary)
        {
            string ret = null;
            blasterBinary = null;
            foreach (string item in searchCodes)
            {
                blasterBinary = ctx.Setup.GetCodesetData(item);
                Debug.DebugWriteLine(string.Format("GetCodesetData({0})", item));
                if(blasterBinary != null && blasterBinary.Binary != null)
                {
                    Debug.DebugWriteLine(string.Format("---- Found codeset ({0})", item));
                    ret = item;
                    break;
                }
                blasterBinary = ctx.Setup.GetOnlineCodesetData(item);
                Debug.DebugWriteLine(string.Format("GetOnlineCodesetData({0})", item));
                if (blasterBinary != null && blasterBinary.Binary != null)
                {
                    Debug.DebugWriteLine(string.Format("---- Found online codeset ({0})", item));
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// The length check and the unanchored regex together require exactly four digit
        /// characters. For example, "0123" passes, while "12a4" and "01234" fail.
        /// </summary>
        private bool IsCodeValid(string code)
        {
            return !string.IsNullOrEmpty(code) &&
                   code.Length == 4 &&
                   ReCode.IsMatch(code);
        }

        /// <summary>
        /// Returns true on every path. An empty CodeSearch rolls the context back instead of
        /// searching. Codeset is cleared first, so a failed search never leaves an earlier codeset
        /// behind.
        /// </summary>
        protected override bool RetrieveCodes(Context ctx)
        {
            if (!string.IsNullOrEmpty(ctx.CodeSearch))
            {
                ctx.OnWait(true);
                // reset current codeset
                ctx.Codeset = string.Empty;
                if (IsCodeValid(ctx.CodeSearch))
                {
                    // some device types are combined, so the code is tried for each device type separately
                    string[] deviceTypes = ctx.TypeLetter.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < deviceTypes.Length; i++)
                    {
                        deviceTypes[i] += ctx.CodeSearch;
                    }

                    BlasterBinary bb = null;
                    var codeset = IsCodeExists(ctx, deviceTypes, out bb);
                    var result = !string.IsNullOrEmpty(codeset);

                    // _codes holds only the single matching codeset, or null when nothing was
                    // found.
                    _codes = result ? new[] {codeset} : null;
                    if (!result)
                    {
                        // not found locally or online
                        ctx.OnWait(false);
                        ctx.OnNoCodesFound();
                    }
                    else
                    {
                        ctx.Codeset = codeset;
                        // store blaster binary
                        ctx.CurrentBlaster = bb;
                        ServiceResult dlResult = ServiceResult.DataUnavailable;
                        //download codeset
                        if (bb != null && bb.Binary != null)
                        {
                            dlResult = ctx.Control.Download(codeset, bb.Binary);
                        }
                        else
                        {
                            dlResult = ctx.Control.DownloadCodeset(codeset);
                        }
                        // On success, Wait is not closed here. The flow goes straight on to the
                        // complete state and raises CodeSetupComplete.
                        if (dlResult == ServiceResult.Success)
                        {
                            // save codeset keymap into CurrentBlaster
                            ctx.CurrentBlaster.KeyMap = ctx.Control.GetKeyMap(codeset);

                            CreateDevice(ctx);
                            ctx.SetState(new CodeTestCompleteState());
                            ctx.OnCodeSetupComplete();
                        }
                        else
                        {
                            ctx.OnWait(false);
                            ctx.OnNoCodesFound();
                        }
                    }
                }
                else
                {
                    ctx.OnWait(false);
                    ctx.OnNoCodesFound();
                }
            }
            else
                ctx.Rollback();
            return true;
        }
        #endregion

        #region Global Methods

        /// <summary>
        /// Going back to this state deliberately does nothing.
        /// </summary>
        public override void OnBack(IContext context, IState fromState)
        {}
        #endregion
    }
}
