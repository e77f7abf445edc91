/*
 * Dialog for editing one power-panel input through a label text field and an active switch.
 * Assigning InputDescriptor copies its Label and Disabled flag into the controls; when the dialog
 * closes with PopupResult.Close, the handler wired in InitDialogControls writes the edited text
 * and the inverted switch state back into the same descriptor.
 */
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.PowerInputPanel.Buttons
{
    public class InputEditDialog : DialogBox
    {
        const int DialogHeight = 420;
        const int DialogWidth = 500;

        private Switch _switchOption;
        private PowerInputDescriptor _inputDescriptor;

        public InputEditDialog(NevoTheme theme) : base(theme, string.Empty, string.Empty, theme.CreateOkButton(), theme.CreateCancelButton(), DialogWidth, DialogHeight)
        {
            InitDialogControls(theme);
        }

        public PowerInputDescriptor InputDescriptor
        {
            get { return _inputDescriptor; }
            set
            {
                // Setting null keeps the previous control values; a descriptor must still be
                // assigned before a Close result, as OnDialogResult uses it without a null check.
                _inputDescriptor = value;
                UpdateControls();
            }
        }

        protected void InitDialogControls(NevoTheme theme)
        {
            string caption = NevoResourceManager.GetString("InputMenuEdit_Title");
            Text captionText = new Text(theme.GetFont(18), caption);
            AddControl(captionText, Alignment.Horizontal, Alignment.Side1, 0, 12, 0);

            Text remoteNameLabel = new Text(theme.GetFont(14), NevoResourceManager.GetString("txtRemoteNameLabel"));
            remoteNameLabel.Justification=Alignment.None;
            Add(50, 100, remoteNameLabel);
            _input.Hint = NevoResourceManager.GetString("EditKeysLabelTag");
            _input.Value = "";
            // Labels of 1 to 30 characters are accepted.
            _input.MinLength = 1;
            _input.MaxLength = 30;
            // The field starts 20 px right of its label, is shifted by the difference of the two
            // CenterY values to sit on the label's line, and stretches to 30 px short of the
            // dialog's right edge.
            _input.X = remoteNameLabel.Right + 20;
            _input.Y = remoteNameLabel.Y + (remoteNameLabel.CenterY - _input.CenterY);
            _input.Width = Width - _input.X - 30;
            _input.Visible = true;

            Text activeOptionLabel = new Text(theme.GetFont(14), NevoResourceManager.GetString("InputMenuEdit_ActiveOption"));
            activeOptionLabel.Justification = Alignment.None;
            Add(50, 170, activeOptionLabel);
            _switchOption = theme.CreateSwitchButton();
            Add(CenterX, activeOptionLabel.Y + (activeOptionLabel.CenterY - _switchOption.CenterY), _switchOption);
            _switchOption.IsOn = true;

            // OK sits 30 px above the bottom edge and 30 px right of centre; Cancel, when the
            // theme supplies one, mirrors it 30 px left of centre on the same row.
            _ok.Y = Bottom - 30 - _ok.Height;
            _ok.X = CenterX + 30;

            if (_cancel != null)
            {
                _cancel.Y = _ok.Y;
                _cancel.X = CenterX - _cancel.Width - 30;
            }

            Closed += OnDialogResult;
        }

        private void UpdateControls()
        {
            if (_inputDescriptor != null)
            {
                this._input.Value = this._inputDescriptor.Label;
                this._switchOption.IsOn = !this._inputDescriptor.Disabled;
            }
        }

        public void OnDialogResult(Popup dialog)
        {
            if (dialog.DialogResult == PopupResult.Close)
            {
                // The switch shows the active state, so it is inverted to store Disabled.
                _inputDescriptor.Disabled = !this._switchOption.IsOn;
                _inputDescriptor.Label = this._input.Value;
            }
        }
    }

}
