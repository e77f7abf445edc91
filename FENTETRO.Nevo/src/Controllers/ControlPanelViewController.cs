/*
 * Keeps track of which key edit dialog is open on a control panel view, so that it can be reopened
 * after the view is replaced. SwitchView records the outgoing view and moves the visibility
 * handler from that view to the incoming one. The handler stores the button group index and dialog
 * kind, or -1 and Nothing when a dialog closes. RestoreOpenedDialogs is called after a switch. It
 * reopens the same dialog on the new view's matching button group and copies the partly edited
 * values across.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Views;

namespace FENTETRO.Nevo.Controllers
{
	public class ControlPanelViewController : ControlBase<ControlPanel>
	{
		/// <summary>
		/// Index -1 with ContextEvent.Nothing means that no key edit dialog is open, and
		/// RestoreOpenedDialogs tests only the index.
		/// </summary>
		private struct KeyEditControllerDialogState
		{
			public int ButtonGroupIndex;
			public ContextEvent ContextEvent;
		}

		private ControlPanel _oldView;

		private ControlPanelViewController.KeyEditControllerDialogState _keyEditDialogState = new ControlPanelViewController.KeyEditControllerDialogState
		{
			ButtonGroupIndex = -1,
			ContextEvent = ContextEvent.Nothing
		};

		private void OnKeyEditControllerDialogVisibilityChanged(ContextEvent contextEvent, bool visible, int buttonGroupIndex)
		{
			if (!visible)
			{
				this._keyEditDialogState.ButtonGroupIndex = -1;
				this._keyEditDialogState.ContextEvent = ContextEvent.Nothing;
			}
			else
			{
				this._keyEditDialogState.ButtonGroupIndex = buttonGroupIndex;
				this._keyEditDialogState.ContextEvent = contextEvent;
			}
		}

		protected override void SwitchView(ControlPanel oldView, ControlPanel newView)
		{
			// Kept so that RestoreOpenedDialogs can read the outgoing view's dialogs and page
			// button. It is null after a switch from no view.
			this._oldView = oldView;
			if (oldView != null)
			{
				oldView.KeyEditControllerDialogVisibilityChanged -= new ControlPanel.KeyEditControllerDialogVisibilityChangedHandler(this.OnKeyEditControllerDialogVisibilityChanged);
			}
			// Removing before adding keeps the handler attached only once, even if this view was
			// already subscribed.
			newView.KeyEditControllerDialogVisibilityChanged -= new ControlPanel.KeyEditControllerDialogVisibilityChangedHandler(this.OnKeyEditControllerDialogVisibilityChanged);
			newView.KeyEditControllerDialogVisibilityChanged += new ControlPanel.KeyEditControllerDialogVisibilityChangedHandler(this.OnKeyEditControllerDialogVisibilityChanged);
			base.SwitchView(oldView, newView);
		}

		public void RestoreOpenedDialogs()
		{
			if (this._keyEditDialogState.ButtonGroupIndex > -1)
			{
				Controls.ButtonGroup buttonGroup = base.CurrentView.ButtonGroups[this._keyEditDialogState.ButtonGroupIndex];
				Controls.ButtonGroup buttonGroup2 = this._oldView.ButtonGroups[this._keyEditDialogState.ButtonGroupIndex];
				// The page button is set before HandleContextEvent because the dialogs are
				// initialised from it. The in-progress text, image or selection is copied
				// afterwards, so it replaces those initial values.
				buttonGroup.KeyEditController.PageButton = this._oldView.ButtonGroups[this._keyEditDialogState.ButtonGroupIndex].KeyEditController.PageButton;
				buttonGroup.KeyEditController.HandleContextEvent(this._keyEditDialogState.ContextEvent);
				switch (this._keyEditDialogState.ContextEvent)
				{
				case ContextEvent.EditLabel:
					buttonGroup.KeyEditController.KeyLabelEditDialog.SetText(buttonGroup2.KeyEditController.KeyLabelEditDialog.Text);
					buttonGroup.KeyEditController.KeyLabelEditDialog.SetImage(buttonGroup2.KeyEditController.KeyLabelEditDialog.SelectedImage);
					break;
				case ContextEvent.EditFunction:
					buttonGroup.KeyEditController.KeyFunctionDialog.SetText(buttonGroup2.KeyEditController.KeyFunctionDialog.Text);
					buttonGroup.KeyEditController.KeyFunctionDialog.SelectedIndex = buttonGroup2.KeyEditController.KeyFunctionDialog.SelectedIndex;
					break;
				}
			}
		}
	}
}
