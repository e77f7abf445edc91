/*
 * Shortcut landing targets: Device, Shows, Guide or None, numbered from zero.
 */
namespace FENTETRO.Nevo.Controls.Shortcuts
{
    internal enum Landing
    {
        Device = 0,
        Shows = 1,
        Guide = 2,
        None = 3
    }
}
