/*
 * A popup that shows a message with an OK button at the bottom and a close button in the top-right
 * corner; either button closes it with PopupResult.Cancel. The static Show methods build one with
 * the given or default size and hand it to the parent's ShowPopup; they hide the base class's Show
 * of the same name.
 */
using System.Drawing;

using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class MessageBox : Popup
    {
        private const int DefaultHeight = 250;
        private const int DefaultWidth = 300;
        private const int _borderWidth = 15;
        private const int _elementPadding = 10;
        private Button _btnOk;
        private Label _txtMessage;
        protected Shape _background;
        protected Drawable _border;
        protected Button _btnClose;

        public MessageBox(NevoTheme them, string text = "", int width = DefaultWidth, int height = DefaultHeight)
            : base(width, height)
        {
            _btnOk = them.CreateOkButton();
            _btnOk.Clicked += new ButtonDelegate(Cancel_Clicked);
            // The label is 50 pixels narrower than the popup (300 gives 250) and 100 high.
            _txtMessage = new Label(new Text(them.GetFontFor(NevoTheme.Elements.DeviceItem), text), width - 30 - 20, 100);
            _txtMessage.Truncate = false;            
            _border = them.CreatePopupBackground(width, height, false);
            // Background uses the popup's own Width less 20 and is added at (3,3) inside the
            // border.
            _background = new Shape(this.Width - 20, height - 20, ShapeType.Rectangle, them.PopupBgColor);
            _btnClose = them.CreateDialogCloseButton();
            _btnClose.Clicked += new ButtonDelegate(Cancel_Clicked);

            Add(3, 3, _background);
            Add(0, 0, _border);
            Add(width - _btnClose.Width, 5, _btnClose);
            // OK is placed bottom center with 10 pixels of padding.
            AddControl(_btnOk, Alignment.Bottom, Alignment.Center, 0, 0, _elementPadding);
            // The message is centered horizontally at y 50 by lining up the centers of popup and
            // label.
            Add(CenterX - _txtMessage.CenterX, 50, _txtMessage);
        }

        #region Public Properties

        public string Message
        {
            get
            {
                return _txtMessage.Value;
            }
            set
            {
                _txtMessage.Value = value;
            }
        }

        /// <summary>
        /// Write-only alias of Message.
        /// </summary>
        public string Text
        {
            set
            {
                _txtMessage.Value = value;
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void Cancel_Clicked(Button sender)
        {
            Close(PopupResult.Cancel);
        }
        #endregion Private Methods

        #region Public Methods

        public static new void Show(Panel parent, NevoTheme them, string text, int width, int height)
        {
            MessageBox menu = new MessageBox(them, text, width, height);
            parent.ShowPopup(menu, null);
        }

        public static new void Show(Panel parent, NevoTheme them, string text)
        {
            MessageBox menu = new MessageBox(them, text, DefaultWidth, DefaultHeight);
            parent.ShowPopup(menu, null);
        }

        #endregion Public Methods
    }
}
