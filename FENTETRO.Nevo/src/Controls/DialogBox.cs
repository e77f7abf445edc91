namespace FENTETRO.Nevo.Controls
{
    using com.fentetro.nevo.render;
    using System.Drawing;
    using System;

    /// <summary>
    /// A border and background that cover the client region of a parent object.
    /// </summary>
    public class DialogBox : Popup
    {
        public const int BorderOffset = 10;
        public const int ButtonGap = 30;
        public const int DEFAULT_VISIBLE_ITEMS = 8;
        public const int MarginBottom = 25;
        public const int MarginLeft = 17;
        public const int MarginRight = 17;
        public const int MarginTop = 65;
        public const int TextHeight = 30;

        public readonly Color BackgroundColor = Color.FromArgb(29, 29, 29);
        public object SelectedTag;
        public int SelectedIndex = -1;

        protected Shape _alphabeticShape;
        protected Shape _background;
        protected Drawable _border;
        protected Button _btnClose;
        protected Button _cancel;
        protected Drawable _dialogIcon;
        protected GLFont _font;
        protected string _hint;
        protected NevoInputText _input;
        protected bool _isNotList;
        protected Text _message;
        protected Button _ok;
        protected ListPanel _options;
        protected int _defaultVisibleOptionItems = DEFAULT_VISIBLE_ITEMS;
        protected Shape _textDn;
        protected Shape _textUp;
        protected NevoTheme _theme;
        protected Text _title;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogBox" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="ok">The ok.</param>
        /// <param name="cancel">The cancel.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public DialogBox(NevoTheme theme, string title, string message, Button ok, Button cancel, int width, int height)
            : base(width, height)
        {
            // Content width excludes both side margins; a 400 wide dialog gives 400 - 17 - 17 =
            // 366.
            int contentWidth = this.Width - MarginLeft - MarginRight;
            _font = theme.GetFontFor(NevoTheme.Elements.PopupText);
            _theme = theme;
            _ok = ok;
            _cancel = cancel;
            _border = theme.CreatePopupBackground(width, height, true);
            // The background fills from the header down, leaving MarginTop above and BorderOffset
            // below; SetHeight resizes it on each relayout.
            _background = new Shape(contentWidth, height - MarginTop - BorderOffset, ShapeType.Rectangle, theme.PopupBgColor);
            _title = new Text(theme.GetFontFor(NevoTheme.Elements.ConfirmDialogTitle), title) { Justification = Alignment.Center};
            _message = new Text(_font, message) { Width = contentWidth };
            _input = new NevoInputText(_theme, contentWidth) { Visible = false };
            _options = new ListPanel(this.Width, 0, Orientation.Vertical);
            _options.ItemSize = new System.Drawing.Size(contentWidth, _options.ItemSize.Height);
            _options.IndexSelected += OnOptionsIndexSelected;
            _options.AllowSorting = false;
            _options.ScrollPositionColor = _theme.GetSelectionColor(NevoTheme.Elements.PopupButton);
            _options.IndexPressed += OnOptionsIndexPressed;

            /* set dividers */
            _options.DrawDivider = true;

            if (_ok != null)
            {
                _ok.Clicked += _ok_Clicked;
            }

            // _btnClose is always null in a fresh instance, so a close button is always created
            // here and its Clicked handler can be attached unconditionally.
            if (_btnClose == null)
            {
                _btnClose = _theme.CreateDialogCloseButton();
            }
            
            _btnClose.Clicked += _close_Clicked;

            if (_cancel != null)
            {
                _cancel.Clicked += _cancel_Clicked;
            }

            //title
            Add(MarginLeft, MarginTop, _background);
            Add(0, 0, _border);
            Add(MarginLeft, 20, _title);

            // Y of 0 is only a placeholder; Relayout assigns the vertical position of message,
            // input and list.
            Add(MarginLeft, 0, _message);
            Add(MarginLeft, 0, _input);
            Add(MarginLeft, 0, _options);
            // _ok is dereferenced here without a check, so a null ok button fails in construction
            // even though the handler hookup above tolerates it.
            Add(this.Width - MarginLeft - _ok.Width, this.Height - MarginBottom - ButtonGap, _ok);
            if (_cancel != null)
            {
                Add(MarginLeft, this.Height - MarginBottom - ButtonGap, _cancel);
            }
            _textUp = new Shape(contentWidth, TextHeight, ShapeType.Rectangle, theme.PopupBgColor);
            _textDn = new Shape(contentWidth, TextHeight, ShapeType.Rectangle, NevoTheme.ItemSelectedBackgroundColor);

            // One shared shape serves every alphabetic header item built by
            // CreateAlphabeticTitleTextItem.
            _alphabeticShape = new Shape(contentWidth, DialogBox.TextHeight, ShapeType.Rectangle, Color.Gray);

            SetCloseButton();
        }

        /// <summary>
        /// Gets the actual width.
        /// </summary>
        /// <value>The width of the actual.</value>
        public int ActualWidth
        {
            get
            {
                return _background.Width;
            }
        }

        /// <summary>
        /// Gets or sets the dialog icon.
        /// </summary>
        /// <value>The dialog icon.</value>
        public Drawable DialogIcon
        {
            // Replacing the icon removes the old one first so icons never pile up in the child
            // list.
            set
            {
                if (_dialogIcon != null)
                {
                    this.Remove(_dialogIcon);
                }

                _dialogIcon = value;
                if (_dialogIcon != null)
                {
                    // The icon is vertically centred in the header band; its X reuses MarginBottom
                    // (25).
                    Add(DialogBox.MarginBottom, (DialogBox.MarginTop - _dialogIcon.Height) / 2, _dialogIcon);
                }
            }
        }

        /// <summary>
        /// Gets the flag for if dialog is not a list.
        /// </summary>
        /// <value>True if nonlist; False otherwise.</value>
        public bool IsNotList
        {
            get
            {
                return this._isNotList;
            }
        }

        /// <summary>
        /// Gets or sets the maximum length of the input text.
        /// </summary>
        /// <value>The maximum length of the input text.</value>
        public int MaxInputTextLength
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

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return _message.Value;
            }

            set
            {
                _message.Value = value;
            }
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        public ListPanel Options
        {
            get
            {
                return _options;
            }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public virtual string Text
        {
            get
            {
                return _input.Value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DialogBox"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                // Showing needs a parent to host the popup; with no parent, setting true does
                // nothing. Setting false always closes as Cancelled.
                if (value && this.Parent != null)
                {
                    Parent.ShowPopup(this, null);
                }
                else if (!value)
                {
                    Close(PopupResult.Cancelled);
                }
            } 
        }

        /// <summary>
        /// Shows at most _defaultVisibleOptionItems rows and scrolls the rest; with 3 options and
        /// the default of 8, the list is sized for 3 rows.
        /// </summary>
        protected virtual void FitOptions()
        {
            _options.FitVisibleItems(_options.Count > _defaultVisibleOptionItems ?
                _defaultVisibleOptionItems : _options.Count);
        }

        /// <summary>
        /// Location and size the drawable, then increment y.
        /// </summary>
        /// <param name="y">The y.</param>
        /// <param name="width">The width.</param>
        /// <param name="d">The d.</param>
        protected void Layout(ref int y, ref int width, Drawable d)
        {
            // Hidden drawables are skipped entirely, so they neither move y nor widen the dialog;
            // toggling Visible only takes effect after the next Relayout.
            if (d.Visible)
            {
                d.Y = y;
                y += d.Height;

                // Width only ever grows here, so the widest visible child sets the content width
                // for the whole dialog.
                if (d.Width > width)
                {
                    width = d.Width;
                }
            }
        }

        protected virtual void OnOptionsIndexPressed(int i)
        {
        }

        /// <summary>
        /// Relayouts this instance.
        /// </summary>
        protected virtual void Relayout()
        {
            // Centres the title vertically inside the MarginTop header band; a 30 high title gives
            // (65 - 30) / 2 = 17.
            int y1 = (MarginTop - _title.Height) / 2;
            int w = _background.Width;


            // title first
            Layout(ref y1, ref w, _title);

            // Body content starts below the header and border, at 65 + 10 = 75, whatever height
            // the title took.
            y1 = MarginTop + BorderOffset;

            Layout(ref y1, ref w, _message);
            Layout(ref y1, ref w, _input);
            Layout(ref y1, ref w, _options);
            // The OK button is laid out last so its Y sits under the message, input or list, and
            // y1 ends at the bottom of the button row.
            Layout(ref y1, ref w, _ok);
            _background.Width = w;

            _title.X = (w - _title.Width) / 2 + MarginLeft;

            // List rows are resized to the final content width so they fill the widened
            // background.
            _options.ItemSize = new System.Drawing.Size(w, _options.ItemSize.Height);
            
            _options.Width = w;
           
            // Outer width is the content width plus both side margins; with a content width of 300
            // the dialog becomes 300 + 17 + 17 = 334.
            this.Width = _border.Width = w + MarginLeft + MarginRight;
            // This position places OK right of centre for the two-button case; the else branch
            // overwrites it when there is no visible Cancel.
            _ok.X = w / 2 + ButtonGap;

            if (_cancel != null && _cancel.Visible)
            {
                // Cancel shares OK's row and sits left of centre, mirrored about the middle by
                // ButtonGap.
                _cancel.Y = _ok.Y;
                _cancel.X = this.Width / 2 - _cancel.Width - ButtonGap;
            }
            else
            {
                // With OK alone, it is centred across the full dialog width.
                _ok.X = (this.Width - _ok.Width) / 2;
            }

            // Height is set from the final y1, so the body stacks before height is known; the
            // close button is re-placed because Width may have changed.
            SetHeight(y1);
            SetCloseButton();
        }

        protected void SetCloseButton()
        {
            if (_btnClose != null)
            {
                // Keeps the close button in the top right corner, BorderOffset in from the edge
                // and vertically centred in the header band.
                int x = this.Width - _btnClose.Width - BorderOffset;
                int y = (DialogBox.MarginTop - _btnClose.Height) / 2;
                // An X of 0 is taken to mean the button was never added, so the first call adds it
                // and later calls only move it.
                if (_btnClose.X == 0)
                {
                    Add(x, y, _btnClose);
                    return;
                }
                _btnClose.X = x;
                _btnClose.Y = y;
            }
        }

        /// <summary>
        /// Sets the height.
        /// </summary>
        /// <param name="y">The y.</param>
        protected void SetHeight(int y)
        {
            // The background starts at MarginTop, so its height is the stacked content below that
            // point.
            _background.Height = y - MarginTop;
            // Adds the bottom margin under the last laid out element; a y of 300 gives a height of
            // 325.
            this.Height = _border.Height = y + MarginBottom;
            
        }

        /// <summary>
        /// Handles the Clicked event of the cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        protected virtual void _cancel_Clicked(Button sender)
        {
            Close(PopupResult.Cancelled);
        }

        /// <summary>
        /// Handles the Click event of the _close control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        protected virtual void _close_Clicked(Button sender)
        {
            Close(PopupResult.Cancelled);
        }

        /// <summary>
        /// Handles the Clicked event of the ok control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        protected virtual void _ok_Clicked(Button sender)
        {
            this.Close(PopupResult.Ok);
        }

        /// <summary>
        /// Clears the dialog.
        /// </summary>
        public virtual void ClearDialog()
        {
            this.SelectedTag = null;
        }

        /// <summary>
        /// Creates the alphabetic title text item.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The Drawable alphabet.</returns>
        public Drawable CreateAlphabeticTitleTextItem(string text)
        {
            Toggle t = new Toggle(_alphabeticShape, null, null, new Text(_font, text))
            {   HorizontalAlignment = Alignment.Low,
                Tag = null,
                CanHandleEvents = true 
            };
            return t;
        }

        /// <summary>
        /// Creates the category text item.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tag">The tag.</param>
        /// <returns>The Drawable category.</returns>
        public Drawable CreateCategoryTextItem(string text, object tag)
        {
            // Category rows get two new gray shapes of the same size per item, so each item owns
            // its shapes, unlike text items.
            return new Toggle(
                new Shape(_textUp.Width, TextHeight, 
                    ShapeType.Rectangle, Color.Gray),
                new Shape(_textUp.Width, TextHeight, 
                    ShapeType.Rectangle, Color.Gray), null, new Text(_font, text))
            {
                Tag = tag,
                CanHandleEvents = true     
                };
        }

        /// <summary>
        /// Creates the text item.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="selectable">if set to <c>true</c> [selectable].</param>
        /// <returns>The Drawable text item.</returns>
        public Drawable CreateTextItem(string text, object tag, bool selectable)
        {
            Toggle t;
            // Selectable items share _textUp and _textDn across all items, so changing those
            // shapes affects every row.
            if (selectable)
            {
                t = new Toggle(_textUp, _textDn, null, new Text(_font, text));
                t.Tag = tag;
                t.HorizontalAlignment = Alignment.Low;
                t.CanHandleEvents = false;
            }
            else
            {
                t = new Toggle(_textDn, null, null, new Text(_font, text));
                t.Tag = tag;
                t.CanHandleEvents = true;
            }

            return t;
        }

        /// <summary>
        /// Handles the key.
        /// </summary>
        /// <param name="unicode">The unicode.</param>
        /// <returns>True if key was handled; False otherwise.</returns>
        public override bool HandleKey(int unicode)
        {
            // A code of 0 is treated as the back button and cancels the dialog instead of reaching
            // the base handler.
            if (unicode == 0) // back button pressed
            {
                Close(PopupResult.Cancelled);
                return true;
            }

            return base.HandleKey(unicode);
        }

        /// <summary>
        /// Handles the Click event of the _options control.
        /// </summary>
        /// <param name="i">The index.</param>
        public virtual void OnOptionsIndexSelected(int i)
        {
            this.SelectedIndex = i;
            // The index must be valid in _options; the item's Tag, possibly null, becomes the
            // result read after the dialog closes.
            this.SelectedTag = _options[i].Tag;

            if (_options[i] is Toggle)
            {
                (_options[i] as Toggle).IsPressed = true;
            }
            
            // Choosing a list item closes the dialog right away with Ok, which is why list mode
            // hides the OK and Cancel buttons.
            this.Close(PopupResult.Ok);
        }

        /// <summary>
        /// Sets the information.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        public void SetInformation(string title, string message)
        {
            SetInformation(title, message, false);
        }

        /// <summary>
        /// Sets the information.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="enableCancelBtn">if set to <c>true</c> [enable cancel BTN].</param>
        public void SetInformation(string title, string message, bool enableCancelBtn)
        {
            _title.Value = title;
            _message.Value = message;
            _message.Visible = true;
            _input.Visible = false;
            _options.Visible = false;
            _ok.Visible = true;
            if (_cancel != null) _cancel.Visible = enableCancelBtn;

            Relayout();
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="options">The options.</param>
        public void SetOptions(string[] options)
        {
            Drawable[] d = new Drawable[options.Length];
            for (int i = 0; i < options.Length; ++i)
            {
                d[i] = CreateTextItem(options[i], null, true);
            }

            SetOptions(d);
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="options">The options.</param>
        /// <param name="hint">The hint.</param>
        public void SetOptions(string title, Drawable[] options, string hint)
        {
            SetOptions(title, options);
            // Input is shown after the list setup, which hid it, and then the layout is rebuilt to
            // include it.
            _input.Reset(hint, string.Empty);
            this._input.Visible = true;

            Relayout();
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="options">The options.</param>
        public void SetOptions(string title, Drawable[] options)
        {
            this.SetOptions(options);
            // The title is set after SetOptions has already run Relayout, so a title with a new
            // width is not centred until the next relayout.
            _title.Value = title;
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="options">The options.</param>
        public virtual void SetOptions(Drawable[] options)
        {
            _options.Clear();
            _message.Visible = false;
            _input.Visible = false;
            _options.Visible = true;

            if (_cancel != null) _cancel.Visible = false;
            _ok.Visible = false;

            // With null or empty options, the list is cleared and left without resizing; the item
            // height comes from the first option, so all options are assumed to be equally tall.
            if (options != null && options.Length > 0)
            {
                foreach (Drawable d in options)
                {
                    _options.Add(d);
                }

                _options.ItemSize = new System.Drawing.Size(_options.ItemSize.Width, options[0].Height);
                this.FitOptions();
            }

            Relayout();
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="text">The text.</param>
        public virtual void SetText(string text)
        {
            _input.Reset(_hint, text);
            // OK is enabled only while the input value is valid, so an invalid preset text starts
            // with OK disabled.
            _ok.Enabled = _input.IsValueValid;
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="hint">The hint.</param>
        /// <param name="text">The text.</param>
        public void SetText(string title, string message, string hint, string text)
        {
            // Stored so the one-argument SetText can reset the input with the same hint.
            _hint = hint;
            _title.Value = title;
            _message.Value = message;
            _input.Reset(hint, text);

            _message.Visible = true;
            _input.Visible = true;
            _options.Visible = false;
            _ok.Visible = true;
            if (_cancel != null) _cancel.Visible = true;
            Relayout();
            // Runs after Relayout so OK's enabled state reflects the text just set.
            SetText(text);
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="hint">The hint.</param>
        /// <param name="text">The text.</param>
        /// <param name="isShowMessageInOneLine">if set to <c>true</c> [is show message in one line].</param>
        public void SetText(string title, string message, string hint, string text, bool isShowMessageInOneLine)
        {
            if (isShowMessageInOneLine)
            {
                // Widens the message to its measured single-line width; Relayout then grows the
                // dialog to fit it.
                _message.Width = _font.MeasureString(message);
            }

            SetText(title, message, hint, text);
        }

        /// <summary>
        /// Sets the width.
        /// </summary>
        /// <param name="width">The width.</param>
        public void SetWidth(int width)
        {
            this.Width = _border.Width = width;
            // The content width is forced to width minus the side margins, but Relayout can still
            // grow it to fit a wider child.
            _background.Width = width - MarginLeft - MarginRight;

            Relayout();
        }

        /// <summary>
        /// Shifts the message.
        /// </summary>
        /// <param name="shiftWidth">Width of the shift.</param>
        public void ShiftMessage(int shiftWidth)
        {
            _message.X = _message.X + shiftWidth;
        }
    }
}
