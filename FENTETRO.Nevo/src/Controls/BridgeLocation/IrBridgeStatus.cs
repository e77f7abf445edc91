/*
 * Status values for an IR bridge: new, missed, connected, removed, associated and setup later.
 */
namespace FENTETRO.Nevo.Controls.BridgeLocation
{
    public enum IrBridgeStatus
    {
        New = 0,
        Missed = 1,
        Connected = 2,
        Removed = 3,
        Associated = 4,
        SetupLater = 5
    }
}
