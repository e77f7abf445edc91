/*
 * A panel that draws a logo and, while NevoActionManager reports IR sending, cycles through a set
 * of frames every 350 ms; a press and release inside the control raises Clicked. The constructor
 * subscribes to the manager's status event, whose handler switches the state under _lockObj, and
 * Draw advances the frame under the same lock, so the two share _currentIcon, _index, _tick and
 * the mode flags. An error frame sequence is drawn instead when _error is set.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.NevoCommon.Actions;

namespace FENTETRO.Nevo.Controls
{
    public class NevoLogoControl : Panel
    {
        private const int BlinkingRate = 350;
        private Image _currentIcon;
        private bool _error;
        private Image[] _iconErrors;
        private Image _iconNormal;
        private Image[] _iconSendingIR;
        private int _index;
        public EmptyDelegate Clicked = null;
        private object _lockObj = new object();
        private bool _mouseDown;
        private bool _sendingIR;
        private int _tick;

        public NevoLogoControl(Image logo, Image[] errorLogos, Image[] sendingIR, int width) : base(width, logo.Height)
        {
            _iconNormal = logo;
            _iconNormal.Width = width;
                
            _iconErrors = errorLogos;
            _iconSendingIR = sendingIR;

            // Every frame is stretched to the control width and the logo height; the normal logo
            // gets only the width.
            foreach (Image img in _iconErrors)
            {
                Drawable d = img;
                d.Width = width;
                d.Height = logo.Height;
            }

            foreach (Image img in _iconSendingIR)
            {
                Drawable d = img;
                d.Width = width;
                d.Height = logo.Height;
            }

            _currentIcon = _iconNormal;

            NevoActionManager.Singleton.NevoActionStatusEvent += NevoActionStatusEvent;
        }

        void NevoActionStatusEvent(NevoActionStatus status, NevoCommon.Actions.NevoAction action)
        {
            // Status changes while hidden are ignored.
            if (this.Visible == false)
                return;

            switch (status)
            {
                // An error status leaves the current state as it is.
                case NevoActionStatus.Error:
                    break;
                case NevoActionStatus.SendingIR:
                    lock (_lockObj)
                    {
                        // Restarts the animation at frame 0, so the sending frames array needs at
                        // least one image.
                        _tick = 0;
                        _index = 0;
                        _currentIcon = _iconSendingIR[_index];
                        _sendingIR = true;
                        _error = false;
                    }
                    break;
                // Any other status stops the animation and restores the normal logo.
                default:
                    lock (_lockObj)
                    {
                        _sendingIR = false;
                        _currentIcon = _iconNormal;
                    }
                    break;
            }  
        }

        public override bool Draw(int deltaMs)
        {
            bool updated = base.Draw(deltaMs);
            lock (_lockObj)
            {
                // The error sequence takes precedence over the sending one.
                if (_error)
                {
                    _tick += deltaMs;
                    // The tick resets to 0 rather than carrying the overshoot; at 16 ms per call a
                    // new image shows every 22 calls (352 ms).
                    if (_tick >= BlinkingRate)
                    {
                        _tick = 0;
                        _index++;
                        if (_index >= _iconErrors.Length)
                        {
                            _index = 0;
                        }
                        _currentIcon = _iconErrors[_index];
                    }

                    // Reports an update on every call while animating.
                    updated = true;                   
                }
                else if (_sendingIR)
                {
                    _tick += deltaMs;
                    if (_tick >= BlinkingRate)
                    {
                        _tick = 0;
                        _index++;
                        if (_index >= _iconSendingIR.Length)
                        {
                            _index = 0;
                        }
                        _currentIcon = _iconSendingIR[_index];
                    }

                    updated = true;
                }

            }
            updated |= base.Draw(deltaMs, _currentIcon);
            return updated;
        }

        public override bool HandleDown(int x, int y)
        {            
            // Any press is captured, so a later release can count as a click.
            _mouseDown = true;            
            return true;
        }

        public override bool HandleUp(int x, int y)
        {
            if (_mouseDown == true)
            {
                _mouseDown = false;
                // A click needs the press to have started here and the release inside 0..Width and
                // 0..Height, edges included.
                if ((x >= 0 & x <= this.Width) && (y >= 0 && y <= this.Height))
                {
                    if (Clicked != null)
                    {
                        Clicked();
                    }
                    return true;
                }                
            }
            return false;
        }
    }
}
