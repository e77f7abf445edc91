using System.Collections.Generic;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// Panel that places its controls one after another with Padding between them and around
    /// them: left to right, wrapping into a new row at the panel's width (Horizontal), or top to
    /// bottom, wrapping into a new column at the panel's height (Vertical).
    /// </summary>
    public class FlowPanel : Panel
    {
        /// <summary>
        /// The gap between the controls and around them: Width across, Height down.
        /// </summary>
        public Size Padding;

        private Orientation _flowOrientation = Orientation.Horizontal;

        public FlowPanel(int width, int height) : base(width, height)
        {
        }

        /// <summary>
        /// The way the controls follow each other.
        /// </summary>
        public Orientation FlowOrientation
        {
            get { return _flowOrientation; }
            set
            {
                _flowOrientation = value;
                Layout();
            }
        }

        /// <summary>
        /// Adds a control after the others.
        /// </summary>
        /// <param name="d">The control</param>
        public Drawable Add(Drawable d)
        {
            if (d != null)
            {
                Add(0, 0, d);
                Layout();
            }
            return d;
        }

        /// <summary>
        /// Adds the controls after the others, in order.
        /// </summary>
        /// <param name="list">The controls</param>
        public void Add(List<Drawable> list)
        {
            if (list == null)
                return;
            foreach (var d in list)
            {
                if (d != null)
                    Add(0, 0, d);
            }
            Layout();
        }

        /// <summary>
        /// Places every control, in order, from the top left corner inside the padding. A size of 0
        /// or less along the flow means no wrapping.
        /// </summary>
        public void Layout()
        {
            bool horizontal = _flowOrientation == Orientation.Horizontal;
            int x = Padding.Width;
            int y = Padding.Height;
            int line = 0;
            for (int i = 0; i < _controls.Count; i++)
            {
                var d = _controls[i];
                if (horizontal)
                {
                    if (Width > 0 && x > Padding.Width && x + d.Width + Padding.Width > Width)
                    {
                        x = Padding.Width;
                        y += line + Padding.Height;
                        line = 0;
                    }
                    d.X = x;
                    d.Y = y;
                    x += d.Width + Padding.Width;
                    line = System.Math.Max(line, d.Height);
                }
                else
                {
                    if (Height > 0 && y > Padding.Height && y + d.Height + Padding.Height > Height)
                    {
                        y = Padding.Height;
                        x += line + Padding.Width;
                        line = 0;
                    }
                    d.X = x;
                    d.Y = y;
                    y += d.Height + Padding.Height;
                    line = System.Math.Max(line, d.Width);
                }
            }
        }
    }
}
