using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Views.ProgramGuide.Landscape;

namespace FENTETRO.Nevo.Views.ViewStates
{
    /// <summary>
    /// Wizard state for setting up the program guide in a room.
    /// </summary>
    public class SetupProgramGuideViewState : ViewStateBase
    {
        /// <summary>
        /// Current room
        /// </summary>
        public Room CurrentRoom { get; set; }

        /// <summary>
        /// Program guide step
        /// </summary>
        public ProgramGuideWizardStep Step { get; set; }
    }
}
