/*
 * Builds a device's input control: an input key button with a drop-down button beside it that
 * opens a picker for the device's navigation directions, Enter and function keys. The constructor
 * looks up valid key ids for the device's code set and blaster variant.
 * CreateNavigationFunctionPicker then collects the valid UP, DOWN, LEFT, RIGHT and ENTER ids into
 * NavigationCommands and builds the picker, disabling the drop-down when no such key exists or
 * building fails. Picker direction changes and function releases go through FireCommand, which
 * queues a send-IR action for the device, and a None direction stops IR. Releasing the input
 * button hides the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.PowerInputPanel.Buttons;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.PowerInputPanel
{
	public class DeviceInputPanel : DevicePowerInputPanelBase<DeviceInputButton>
	{
		private const int NavigationButtonToDiscreteInputMargin = 10;

		private readonly FENTETRO.NevoCommon.Interfaces.IControl _control;
		private readonly Device _device;
		private readonly DeviceInputButton _inputButton;

		public DeviceInputPanel(ThemeManager themes, Device device, FENTETRO.NevoCommon.Interfaces.IControl control)
			: base(themes)
		{	
			if (device == null) throw new ArgumentNullException("device");
			if (themes == null) throw new ArgumentNullException("themes");
			if (control == null) throw new ArgumentNullException("control");

			_device = device;
			_control = control;
			FENTETRO.Nevo.Config.Interfaces.IMasterControl master = MasterControl.Instance;

			// The id is null when the code set has no valid INPUT key for the current blaster
			// variant, and the button receives it as is.
			int? inputKeyId = master.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.INPUT, NevoSmart.Instance.BlasterVariant);

			// Created before the picker because CreateNavigationFunctionPicker disables this
			// button when it cannot build one.
			InputDropDownButton = _themes.AppTheme.CreateInputDropdownButton();
			InputDropDownButton.Pressed += InputDropdownButton_Pressed;

			InputFunctionPanel inputFunctionPanel = CreateNavigationFunctionPicker(device, themes);
			_inputButton = new DeviceInputButton(themes, inputKeyId, KeyType.INPUT, device.CodeSet);
			_inputButton.ButtonDown += OnButtonDown;
			_inputButton.ButtonUp += OnButtonUp;
			_inputButton.SourceDevice = device;

			// Size is determined solely by the number of buttons.
			Width = _inputButton.Width + InputDropDownButton.Width;
			Height = _inputButton.Height;

			// Offsets the input button by the difference of the two centers so it is vertically
			// centered in the panel; the drop-down then sits at its right edge on the same row.
			Add(0, CenterY - _inputButton.CenterY, _inputButton);
			Add(_inputButton.Right, _inputButton.Y, InputDropDownButton);

			// The picker is null when the code set has no valid navigation key or its construction
			// threw; the dropdown button is then disabled.
			if (inputFunctionPanel != null)
			{
				// The picker starts hidden and is shown only from InputDropdownButton_Pressed; its
				// close event clears the drop-down's pressed look.
				inputFunctionPanel.Visible = false;
				inputFunctionPanel.PanelClosed += navigationFunctionPicker_PanelClosed;
				// The picker's parent is the NevoSmart instance, not this panel, and the press
				// handler places it using screen coordinates from ClientToScreen.
				inputFunctionPanel.Parent = NevoSmart.Instance;
				NavigationFunctionPicker = inputFunctionPanel;
			}
		}

		public com.fentetro.nevo.render.Button InputDropDownButton { get; private set; }

		public Dictionary<KeyType, int?> NavigationCommands { get; private set; }

		public InputFunctionPanel NavigationFunctionPicker { get; private set; }

		/// <summary>
		/// Returns null when no navigation key is valid or building throws, and in both cases the
		/// drop-down button is disabled. NavigationCommands is set only when at least one
		/// navigation key is valid.
		/// </summary>
		private InputFunctionPanel CreateNavigationFunctionPicker(Device device, ThemeManager themes)
		{
			Dictionary<KeyType, int?> navigationCommands = new Dictionary<KeyType, int?>();
			bool enableDropDown = false;

			try
			{
				FENTETRO.Nevo.Config.Interfaces.IMasterControl masterControl = MasterControl.Instance;
				BlasterVariant blasterVariant = NevoSmart.Instance.BlasterVariant;

				navigationCommands.Add(FENTETRO.Nevo.Config.KeyType.UP, masterControl.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.UP, blasterVariant));
				navigationCommands.Add(FENTETRO.Nevo.Config.KeyType.DOWN, masterControl.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.DOWN, blasterVariant));
				navigationCommands.Add(FENTETRO.Nevo.Config.KeyType.LEFT, masterControl.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.LEFT, blasterVariant));
				navigationCommands.Add(FENTETRO.Nevo.Config.KeyType.RIGHT, masterControl.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.RIGHT, blasterVariant));
				navigationCommands.Add(FENTETRO.Nevo.Config.KeyType.ENTER, masterControl.ValidKey(device.CodeSet, FENTETRO.Nevo.Config.KeyType.ENTER, blasterVariant));

				// Drops keys with no valid id. Example: a code set with only UP and ENTER keys
				// leaves a two-entry dictionary, so the drop-down is enabled.
				navigationCommands = navigationCommands.Where(f => f.Value.HasValue).ToDictionary(key => key.Key, value => value.Value);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}

			enableDropDown = navigationCommands.Count > 0;

			InputFunctionPanel inputFunctionPanel = null;
			try
			{
				if (enableDropDown)
				{
					NavigationCommands = navigationCommands;

					// Falls back to the "Black" button theme when the device's theme id resolves
					// to null.
					ButtonTheme inputPanelTheme = themes.GetButtonTheme(device.ButtonThemeID);
					if (inputPanelTheme == null)
						inputPanelTheme = themes.GetButtonTheme("Black");

					JogButton jogButton = inputPanelTheme.CreateNav();
					List<int> validKeyIds = null;
					List<string> validKeyFunctionLabels = null;
					// When ValidKeys returns null, both the id list and the label list stay null
					// and are passed to the picker as null.
					int[] keyids = MasterControl.Instance.ValidKeys(device.CodeSet, FENTETRO.Nevo.Config.KeyType.FUNCTION, NevoSmart.Instance.BlasterVariant);
					if (keyids != null)
					{
						validKeyIds = new List<int>();
						validKeyIds.AddRange(keyids);

						// All labels are fetched from the control in one call for the same id
						// array.
						string[] functionLabels = _control.GetAllFunctionLabels(keyids);
						validKeyFunctionLabels = new List<string>();
						validKeyFunctionLabels.AddRange(functionLabels);
					}

					inputFunctionPanel = new InputFunctionPanel(themes.AppTheme, device, jogButton, validKeyIds, validKeyFunctionLabels);

					inputFunctionPanel.NavFunctionDirChanged
						+= OnNavFunctionDirChanged;

					inputFunctionPanel.FunctionUp += OnDiscreteInputFunctionUp;
					inputFunctionPanel.FunctionDown += OnDiscreteInputFunctionDown;
				}
				else
				{
					InputDropDownButton.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				inputFunctionPanel = null;
				InputDropDownButton.Enabled = false;
			}

			return inputFunctionPanel;
		}

		/// <summary>
		/// Plays the click sound, then queues a send-IR action for this panel's device. The macro
		/// flag is passed through unchanged: true for Enter and function keys, false for
		/// directions.
		/// </summary>
		private void FireCommand(int functionId, bool macro)
		{
			AudioHelper.AudioClick();

			NevoCommon.Actions.NevoAction action = NevoCommon.Actions.NevoAction.CreateSendIRAction(_device, functionId, macro);
			Actions.NevoActionManager.Singleton.AddAction(action);
		}

		private void InputDropdownButton_Pressed(com.fentetro.nevo.render.Button sender)
		{
			// Stays pressed until the picker raises PanelClosed.
			sender.IsPressed = true;
			// The panel's position plus the button's offset gives the button's location in the
			// parent's coordinates. After conversion only X and Bottom are used, and Bottom is Y
			// plus the panel height, so the picker opens just below the panel row at the button's
			// left edge.
			System.Drawing.Rectangle absPt = new System.Drawing.Rectangle(X + sender.X, Y + sender.Y, Width, Height);
			Parent.ClientToScreen(ref absPt);
			NavigationFunctionPicker.X = absPt.X;
			NavigationFunctionPicker.Y = absPt.Bottom;
			NavigationFunctionPicker.Show(true);
		}

		private void navigationFunctionPicker_PanelClosed()
		{
			if (InputDropDownButton != null)
				InputDropDownButton.IsPressed = false;
		}

		private void OnDiscreteInputFunctionDown(int keyId)
		{

		}

		/// <summary>
		/// A function key sends only on release, as a macro, while the matching press handler does
		/// nothing.
		/// </summary>
		private void OnDiscreteInputFunctionUp(int keyId)
		{
			FireCommand(keyId, true);
		}

		private void OnInputButtonPressed(com.fentetro.nevo.render.Button sender)
		{

			int[] keyids = MasterControl.Instance.ValidKeys(_device.CodeSet, FENTETRO.Nevo.Config.KeyType.INPUT, NevoSmart.Instance.BlasterVariant);
			if (keyids != null && keyids.Length == 1)
			{
				FireCommand(keyids[0], false);
			}
		}

		/// <summary>
		/// Ends any IR sending for the device when the input button is released.
		/// </summary>
		private void OnInputButtonReleased(com.fentetro.nevo.render.Button sender)
		{
			Actions.NevoActionManager.Singleton.StopIR(_device);
		}

		/// <summary>
		/// Each direction sends its key only if that key was found valid. None stops IR for the
		/// device, ending the send a direction started.
		/// </summary>
		private void OnNavFunctionDirChanged(com.fentetro.nevo.render.Direction dir)
		{
			switch (dir)
			{
				case com.fentetro.nevo.render.Direction.None:
					Actions.NevoActionManager.Singleton.StopIR(_device);
					break;
				case com.fentetro.nevo.render.Direction.Left:
					if (NavigationCommands.ContainsKey(FENTETRO.Nevo.Config.KeyType.LEFT))
						FireCommand(NavigationCommands[FENTETRO.Nevo.Config.KeyType.LEFT].Value, false);
					break;
				case com.fentetro.nevo.render.Direction.Right:
					if (NavigationCommands.ContainsKey(FENTETRO.Nevo.Config.KeyType.RIGHT))
						FireCommand(NavigationCommands[FENTETRO.Nevo.Config.KeyType.RIGHT].Value, false);
					break;
				case com.fentetro.nevo.render.Direction.Up:
					if (NavigationCommands.ContainsKey(FENTETRO.Nevo.Config.KeyType.UP))
						FireCommand(NavigationCommands[FENTETRO.Nevo.Config.KeyType.UP].Value, false);
					break;
				case com.fentetro.nevo.render.Direction.Down:
					if (NavigationCommands.ContainsKey(FENTETRO.Nevo.Config.KeyType.DOWN))
						FireCommand(NavigationCommands[FENTETRO.Nevo.Config.KeyType.DOWN].Value, false);
					break;
				case com.fentetro.nevo.render.Direction.Enter:
					if (NavigationCommands.ContainsKey(FENTETRO.Nevo.Config.KeyType.ENTER))
						FireCommand(NavigationCommands[FENTETRO.Nevo.Config.KeyType.ENTER].Value, true);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Hides the picker, if one exists, before the base class handles the release.
		/// </summary>
		protected override void OnButtonUp(DeviceInputButton sender)
		{
			if (NavigationFunctionPicker != null)
				NavigationFunctionPicker.Show(false);
			base.OnButtonUp(sender);
		}
	}
}
