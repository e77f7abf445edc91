/*
 * Carries the shortcut wizard's state between views: the room, the shortcut being edited, the
 * wizard mode and the current step.
 */
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Views.ViewStates
{
    public class SetupShortcutControllerViewState : ViewStateBase
    {
        public Room CurrentRoom { get; set; }

        public Shortcut CurrentShortcut { get; set; }
        
        public WizardViewMode Mode { get; set; }
        
        public ShortcutWizardStep Step { get; set; }
    }
}
