/*
 * Shows a full-size overlay panel with a close or finish button and a caption beside it, and
 * redraws the chosen device item from an existing device list on top of itself. The device list's
 * IndexSelected event and UpdateCurrentDevice both set the item to draw, and both write a static
 * field that every instance shares. The constructor reads that static field, so a new overlay
 * starts on the device chosen in an earlier one. Draw paints the panel first and then the chosen
 * item at its on-screen position.
 */
using System;
using FENTETRO.NevoCommon.Diagnostic;
using com.fentetro.nevo.render;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls.Setup
{
	public class SetupWizardOverlay : Panel
	{
		private const int FinishTextToCloseButtonSpace = 5;
		private const int FinishTextWidth = 200;
		/// <summary>
		/// Static, so it is shared by all overlays and outlives each one; the constructor passes it
		/// to UpdateCurrentDevice to restore the earlier choice.
		/// </summary>
		private static FENTETRO.Nevo.Config.Device _lastDevice = null;
		private Views.Interfaces.IDeviceListView _deviceList = null;
		private DeviceItem _emptyDeviceItem = null;
		private bool _isLastStep = false;
		private DeviceItem _selectedDevice = null;
		private Label _txtClose = null;


		public ButtonDelegate CloseButtonClicked = null;

		public SetupWizardOverlay(NevoTheme theme, Views.Interfaces.IDeviceListView deviceList, int width, int height)
			: base(width, height)
		{
			if (theme == null) throw new ArgumentNullException("theme");
			if (deviceList == null) throw new ArgumentNullException("deviceList");

			_deviceList = deviceList;
			_deviceList.IndexSelected += SetActiveDevice;

			_emptyDeviceItem = new DeviceItem(theme);
			// Centres the placeholder item on the device list and moves it 10 px lower; it stays
			// hidden and is only used as a fallback by UpdateCurrentDevice.
			Add<DeviceItem>(_deviceList.X + _deviceList.CenterX - _emptyDeviceItem.CenterX, _deviceList.Y + _deviceList.CenterY - _emptyDeviceItem.CenterY + 10, _emptyDeviceItem);
			_emptyDeviceItem.Visible = false;

			AddCloseButton(theme);

			// Must run after _emptyDeviceItem exists, because UpdateCurrentDevice falls back to it
			// when the device has no item in the list.
			UpdateCurrentDevice(_lastDevice);
		}


		public bool IsLastStep
		{
			get
			{
				return _isLastStep;
			}
			set
			{
				_isLastStep = value;
				// Needs _txtClose, which AddCloseButton creates from the constructor.
				_txtClose.Value = value ? NevoResourceManager.GetString("BtnFinish") : NevoResourceManager.GetString("SetupOverlayCloseButtonCaption");
			}
		}

		private void AddBackground(NevoTheme theme)
		{
			// Alpha 200 of 255 gives a mostly opaque black box that stops 20 px short of the
			// bottom, where a 20 px shadow strip fills the rest.
			System.Drawing.Color background = System.Drawing.Color.FromArgb(200, System.Drawing.Color.Black);
			Shape root = new Shape(Width, Height - 20, ShapeType.Box, background);
			Add<Shape>(0, 0, root);

			Drawable shadow = theme.CreateTop2BottomShadowBackground(Width, 20);
			Add<Drawable>(0, root.Bottom, shadow);
		}

		private void AddCloseButton(NevoTheme theme)
		{
			Button button = theme.CreateDialogCloseButton();
			button.Clicked += OnFinishButtonClicked;
			Add<Button>(Width - button.Width, 0, button);

			_txtClose = new Label(new Text(theme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("SetupOverlayCloseButtonCaption")));
			_txtClose.LabelAlignnment = Alignment.Far;
			_txtClose.Width = FinishTextWidth;
			// The label is right-aligned and its right edge sits 5 px left of the button; its y is
			// half the button's y plus half the label's height.
			Add<Label>(button.X - _txtClose.Width - FinishTextToCloseButtonSpace, button.Y / 2 + _txtClose.Height / 2, _txtClose);
		}

		private void OnFinishButtonClicked(Button sender)
		{			
			if (CloseButtonClicked != null)
			{
				CloseButtonClicked.Invoke(sender);
			}
		}

		/// <summary>
		/// The index argument is ignored; the list's SelectedItem is read instead. With no
		/// selection both fields become null, so Draw paints no device until UpdateCurrentDevice
		/// runs again.
		/// </summary>
		private void SetActiveDevice(int i)
		{
			if (_deviceList != null && _deviceList.SelectedItem != null)
			{
				_selectedDevice = _deviceList.SelectedItem;
				_lastDevice = _selectedDevice.Device;
			}
			else
			{
				_selectedDevice = null;
				_lastDevice = null;
			}
		}

		/// <summary>
		/// The result is the base result ORed with the device item's own draw result. The item is
		/// drawn only when its screen y is above 0. Any exception from the item is written to the
		/// debug log and dropped, so the base result is still returned.
		/// </summary>
		public override bool Draw(int deltaMs)
		{
			bool result = base.Draw(deltaMs);

			try
			{
				if (_selectedDevice != null)
				{
					System.Drawing.Rectangle pos = System.Drawing.Rectangle.Empty;
					_selectedDevice.ClientToScreen(ref pos);
					if (pos.Y > 0)
					{
						result |= _selectedDevice.Draw(deltaMs, pos.X, pos.Y);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
			return result;
		}

		public override bool HandleDown(int x, int y)
		{
			base.HandleDown(x, y);
			// Returns true whatever the base call returns.
			return true;
		}

		/// <summary>
		/// Also writes the shared static field. If the list has no item for the device, which
		/// includes null, the hidden placeholder item becomes the one drawn.
		/// </summary>
		public void UpdateCurrentDevice(FENTETRO.Nevo.Config.Device device)
		{
			_lastDevice = device;
			if (_deviceList != null)
			{
				_selectedDevice = _deviceList.GetDeviceItem(device);
			}
			if (_selectedDevice == null)
			{
				_selectedDevice = _emptyDeviceItem;
			}
		}
	}
}
