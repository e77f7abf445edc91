/*
 * Edits one control of a remote page through a context menu and four popups: label and icon,
 * function, navigation pad, and delete confirmation. AnchorContextMenu sets PageButton to the
 * pressed control, and every later step reads and changes that control, so it must run first. Menu
 * choices go to HandleContextEvent, which prepares a dialog from PageButton and shows it through
 * ShowDialog. Results come back through the label dialog's change event or the popup callbacks,
 * which rewrite the control's label, icon, show mode or events and then pass its CId to
 * OnControlUpdated. DialogVisibilityChanged reports each dialog opening with its kind and each
 * closing with Nothing.
 */
using com.fentetro.nevo.render;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.KeyEdit;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Views.Landscape;
using FENTETRO.Services.Data;
using FENTETRO.Services.Managers;
using EditableActions = FENTETRO.Nevo.Config.EditRestriction;

namespace FENTETRO.Nevo.Controllers
{
	internal class KeyEditController
	{
		public delegate void ControlChangedDelegate(string controlId);

		public delegate void DialogVisibiltyChangedEventHandler(KeyEditController sender, ContextEvent contextEvent, bool visible);

		/// <summary>
		/// A public delegate field, invoked with the edited control's CId after each change. When
		/// it is null, no one is told.
		/// </summary>
		public KeyEditController.ControlChangedDelegate OnControlUpdated;

		private readonly DeleteItemDialog _confirmDeleteDialog;

		private readonly KeyEditMenu _contextMenu;

		private readonly KeyFunctionDialog _functionDialog;

		private readonly KeyLabelEditDialog _labelDialog;

		private readonly EditNavigationDialog _navigationDialog;

		private FENTETRO.Nevo.Config.Control _pageControl;

		/// <summary>
		/// Set by AnchorContextMenu from the pressed drawable's Tag, and by
		/// ControlPanelViewController when it carries an open dialog over to a new view.
		/// </summary>
		public FENTETRO.Nevo.Config.Control PageButton
		{
			get
			{
				return this._pageControl;
			}
			set
			{
				this._pageControl = value;
			}
		}

		public event KeyEditController.DialogVisibiltyChangedEventHandler DialogVisibilityChanged;

		public KeyEditController(KeyEditMenu menu, ThemeManager theme, FENTETRO.Nevo.Controls.ButtonTheme buttonTheme)
		{
			this._contextMenu = menu;
			// Label dialog changes arrive through OnKeyChanged rather than through a popup
			// callback, so ShowDialog gets no callback for that dialog. All four dialogs share
			// OnDialogClosed.
			this._contextMenu.OnContextMenuEvent += new ContextMenuDelegate(this.HandleContextEvent);
			this._labelDialog = new KeyLabelEditDialog(theme, buttonTheme, null, null, "");
			this._labelDialog.OnKeyChanged += new KeyLabelEditDialog.KeyEditDelegate(this.OnDialogEvent);
			this._labelDialog.Closed += new PopupDelegate(this.OnDialogClosed);
			this._functionDialog = new KeyFunctionDialog(theme);
			this._functionDialog.Closed += new PopupDelegate(this.OnDialogClosed);
			this._navigationDialog = new EditNavigationDialog(theme);
			this._navigationDialog.Closed += new PopupDelegate(this.OnDialogClosed);
			this._confirmDeleteDialog = new DeleteItemDialog(theme.AppTheme, NevoResourceManager.GetString("ConfirmDeleteFunctionTitle"), NevoResourceManager.GetString("ConfirmDeleteFunctionMessage"));
			this._confirmDeleteDialog.Closed += new PopupDelegate(this.OnDialogClosed);
		}

		internal KeyFunctionDialog KeyFunctionDialog
		{
			get
			{
				return this._functionDialog;
			}
		}

		internal KeyLabelEditDialog KeyLabelEditDialog
		{
			get
			{
				return this._labelDialog;
			}
		}

		/// <summary>
		/// Deleting removes every event of the control, not just one anchor. A NO answer leaves the
		/// control unchanged and sends no update.
		/// </summary>
		private void DeleteFunction(Popup p)
		{
			if (p.DialogResult == PopupResult.YES)
			{
				this._pageControl.Events.Clear();
				if (this.OnControlUpdated != null)
				{
					this.OnControlUpdated.Invoke(this.PageButton.CId);
				}
			}
		}

