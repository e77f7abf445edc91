/*
 * Single-line text field built on Text that shows a hint while empty, opens the app's on-screen
 * keyboard on the first tap, then edits Value from key codes. When the text is wider than the
 * field, AdjustText drops leading characters so the end stays visible, and records how many in
 * _charsTruncated. The cursor position counts within that visible line, so edits add the count
 * back to index into Value. Keyboard state in _keyboardShowing is kept in step from both sides:
 * ShowHideKeyboard asks RootApp and subscribes to its status event, and AppKeyboardStatusChanged
 * reacts when the app side closes the keyboard.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    public class InputText : Text
    {
        private const int CursorBlinkInterval = 500;
        /// <summary>
        /// Number of leading characters of _value hidden by AdjustText.
        /// </summary>
        private int _charsTruncated;
        /// <summary>
        /// Milliseconds into the current 1000 ms blink cycle.
        /// </summary>
        private int _cursorTime;
        private Text _hint;
        private bool _keyboardShowing;
        /// <summary>
        /// Value returned by the Width getter; only InputWidth sets it.
        /// </summary>
        private int _width;
        private bool _disableKeyboard;
        private App.InputType _inputType = App.InputType.Text;

        public InputText(GLFont font, GLFont hintFont, String hint, String text) : base(font, text)
        {
            Truncate = true;
            _hint = new Text(hintFont, hint) {Enabled = false, Visible = !String.IsNullOrEmpty(hint)};
        }

        public String Hint
        {
            get { return _hint.Value; }
            set
            {
                _hint.Value = value;
                _hint.Visible = !String.IsNullOrEmpty(value);
            }
        }

        public virtual App.InputType InputType
        {
            get { return _inputType; }
            set { _inputType = value; }
        }

        public new int InputWidth
        {
            // Sets the base width through the inherited setter and keeps the same value for the
            // getter below.
            set { _width = Width = value; }
        }

        public override bool IsInputMode
        {
            get { return _keyboardShowing; }
        }

        public bool IsKeyboardShowing
        {
            get { return _keyboardShowing; }
        }

        public override String Value
        {
            get { return base.Value; }
            set
            {
                base.Value = value;
                if (_hint != null)
                {
                    // The hint shows only when the text is empty and the hint has text; the null
                    // check lets this run before _hint is assigned.
                    _hint.Visible = Value.Length == 0 && _hint.Value.Length > 0;
                }
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // Hiding the field also closes its keyboard.
                if (!value && _keyboardShowing)
                {
                    ShowHideKeyboard(false);
                }
            }
        }

        public override int Width
        {
            get { return _width; }
        }

        public bool DisableKeyboard
        {
            get { return _disableKeyboard; }
            set { _disableKeyboard = value; }
        }

        /// <summary>
        /// Handles RootApp's keyboard status. When the keyboard closes, it unsubscribes itself and
        /// restores the hint; in either case it refits the text and passes the state on to this
        /// field's own listeners.
        /// </summary>
        private void AppKeyboardStatusChanged(Boolean b)
        {
            if (!b)
            {
                Parent.RootApp.KeyboardStatusChanged -= AppKeyboardStatusChanged;
                _hint.Visible = Value.Length == 0 && _hint.Value.Length > 0;
            }
            _keyboardShowing = b;
            AdjustText();
            FireKeyboardStatusChangedEvent();
        }

        public event BoolDelegate KeyboardStatusChanged;

        private void FireKeyboardStatusChangedEvent()
        {
            if (KeyboardStatusChanged != null)
            {
                KeyboardStatusChanged(_keyboardShowing);
            }
        }

        protected override void AdjustText()
        {
            _lines.Clear();
            _charsTruncated = 0;
            // A base width of zero or less turns truncation off.
            int baseWidth = GetBaseWidth();
            if ((baseWidth > 0) && (Font.MeasureString(_value) > baseWidth))
            {
                string value = _value;
                var pos = 1;
                // Each pass drops the first character. For example, if a monospaced font leaves
                // room for 5 characters, "abcdefgh" loses 3 and "defgh" is kept with
                // _charsTruncated at 3.
                for (pos = 1; Font.MeasureString(value) > baseWidth && value.Length > 0; pos = 1)
                {
                    value = value.Substring(pos, value.Length - 1);
                    _charsTruncated++;
                }
                _lines.Add(value);
            }
            else
            {
                _lines.Add(_value);
            }
        }

        public override bool Draw(int deltaMs)
        {
            if (_hint.Visible)
            {
                // While the hint is visible, it is drawn instead of the text.
                return _hint.Draw(deltaMs);
            }
            if (_keyboardShowing)
            {
                // The cursor shows for the first 500 ms of each second, and returning true keeps
                // frames coming while the field is being edited.
                _cursorTime = (_cursorTime + deltaMs)%1000;
                Draw(deltaMs, _cursorTime < CursorBlinkInterval);
                return true;
            }
            return base.Draw(deltaMs);
        }

        public override bool HandleDown(int x, int y)
        {
            // The first tap puts the cursor at the end of the last line and opens the keyboard;
            // the cursor is drawn from then on, so it is placed first (the text may have been
            // replaced since the last edit). Later taps move the cursor to the tapped character.
            if (!_keyboardShowing)
            {
                _hint.Visible = false;
                _cursorTime = 0;
                _cursorRow = _lines.Count - 1;
                _cursorPosition = _lines[_cursorRow].Length;
                if (!_disableKeyboard) ShowHideKeyboard(true);
            }
            else
            {
                // The row comes from the tap height in character rows and is used directly as an
                // index into _lines.
                _cursorRow = Convert.ToInt32(Math.Floor((double) y/(double) Font.CharacterHeight));
                string line = _lines[_cursorRow];
                if (GetXOffset(line) < x)
                {
                    // Finds the shortest prefix whose width plus the line's x offset passes the
                    // tap, so a tap inside a character puts the cursor after it. A tap past the
                    // end puts the cursor after the last character.
                    for (int i = 1; i <= line.Length; i++)
                    {
                        string trunc = line.Substring(0, i);
                        if ((Font.MeasureString(trunc) + GetXOffset(line) > x) || (i == line.Length))
                        {
                            _cursorPosition = i;
                            break;
                        }
                    }
                }
                else
                {
                    // A tap left of the text start puts the cursor before the first character.
                    _cursorPosition = 0;
                }
            }
            return true;
        }

        public override bool HandleKey(int unicode)
        {
            switch (unicode)
            {
                // Code -1 deletes the character before the cursor. For example, Value "abcdefgh"
                // with 3 truncated and cursor 2 in "defgh" gives pos 4 and removes 'e'. pos is
                // clamped to the last index.
                case -1:
                    if ((Value.Length > 0) && (_cursorPosition >= 1))
                    {
                        var pos = _charsTruncated + _cursorPosition - 1;
                        if (pos >= Value.Length)
                        {
                            pos = Value.Length - 1;
                        }
                        Value = Value.Remove(pos, 1);
                        _cursorPosition = pos - _charsTruncated;
                    }
                    break;
                // Code 10 (line feed) closes the keyboard and refits the text.
                case 10:
                    ShowHideKeyboard(false);
                    _hint.Visible = Value.Length == 0 && _hint.Value.Length > 0;
                    AdjustText();
                    break;
                default:
                    // Characters beyond _maxLength are dropped without notice.
                    if (Value.Length < _maxLength)
                    {
                        // Inserts at the cursor's position in the full value, capped at its end.
                        // The new cursor follows the inserted character, clamped to the length of
                        // the visible line.
                        var pos = Math.Min(_charsTruncated + _cursorPosition, Value.Length);
                        Value = Value.Insert(pos, ((char) unicode).ToString());
                        _cursorPosition = (pos + 1) - _charsTruncated;
                        if (_cursorPosition > _lines[_cursorRow].Length)
                        {
                            _cursorPosition = _lines[_cursorRow].Length;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Replaces the hint and the text together, then recomputes hint visibility from both.
        /// </summary>
        public void Reset(String hint, String text)
        {
            _hint.Value = hint;
            Value = text;
            _hint.Visible = Value.Length == 0 && _hint.Value.Length > 0;
        }

        public void ShowHideKeyboard(Boolean state)
        {
            // The field's bounds are converted to screen coordinates and passed to ShowKeyboard
            // along with the input type.
            var dest = new Rectangle(0, 0, Width, Height);
            ClientToScreen(ref dest);
            _keyboardShowing = state;
            if (state)
            {
                // Removing before adding keeps the handler subscribed at most once across repeated
                // opens.
                Parent.RootApp.KeyboardStatusChanged -= AppKeyboardStatusChanged;
                Parent.RootApp.KeyboardStatusChanged += AppKeyboardStatusChanged;
            }
            else
            {
                Parent.RootApp.KeyboardStatusChanged -= AppKeyboardStatusChanged;
            }
            Parent.RootApp.ShowKeyboard(state, dest, _inputType);
            FireKeyboardStatusChangedEvent();
        }
    }
}
