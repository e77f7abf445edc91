/*
 * Carries the IR accessory wizard's state between views: the room being set up, the accessory
 * being edited, the wizard mode and the current step.
 */
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Views.ViewStates
{
    public class SetupIRAccessoryControllerViewState : ViewStateBase
    {
        public Room CurrentRoom { get; set; }

        public NevoBase CurrentIRAccessory { get; set; }
        
        public WizardViewMode Mode { get; set; }
        
        public IRAccessoryWizardStep Step { get; set; }
    }
}