		/// <summary>
		/// Turns each stored Pick back into a function ID for the current blaster variant, in the
		/// order of the control's events, so the function dialog can show what is assigned now.
		/// </summary>
		private int[] GetFunctions()
		{
			List<int> list = new List<int>();
			FENTETRO.Nevo.Config.BlasterVariant currentBlaster = NevoSmart.Instance.BlasterVariant;
			this.PageButton.Events.ForEach(delegate(FENTETRO.Nevo.Config.Event e)
			{
				list.Add(MasterControl.Instance.GetFuncIdByOutron(currentBlaster, e.Pick));
			});
			return list.ToArray();
		}

		/// <summary>
		/// Raised when any dialog closes, whatever its result, with Nothing as the kind.
		/// </summary>
		private void OnDialogClosed(Popup p)
		{
			if (this.DialogVisibilityChanged != null)
			{
				this.DialogVisibilityChanged.Invoke(this, ContextEvent.Nothing, false);
			}
		}

		/// <summary>
		/// Sources other than Label and Icon change neither field but still apply the show mode and
		/// send the update. The show mode is stored only on Config.Button controls.
		/// </summary>
		private void OnDialogEvent(string newValue, KeyChangeSource source, ShowMode editShowMode)
		{
			KeyChangeSource keyChangeSource = source;
			if (keyChangeSource != KeyChangeSource.Label)
			{
				if (keyChangeSource == KeyChangeSource.Icon)
				{
					this.PageButton.Icon = newValue;
				}
			}
			else
			{
				this.PageButton.Label = newValue;
			}
			if (this.PageButton is FENTETRO.Nevo.Config.Button)
			{
				this.PageButton.ShowMode = editShowMode;
			}
			if (this.OnControlUpdated != null)
			{
				this.OnControlUpdated.Invoke(this.PageButton.CId);
			}
		}

		/// <summary>
		/// The popup is shown before listeners hear of it. The callback, if there is one, runs when
		/// the popup closes.
		/// </summary>
		private void ShowDialog(Popup dialog, PopupDelegate callback, ContextEvent contextEvent)
		{
			this._contextMenu.RootApp.ShowPopup(dialog, callback);
			if (this.DialogVisibilityChanged != null)
			{
				this.DialogVisibilityChanged.Invoke(this, contextEvent, true);
			}
		}

