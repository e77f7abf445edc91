/*
 * Declares delegate types for callbacks on a Device or a Shortcut, and for remote key edits that
 * report a dragged page index.
 */
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo
{
    public class NevoSmartDelegates
    {
        public delegate void DeviceActionDelegate(Device device);
        public delegate void ShortcutActionDelegate(Shortcut shortcut);
        public delegate void RemoteKeyEditDelegate(object sender, int draggedPageIndex);
    }
}
