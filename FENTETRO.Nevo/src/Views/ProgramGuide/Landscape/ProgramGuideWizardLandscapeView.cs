/*
 * Hosts the three-step program guide setup wizard (provider, channel selection, tuning behavior),
 * and all steps share one ProgramGuideSetupContext. StartWizard pauses the guide data manager's
 * caching and copies a clone of the room's guide settings into the context. It also records the
 * room, which Finish writes back to. The finish button handler and Cancel both resume the data
 * manager. Finish copies the context's settings and tuning device into the room, updates guide
 * resources when the service id changed or refreshes the guides otherwise, and then saves the
 * configuration.
 */
namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
	using System;
	using System.Collections.Generic;
	using com.fentetro.nevo.render;
	using FENTETRO.Nevo.Abstract.View.Wizard;
    using FENTETRO.Nevo.Controls;
    using FENTETRO.Nevo.Controls.EPG;
	using FENTETRO.Nevo.EPG;
    using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow;
	using FENTETRO.Nevo.Views.Interfaces;
	using FENTETRO.NevoCommon.Diagnostic;

	public class ProgramGuideWizardLandscapeView : WizardContainerViewBase, IProgramGuideWizardView
	{
		/// <summary>
		/// The same context is handed to every step. Steps read and write it, and Finish copies
		/// from it.
		/// </summary>
		private readonly ProgramGuideSetupContext _setupControllerContext;

		private readonly Config.Configuration _config;
		/// <summary>
		/// Set only by StartWizard. Finish dereferences it, so StartWizard with a non-null room
		/// must run first.
		/// </summary>
		private Config.Room _currentRoom;

		private CustomizeChannelLineUpWizardStepLandscapeView _customizeChannelLineUpView;

		/// <summary>
		/// Read by the channel lineup step to decide whether empty saved filters get the default
		/// set.
		/// </summary>
		private bool _editing;

        private SelectProviderWizardStepLandscapeView _selectProviderView;

		private TuningBehaviorWizardStepLandscapeView _tuningBehavior;

		public ProgramGuideWizardLandscapeView(ThemeManager themes, Config.Configuration config, int width, int height, ProgramGuideSetupContext setupControllerContext)
			: base(themes, width, height)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}

			_themes = themes;
			_config = config;
			this._setupControllerContext = setupControllerContext;

			Visible = false;

			InitSteps();
		}

		public CustomizeChannelLineUpWizardStepLandscapeView CustomizeChannelLineUpView
		{
			get
			{
				return _customizeChannelLineUpView;
			}
		}

		public bool IsEditing
		{
			get
			{
				return _editing;
			}
			set
			{
				_editing = value;
			}
		}

		public SelectProviderWizardStepLandscapeView SelectProviderView
		{
			get
			{
				return _selectProviderView;
			}
		}

		/// <summary>
		/// Maps the visible step index to the enum, and any other index falls back to
		/// SelectProvider. The setter ignores values it does not list.
		/// </summary>
		public ProgramGuideWizardStep Step
		{
			get
			{
				switch (VisibleViewIndex)
				{
					case 0:		return ProgramGuideWizardStep.SelectProvider;
					case 1:		return ProgramGuideWizardStep.ChannelSelection;
					case 2:		return ProgramGuideWizardStep.TestTuningDevice;
					default:	return ProgramGuideWizardStep.SelectProvider;
				}
			}
			set
			{
				switch (value)
				{
					case ProgramGuideWizardStep.SelectProvider:
						SetCurentStep(0);
						break;
					case ProgramGuideWizardStep.ChannelSelection:
						SetCurentStep(1);
						break;
					case ProgramGuideWizardStep.TestTuningDevice:
						SetCurentStep(2);
						break;
				}
			}
		}

		public TuningBehaviorWizardStepLandscapeView TuningBehavior
		{
			get
			{
				return _tuningBehavior;
			}
		}

		protected override void CreateHeader()
		{
			base.CreateHeader();

            Caption = NevoResourceManager.GetString("ProgramGuideSetupWizardCaption");
        }

		/// <summary>
		/// Creates the wizard view container.
		/// </summary>
		protected override Panel CreateWizardViewContainer()
		{
			// The container sits under a 60-pixel header band.
			Panel container = new Panel(Width, Height - 60);

			Add(0, 60, container);

			return container;
		}

		protected override void OnFinishButtonClicked(Button sender)
		{
			RoviDataManager.Instance.Resume();
			base.OnFinishButtonClicked(sender);
		}

		protected override void Cancel()
		{
			base.Cancel();
			RoviDataManager.Instance.Resume();
		}

		protected override void Finish()
		{
			NevoSmart.ShowWaitingDialog(true);

			try
			{
				ProgramGuideSetupContext ctx = _setupControllerContext;

				// Uses 0 when the room had no guide settings, so any chosen service counts as a
				// change.
				int _oldServiceId = _currentRoom.ChannelGuideSettings != null ? _currentRoom.ChannelGuideSettings.ServiceId : 0;

				_currentRoom.ChannelGuideSettings = ctx.ChannelGuideSettings;
				_currentRoom.ChanTuningDevice = ctx.TuningDevice;
				ctx.TuningDevice.TuningBehavior = ctx.TuningDeviceBehavior;

				// From the current service ID it is determined if a process after change service is required
                if (_oldServiceId != _currentRoom.ChannelGuideSettings.ServiceId)
				{
					// Example: changing from service 5 to 7 updates resources with new id 7 and
					// old id 5, then gives the data manager the new id and the context's channels.
					// Keeping the same id instead resumes the data manager and refreshes the
					// guides.
					GuideResourceManager.Instance.UpdateGuideResources(_currentRoom.RegistrationNumber, _currentRoom.ChannelGuideSettings.ServiceId, _oldServiceId);

					RoviDataManager.Instance.SetServiceId(_currentRoom.ChannelGuideSettings.ServiceId, ctx.Channels);
				}
				else
				{
					RoviDataManager.Instance.Resume();
					NevoSmart.Instance.ActiveView.RefreshGuides();
				}

				NevoSmart.Instance.SaveConfiguration();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
			finally
			{
				NevoSmart.ShowWaitingDialog(false);
				// Runs in finally, so the wizard still finishes when saving throws.
				base.Finish();
			}
		}

		protected override void InitSteps()
		{
			// Creates all steps
			try
			{
				// Creation order fixes the step indices 0, 1 and 2 used by Step. The provider step
				// gets the container height, while the other two get the full view height.
				_selectProviderView = new SelectProviderWizardStepLandscapeView(Width, _container.Height, _setupControllerContext, _themes, _config);
				_customizeChannelLineUpView = new CustomizeChannelLineUpWizardStepLandscapeView(Width, Height, _setupControllerContext, _themes);
				_tuningBehavior = new TuningBehaviorWizardStepLandscapeView(Width, Height, _setupControllerContext, _themes);

				// Sets steps
				WizardSteps = new List<WizardStepViewBase>()
				{
					_selectProviderView,
					_customizeChannelLineUpView,
					_tuningBehavior
				};
			}
			catch (Exception ex)
			{
				// A failure here is only logged, and base.InitSteps still runs.
				Debug.WriteLine("Exception in InitSteps: " + ex.ToString());
			}

			base.InitSteps();
		}

		/// <summary>
		/// Hides every step, then shows the one at stepNumber. A number at or past the step count
		/// changes nothing.
		/// </summary>
		public void SetCurentStep(int stepNumber)
		{
			if (stepNumber < WizardSteps.Count)
			{
				foreach (WizardStepViewBase view in WizardSteps)
				{
					view.Visible = false;
				}

				WizardSteps[stepNumber].Visible = true;
			}
		}

		/// <summary>
		/// A null room does nothing, so caching is not paused.
		/// </summary>
		public void StartWizard(Config.Room activeRoom)
		{
			if (activeRoom != null)
			{
				// Pause the ROVI service caching now that we are trying to update it
				RoviDataManager.Instance.Pause();

				// The wizard edits a clone, and Finish assigns it back to the room. The value is
				// null when the room has none.
				_setupControllerContext.ChannelGuideSettings = activeRoom.ChannelGuideSettings != null ? activeRoom.ChannelGuideSettings.Clone() : null;
				_currentRoom = activeRoom;

				ResetWizard();
			}
		}

		#region IView Members

		/// <summary>
		/// Explicit IView members forward to the base view.
		/// </summary>
		int IView.CenterX { get { return base.CenterX; } }
		int IView.CenterY { get { return base.CenterY; } }

		Panel IView.Parent
		{
			get { return base.Parent; }
		}

		object IView.Tag
		{
			get { return base.Tag; }
			set { base.Tag = value; }
		}

		bool IView.Contains(int x, int y)
		{
			return base.Contains(x, y);
		}

		#endregion
	}
}
