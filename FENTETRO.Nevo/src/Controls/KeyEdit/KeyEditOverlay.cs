/*
 * Dims the screen around the control panel while keys are edited. It uses translucent black shapes
 * and shadow strips that leave a framed gap for the panel. The overlay hosts the control panel
 * itself while it is visible, and removes it when hidden or when the close button ends editing
 * with PopupResult.Back. On each frame it also redraws the device list's selected item on top of
 * the dimming.
 */
using System;
using System.Linq;
using System.Text;

using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Views;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Data;
using FENTETRO.Nevo.Views.Interfaces;
using System.Drawing;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
	public class KeyEditOverlay : Popup
	{
		private const int FinishTextToCloseButtonSpace = 5;
		private readonly ControlPanel _controlPanel;
		private INevoSmartAppView _appView;
		private int _y;
		private IDeviceListView _deviceList;

		public KeyEditOverlay(NevoTheme theme, IDeviceListView deviceList, ControlPanel controlPanel, INevoSmartAppView appView, int width, int height) : base(width, height)
		{
			if (controlPanel == null)
				throw new ArgumentNullException("controlPanel");
			if (theme == null)
				throw new ArgumentNullException("theme");
			if(deviceList == null)
				throw new ArgumentNullException("deviceList");

			this._deviceList = deviceList;
			this._controlPanel = controlPanel;
			this._appView = appView;
			AddBackgrounds(theme);

			// Close button
			var closeButton = theme.CreateDialogCloseButton();
			closeButton.Clicked += OnCloseButtonClicked;
			Add(Width - closeButton.Width, 0, closeButton);
			//Text for End editing
			var endEditText = new Text(theme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("BtnFinish"));
			// closeButton sits at Y 0, so the Finish text lands at half its own height and ends 5
			// pixels left of the close button.
			Add(closeButton.X - endEditText.Width - KeyEditOverlay.FinishTextToCloseButtonSpace, closeButton.Y / 2 + endEditText.Height / 2, endEditText);
		}

		public override bool Visible { 
			get { return base.Visible; }
			set {
				if(value) {
					// The panel is added at its own X and Y, so it keeps its place on screen
					// inside the full-size overlay.
					Add(_controlPanel.X, _controlPanel.Y, _controlPanel);
				} else {
					Remove(_controlPanel);
				}
				base.Visible = value;
			}
		}

		private void AddBackgrounds(NevoTheme theme)
		{
			//Top
			int Y = 0;
			int X = 0;
			int width = this.Width;
			// The top strip stops 20 pixels above the panel, and the top shadow fills that band.
			int height = this._controlPanel.Y - 20;
			Color color = Color.FromArgb(200,Color.Black);
			Shape topShape = new Shape(width, height, ShapeType.Fill, color);
			Add(X, Y, topShape);

			// CenterLeft
			Y = topShape.Height;
			// The center strips take the rest of the height. For example, an overlay 600 high with
			// the panel at Y 100 gives a top strip of 80 and center strips of 520.
			height = this.Height - height;
			width = this._appView.DeviceDrawer.Width - 5;
			Shape centerLeft = new Shape(width, height, ShapeType.Fill, color);
			Add(X, Y, centerLeft);

			// CenterRight
			width = this._appView.VolumeDrawer.ClosedWidth - 5;
			X = this.Width - width;
			Shape centerRight = new Shape(width, height, ShapeType.Fill, color);
			Add(X, Y, centerRight);

			// Top shadow background
			var top = theme.CreateTop2BottomShadowBackground(topShape.Width- centerLeft.Width - centerRight.Width - 40, 20);
			Add(centerLeft.Right + 20, topShape.Bottom, top);

			// Left shadow
			var left = theme.CreateLeft2RightShadowBackground(20, height);
			Add(centerLeft.Right, topShape.Bottom, left);

			// Right shadow
			var right = theme.CreateRight2LeftShadowBackground(20, height);
			// The 20-pixel right shadow starts 19 pixels left of the right strip, so it overlaps
			// the strip by one pixel.
			Add(centerRight.X-19, topShape.Bottom, right);
		}

		private void OnCloseButtonClicked(Button sender)
		{
			Remove(_controlPanel);
			Close(PopupResult.Back);
		}

		public override bool Draw(int deltaMs)
		{
			bool needRedraw = base.Draw(deltaMs);

			try
			{
				if (_deviceList != null && _deviceList.SelectedItem != null)
				{
					Rectangle cliPos = Rectangle.Empty;
					_deviceList.SelectedItem.ClientToScreen(ref cliPos);

					// Because _y is reset to 0 after each use, this clamps the position to zero.
					// An item at screen Y -15 is skipped, and one at Y 120 is drawn at 120.
					_y = System.Math.Max(cliPos.Y,_y);
					//Temporarily, in order not to show the selected item out of display area.
					if(_y > 0)
					{
						needRedraw |= _deviceList.SelectedItem.Draw(deltaMs, cliPos.X, _y);
					}
					_y = 0;
				}
			}
			catch(Exception exception)
			{
				Debug.WriteLine(exception.ToString());
			}

			return needRedraw;
		}
	}
}
