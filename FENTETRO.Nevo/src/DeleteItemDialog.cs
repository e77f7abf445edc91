/*
 * Confirmation dialog built on DialogBox with OK and Cancel buttons and a 550 by 500 starting
 * size. The constructor shows and centers the title and message and then calls Relayout. Relayout
 * runs the title, message and OK button through the base Layout in order, carrying a running y and
 * width. It pads short messages to a minimum height and then sizes the background, border and
 * dialog around the result.
 */
using com.fentetro.nevo.render;

using com.fentetro.nevo;

using FENTETRO.Nevo.Controls;
using Nevo = com.fentetro.nevo.render;

namespace FENTETRO.Nevo
{
    public class DeleteItemDialog : DialogBox
    {
        private const int MessageOffset = 20;
        private const int MinMessageHeight = 150;
        
        public DeleteItemDialog(NevoTheme theme, string title, string message)
            : base(theme, title, message, theme.CreateOkButton(), theme.CreateCancelButton(), 550, 500)
        {
            _title.Visible = true;
            _title.X = CenterX - _title.Width / 2;
            _message.X = this.CenterX - _message.Width / 2;
            _message.Y = this.CenterY - _message.Height / 2;
            Relayout();
        }

        protected override void Relayout()
        { 
            // Centers the title in a 65-pixel header band and adds 2; a 25-pixel title gives (65 -
            // 25) / 2 + 2 = 22.
            int y = (65 - _title.Height) / 2  + 2;
            int width = _background.Width;
            
            Layout(ref y, ref width, _title);
            // The message always starts at 85, just below the header, whatever y the title layout
            // left behind.
            y = 65 + MessageOffset;
            
            Layout(ref y, ref width, _message);
            
            // A message shorter than 150 pixels still reserves 150; a 100-pixel message adds 50 to
            // y, so the OK button sits where a 150-pixel message would push it.
            if (_message.Height < MinMessageHeight)
            {
                y += MinMessageHeight - _message.Height;
            }
            
            Layout (ref y, ref width, _ok);
            // Right-aligns OK with a 17-pixel margin.
            _ok.X = this.Width - _ok.Width - 17;
            
            // Cancel shares OK's row at the left margin, but only when a visible cancel button
            // exists.
            if (_cancel != null && _cancel.Visible)
            {
                _cancel.Y = _ok.Y;
                _cancel.X = 17;
            }
            
            // The background covers only the area below the 65-pixel header.
            _background.Height = y - 65;
            _background.Width = width;

            _title.X = (width - _title.Width) / 2 + 17;

            // The dialog and border are the content width plus a 17-pixel margin on each side.
            this.Width = _border.Width = width + 17 + 17;
            this.Height = _border.Height = y + 25;
            
            SetCloseButton();
        }

    }
}
