/*
 * Builds a device's power control from the power keys its code set has for the current blaster
 * variant. With none of them, it shows a disabled toggle button and a disabled drop-down as a
 * placeholder. With a toggle key, it shows an enabled toggle button plus a drop-down button, which
 * opens a list of the discrete on and off buttons when at least one of those keys exists.
 * Otherwise it shows an on and an off button side by side. Every power button given handlers
 * routes its down and up events to the base class.
 */
using System.Collections.Generic;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Config.Interfaces;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Controls.PowerInputPanel.Buttons;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.PowerInputPanel
{
	public class DevicePowerPanel : DevicePowerInputPanelBase<DevicePowerButton>
	{
		private const int PowerOffButtonX = 180;
		private const int PowerOnButtonX = 30;

		private com.fentetro.nevo.render.Button _dropdownBtn;
		private DiscreetPowerButtonOptions _discretePowerBtnsDropdown;

		public DevicePowerPanel(Device device, ThemeManager themes)
			: base(themes)
		{

			IMasterControl master = MasterControl.Instance;

			int? powerToggleButtonKeyId = master.ValidKey(device.CodeSet, KeyType.POWER_TOGGLE, NevoSmart.Instance.BlasterVariant);
			int? powerOnKeyId = master.ValidKey(device.CodeSet, KeyType.POWER_ON, NevoSmart.Instance.BlasterVariant);
			int? powerOffKeyId = master.ValidKey(device.CodeSet, KeyType.POWER_OFF, NevoSmart.Instance.BlasterVariant);

			// Reached when all three lookups return null; the toggle button gets key id 0 and no
			// down or up handlers.
			if (!powerToggleButtonKeyId.HasValue && !powerOnKeyId.HasValue && !powerOffKeyId.HasValue)
			{
				// Add it back in disabled since this is a stub control.

				DevicePowerButton powerToggleButton = new DevicePowerButton(themes, KeyType.POWER_TOGGLE, 0, device.CodeSet);
				Add(0, 0, powerToggleButton);
				powerToggleButton.Enabled = false;
				powerToggleButton.SourceDevice = device;

				_dropdownBtn = themes.AppTheme.CreatePowerDropDownButton();
				Add(powerToggleButton.Right, 0, _dropdownBtn);
				_dropdownBtn.Enabled = false;

				// Sized as one row: the toggle width plus the drop-down width.
				Height = powerToggleButton.Height;
				Width = powerToggleButton.Width + _dropdownBtn.Width;
			}
			else if (powerToggleButtonKeyId.HasValue)
			{
				DevicePowerButton powerToggleButton = new DevicePowerButton(themes, KeyType.POWER_TOGGLE, powerToggleButtonKeyId.Value, device.CodeSet);
				Add(0, 0, powerToggleButton);
				powerToggleButton.ButtonDown += OnButtonDown;
				powerToggleButton.ButtonUp += OnButtonUp;
				powerToggleButton.SourceDevice = device;
				
				_dropdownBtn = themes.AppTheme.CreatePowerDropDownButton();
				_dropdownBtn.Clicked += btn_Clicked;
				Add(powerToggleButton.Right, 0, _dropdownBtn);

				// The list holds up to two buttons, on before off; with neither key, the drop-down
				// button is disabled instead.
				if (powerOnKeyId.HasValue || powerOffKeyId.HasValue)
				{
					List<com.fentetro.nevo.render.Drawable> discretePowerButtons = new List<com.fentetro.nevo.render.Drawable>();

					if (powerOnKeyId.HasValue)
						discretePowerButtons.Add(new DevicePowerButton(themes, KeyType.POWER_ON, powerOnKeyId.Value, device.CodeSet, 200, 40));

					if (powerOffKeyId.HasValue)
						discretePowerButtons.Add(new DevicePowerButton(themes, KeyType.POWER_OFF, powerOffKeyId.Value, device.CodeSet, 200, 40));

					_discretePowerBtnsDropdown = new DiscreetPowerButtonOptions(themes.AppTheme, discretePowerButtons);
					_discretePowerBtnsDropdown.DropdownClosed += _discretePowerBtnsDropdown_DropdownClosed;

					// Every entry was created as a DevicePowerButton above, so each cast succeeds.
					foreach (var btn in discretePowerButtons)
					{
						(btn as DevicePowerButton).ButtonDown += OnButtonDown;
						(btn as DevicePowerButton).ButtonUp += OnButtonUp;
						(btn as DevicePowerButton).SourceDevice = device;
					}

					// Placed under the drop-down button; btn_Clicked sets the same position again
					// before showing it.
					Add(_dropdownBtn.X, _dropdownBtn.Bottom, _discretePowerBtnsDropdown);
				}
				else
				{
					_dropdownBtn.Enabled = false;
				}

				Height = powerToggleButton.Height;
				Width = powerToggleButton.Width + _dropdownBtn.Width;
			}
			else
			{
				// Fall back to discrete power buttons.
				if (powerOnKeyId.HasValue || powerOffKeyId.HasValue)
				{
					int onKeyId = powerOnKeyId.HasValue ? powerOnKeyId.Value : 2;// throw some numbers so that keyString doesn't inadvertently equal null
					int offKeyId = powerOffKeyId.HasValue ? powerOffKeyId.Value : 3;

					// This branch always has at least one of the on and off keys, because the
					// all-null case took the first branch. Both buttons are always created, and
					// each is enabled only if its key exists. Example: with only POWER_OFF valid,
					// the on button gets the fixed id 2 and is disabled, while the off button uses
					// the real id.
					DevicePowerButton onPowerButton = new DevicePowerButton(themes, KeyType.POWER_ON, onKeyId, device.CodeSet);
					Add(0, 0, onPowerButton);
					onPowerButton.ButtonDown += OnButtonDown;
					onPowerButton.ButtonUp += OnButtonUp;
					onPowerButton.Enabled = powerOnKeyId.HasValue;
					onPowerButton.SourceDevice = device;

					DevicePowerButton offPowerButton = new DevicePowerButton(themes, KeyType.POWER_OFF, offKeyId, device.CodeSet);
					Add(onPowerButton.Right, 0, offPowerButton);
					offPowerButton.ButtonDown += OnButtonDown;
					offPowerButton.ButtonUp += OnButtonUp;
					offPowerButton.Enabled = powerOffKeyId.HasValue;
					offPowerButton.SourceDevice = device;

					Height = offPowerButton.Height;
					// Width is the sum of the two buttons, so the panel stays two buttons wide
					// even when one is disabled.
					Width = onPowerButton.Width + offPowerButton.Width;
				}
			}
		}

		/// <summary>
		/// Subscribed only in the toggle branch. It marks the drop-down pressed and shows the list
		/// below it, and the DropdownClosed handler clears the pressed look.
		/// </summary>
		void btn_Clicked(com.fentetro.nevo.render.Button sender)
		{
			_dropdownBtn.IsPressed = true;
			_discretePowerBtnsDropdown.X = _dropdownBtn.X;
			_discretePowerBtnsDropdown.Y = _dropdownBtn.Bottom;
			_discretePowerBtnsDropdown.ShowDropDown(true);
		}

		void _discretePowerBtnsDropdown_DropdownClosed(DropDownButton sender)
		{
			_dropdownBtn.IsPressed = false;
		}
	}
}
