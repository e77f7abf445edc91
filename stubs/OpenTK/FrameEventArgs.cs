// Stand-in of OpenTK.FrameEventArgs: what a game view passes to each update and render of a frame.
using System;

namespace OpenTK
{
    public class FrameEventArgs : EventArgs
    {
        public FrameEventArgs(double elapsed)
        {
            Time = elapsed;
        }

        /// <summary>
        /// Seconds since the previous frame.
        /// </summary>
        public double Time { get; private set; }
    }
}
