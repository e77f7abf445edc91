using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// Used with popups. Responses to messages the popup may display.
    /// </summary>
    public enum PopupResult 
    {
        /// <summary>
        /// User accepts
        /// </summary>
        Yes,

        /// <summary>
        /// User does not accept
        /// </summary>
        No,

        /// <summary>
        /// User cancels
        /// </summary>
        Cancel,

        /// <summary>
        /// Closed by a button that neither accepts nor cancels
        /// </summary>
        Pressed,

        /// <summary>
        /// Closed by the default action of the popup
        /// </summary>
        Default,

        /// <summary>
        /// Closed because its content no longer applies
        /// </summary>
        Invalid,

        /// <summary>
        /// Closed by the secondary (close) button
        /// </summary>
        Secondary,

        // Other spellings the callers use for the same answers.
        Ok = Yes, OK = Yes, YES = Yes, Accepted = Yes, Close = Yes,
        Cancelled = Cancel, CANCEL = Cancel, Back = Cancel
    };

    /// <summary>
    /// Represents text drawn in a control
    /// </summary>
    public class Text : Drawable
    {
        /// <summary>
        /// A three dot ellipsis character used to denote truncated text.
        /// </summary>
        public const string Ellipsis = "...";

        /// <summary>
        /// Amount to offset vertical drawing of the cursor
        /// </summary>
        private const int CursorHeightOffset = 6;

        /// <summary>
        /// Number of pixels to offset the cursor horizontally.
        /// </summary>
        private const int CursorLeftOffset = 1;

        /// <summary>
        /// Width of the cursor.
        /// </summary>
        private const int CursorWidth = 1;

        /// <summary>
        /// Set of chars that are whitespace
        /// </summary>
        private readonly char[] WhiteSpace = { ' ', '\r', '\n' };

        /// <summary>
        /// The font that should be used.
        /// </summary>
        protected GLFont Font;

        /// <summary>
        /// Justification of the text on the panel
        /// </summary>
        public Alignment Justification;

        /// <summary>
        /// Determines if the line spacing should be multiplied by a specified amount
        /// </summary>
        public float CharacterHeightRatio = 1.0f;

        /// <summary>
        /// Tint of the text
        /// </summary>
        public Color Tint = Color.White;

        /// <summary>
        /// Determines if the text is underlined as a link
        /// </summary>
        public bool ShowLink;

        /// <summary>
        /// The position of the cursor within a line.
        /// </summary>
        protected int _cursorPosition;

        /// <summary>
        /// The line that the cursor is on.
        /// </summary>
        protected int _cursorRow;

        /// <summary>
        /// Set only by SetMaxLines. When true, wrapping stops at _maxLines and the last line is
        /// truncated.
        /// </summary>
        protected bool _restrictLines;

        protected bool _Truncate;

        /// <summary>
        /// Each line of text.
        /// </summary>
        protected List<string> _lines = new List<string>();
        
        /// <summary>
        /// The maximum length of a value of text.
        /// </summary>
        protected int _maxLength = ushort.MaxValue;

        /// <summary>
        /// There is no practical line limit until SetMaxLines is called.
        /// </summary>
        protected int _maxLines = ushort.MaxValue / 2;

        /// <summary>
        /// The value of the text
        /// </summary>
        protected string _value = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Text"/> class.
        /// </summary>
        /// <param name="font">The font that should be used.</param>
        /// <param name="s">The string contents of the text.</param>
        public Text(GLFont font, string s)
        {
            Font = font;
            Height = font.CharacterHeight;
            Value = s;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Text"/> class.
        /// </summary>
        /// <param name="font">The font that should be used.</param>
        /// <param name="s">The string contents of the text.</param>
        /// <param name="width">The width of the drawable area for the text.</param>
        public Text(GLFont font, string s, int width)
        {
            Font = font;
            Height = font.CharacterHeight;
            Width = width;
            Value = s;
        }

        /// <summary>
        /// The height of the control, including the expanded lines.
        /// </summary>
        public override int Height
        {
            get
            {
                // Height comes from the wrapped line count scaled by font size. The setter used in
                // the constructors has no effect on this value.
                return _lines.Count * Font.CharacterHeight * Font.Size / Font.OriginalSize;
            }
        }

        /// <summary>
        /// If the text is editable and in input mode.
        /// </summary>
        public virtual bool IsInputMode
        {
            get { return false; }
        }

        /// <summary>
        /// The maximum amount of characters allowed on this text.
        /// </summary>
        public int MaxLength
        {
            get { return _maxLength; }
            set
            {
                _maxLength = value;
                // Shortening the value always re-lays out the lines so that they match.
                if (!string.IsNullOrEmpty(_value))
                    if (_value.Length > _maxLength)
                        _value = _value.Substring(0, _maxLength);
                AdjustText();
            }
        }

        /// <summary>
        /// Determines if the text will be limited to one line by truncatting the end of the string, if necessary.
        /// </summary>
        public bool Truncate
        {
            get { return _Truncate; }
            set
            {
                _Truncate = value;
                AdjustText();
            }
        }

        /// <summary>
        /// The value of the text.
        /// </summary>
        public virtual string Value
        {
            get { return _value; }
            set
            {
                _value = (value == null) ? string.Empty : value;
                if (_value.Length > _maxLength)
                    _value = _value.Substring(0, _maxLength);
                AdjustText();
            }
        }

        /// <summary>
        /// Gets or sets the width of the drawable portion of the text, where 0 is unlimited.
        /// </summary>
        public override int Width
        {
            get
            {
                int width = 0;
                foreach (string line in _lines)
                    width = Math.Max(width, Font.MeasureString(line));
                // With base width 0 the widest line is used. Otherwise the widest line is used,
                // capped at the set width.
                return base.Width <= 0 ? width : Math.Min(base.Width, width);
            }
            set
            {
                base.Width = value;
                AdjustText();
            }
        }

        /// <summary>
        /// Lays out the text and adds new lines for wrapping if necessary.
        /// </summary>
        protected virtual void AdjustText()
        {
            _lines.Clear();
            // Wrapping happens only when a width is set and the whole value does not fit.
            // Otherwise the value becomes a single line, including any line breaks it contains.
            if (base.Width > 0 && Font.MeasureString(_value) > base.Width)
            {
                if (Truncate)
                {
                    _lines.Add(TruncateString(_value));
                    return;
                }
                // Runs of spaces and line breaks collapse into single spaces, so explicit line
                // breaks are lost when wrapping.
                string[] words = _value.Split(WhiteSpace, StringSplitOptions.RemoveEmptyEntries);
                string newLine = string.Empty;
                int idx = 0;
                // Build strings on space boundaries that fit within the alloted drawing width
                foreach (string word in words)
                {
                    // Measuring includes a leading space even when the line is empty, so the first
                    // word gets a slightly stricter fit.
                    if (Font.MeasureString(newLine + " " + word) < base.Width)
                    {
                        if (string.IsNullOrEmpty(newLine))
                            newLine = word;
                        else
                            newLine = newLine + " " + word;
                    }
                    else 
                    {
                        // A word too wide for a line by itself becomes a truncated line, and the
                        // next word starts a new line.
                        if (string.IsNullOrEmpty(newLine))
                        {
                            // If we didn't have any space boundaries and the word is too long
                            // then truncate the word to the current max width.
                            newLine = TruncateString(word);
                            _lines.Add(newLine);
                            newLine = string.Empty;
                        }
                        else
                        {
                            // On reaching the last allowed line, the current line plus all
                            // remaining words are joined and truncated into one final line, and
                            // wrapping stops.
                            if (_lines.Count + 1 == _maxLines && _restrictLines)
                            {
                                StringBuilder sb = new StringBuilder(newLine);
                                if(!string.IsNullOrEmpty(newLine))
                                {
                                    // idx is the word that did not fit, so it is included in the
                                    // final line.
                                    for (int x = idx; x < words.Length; x++)
                                    {
                                        sb.Append(" ").Append(words[x]);
                                    }
                                }
                                newLine = TruncateString(sb.ToString());
                                _lines.Add(newLine);
                                newLine = string.Empty;
                                break;
                            }
                            else
                            {
                                _lines.Add(newLine);
                                newLine = word;
                            }
                        }
                    }
                    // idx tracks the index of the current word for the joining of the final line.
                    idx++;
                }

                //If there is a word left truncate the add the line to the list
                if (newLine.Length > 0)
                {
                    if (_lines.Count + 1 == _maxLines && _restrictLines)
                    {
                        _lines.Add(TruncateString(newLine));
                    }
                    else
                    {
                        _lines.Add(newLine);
                    }
                }
            }
            else
                _lines.Add(_value);
        }

        /// <summary>
        /// Gets the width of the draw line, that has a max width of Width.
        /// </summary>
        /// <returns>Width of the line</returns>
        protected int GetBaseWidth()
        {
            return base.Width;         
        }

        /// <summary>
        /// Gets the X-offset for the line based on the justification type.
        /// </summary>
        /// <param name="line">The Line of text to justify.</param>
        /// <returns>The offset.</returns>
        protected int GetXOffset(string line)
        {
            int offset = 0;
            switch (Justification)
            {
                case Alignment.Near:
                    offset = XOffset;
                    break;
                case Alignment.Center:
                    // Centring falls back to right alignment when the line is wider than the
                    // control.
                    offset = (Width - Font.MeasureString(line)) / 2;
                    if (offset < 0)
                        offset = Width - Font.MeasureString(line);
                    break;
                case Alignment.Far:
                    offset = Width - Font.MeasureString(line);
                    break;
            }
            return offset;
        }

        /// <summary>
        /// Truncates the text to the current Width
        /// </summary>
        /// <param name="text">The text to truncate</param>
        /// <returns>The truncated text</returns>
        protected string TruncateString(string text)
        {
            // Room is reserved for the ellipsis. In input mode the whole width is used and
            // characters are dropped from the front instead.
            int width = base.Width - Font.MeasureString(Ellipsis);
            int start = 0;
            string newText = text;

            if(IsInputMode)
            {
                width = base.Width;
                start = 1;
            }

            // If the current text is larger than the width, shorten the text until it fits
            while (((Font.MeasureString(newText) > width) && newText.Length > 0))
            {
                // Each pass drops one character, from the end normally or from the start in input
                // mode.
                newText = newText.Substring(start, newText.Length - 1);
            }

            if (Font.MeasureString(text) > width)
            {
                newText += Ellipsis;
            }

            // If the original is too big and we have nothing more just pass back a blank string
            if (Font.MeasureString(text) > width && newText == Ellipsis)
            {
                newText = "";
            }

            return newText;
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="deltaMs">The amount of time to move</param>
        public override bool Draw(int deltaMs)
        {
            return Draw(deltaMs, false);
        }
        
        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="deltaMs">The amount of time to move</param>
        /// <param name="cursor">Indicates whether to draw a cursor</param>
        public bool Draw(int deltaMs, bool cursor)
        {
            int posY = 0;
            int width = 0;
            int posX = 0;
            // The line advance is the font height scaled by font size and CharacterHeightRatio.
            int yOffset = (int)(Font.CharacterHeight * Font.Size * CharacterHeightRatio / Font.OriginalSize);
            for (int i = 0; i < _lines.Count; i++)
            {
                string line = _lines[i];
                posX = GetXOffset(line);
                GLView.Translate(posX, 0, 0);
                Color c = Enabled ? Tint : DisabledTint;
                width = Font.Draw(line, c);
                if (ShowLink)
                    GLView.DrawLines(new int[] { 0, yOffset - 1, width, yOffset - 1 }, 2, c, 1);
                // Undoes the horizontal offset and moves down one line. posY accumulates the total
                // so that it can be undone after the loop.
                GLView.Translate(-posX, yOffset, 0);
                posY += yOffset;
                if (cursor && i == _cursorRow)
                {
                    // _cursorPosition must not exceed the length of the cursor row. The cursor is
                    // drawn after the translate, so it appears relative to the next line's origin.
                    line = line.Substring(0, _cursorPosition);
                    int num = line.Length/10;
                    // One pixel is subtracted for every ten characters.
                    posX += Font.MeasureString(line) - Font.Spacing + CursorLeftOffset - num;
                    GLView.FillRectangle(posX, CursorHeightOffset - Font.CharacterHeight, CursorWidth, Font.CharacterHeight - CursorHeightOffset, Tint);
                }
            }
            GLView.Translate(0, -posY, 0);
            return false;
        }

        /// <summary>
        /// Sets the max lines for the text. When exceeded the text will be shortened.
        /// </summary>
        /// <param name="maxLines">Max number of lines for the text.</param>
        public void SetMaxLines(int maxLines)
        {
            if (maxLines > 0)
            {
                _maxLines = maxLines;
                _restrictLines = true;
                // Line limiting and single-line truncation exclude each other, so Truncate is
                // switched off. A value of zero or less is ignored.
                Truncate = false;
                AdjustText();
            }
        }
    }
}
