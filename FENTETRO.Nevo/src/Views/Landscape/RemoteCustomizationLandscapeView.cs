/*
 * Lays out the landscape button panel for remote customization, placing items from right to left.
 * The remote label goes near the right edge with the name above it. Next come three remote colour
 * buttons, then two key colour buttons. Each button has a caption below it, and each group has a
 * title above it. The shape title goes near the bottom of the panel.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Buttons;

namespace FENTETRO.Nevo.Views.Landscape
{
	public class RemoteCustomizationLandscapeView : RemoteCustomizationViewBase
	{
		public RemoteCustomizationLandscapeView(NevoTheme images, ThemeManager themes) : base(images, themes, 456, 7, 180, 0.8)
		{
		}

		protected override void AddControlsToButtonPanel()
		{
			this._btnPanel.Add<Text>(this._btnPanel.Width - this._remoteLabel.Width - 40, 65, this._remoteLabel);
			// Centers the name over the remote label. If that label has zero width, the name is
			// right-aligned 20 pixels from the panel edge instead.
			int num = this._remoteLabel.X + this._remoteLabel.Width / 2 - this._lblName.Width / 2;
			if (this._remoteLabel.Width == 0)
			{
				num = this._btnPanel.Width - this._lblName.Width - 20;
			}
			this._btnPanel.Add<Text>(num, 30, this._lblName);
			// Each button is placed relative to the X of the one placed before it, so the
			// statements must keep this order.
			this._btnPanel.Add<CollorButtonView>(this._remoteLabel.X - this._btnRemoteWhite.Width - 80, 60, this._btnRemoteWhite);
			this._btnPanel.Add<CollorButtonView>(this._btnRemoteWhite.X - this._btnRemoteSilver.Width - 40, 60, this._btnRemoteSilver);
			this._btnPanel.Add<CollorButtonView>(this._btnRemoteSilver.X - this._btnRemoteBlack.Width - 40, 60, this._btnRemoteBlack);
			// Centered over the span from the black button's left edge to the white button's right
			// edge. With black at X 100 and white ending at 400, the middle is 250, so a 60-wide
			// title starts at 220.
			this._btnPanel.Add<Text>(this._btnRemoteBlack.X + (this._btnRemoteWhite.X + this._btnRemoteWhite.Width - this._btnRemoteBlack.X) / 2 - this._lblRemoteTheme.Width / 2, 30, this._lblRemoteTheme);
			// Each caption is centered under its button, 2 pixels below it.
			this._btnPanel.Add<Text>(this._btnRemoteWhite.X + (this._btnRemoteWhite.Width - this._lblRemoteWhite.Width) / 2, this._btnRemoteWhite.Y + this._btnRemoteWhite.Height + 2, this._lblRemoteWhite);
			this._btnPanel.Add<Text>(this._btnRemoteSilver.X + (this._btnRemoteSilver.Width - this._lblRemoteAluminum.Width) / 2, this._btnRemoteSilver.Y + this._btnRemoteSilver.Height + 2, this._lblRemoteAluminum);
			this._btnPanel.Add<Text>(this._btnRemoteBlack.X + (this._btnRemoteBlack.Width - this._lblRemoteDarkMetal.Width) / 2, this._btnRemoteBlack.Y + this._btnRemoteBlack.Height + 2, this._lblRemoteDarkMetal);
			this._btnPanel.Add<CollorButtonView>(this._btnRemoteBlack.X - this._btnKeyWhite.Width - 60, 60, this._btnKeyWhite);
			this._btnPanel.Add<CollorButtonView>(this._btnKeyWhite.X - this._btnKeyBlack.Width - 40, 60, this._btnKeyBlack);
			this._btnPanel.Add<Text>(this._btnKeyWhite.X + (this._btnKeyWhite.Width - this._lblKeyWhite.Width) / 2, this._btnKeyWhite.Y + this._btnKeyWhite.Height + 2, this._lblKeyWhite);
			this._btnPanel.Add<Text>(this._btnKeyBlack.X + (this._btnKeyBlack.Width - this._lblKeyBlack.Width) / 2, this._btnKeyBlack.Y + this._btnKeyBlack.Height + 2, this._lblKeyBlack);
			this._btnPanel.Add<Text>(this._btnKeyBlack.X + (this._btnKeyWhite.X + this._btnKeyWhite.Width - this._btnKeyBlack.X) / 2 - this._lblButtonTheme.Width / 2, 30, this._lblButtonTheme);
			// Centered within the list's width rather than the panel's, 30 pixels above the panel
			// height.
			this._btnPanel.Add<Text>((this._list.Width - this._lblRemoteShape.Width) / 2, this._btnPanelHeight - 30, this._lblRemoteShape);
		}
	}
}
