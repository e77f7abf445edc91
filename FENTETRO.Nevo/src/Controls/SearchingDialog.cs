/*
 * A 500 by 250 popup showing a loading text above a busy animation. Start sets the text, starts
 * the animation and shows the popup. Stop clears the text, stops and hides the animation, then
 * closes with Cancel. Close from outside works only once the animation is hidden.
 */
using System.Text;
using com.fentetro.nevo.render;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    public class SearchingDialog : Popup
    {
        private readonly BusyAnimation _animation;
        Label _label;

        private const int BusyAnimationMargin = 60;
        private const int TextMargin = 30;
        private const int TextTopMargin = 80;

        public SearchingDialog(ThemeManager themes)
            : base(500, 250)
        {
            // The inner shape is inset 17 pixels on each side and 10 from the top.
            int lableWidth = this.Width - 17 - 17;

            var backDrawable = themes.AppTheme.CreatePopupBackground(this.Width, this.Height, false);
            var shape = new Shape(lableWidth, this.Height - 10, ShapeType.Rectangle, themes.AppTheme.PopupBgColor);
            Add(17, 10, shape);
            
            Add(0, 0, backDrawable);
            _animation = themes.AppTheme.CreateBusyAnimation();

            _label = new Label(new Text(themes.AppTheme.GetFontFor(NevoTheme.Elements.WaitDialogText),  NevoResourceManager.GetString("BusyAnimation_Loading")), Width - BusyAnimationMargin, BusyAnimationMargin);
            _label.LabelAlignnment = Alignment.Center;
 
            Add(CenterX - _label.CenterX, TextTopMargin, _label);
            // The animation sits 60 pixels below the label's top.
            Add(CenterX - _animation.CenterX, _label.Y + BusyAnimationMargin, _animation);
     }

        public override void Close(PopupResult r)
        {
            // Close requests are ignored while the animation is visible. Stop hides it and then
            // calls base.Close directly.
            if (!_animation.Visible)
            {
                base.Close(r);
                Visible = false;
            }
        }

        public void Start(string label)
        {
            _label.Value = label;
            _animation.Start(5, 600000);
            Visible = true;
        }

        public void Stop()
        {
            _label.Value = string.Empty;
            _animation.Stop();
            _animation.Visible = false;
            base.Close(PopupResult.Cancel);
            Visible = false;
        }
    }
}
