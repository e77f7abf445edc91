/*
 * Menu bubble that is a vertical Toggle, using the same edit-bubble image for both states and
 * stacking a centred icon above an optional centred label.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class MenuButton : Toggle
    {
        const int LabelDisplayHeight = 36;
        const int labelShiftDistance = 35;
        const int TopMargin = 40; 
        public MenuButton(NevoTheme them,Drawable i, Text l, ContextEvent eventType = ContextEvent.Edit) : base(new Image(them[NevoTheme.Setup.editbubbleover]), new Image(them[NevoTheme.Setup.editbubbleover]), i, l, Orientation.Vertical)
        {
            // Disabled backgrounds are drawn as white at alpha 110 of 255.
            _up.DisabledTint = Color.FromArgb(110, 255, 255, 255);
            _down.DisabledTint = Color.FromArgb(110, 255, 255, 255);
            if (_icon != null)
            {
                _icon.DisabledTint = Color.Transparent;
            }
            if (_label != null)
            {
                _label.DisabledTint = _label.Tint;
            }
            // The up image stays disabled, and the Enabled setter forces this again each time it
            // is set.
            _up.Enabled = false;
            Margin = 5;
            EventType = eventType;
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                _up.Enabled = false;
            }
        }

        public ContextEvent EventType { get; set; }

        /// <summary>
        /// The label is made 70 pixels narrower than the background and is not truncated. The icon
        /// sits at TopMargin when there is a label, otherwise it is centred vertically. The label
        /// is centred inside a 36-pixel band below the icon: for an icon at Y 40 that is 48 high
        /// and a label 20 high, the label Y is 40+48+8 = 96.
        /// </summary>
        protected override void Layout()
        {
            if(_label!=null)
            {
                _label.Justification = Alignment.Center;
                _label.Width = _up.Width - 70;
                _label.Truncate = false;
            }
            base.Layout();
            _icon.Y = _label == null ? (Height - _icon.Height) / 2 : TopMargin;
            _icon.X = (Width - _icon.Width) / 2;
            if (_label != null)
            {
                _label.X = (Width - _label.Width) / 2;
                _label.Y = _icon.Y + _icon.Height + (LabelDisplayHeight - _label.Height) / 2;
            }
        }
    }
}
