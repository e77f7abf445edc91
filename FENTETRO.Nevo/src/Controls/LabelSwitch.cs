/*
 * Row with a three-part stretched background, a switch on the right and an optional text label on
 * the left. The switch's state changes are re-raised as SwitchStateChanged with this row as the
 * sender, so one handler can serve several rows.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class LabelSwitch : Panel
    {
        public event DrawableBooleanDelegate SwitchStateChanged;

        private const int DefaultHeight = 50;

        private Drawable _background;
        private Switch _switch;
        private Text _text;
       
        public LabelSwitch(NevoTheme theme, Text text, bool isOn, int width)
            : base(width, DefaultHeight)
        {
            _background = new CompositeDrawable(theme[NevoTheme.Setup.switch_bg_lt]
                                                , theme[NevoTheme.Setup.switch_bg_tile]
                                                , theme[NevoTheme.Setup.switch_bg_rt]);
            
            _background.Width = width;

            // The row height comes from the left cap image and replaces the DefaultHeight passed
            // to the base constructor.
            this.Height = _background.Height = theme[NevoTheme.Setup.switch_bg_lt].Height;

            Add(0, 0, _background);

            _switch = theme.CreateSwitchButton();

            _switch.IsOn = isOn;
            _switch.StateChanged += new BoolDelegate(_switch_StateChanged);

            // Placed 10 pixels in from the right edge and centred vertically.
            Add(this.Width - _switch.Width - 10, this.CenterY - _switch.CenterY, _switch);

            if (text != null)
            {
                _text = text;

                _text.Width = _switch.X - this.Width - theme[NevoTheme.Setup.switch_bg_lt].Width;

                // The text starts right after the left cap image.
                Add(theme[NevoTheme.Setup.switch_bg_lt].Width, this.CenterY - _text.CenterY, _text);
            }
        }

        public bool IsOn
        {
            get { return _switch.IsOn; }
            set { _switch.IsOn = value; }
        }

        public bool NewState
        {
            // Write-only; the value is handed straight to the switch.
            set { _switch.NewState = value; }
        }

        public string Label
        {
            // Without a text, Label reads as empty and assignments are ignored.
            get { return ( _text != null ? _text.Value : string.Empty ); }
            set { if (_text!= null) _text.Value = value; }
        }

        private void _switch_StateChanged(bool b)
        {
            if (SwitchStateChanged != null)
                SwitchStateChanged(this, b);
        }

       
    }
}
