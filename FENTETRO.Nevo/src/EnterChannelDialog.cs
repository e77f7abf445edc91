/*
 * On-screen numeric keypad dialog for typing a channel number into an input field with its
 * keyboard disabled. It has a delete key and a 4 by 3 grid of 1 to 9, a delimiter key, 0 and OK.
 * Relayout hides the base OK button and options so the keypad's own OK key replaces them, and
 * CreatePage then adds the keys. Every key shares OnButtonClicked, which branches on the pressed
 * button's label. Digits are appended, the delete key removes the last character, the delimiter
 * appends a period and the OK label closes with OK. The title-bar close button closes with Cancel.
 */
using com.fentetro.nevo.render;

using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo
{
    public class EnterChannelDialog : DialogBox
    {
        private const int DialogHeight = 480;
        private const int DialogWidth = 480;
        private const int MaxInputLength = 10;
        private const int ButtonWidth = 140;
        private const int ButtonOffset = 5;
        /// <summary>
        /// This label doubles as the dispatch key in OnButtonClicked, so it must stay distinct from
        /// the digit labels and the OK text.
        /// </summary>
        private const string DeleteButton = "X";
        /// <summary>
        /// The key shows three symbols, but pressing it always inserts a period.
        /// </summary>
        private const string DelimiterButton = "- / .";
        /// <summary>
        /// Holds the localized OK label so OnButtonClicked can recognise the OK key. It stays empty
        /// until CreatePage runs.
        /// </summary>
        private string _okBtnText = "";

        /// <summary>
        /// Passes an empty message and no cancel button. Relayout runs before CreatePage so the
        /// base buttons are hidden before the keypad is built.
        /// </summary>
        public EnterChannelDialog(NevoTheme theme)
            : base(theme, NevoResourceManager.GetString("EditChanNumbers_Title"), string.Empty, theme.CreateOkButton(), null, EnterChannelDialog.DialogWidth, EnterChannelDialog.DialogHeight)
        {
            //event handler for close button.
            _btnClose.Clicked += new ButtonDelegate(OnCloseButtonClicked);

            Relayout();
            this.CreatePage();
        }

        #region Properties

        /// <summary>
        /// Reads and writes the input field's value directly; callers read it after the dialog
        /// closes with OK.
        /// </summary>
        public string ChannelNumer
        {
            get { return _input.Value; }
            set { _input.Value = value; }
        }
        #endregion

        #region Methods
        protected override void Relayout()
        {
            // Centers the title in the 65-pixel header; the width keeps a 17-pixel margin on each
            // side of the background.
            int y = (65 - _title.Height) / 2;
            int width = _background.Width;
            
         
            this.Width = _border.Width = width + 17 + 17;

            _title.X = this.Width / 2 - _title.Width / 2;
            _title.Y = y;
        
            // Hidden because the keypad row supplies its own OK key.
            _options.Visible = false;
            _ok.Visible = false;
            
            // Height is fixed rather than derived from content, and CreatePage sets it again
            // afterwards.
            this.Height = _border.Height = DialogHeight;
            SetCloseButton();
        }
 
        /// <summary>
        /// Creates dialog page.
        /// </summary>
        private void CreatePage()
        {
            // The input sits at (20, 85) with a width of 290, and the delete key goes 5 pixels to
            // its right at y 75.
            _input.Width = 290;
            _input.Visible = true;
            _input.X = 20;
            _input.Y = 85;
            _input.MaxLength = MaxInputLength;
            // Entry comes from the keypad: its handlers append to and trim _input.Value directly.
            _input.DisableKeyboard = true;

            //delete button
            Button btn = _theme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt,
                                          NevoTheme.ImageResource.pop_canceldown_lt, EnterChannelDialog.ButtonWidth,    
                                          EnterChannelDialog.DeleteButton, _theme.GetFont(18));

            btn.Clicked +=new ButtonDelegate(OnButtonClicked);
            this.Add<Button>(_input.Right + EnterChannelDialog.ButtonOffset, 75, btn);
           
            // Rows start 5 pixels below the delete key. Each AddButtons call leaves y at its row's
            // bottom, and another 5 pixels are added before the next row.
            int y = btn.Bottom + EnterChannelDialog.ButtonOffset;
            int x = 20;
            
            // With 140-wide keys and 5-pixel gaps the columns fall at x 20, 165 and 310, provided
            // Right is X plus Width.
            AddButtons(x, ref y, "1", "2", "3");
            x = 20;
            y += ButtonOffset;
            AddButtons(x, ref y, "4", "5", "6");
            x = 20;
            y += ButtonOffset;
            AddButtons(x, ref y, "7", "8", "9");
            x = 20;
            y += ButtonOffset;
            
            // The localized OK text becomes the fourth row's last label and is what
            // OnButtonClicked matches to close.
            _okBtnText = NevoResourceManager.GetString("Bt_OK");

            AddButtons(x, ref y, DelimiterButton, "0", _okBtnText); 
           
            this.Height = DialogHeight;  
       }

        /// <summary>
        /// Adds buttons line.
        /// </summary>
        /// <param name="x">X position for the first button.</param>
        /// <param name="y">Y position for the buttons.</param>
        /// <param name="btn1">Label for the first button.</param>
        /// <param name="btn2">Label for the second button.</param>
        /// <param name="btn3">Label for the third button.</param>
        private void AddButtons(int x, ref int y, string btn1, string btn2, string btn3)
        {
            // All three keys in a row use the same images, width and 18-point font. They differ
            // only in label and all route to OnButtonClicked.
            com.fentetro.nevo.render.Button btn = _theme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt,
                                          NevoTheme.ImageResource.pop_canceldown_lt, EnterChannelDialog.ButtonWidth, btn1, _theme.GetFont(18));

            btn.Clicked += new ButtonDelegate(OnButtonClicked); 

            this.Add<Button>(x, y, btn);
            x = btn.Right + EnterChannelDialog.ButtonOffset;

            btn = _theme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt,
                                        NevoTheme.ImageResource.pop_canceldown_lt, EnterChannelDialog.ButtonWidth, btn2, _theme.GetFont(18));

            btn.Clicked += new ButtonDelegate(OnButtonClicked);  
                  
            this.Add<Button>(x, y, btn);
            x = btn.Right + EnterChannelDialog.ButtonOffset;


            btn = _theme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt,
                                          NevoTheme.ImageResource.pop_canceldown_lt, EnterChannelDialog.ButtonWidth, btn3, _theme.GetFont(18));

            btn.Clicked += new ButtonDelegate(OnButtonClicked);


            this.Add<Button>(x, y, btn);
            // Hands the row's bottom back through y for the caller's next row.
            y = btn.Bottom;
        }
        
        private void Handle_TextChanged(string text)
        {
            
        }

        /// <summary>
        /// Handles buttons clicked.
        /// </summary>
        /// <param name="sender">The button who invoked such event.</param>
        private void OnButtonClicked(Button sender)
        {
            if (sender != null)
            {
                // The single-digit check runs first, so a label such as "7" appends "7". The
                // delete, delimiter and OK labels are compared only when the label is not one
                // digit.
                if (sender.Label.Length == 1 && char.IsDigit(sender.Label[0]))
                {
                    _input.Value += sender.Label;

                }
                else if (sender.Label == DeleteButton)
                {
                    // Delete does nothing on an empty value; otherwise "12.3" becomes "12.".
                    if (_input.Value.Length > 0)
                    {
                        _input.Value = _input.Value.Substring(0, _input.Value.Length - 1);
                    }
                }
                else if (sender.Label == DelimiterButton)
                {
                    _input.Value += ".";
                }
                else if (sender.Label == _okBtnText)
                {
                    // Leaves the typed value in _input, where ChannelNumer exposes it to the
                    // caller.
                    Close(PopupResult.OK);
                    
                }
            } 
        }

        /// <summary>
        /// Close dialog, set result to cancel.
        /// </summary>
        /// <param name="sender">Sender.</param>
        private void OnCloseButtonClicked(Button sender)
        {
            // This is the only path in this dialog that yields a Cancel result.
            Close (PopupResult.Cancel);
        }

        #endregion
    }
}
