/*
 * A wizard step for choosing which channels the program guide shows. A filter panel on the left
 * drives a channel lineup panel on the right. A continue button writes the choices into the shared
 * setup context before advancing. Reload puts a shortened provider name in the title, then on a
 * background task resets the filters, loads the lineup from the context's channels and guide
 * resources, and reapplies the saved filters or a default set. The continue button is disabled
 * while the lineup is loading or being refiltered.
 */
namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
	using System;
	using System.Collections.Generic;

	using com.fentetro.nevo.render;

	using FENTETRO.Nevo.Abstract.View.Wizard;
	using FENTETRO.Nevo.Controls;
	using static FENTETRO.Nevo.Controls.NevoTheme;
	using FENTETRO.Nevo.Flow.Abstract;
	using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow;
	using FENTETRO.Services.EPG.Model;
	using FENTETRO.NevoCommon.Diagnostic;
	using System.Threading.Tasks;
	using FENTETRO.Nevo.Controls.EPG;

	public class CustomizeChannelLineUpWizardStepLandscapeView : WizardStepViewBase
	{
		/// <summary>
		/// Longest provider name shown in the title; longer names are cut so that the text plus
		/// "..." is exactly this long.
		/// </summary>
		private const int MaxServiceProviderNameLength = 35;

		private Button _btnContinue;
		private ChannelFiltersPanel _filterPanel;
		/// <summary>
		/// Set while Reload resets the filter panel, so the filter events that reset raises are not
		/// pushed into the lineup.
		/// </summary>
		private bool _internalUpdate;
		private ChannelLineupPanel _lineupPanel;

		public CustomizeChannelLineUpWizardStepLandscapeView(int width, int height, Context context, ThemeManager themes)
			: base(width, height, context, themes)
		{
			// Starting filter states: MyChannels and Favorites on, PremiumChannel and
			// LimitedBasicChannel off.
			Dictionary<ChannelFilterTypes, bool> filters = new Dictionary<ChannelFilterTypes, bool>();
			filters.Add(ChannelFilterTypes.MyChannels, true);
			filters.Add(ChannelFilterTypes.Favorites, true);
			filters.Add(ChannelFilterTypes.PremiumChannel, false);
			filters.Add(ChannelFilterTypes.LimitedBasicChannel, false);

			_filterPanel = new ChannelFiltersPanel(themes.AppTheme, filters, 250, 500);
			Add(0, 0, _filterPanel);

			_filterPanel.ChannelFilterChangedEvent += _filterPanel_ChannelFilterChangedEvent;

            // The lineup gets the width left after the filter panel, less 100 pixels, and the view
            // height less 160 pixels.
            _lineupPanel = new ChannelLineupPanel(themes.AppTheme, context, Width - _filterPanel.Width - 100, Height - 160);

			_btnContinue = _themes.AppTheme.CreatePopupButton(ImageResource.pop_okup_lt, ImageResource.pop_okdown_lt, 200, NevoResourceManager.GetString("ButtTxtContinue"));
            _btnContinue.Clicked += _btnContinue_Clicked;

			Add(_filterPanel.Right + 30, 0, _lineupPanel);
			// The button's x comes from half of the filter column plus its 30-pixel gap, minus the
			// button's CenterX; its bottom is level with the lineup panel's bottom.
			Add((_filterPanel.Right + 30) / 2 - _btnContinue.CenterX, _lineupPanel.Bottom - _btnContinue.Height, _btnContinue);
            // Unselecting a channel in the lineup is forwarded to the filter panel.
            _lineupPanel.ChannelUnselected += _filterPanel.ChannelUnselected;
		}

		/// <summary>
		/// Replaces the context's filter, channel, channel-number and favorite lists with the
		/// current UI state. Filters are stored as the uint values of the filters that are switched
		/// on. Returns false when no channel is selected, which stops Continue from advancing.
		/// </summary>
		private bool SaveData()
		{
			ProgramGuideSetupContext ctx = this.Context as ProgramGuideSetupContext;

			List<TvChannel> selectedChannels;
			List<string> favorites;

			Dictionary<ChannelFilterTypes, bool> filters = _filterPanel.GetFilters();
			_lineupPanel.GetSelectedChannels(out selectedChannels, out favorites);

			ctx.ChannelGuideSettings.Filters = new List<uint>();

			foreach (KeyValuePair<ChannelFilterTypes, bool> filter in filters)
			{
				if (filter.Value)
				{
					ctx.ChannelGuideSettings.Filters.Add((uint)filter.Key);
				}
			}

			List<string> includedChannelsPlusTables = new List<string>();
			List<string> displayChannelNumbers = new List<string>();

			// IncludedChannels and ChannelNumbers are filled in step, so index i of both refers to
			// the same channel.
			foreach (TvChannel channel in selectedChannels)
			{
				includedChannelsPlusTables.Add(channel.ChannelFavoriteName);
				displayChannelNumbers.Add(channel.DisplayChannel);
			}

			ctx.ChannelGuideSettings.IncludedChannels = includedChannelsPlusTables;
			ctx.ChannelGuideSettings.ChannelNumbers = displayChannelNumbers;
			ctx.ChannelGuideSettings.Favorites = favorites;

			return ctx.ChannelGuideSettings.IncludedChannels.Count > 0;
		}

		private void _btnContinue_Clicked(Button sender)
		{
			Debug.DebugWriteLine("====== _btnContinue_Clicked....");
			if (SaveData())
			{
				Debug.DebugWriteLine("====== _btnContinue_Clicked = SAVED....");
				Next();
			}
		}

		private void _filterPanel_ChannelFilterChangedEvent(ChannelFilterTypes filter, bool selected)
		{
			// Filter events raised by Reload's reset are ignored here.
			if (!_internalUpdate)
			{
				_btnContinue.Enabled = false;

				// Update lineup
				_lineupPanel.UpdateFilter(filter, selected);

				_btnContinue.Enabled = true;
			}
		}

		public override void Reload()
		{
			var ctx = this.Context as ProgramGuideSetupContext;

			try
			{
				string name = ctx.ChannelGuideSettings.ServiceName;

				if (name.Length > MaxServiceProviderNameLength)
				{
					// Example: a 40-character name keeps its first 32 characters and gains "...",
					// giving 35.
					name = ctx.ChannelGuideSettings.ServiceName.Substring(0, MaxServiceProviderNameLength - "...".Length);
					name += "...";
				}

				Title = string.Format("{0} - {1}", NevoResourceManager.GetString("ProgramGuideSetupWizardCaption"), name);

				base.Reload();

				_btnContinue.Enabled = false;

				NevoSmart.ShowWaitingDialog(true);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Concat("Exception in CustomizeChannelLineUpWizardStepLandscapeView.Reload: ", ex.ToString()));
			}

			// Loading runs on a background task and Reload returns before the lineup is filled.
			// The lambda reuses the ctx captured above.
			Task.Factory.StartNew(() =>
			{
				try
				{
					_internalUpdate = true;

					_filterPanel.ResetFilters();

					_internalUpdate = false;

					// Load channel lineup
					NevoSmart.ShowWaitingDialog(true);
	 
                    // get the service id from the configuration (Channel Guide Settings) rather than context
                    GuideResources resources = GuideResourceManager.Instance.GetTempGuideResources(ctx.ChannelGuideSettings.ServiceId);

					_lineupPanel.SetChannels(ctx.Channels, resources, ctx.ChannelGuideSettings);

					// Load filters
					if (ctx.ChannelGuideSettings.Filters != null)
					{
						NevoSmart.ShowWaitingDialog(true);

						// With no saved filters on a new setup (not editing), the default
						// MyChannels and Favorites mask is applied. Otherwise the saved values are
						// combined, so an edited setup with an empty list applies a mask of 0.
						if (ctx.ChannelGuideSettings.Filters.Count == 0 && !((this.WizardParent as ProgramGuideWizardLandscapeView).IsEditing))
						{
							Debug.DebugWriteLine("++++++++++ Applying default filters ++++++++++++");
							_filterPanel.UpdateFilter((uint)ChannelFilterTypes.MyChannels | (uint)ChannelFilterTypes.Favorites, true);
							Debug.DebugWriteLine("++++++++++ Applying filters DONE +++++++++++++");
						}
						else
						{
							// Check correct setup channels filters
							uint filtersValue = 0;

							// Each stored value is a ChannelFilterTypes cast to uint, and OR-ing
							// them builds one mask. Saved MyChannels and Favorites give the same
							// mask as the default branch.
							foreach (uint filter in ctx.ChannelGuideSettings.Filters)
							{
								filtersValue |= filter;
							}

							Debug.DebugWriteLine("++++++++++ Applying filters: ");
							_filterPanel.UpdateFilter(filtersValue, true);
							Debug.DebugWriteLine("++++++++++ Applying filters DONE +++++++++++++");
						}
					}
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.ToString());
				}
				finally
				{
					// Runs even after a failed load, so the dialog always closes and Continue is
					// always re-enabled.
					NevoSmart.ShowWaitingDialog(false);
					NevoSmart.Instance.RequestRedraw();
					Debug.DebugWriteLine("++++++++++ CustomizeChannelLineUpWizardStepLandscapeView.Reload() +++++++++++++");
					_btnContinue.Enabled = true;
				}
			});
		}
	}
}
