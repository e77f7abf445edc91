/*
 * Shows a fixed 500 by 300 warning dialog with a localised title and a single OK button; its
 * message is set later and centred in the dialog.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Views
{
    public class WarningPopupDialog : DialogBox
    {
        public WarningPopupDialog(NevoTheme theme)
            : base(theme, NevoResourceManager.GetString("Dlg_WarningTitle"), string.Empty, theme.CreateOkButton(), null, 500, 300)
        {
            _title.Visible = true;
            
            _ok.X = CenterX -(_ok.Width)/2;
            _ok.Y = Height - _ok.Height - 15;

            _title.X = CenterX -(_title.Width)/2;
        }

        public void SetWarningMessage(string message)
        {
            _message.Value = message;
            // Centring uses the label's size after the new text is assigned.
            _message.X = CenterX - (_message.Width) / 2;
            _message.Y = CenterY - (_message.Height) / 2;
        }
    }
}
