using System;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// Represents a GUI control of a value and the value in graphical form
    /// </summary>
    public class Slider : Progress
    {
        /// <summary>
        /// Called when value is changing
        /// </summary>
        public event IntDelegate ValueChanging;

        /// <summary>
        /// Called when the value has changed
        /// </summary>
        public event IntDelegate ValueChanged;

        /// <summary>
        /// Final value of the change
        /// </summary>
        protected int _finalValue;

        /// <summary>
        /// Graphic that moves along the slider
        /// </summary>
        protected Drawable _knob;

        /// <summary>
        /// Initializes a new instance of the <see cref="Slider"/> class.
        /// </summary>
        /// <param name="empty">Empty slide</param>
        /// <param name="full">Full slide</param>
        /// <param name="knob">Graphic that moves along the slider</param>
        public Slider(Drawable empty, Drawable full, Drawable knob)
            : base(empty, full)
        {
            _knob = knob;
            // Places the knob from the initial value. Maximum must differ from Minimum here,
            // unlike in Draw, which guards against a zero range.
            _knob.X = (_value - Minimum) * (Width - _knob.Width) / (Maximum - Minimum);
        }

        /// <summary>
        /// If value has changed, gets the final value
        /// </summary>
        public override int Value
        {
            // Once a release has committed a value, that value is reported. A committed value of 0
            // is indistinguishable from none, so _value is returned instead.
            get { return _finalValue != 0 ?
                _finalValue : _value; }
            set { base.Value = value; _finalValue = value; }
        }

        /// <summary>
        /// Renders the slider to the display
        /// </summary>
        /// <param name="deltaMs">Time since last call</param>
        public override bool Draw(int deltaMs)
        {
            bool drawing = base.Draw(deltaMs);
            // The range is clamped to at least 1 so a zero range does not divide by zero. Example:
            // a value of 50, Width 200, knob width 20 and a range of 100 give posX = 50*180/100 =
            // 90.
            int posX = (_value - Minimum) * (Width - _knob.Width) / Math.Max(1, Maximum - Minimum);
            // The translation is undone straight after the knob draws, so later drawing is not
            // offset.
            GLView.Translate(posX, 0, 0);
            drawing |= _knob.Draw(deltaMs);
            GLView.Translate(-posX, 0, 0);
            return drawing;
        }

        /// <summary>
        /// A touch message has been received for the control
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public override bool HandleDown(int x, int y)
        {
            // Every touch is accepted so that the panel gives focus to this slider and routes move
            // and up events to it.
            return true;
        }

        /// <summary>
        /// The control has moved to a new position
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public override void HandleMove(int x, int y)
        {
            // x is relative to the slider. Example: x = 100, a range of 100 and Width 200 give
            // 100*100/200 = 50. Minimum is added, so the result is a value in the range that is
            // then clamped.
            _value = Minimum + x * (Maximum - Minimum) / Width;
            if (_value < Minimum)
                _value = Minimum;
            else if (_value > Maximum)
                _value = Maximum;
            if (ValueChanging != null)
                ValueChanging(_value);
        }

        /// <summary>
        /// The control has been released
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public override bool HandleUp(int x, int y)
        {
            // ValueChanged is raised only when the value differs from the last committed one and
            // someone is listening. Without a listener nothing is committed.
            if (_value != _finalValue && ValueChanged != null)
            {
                _finalValue = _value;
                ValueChanged(_finalValue);
            }
            return true;
        }
    }
}
