/*
 * A 600x400 warning dialog about IR bridges with a single OK button and a "don't show again"
 * checkbox. The checkbox starts from the current room's DontShowIRBridgeError flag. Pressing OK
 * writes the checkbox back to that flag and to the tab control's warning icon before the base
 * dialog handles the click. ShowError fills the message with a name.
 */
using FENTETRO.Nevo.Abstract.View;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon;

namespace FENTETRO.Nevo.Controls
{
    public class IRBridgeWarningDialog : DialogBox
    {
        private const int TextTopMargin = 100;
        private const int BottomToButtonsMargin = 100;
        private const int TextToHyperlinkTopMargin = 10;

        Text _text;
        Toggle _dontShowAgain;
        Text _txtDontShowAgain;

        public IRBridgeWarningDialog(NevoTheme theme)
            : base(theme, NevoResourceManager.GetString("IRBridgeWarning_Title"), string.Empty, theme.CreateIrBridgesPopupButton(NevoResourceManager.GetString("Bt_OK"), false), null, 600, 400)
        {
            _title.X = ActualWidth / 2 - _title.CenterX;
            _title.Y = 15;

            _text = new Text(theme.GetFontFor(NevoTheme.Elements.IrBridgesPopupText), NevoResourceManager.GetString("IRBridgeWarning_Text"));
            // The width is set before the text is centred below, so the centring uses the final
            // width. With width 600 it is 550.
            _text.Width = this.Width - 50;

            _dontShowAgain = theme.CreateCheckboxToggle(null);
            _txtDontShowAgain = new Text(theme.GetFontFor(NevoTheme.Elements.IrBridgesPopupText),NevoResourceManager.GetString("IRBridgeWarning_DonwShowAgain"), this.Width-50);

            // The label sits 150 above the bottom edge (100 + 50), which is 50 above the OK
            // button.
            Add(CenterX - _txtDontShowAgain.CenterX, Height - BottomToButtonsMargin - 50, _txtDontShowAgain);
            // The checkbox is placed 10 to the left of its label and vertically centred on it.
            Add(_txtDontShowAgain.X - 10 - _dontShowAgain.Width, _txtDontShowAgain.Y + (_txtDontShowAgain.CenterY - _dontShowAgain.CenterY), _dontShowAgain);

            _dontShowAgain.IsPressed = NevoSmart.Instance.CurrentRoom.DontShowIRBridgeError;

            _ok.Width = 240;
            _ok.X = CenterX - _ok.CenterX;
            _ok.Y = Height - BottomToButtonsMargin;

            Add(CenterX - _text.CenterX, TextTopMargin, _text);

            DialogIcon = new Image(theme[NevoTheme.ImageResource.warning_icon]);
        }

        public void ShowError(string name)
        {                
            // Replaces the initial raw resource text with the same string formatted with the given
            // name.
            _text.Value = string.Format(NevoResourceManager.GetString("IRBridgeWarning_Text"), name);
        }

        protected override void _ok_Clicked(Button sender)
        {
            // Both values are written before base._ok_Clicked runs.
            NevoSmart.Instance.CurrentRoom.DontShowIRBridgeError = _dontShowAgain.IsPressed;
            NevoSmart.Instance.ActiveView.TabControl.EnableWarningIcon = _dontShowAgain.IsPressed;
            base._ok_Clicked(sender);
        }
    }
}