		/// <summary>
		/// Finds or creates the event for an anchor and points it at the outron. The lookup tries
		/// the exact anchor first. For the two program selectors and the volume rocker, it then
		/// tries any event on the same side (Left or Up, Right or Down). For example, a
		/// ProgramSelectorRocker that holds only an Up event reuses that event when given Left.
		/// </summary>
		private void UpdatePick(string outron, FENTETRO.Nevo.Config.Anchor anch)
		{
			FENTETRO.Nevo.Config.ControlType controlType = this.PageButton.ControlType;
			FENTETRO.Nevo.Config.Event @event = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == anch);
			if (@event == null)
			{
				if (controlType == FENTETRO.Nevo.Config.ControlType.ProgramSelectorRocker || controlType == FENTETRO.Nevo.Config.ControlType.ProgramSelectorButton || controlType == FENTETRO.Nevo.Config.ControlType.VolSelectorRocker)
				{
					if (anch == FENTETRO.Nevo.Config.Anchor.Left || anch == FENTETRO.Nevo.Config.Anchor.Up)
					{
						@event = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Left || t.Anchor == FENTETRO.Nevo.Config.Anchor.Up);
					}
					if (anch == FENTETRO.Nevo.Config.Anchor.Right || anch == FENTETRO.Nevo.Config.Anchor.Down)
					{
						@event = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Right || t.Anchor == FENTETRO.Nevo.Config.Anchor.Down);
					}
				}
			}
			// Other types, except gesture buttons, fall back to their first event, so a plain
			// button keeps a single event that gets overwritten. Gesture buttons keep one event
			// per anchor.
			if (@event == null && controlType != FENTETRO.Nevo.Config.ControlType.ProgramSelectorRocker && controlType != FENTETRO.Nevo.Config.ControlType.ProgramSelectorButton && controlType != FENTETRO.Nevo.Config.ControlType.VolSelectorRocker && controlType != FENTETRO.Nevo.Config.ControlType.GestureButton)
			{
				@event = this.PageButton.Events.FirstOrDefault<FENTETRO.Nevo.Config.Event>();
			}
			if (@event == null)
			{
				// A new event takes the requested anchor, remapped by type: program selectors
				// store Left as Up and Right as Down, and the volume rocker stores Up as Left and
				// Down as Right. For example, an empty ProgramSelectorButton given Right gets one
				// new event anchored Down.
				@event = new FENTETRO.Nevo.Config.Event();
				@event.Anchor = anch;
				if (controlType == FENTETRO.Nevo.Config.ControlType.ProgramSelectorRocker || controlType == FENTETRO.Nevo.Config.ControlType.ProgramSelectorButton)
				{
					if (anch == FENTETRO.Nevo.Config.Anchor.Left)
					{
						@event.Anchor = FENTETRO.Nevo.Config.Anchor.Up;
					}
					else
					{
						if (anch == FENTETRO.Nevo.Config.Anchor.Right)
						{
							@event.Anchor = FENTETRO.Nevo.Config.Anchor.Down;
						}
					}
				}
				else
				{
					if (controlType == FENTETRO.Nevo.Config.ControlType.VolSelectorRocker)
					{
						if (anch == FENTETRO.Nevo.Config.Anchor.Up)
						{
							@event.Anchor = FENTETRO.Nevo.Config.Anchor.Left;
						}
						else
						{
							if (anch == FENTETRO.Nevo.Config.Anchor.Down)
							{
								@event.Anchor = FENTETRO.Nevo.Config.Anchor.Right;
							}
						}
					}
				}
				this.PageButton.Events.Add(@event);
			}
			@event.Pick = outron;
		}

		/// <summary>
		/// Runs when the function dialog closes. If no KeyFunctionItem is selected, nothing
		/// changes. Each function ID in the item is stored at the anchor that KeyEditManager gives
		/// for it.
		/// </summary>
		protected void OnFunctionSelected(Popup dialog)
		{
			KeyFunctionItem keyFunctionItem = (dialog as DialogBox).SelectedTag as KeyFunctionItem;
			if (keyFunctionItem != null)
			{
				int[] array = keyFunctionItem.Functions.Keys.ToArray<int>();
				FENTETRO.Nevo.Config.BlasterVariant currentBlaster = NevoSmart.Instance.BlasterVariant;
				int[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					int num = array2[i];
					string outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, num);
					FENTETRO.Nevo.Config.Anchor resourceFunctionAnchor = KeyEditManager.Singleton.GetResourceFunctionAnchor(num);
					this.UpdatePick(outronByFuncId, resourceFunctionAnchor);
					bool flag = false;
					// With one function, the item's name and icon replace the label and icon
					// unless EditRestriction has that bit set, and the show mode depends on
					// whether the item has an icon. With several functions, the control shows text
					// only.
					if (array.Length == 1)
					{
						flag = true;
						if ((this.PageButton.EditRestriction & EditableActions.Label) != EditableActions.Label)
						{
							this.PageButton.Label = keyFunctionItem.Functions[num];
						}
						if ((this.PageButton.EditRestriction & EditableActions.Icon) != EditableActions.Icon)
						{
							this.PageButton.Icon = keyFunctionItem.Icon;
						}
						if (!string.IsNullOrEmpty(keyFunctionItem.Icon))
						{
							this.PageButton.ShowMode = ShowMode.IconOnly;
						}
						else
						{
							this.PageButton.ShowMode = ShowMode.TextOnly;
						}
					}
					else
					{
						if (array.Length > 1)
						{
							this.PageButton.ShowMode = ShowMode.TextOnly;
							flag = true;
						}
					}
					this._contextMenu.UpdateMenuButtonsState(this._pageControl);
					// Every function in the loop sets flag, so the menu refresh and
					// OnControlUpdated run once per function. An item with two functions therefore
					// sends two updates.
					if (this.OnControlUpdated != null & flag)
					{
						this.OnControlUpdated.Invoke(this.PageButton.CId);
					}
				}
			}
		}

		protected void OnNavigationChanged(Popup dialog)
		{
			// All five directions are written whenever the dialog is confirmed, including Center
			// for the select function. Up and down are the pad's Left and Right anchors, left and
			// right its Top and Bottom ones, as ButtonGroup.NavDirectionPressed sends them.
			if (dialog.DialogResult == PopupResult.YES)
			{
				FENTETRO.Nevo.Config.BlasterVariant currentBlaster = NevoSmart.Instance.BlasterVariant;
				string outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, this._navigationDialog.UpFunction);
				this.UpdatePick(outronByFuncId, FENTETRO.Nevo.Config.Anchor.Left);
				outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, this._navigationDialog.DownFunction);
				this.UpdatePick(outronByFuncId, FENTETRO.Nevo.Config.Anchor.Right);
				outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, this._navigationDialog.LeftFunction);
				this.UpdatePick(outronByFuncId, FENTETRO.Nevo.Config.Anchor.Top);
				outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, this._navigationDialog.RightFunction);
				this.UpdatePick(outronByFuncId, FENTETRO.Nevo.Config.Anchor.Bottom);
				outronByFuncId = MasterControl.Instance.GetOutronByFuncId(currentBlaster, this._navigationDialog.SelectFunction);
				this.UpdatePick(outronByFuncId, FENTETRO.Nevo.Config.Anchor.Center);
			}
			// Listeners are told even when the dialog was not confirmed.
			if (this.OnControlUpdated != null)
			{
				this.OnControlUpdated.Invoke(this.PageButton.CId);
			}
		}

		/// <summary>
		/// Loads the dialog with the functions now stored, using the same anchor-to-direction
		/// mapping that OnNavigationChanged writes back. A direction with no event keeps the value
		/// the dialog already held.
		/// </summary>
		protected void SetNavigation()
		{
			FENTETRO.Nevo.Config.BlasterVariant currentBlaster = NevoSmart.Instance.BlasterVariant;
			FENTETRO.Nevo.Config.Event v = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Left);
			if (v != null)
			{
				this._navigationDialog.UpFunction = MasterControl.Instance.GetFuncIdByOutron(currentBlaster, v.Pick);
			}
			v = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Right);
			if (v != null)
			{
				this._navigationDialog.DownFunction = MasterControl.Instance.GetFuncIdByOutron(currentBlaster, v.Pick);
			}
			v = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Top);
			if (v != null)
			{
				this._navigationDialog.LeftFunction = MasterControl.Instance.GetFuncIdByOutron(currentBlaster, v.Pick);
			}
			v = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Bottom);
			if (v != null)
			{
				this._navigationDialog.RightFunction = MasterControl.Instance.GetFuncIdByOutron(currentBlaster, v.Pick);
			}
			v = this.PageButton.Events.FirstOrDefault((FENTETRO.Nevo.Config.Event t) => t.Anchor == FENTETRO.Nevo.Config.Anchor.Center);
			if (v != null)
			{
				this._navigationDialog.SelectFunction = MasterControl.Instance.GetFuncIdByOutron(currentBlaster, v.Pick);
			}
		}

		/// <summary>
		/// ControlPanelViewController also calls this to reopen a dialog on a new view. Delete
		/// leaves the switch and opens the confirmation at the end, and any other event is ignored.
		/// </summary>
		internal void HandleContextEvent(ContextEvent eventtype)
		{
			switch (eventtype)
			{
			case ContextEvent.EditLabel:
				this._labelDialog.InitForEdit(this.PageButton.Label, this.PageButton.Icon, this.PageButton.EditRestriction, this.PageButton.ShowMode);
				this.ShowDialog(this._labelDialog, null, eventtype);
				return;
			case ContextEvent.EditFunction:
			{
				// Gesture buttons get the navigation dialog with all functions. Other controls get
				// the function dialog, limited to paired functions when IsMultyFunction is set.
				if (this.PageButton.ControlType != FENTETRO.Nevo.Config.ControlType.GestureButton)
				{
					List<KeyFunctionItem> allFunctions;
					if (this.PageButton.IsMultyFunction)
					{
						allFunctions = KeyEditManager.Singleton.GetPairedFunctions(this.PageButton.ParentDevice.CodeSet, NevoSmart.Instance.BlasterVariant);
					}
					else
					{
						allFunctions = KeyEditManager.Singleton.GetAllFunctions(this.PageButton.ParentDevice.CodeSet, NevoSmart.Instance.BlasterVariant);
					}
					this._functionDialog.CurrentFunctions = this.GetFunctions();
					this._functionDialog.SetAlphabeticList(allFunctions);
					this.ShowDialog(this._functionDialog, new PopupDelegate(this.OnFunctionSelected), eventtype);
					return;
				}
				List<KeyFunctionItem> allFunctions2 = KeyEditManager.Singleton.GetAllFunctions(this.PageButton.ParentDevice.CodeSet, NevoSmart.Instance.BlasterVariant);
				this._navigationDialog.SetFunctionsList(allFunctions2);
				this.SetNavigation();
				this.ShowDialog(this._navigationDialog, new PopupDelegate(this.OnNavigationChanged), eventtype);
				return;
			}
			case ContextEvent.Delete:
				break;
			default:
				return;
			}
			this.ShowDialog(this._confirmDeleteDialog, new PopupDelegate(this.DeleteFunction), eventtype);
		}

		public void AnchorContextMenu(com.fentetro.nevo.render.Drawable sender)
		{
			this._contextMenu.SetPosition(sender);
			// If the Tag is not a Control, PageButton becomes null. The menu's button states are
			// then refreshed for this control and the drawable's enabled state.
			this.PageButton = (sender.Tag as FENTETRO.Nevo.Config.Control);
			this._contextMenu.UpdateMenuButtonsState(this._pageControl, sender.Enabled);
		}
	}
}
