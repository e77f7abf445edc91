/*
 * Defines the contract for a blaster controller: query versions and codesets, download or remove
 * codesets, read key maps and function labels, and send or stop IR. Operations report a
 * ServiceResult, and HostNotAvailableEvent reports an unreachable host by access-point name and IP
 * address.
 */
using System.Collections.Generic;

namespace FENTETRO.NevoCommon.Interfaces
{
    public delegate void HostNotAvailable(string apName, string ipAddress);

    public interface IControl
    {
        string CurrentBlasterVersion { get; }

        bool HasLocalIRBlaster { get; }
        ServiceResult Download(string codeset, byte[] codesetData);
        ServiceResult DownloadCodeset(string codeset);
        string[] GetAllFunctionLabels(int[] functionIds);
        string GetBlasterVersion(string name);
        int[] GetKeyMap(string codeset);
        bool HasCodeset(string codeset);
        bool IsLocked();
        ServiceResult RemoveCodeset(string codeset);
        ServiceResult RemoveUnusedCodes(List<string> codesets);
        ServiceResult SendIR(string codeset, int keyId, int duration);
        ServiceResult SendIRMacro(string codeset, int keyId);
        ServiceResult StopIR();

        event HostNotAvailable HostNotAvailableEvent;
    }
}
