/*
 * Drives the program-guide setup wizard view and the setup flow behind it. The constructor builds
 * a setup controller for the first configured location, its default room and the first user, and
 * every created view gets that controller's context, so both orientations share one flow.
 * SwitchView carries the wizard step over to the new view, and StartWizard opens the wizard for a
 * room.
 */
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using static FENTETRO.Nevo.Controls.NevoTheme;
using FENTETRO.Nevo.Controls.Settings;
using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Views.ProgramGuide.Landscape;
using FENTETRO.Nevo.Views.ViewStates;

namespace FENTETRO.Nevo.Controllers
{
    public class ProgramGuideController : ControlBase<IProgramGuideWizardView>
    {
        protected Config.Configuration _config;
        protected ProgramGuideSetupController _setupController;
        protected ThemeManager _themes;

        public ProgramGuideController(Config.Configuration config, ThemeManager themes)
        {
            _config = config;
            ViewState = new SetupProgramGuideViewState();
            _themes = themes;
            // This indexes element 0 of both the location and the user collections, so the
            // configuration needs at least one of each when this controller is built.
            _setupController = new Flow.Implementation.ProgramGuideSetupFlow.ProgramGuideSetupController(SetupManager.Singleton, BlasterManager.Singleton, DeviceManager.Singleton, NevoActionManager.Singleton, config.AllLocations[0], config.AllUsers[0], config.AllLocations[0].DefaultRoom, config);
        }

        public SetupProgramGuideViewState CurrentViewState
        {
            get
            {
                return (SetupProgramGuideViewState)ViewState;
            }
        }

        protected override void SwitchView( IProgramGuideWizardView oldView,   IProgramGuideWizardView newView)
        {
            if (oldView != null && newView != null)
            {

                try
                {
                    ProgramGuideWizardStep oldStep = oldView.Step;
                    // A failure while copying the step is only logged; the base switch still runs.
                    newView.Step = oldStep;
                }catch(System.Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            base.SwitchView(oldView, newView);
        }
 
        public void CreateLandscapeView(ThemeManager themes, int width, int height)
        {
           _themes = themes;
           // Views start hidden, and both creators build the same landscape view class at the size
           // they are given.
           IProgramGuideWizardView view = new ProgramGuideWizardLandscapeView(_themes, _config, width, height, _setupController.Context);
           view.Visible = false;

           LandscapeView = view;
        }

        public void CreatePortraitView(ThemeManager themes, int width, int height)
        {
            _themes = themes;
            IProgramGuideWizardView view = new ProgramGuideWizardLandscapeView(_themes, _config, width, height, _setupController.Context);
            view.Visible = false;

            PortraitView = view;
        }

        public void StartWizard(Room activeRoom)
        {
            if (activeRoom != null)
            {
              // IsEditing is set before StartWizard so the wizard knows whether the room already
              // has valid guide settings; a null room does nothing.
              CurrentView.IsEditing = activeRoom.HasValidGuideSettings;

              CurrentView.StartWizard(activeRoom);
            }
            
        }
    }
}
