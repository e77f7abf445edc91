/*
 * Event arguments that carry the Shortcut a view is acting on, such as the one whose deletion is
 * requested.
 */
using FENTETRO.Nevo.Config;
using System;

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    /// Encapsulation of Shortcut
    /// </summary>
    public class ShortcutArgs : EventArgs
    {
        public ShortcutArgs(Shortcut targetShortcut)
        {
            TargetShortcut = targetShortcut;
        }
        #region Properties

        /// <summary>
        /// Holds the value given to the constructor; it can be replaced afterwards.
        /// </summary>
        public Shortcut TargetShortcut { get; set; }

        #endregion
    }
}
