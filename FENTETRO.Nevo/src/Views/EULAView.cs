/*
 * Lays out a first-run licence screen: a full-size dark background, a 60-high strip at the top
 * with the end-of-text caption, a framed box holding the licence text, and an OK button under the
 * box whose click calls Next.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{
    internal class EULAView : FirstTimeViewBase
    {
        private const int BottomMargin = 120;
        private const int Gap = 20;
        private const int MarginLeft = 50;
        private const int TopMargin = 120;

        internal Config.Languages SelectedLanguage { get; set; }

        public EULAView(ThemeManager themes, Panel parent, int width = 750, int height = 600)
            : base(themes, parent, width, height)
        {
            InitControls();
        }

        protected override void InitControls()
        {
            //  Footer

            Drawable bg = _themes.AppTheme.CreateControlBackground(this.Width, this.Height, System.Drawing.Color.FromArgb(34, 34, 34));
            this.Add(0, 0, bg);

            Shape footerControl = new Shape(bg.Width, 60, ShapeType.Rectangle, System.Drawing.Color.FromArgb(34, 34, 34));
            this.Add(0, 0, footerControl);

            Text txt = new Text(_themes.AppTheme.GetFont(22), NevoResourceManager.GetString("EULACEnd"));
            this.Add(footerControl.CenterX - txt.CenterX, footerControl.CenterY - txt.CenterY, txt);
           
            //  Content

            Button button = _themes.AppTheme.CreatePopupButton(NevoTheme.ImageResource.pop_okup_lt, NevoTheme.ImageResource.pop_okdown_lt, 150, NevoResourceManager.GetString("Bt_OK"));
            button.Clicked += new ButtonDelegate(Next);

            // With the default 750 by 600 size this gives 562 by 378, which is three quarters of
            // the width and 70 percent of the height left after the 60-high strip.
            int contentWidth = (int)(this.Width * .75);
            int contentHeight  = (int)((this.Height - footerControl.Height) * 0.7);

            Drawable background = _themes.AppTheme.CreateSelectListBackground(contentWidth, contentHeight);
            this.Add(CenterX - background.CenterX, TopMargin, background);

            // The button follows the box with a Gap of 20.
            this.Add(CenterX - button.CenterX, background.Bottom + Gap, button);

            // The inner shape is Gap smaller than the box and offset by 10, leaving a 10-pixel
            // border all round.
            Shape parentControl = new Shape(background.Width - Gap, background.Height - Gap, ShapeType.Rectangle, System.Drawing.Color.FromArgb(42, 42, 42));
            this.Add(background.X + 10, background.Y + 10, parentControl);

            // The text is 30 smaller than the box and offset by 15, so it sits with a 15-pixel
            // margin inside the box.
            ListPanel eulaText = _themes.AppTheme.AddEulaText(background.Width - (Gap+10), background.Height - (Gap+10), System.Drawing.Color.White);
            this.Add(background.X + (15), background.Y + (15), eulaText);
        }
    }
}
