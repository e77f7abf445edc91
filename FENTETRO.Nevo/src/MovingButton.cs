/*
 * Toggle that reports drags and drops. A press starts a countdown of LongPressTimeMs, which is
 * reduced on each drawn frame; when it runs out ButtonDragged fires, as it also does on every
 * move. Release cancels the countdown and raises ButtonDropped.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo
{
    public class MovingButton : Toggle
    {
        protected int _holdTime;

        public event EmptyDelegate ButtonDragged;
        public event EmptyDelegate ButtonDropped;

        public MovingButton(Drawable shape, Text label)
            : base(shape, null, null, label)
        {
        }

        /// <summary>
        /// The countdown fires once it has run out; landing exactly on 0 counts as run out.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            // A value below 0 means the countdown ran out on an earlier frame, so the event fires
            // one frame later; with 100 ms left and 40 ms frames the values go 60, 20, -20, and
            // the next frame fires.
            if (_holdTime < 0)
            {
                _holdTime = 0;

                if (ButtonDragged != null)
                {
                    ButtonDragged();
                }
            }
            else if (_holdTime > 0)
            {
                _holdTime -= deltaMs;
                if (_holdTime == 0)
                {
                    _holdTime = -1;
                }
            }

            return base.Draw(deltaMs);
        }

        public override bool HandleDown(int x, int y)
        {
            _holdTime = LongPressTimeMs;
            return base.HandleDown(x, y);
        }

        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);

            if (ButtonDragged != null)
            {
                ButtonDragged();
            }
        }

        public override bool HandleUp(int x, int y)
        {
            _holdTime = 0;

            if (ButtonDropped != null)
            {
                ButtonDropped();
            }

            return base.HandleUp(x, y);
        }
    }
}
