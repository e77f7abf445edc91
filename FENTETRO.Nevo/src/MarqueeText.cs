/*
 * Shows one line of text; when the text measures at least the panel width, it scrolls by dropping
 * one leading character every 500 ms instead of being shown whole.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo
{
    public class MarqueeText : Panel
    {
        private const int MarqueeSpeed = 500;

        private int _index;
        private bool _marquee;
        private string _string;
        private Text _text;
        private int _ticks;

        public MarqueeText(string text, GLFont font, int width, int height)
            : base(width, height)
        {
            _string = text;
            _text = new Text(font, string.Empty, width);
            _text.Truncate = true;

            if (font.MeasureString(text) >= width)
            {
                _marquee = true;
            }
            else
            {
                _text.Value = text;
            }

            Add(0, CenterY - _text.CenterY, _text);
        }

        public override bool Draw(int deltaMs)
        {
            _ticks += deltaMs;

            // For "ABC" the ticks show "ABC", "BC", "C", then the full string at indices 3 and 4,
            // after which the index wraps to 0 and the full string shows once more; before the
            // first tick the scrolling text is empty.
            if (_marquee && _ticks >= MarqueeSpeed)
            {
                _ticks = 0;

                if (_index < _string.Length)
                {
                    _text.Value = _string.Substring(_index);
                }
                else
                {
                    _text.Value = _string;
                }

                _index++;

                if (_index >= _string.Length + 2)
                {
                    _index = 0;
                }
            }

            return base.Draw(deltaMs);
        }
    }
}
