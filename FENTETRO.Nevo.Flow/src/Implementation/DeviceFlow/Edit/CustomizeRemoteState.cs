/*
 * Reuses CodeTestCompleteState unchanged under the edit flow's namespace.
 */
using FENTETRO.Nevo.Flow.Abstract;
using DeviceFlow = FENTETRO.Nevo.Flow.Implementation.DeviceFlow;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Edit
{
    public class CustomizeRemoteState : Add.CodeTestCompleteState
    {

    }
}
