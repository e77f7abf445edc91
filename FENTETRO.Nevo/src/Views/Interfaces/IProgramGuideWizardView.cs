/*
 * Declares a program guide wizard view that holds an editing flag and the current
 * ProgramGuideWizardStep, is started for a Room, and raises close, cancel and finish events.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	using com.fentetro.nevo.render;

	using FENTETRO.Nevo.Abstract.View.Wizard;
	using FENTETRO.Nevo.Config;
	using FENTETRO.Nevo.Views.ProgramGuide.Landscape;

	public interface IProgramGuideWizardView : IWizardViewBase
	{
		bool IsEditing { get; set; }

		ProgramGuideWizardStep Step { get; set; }

		event ButtonDelegate CloseButtonClicked;

		event WizardContainerViewBase.WizardContainerNavigationEventHandler OnCancel;

		event WizardContainerViewBase.WizardContainerNavigationEventHandler OnFinish;

		void StartWizard(Room activeRoom);
	}
}
