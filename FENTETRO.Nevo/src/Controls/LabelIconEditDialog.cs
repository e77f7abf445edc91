/*
 * Builds a fixed 580 by 400 dialog with OK and Cancel buttons, a name input and an icon choice
 * typed by T, and re-raises the input's text changes and chosen images as its own TextChanged and
 * IconSelected events. The constructor stores the configuration, lets the overridable InitControls
 * wire and place the controls, and only then builds a separate warning box, so an override of
 * InitControls cannot use _errorMessageBox yet.
 */
using System;
using System.Drawing;

using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls
{
    public class LabelIconEditDialog<T> : DialogBox
        where T : struct, IComparable, IConvertible, IFormattable
    {
        protected Configuration _config = null;
        protected DialogBox _errorMessageBox = null;
        protected Text _headerText;
        protected Button _imageComboBox;
        protected ImageSelector<T> _imageSelector;
        private const int DialogHeight = 400;
        private const int DialogWidth = 580;

        public LabelIconEditDialog(ThemeManager themes, Configuration config) : base(themes.AppTheme, string.Empty, string.Empty, themes.AppTheme.CreateOkButton(), themes.AppTheme.CreateCancelButton(), DialogWidth, DialogHeight)
        {
            _config = config;
            InitControls(themes);
            // Warning box of 500 by 150 with its own OK and Cancel buttons; both title and text
            // are passed as null.
            _errorMessageBox = new DialogBox(themes.AppTheme, null, null, themes.AppTheme.CreateOkButton(), themes.AppTheme.CreateCancelButton(), 500, 150);
            _errorMessageBox.DialogIcon = new Image(themes.AppTheme[NevoTheme.ImageResource.warning_icon]);
        }
        protected virtual void InitControls(ThemeManager themes)
        {
            _btnClose.Clicked += new ButtonDelegate(OnCloseButtonClicked);
            _input = new NevoInputText(themes.AppTheme, 300);
            // Input pattern of letters, digits and spaces.
            _input.RegExp = @"[a-zA-Z 0-9]+";
            _input.ShowMessage = false;
            _input.TextChanged += new NevoInputText.TextChangedEventHandler(OnInputNameTextChanged);
            // Both buttons sit 20 pixels above the bottom edge, with OK starting 30 pixels right
            // of center and Cancel ending 30 pixels left of it; with the 400 height and a 40-pixel
            // button, Y is 340.
            _ok.Y = _cancel.Y = this.Height - 20 - _cancel.Height;
            _ok.X = this.CenterX + 30;
            _cancel.X = this.CenterX - 30 - _cancel.Width;
        }
        protected virtual void OnCloseButtonClicked(Button sender)
        {
            Close(PopupResult.Cancel);
        }

        public event ImageSelector<T>.ImageSelectedEventHandler IconSelected;
        protected virtual void OnImageSelected(T selectedImage)
        {
            if (IconSelected != null)
                IconSelected(selectedImage);
        }
        public event NevoInputText.TextChangedEventHandler TextChanged;
        protected virtual void OnInputNameTextChanged(string text)
        {
            if (TextChanged != null)
                TextChanged(text);
        }
    }
}
