/*
 * Two shortcut landing menu choices, Landing and Device, numbered from zero.
 */
namespace FENTETRO.Nevo.Controls.Shortcuts
{
    public enum ShortcutLandingMenu
    {
        Landing = 0,
        Device = 1
    }
}
