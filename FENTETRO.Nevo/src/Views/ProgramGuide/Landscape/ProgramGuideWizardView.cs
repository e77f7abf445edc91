namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
	using Android.Views;

	using com.fentetro.nevo.render;

	using FENTETRO.Nevo.Abstract.View;
	using FENTETRO.Nevo.Config;
	using FENTETRO.Nevo.Controls;
	using FENTETRO.Nevo.Controls.EPG;
	using FENTETRO.Nevo.Controls.SetupWizard;
	using FENTETRO.Nevo.Views.Interfaces;
	using FENTETRO.Services.EPG.Model;

	/// <summary>
	/// The channel filter changed.
	/// </summary>
	/// <param name="filter">
	/// The filter.
	/// </param>
	/// <param name="selected">
	/// The selected.
	/// </param>
	public delegate void ChannelFilterChanged(ChannelFilterTypes filter, bool selected);

	/// <summary>
	/// Steps of the program guide wizard, from choosing a provider to testing the tuning device.
	/// </summary>
	public enum ProgramGuideWizardStep
	{
		SelectProvider,

		ChannelSelection,

		TestTuningDevice
	}
}
