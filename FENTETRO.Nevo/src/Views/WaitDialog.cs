/*
 * Shows a dimming popup with a busy animation and an optional message while work runs. Start hides
 * the controls, records the time and starts the animation, and Draw shows the controls only after
 * more than a second has passed, so short waits show nothing. Stop ends the animation and hides
 * it, and only after that does Close go through.
 */
using System;
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views
{
    public class WaitDialog : Popup
    {
        private const int Margin = 20;
        public const int MaxAnimationTime = 600000;
        /// <summary>
        /// Black at alpha 200 of 255, so the screen behind shows through dimly.
        /// </summary>
        private static readonly Color BackgroundMaskColor = Color.FromArgb(200, Color.Black);

        private const int StartShowingAnimation = 1000;

        protected BusyAnimation _animation;
        private Shape _background;
        private Label _message;
        private bool _showing;
        private int _tick;

        public WaitDialog(NevoTheme theme, int width, int height) : base(width, height)
        {
            _animation = theme.CreateBusyAnimation();
            GLFont f = theme.GetFont(18);
            _background = new Shape(Width, Height, ShapeType.RECTANGLE, BackgroundMaskColor);
            Text t = new Text(f, NevoResourceManager.GetString("BusyAnimation_Loading"), Width - 2 * Margin);
            _message = new Label(t, Width - 2 * Margin, 40);
            Add(0, 0, _background);
            Add(CenterX - _animation.CenterX, CenterY - _animation.CenterY, _animation);
            Add(CenterX - _message.CenterX, _animation.Bottom + Margin, _message);

        }

        private void DoBusyAnimation(bool start)
        {
            if (start)
            {
                _animation.Start(5, MaxAnimationTime);
                Visible = true;
            }
            else
            {
                _animation.Stop();
                _animation.Visible = false;
            }
            _showing = start;
        }

        private void EnableAnimation()
        {
            // Start sets _tick; a Start at tick T shows the controls on the first Draw after T +
            // 1000.
            if(_showing && Math.Abs(Environment.TickCount - _tick) > StartShowingAnimation) 
            {
                //Finally animation started
                ShowControls(true);
                Relayout();
            }
        }

        private void Relayout()
        {
            // With a message, the animation moves up to the top margin and the label is shown.
            // With an empty message, the animation is centred vertically and the label is hidden.
            if(!string.IsNullOrEmpty(_message.Value))
            {
                _animation.Y = Margin;
                _message.Visible = true;
            }
            else
            {
                _animation.Y = CenterY - _animation.CenterY;
                _message.Visible = false;
            }
        }

        private void ShowControls(bool show)
        {
            _background.Visible = show;
            _animation.Visible = show;
            _message.Visible = show;
        }

        public override void Close(PopupResult r)
        {
            // Closing is refused while the animation is visible, so Stop has to run before Close
            // takes effect.
            if (!_animation.Visible)
            {
                base.Close(r);
            }
        }

        public override bool Draw(int deltaMs)
        {
            // While a start is in effect, the animation turning invisible closes the popup with
            // CANCEL through the base class, bypassing the visibility check in Close.
            if (_showing && !_animation.Visible)
            {
                base.Close(PopupResult.CANCEL);
            }
            else
            {
                EnableAnimation();
            }
            base.Draw(deltaMs);
            return true;
        }

        public void Start(string message)
        {
            _message.Value = message;
            ShowControls(false);
            _tick = Environment.TickCount;
            DoBusyAnimation(true);
        }

        public void Start()
        {
            Start(string.Empty);
        }

        public void Stop()
        {
            DoBusyAnimation(false);
        }
    }
}
