/*
 * Wraps an InputText in a two-state Toggle background so it looks and acts as one text box, and
 * adds validation: the trimmed value is checked against an optional regex and the
 * MinLength/MaxLength bounds. The constructor only stores the theme and assigns Width. The Width
 * setter clears the panel and calls Init, so the child controls are built there and rebuilt on
 * every later Width change. HandleKey validates on Enter and either raises EnterKeyPressed or
 * shows the error popup, and TextChanged is raised after keys, resets and Value assignments. Two
 * handlers keep the background's pressed state and the on-screen keyboard in step.
 */
using System;
using System.Text;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class NevoInputText : Panel
    {
        protected Toggle _background;
        protected MessageBox _errorDialog;
        protected InputText _input;
        /// <summary>
        /// Null when no pattern is set, which IsInputValid treats as passing.
        /// </summary>
        private System.Text.RegularExpressions.Regex _regexObj;
        private bool _showMessage;
        private string _validationError;
        public delegate void TextChangedEventHandler(string text);

        public event EmptyDelegate EnterKeyPressed;

        private NevoTheme _theme;
        public event TextChangedEventHandler TextChanged;

        public NevoInputText(NevoTheme theme, int width)
            : base(width, theme[NevoTheme.Setup.textbox_lt].Height)
        {
            // _theme must be set before Width is assigned below, because the Width setter calls
            // Init only when a theme is present; without it _input stays null and every property
            // that reaches into it would throw.
            _theme = theme;
            _showMessage = false;
            _validationError = NevoResourceManager.GetString("DefValidationErrorMsg");
            // This assignment goes through the overridden setter, and that is what builds the
            // child controls; a requested width of 237 becomes 230.
            Width = (Width / 10) * 10;
        }

        public string Hint
        {
            get
            {
                return _input.Hint;
            }
            set
            {
                _input.Hint = value;
            }
        }

        public App.InputType InputType
        {
            get
            {
                return _input.InputType;
            }
            set
            {
                _input.InputType = value;
            }
        }

        public bool IsValueValid
        {
            get
            {
                return IsInputValid();
            }
        }

        public int MaxLength
        {
            get
            {
                return _input.MaxLength;
            }
            set
            {
                _input.MaxLength = value;
            }
        }

        public int MinLength { get; set; }

        public string RegExp
        {
            set
            {
                // A null or empty pattern removes the check. Regex.IsMatch succeeds on a match
                // anywhere in the text, so a pattern must be anchored to constrain the whole
                // value.
                this._regexObj = string.IsNullOrEmpty(value) ? null : new System.Text.RegularExpressions.Regex(value);
            }
        }

        public bool ShowMessage { 
            get{
                return _showMessage;
            }
            set{
                _showMessage = value;
            }
        }

        public string ValidationErrorText
        {
            get
            {
                return _validationError;
            }
            set
            {
                _validationError = value;
            }
        }

        public string Value
        {
            get
            {
                // Leading and trailing whitespace is stripped, so validation and the key-press
                // TextChanged see the trimmed text; for example, "  ab " yields "ab".
                return _input.Value.TrimStart().TrimEnd();
            }
            set
            {
                _input.Value = value;
                if (TextChanged != null)
                {
                    // Raised with the value exactly as assigned, not the trimmed form the getter
                    // returns.
                    TextChanged(value);
                }
            }
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // Rounds down to a multiple of ten, so 237 becomes 230.
                base.Width = (value / 10) * 10;
                // Clear drops the old children, and Init creates a new InputText and background.
                // Hint, MaxLength, InputType and DisableKeyboard values set before a Width change
                // are therefore not carried over, so set Width first.
                this.Clear();
                if (_theme != null)
                {
                    Init(_theme);
                }
            }
        }

        /// <summary>
        /// Set to true to keep the on-screen keyboard from showing for this input
        /// </summary>
        public bool DisableKeyboard
        {
            get
            {
                return _input.DisableKeyboard;
            }
            set
            {
                _input.DisableKeyboard = value;
            }
        }

        void Input_KeyboardStatusChanged(bool keyboardShowing)
        {
            // Keeps the background in its pressed look for as long as the on-screen keyboard is
            // up.
            _background.IsPressed = keyboardShowing;
        }

        private bool IsInputValid()
        {
            // Each check can only turn the result false, and a bound of zero skips its check. With
            // MinLength 3 and MaxLength 10, "ab" fails and "abcd" passes.
            bool isValid = true;
            if (this._regexObj != null)
            {
                isValid = this._regexObj.IsMatch(this.Value);
            }
            if (this.MaxLength > 0)
            {
                isValid = isValid && (Value.Length <= MaxLength);
            }
            if (this.MinLength > 0)
            {
                isValid = isValid && (Value.Length >= MinLength);
            }
            return isValid;
        }

        private void ShowErrorDialog()
        {

            // Init creates the dialog with an empty message, so the current error text is filled
            // in each time it is shown.
            this._errorDialog.Message = _validationError;
            this.ShowPopup(this._errorDialog);
        }

        void _background_StateChanged(Button sender)
        {
            // A press on the background while no keyboard is showing is forwarded as a down at the
            // input's origin, so tapping anywhere on the box starts editing.
            if (_background.IsPressed && !_input.IsKeyboardShowing)
            {
                _input.HandleDown(0, 0);
            }
        }

        protected virtual void Init(NevoTheme theme)
        {
            // The normal and pressed looks are each built from a left cap, a tile and a right cap,
            // and both are sized to the full width.
            CompositeDrawable uToggle = new CompositeDrawable(theme[NevoTheme.Setup.textbox_lt], theme[NevoTheme.Setup.textbox_tile], theme[NevoTheme.Setup.textbox_rt]);
            CompositeDrawable dToggle = new CompositeDrawable(theme[NevoTheme.Setup.textbox_on_lt], theme[NevoTheme.Setup.textbox_on_tile], theme[NevoTheme.Setup.textbox_on_rt]);
            
            _errorDialog = new MessageBox(theme, "", 300, 250);
            
            uToggle.Width = Width;
            dToggle.Width = Width;
            _background = new Toggle(uToggle, dToggle);
            _background.StateChanged += new ButtonDelegate(_background_StateChanged);
            _background.IsPressed = false;
            Add(0, 0, _background);

            _input = new InputText(theme.GetFontFor(NevoTheme.Elements.InputText), theme.GetFontFor(NevoTheme.Elements.Hint), string.Empty, string.Empty);
            // The text area spans the width between the two caps; a 300-wide box with 12-wide caps
            // gives 276.
            _input.InputWidth = Width - theme[NevoTheme.Setup.textbox_lt].Width - theme[NevoTheme.Setup.textbox_rt].Width;
            _input.Justification = Alignment.Left;
            _input.KeyboardStatusChanged += new BoolDelegate(Input_KeyboardStatusChanged);
            // Placed just after the left cap, centred vertically in the panel and shifted 2 pixels
            // down.
            Add(theme[NevoTheme.Setup.textbox_lt].Width, (Height - _input.Height) / 2 + 2, _input);
        }

        public override bool HandleKey(int unicode)
        {
            // Unless the input is in editing mode, keys are reported as unhandled and TextChanged
            // is not raised.
            if (!_input.IsInputMode)
            {
                return false;
            }
            // Code 10 is line feed, treated as Enter. An invalid value shows the error popup only
            // when ShowMessage is true, and EnterKeyPressed fires only for a valid value.
            if (unicode == 10)
            {
                if (!IsInputValid())
                {
                    if (_showMessage)
                    {
                        ShowErrorDialog();
                    }
                }
                else if (EnterKeyPressed != null)
                {
                    EnterKeyPressed();
                }
            }
            // Every key, Enter included, still goes to the base handler. TextChanged is then
            // raised with the trimmed value even when the text did not change.
            bool rtn = base.HandleKey(unicode);
            if (TextChanged != null)
            {
                TextChanged(Value);
            }
            return rtn;
        }

        public void Reset(string value)
        {
            // Keeps the current hint and replaces only the value.
            this.Reset(_input.Hint, value);
        }

        public void Reset(string hint, string value)
        {
            _input.Reset(hint, value);
            if (TextChanged != null)
            {
                TextChanged(Value);
            }
        }
    }
}
