/*
 * Button that flips its pressed state on each release inside its bounds and raises StateChanged
 * when that state changes, while presses and moves change nothing.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

namespace com.fentetro.nevo.render
{
    public class Toggle : Button
    {
        public event ButtonDelegate StateChanged;

        public Toggle(Drawable u, Drawable d, Drawable i = null, Text l = null) : base(u, d, i, l) { }
        public Toggle(Drawable u, Drawable d, Drawable i, Text l, Orientation o) : base(u, d, i, l, o) { }

        public void FireStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this);
        }

        public override bool HandleDown(int x, int y)
        {
            // Claims the press whenever events can be handled; the position is checked only on
            // release.
            return CanHandleEvents;
        }

        public override void HandleMove(int x, int y)
        {
        }

        public override bool HandleUp(int x, int y)
        {
            // Only a release inside the local area counts, so x equal to Width is outside;
            // otherwise it returns false and the state stays as it was.
            if (Enabled && CanHandleEvents && x >= 0 && x < Width && y >= 0 && y < Height)
            {
                bool wasPressed = IsPressed;
                IsPressed = !IsPressed;
                if (wasPressed != IsPressed)
                {
                    FireStateChanged();
                }
                return true;
            }

            return false;
        }
    }
}
