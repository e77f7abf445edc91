/*
 * Declares a shortcut list view bound to a Room and filled from a list of Shortcut. It raises
 * selection, edit and delete events. Shortcuts can be selected by instance or by index, including
 * a ghosted selection by index, and FindShortcutIndex maps a shortcut back to its position.
 */
using System;
using System.Collections.Generic;

using FENTETRO.Nevo.Config;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IShortcutListView : IView
    {
        Room Room { get; set; }

        int SelectedIndex { get; }

        Shortcut SelectedShortcut { get; }

        event EventHandler<ShortcutArgs> DeleteShortcut;

        event IntDelegate IndexSelected;

        event NevoSmartDelegates.ShortcutActionDelegate ShortcutEdit;

        void Deactivated();

        void ResetSelection();

        void SelectShortcut(Shortcut target);

        void SelectShortcut(int index);

        void SelectGhostedShortcut(int index);

        void SetShortcuts(List<Shortcut> shortcuts);

        int FindShortcutIndex(Shortcut shortcut);
    }
}
