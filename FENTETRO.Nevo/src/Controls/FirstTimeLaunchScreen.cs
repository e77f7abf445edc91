/*
 * Builds the first-launch screen: a themed background image, or plain white when the theme has no
 * first-launch theme, plus a white strip pinned to the bottom edge. The strip holds the intro
 * text, a terms-of-use link and a Start button. The text offset and width depend on orientation
 * and device manufacturer. The two buttons are forwarded through the StartTourButtonClicked and
 * TermsOfUseClicked delegates.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Services;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    public class FirstTimeLaunchScreen : Panel
    {
        /// <summary>
        /// Public delegate fields, invoked only when they are set.
        /// </summary>
        public EmptyDelegate StartTourButtonClicked;
        public EmptyDelegate TermsOfUseClicked;
        private Image _background;
        private const int Width_Android_Landscpe = 1040;
        private const int Offset_Android_Landscpe = 152;

        private const int Width_Android_Portrait = 680;
        private const int Offset_Android_Portrait = 96;

        private const int Width_iOS_Landscpe = 790;
        private const int Offset_iOS_Landscpe = 177;

        private const int Width_iOS_Portrait = 670;
        private const int Offset_iOS_Portrait = 80;

        private const int YOffset_Landscpe = 100;
        private const int YOffset_Portrait = 130;

        public FirstTimeLaunchScreen(ThemeManager themes, int width, int height)
            : base(width, height)
        {
            FirstTimeLaunchTheme ftlTheme = themes.FirstTimeLaunchTheme;
            if (ftlTheme != null)
            {
                _background = new Image(ftlTheme.Background);
                Add(0, 0, _background);
            }
            else
            {
                Shape shape = new Shape(this.Width, this.Height, ShapeType.Rectangle, Color.White);
                Add(0, 0, shape);
            }
            int xOffSetText = 50;

            // add texts
            int width1 = 0;
            // Landscape case, where Width is greater than Height. For example, at width 1280 the
            // offset is 152 and width1 = min(1040, 1280) = 1040. At width 900 the width is under
            // 1040, so the offset becomes 50 and width1 = 900 - 50 = 850.
            if (this.Width > this.Height)
            {
                xOffSetText = Offset_Android_Landscpe;
                width1 = Math.Min(Width_Android_Landscpe, this.Width);
                if (this.Width < Width_Android_Landscpe)
                {
                    xOffSetText = 50;
                    width1 = width1 - 50;
                }
            }
            else
            {
                // In portrait, one particular manufacturer string selects the 80/670 pair. All
                // other devices use 96/680.
                if (SystemInfo.Manufacturer == "Vizio")
                {
                    xOffSetText = Offset_iOS_Portrait;
                    width1 = Width_iOS_Portrait;
                }
                else
                {
                    xOffSetText = Offset_Android_Portrait;
                    width1 = Width_Android_Portrait;
                }
            }

            // The width passed here is width1 minus YOffset_Landscpe (100). For example, 1040
            // gives 940, and the portrait value 680 gives 580.
            Text ftlText = new Text(themes.AppTheme.GetFont(12), NevoResourceManager.GetString("FirstTimeLaunchText_part1"),
                                         width1 - YOffset_Landscpe);
            ftlText.Tint = Color.Black;
            // links
            Button termsOfUse = themes.AppTheme.CreateLinkButton(NevoResourceManager.GetString("NevoTermsOfUse"), themes.AppTheme.GetFont(12));
            termsOfUse.Clicked += TermsofUse_Clicked;

            // The value 100 is also passed as the first argument when the Start button is created.
            Button start = themes.AppTheme.CreateSmallPopupButton(YOffset_Landscpe, NevoResourceManager.GetString("btnStart"), themes.AppTheme.GetFont(12));
            start.Clicked += btnStart_Clicked;

            // The strip height is the text height plus the link height plus 30. The text starts 15
            // from the top, which leaves roughly the same margin below the link.
            Shape transparentBg = new Shape(this.Width, ftlText.Height + termsOfUse.Height + 30,
                ShapeType.Rectangle, Color.White);
            Panel linkContainer = new Panel(transparentBg.Width, transparentBg.Height);
            linkContainer.Add(0, 0, transparentBg);
            linkContainer.Add(xOffSetText, 15, ftlText);
            linkContainer.Add(linkContainer.CenterX - termsOfUse.CenterX, ftlText.Bottom, termsOfUse);
            // Start is placed 10 to the right of the text and centred vertically in the strip, so
            // a wider text pushes it further right.
            linkContainer.Add(ftlText.Right + 10, linkContainer.CenterY - start.CenterY, start);
            // The strip is pinned to the bottom edge: Y = Height minus the strip height.
            this.Add(0, this.Height - linkContainer.Height, linkContainer);
        }

        void btnStart_Clicked(Button sender)
        {
            if (StartTourButtonClicked != null)
                StartTourButtonClicked();
        }

        private void TermsofUse_Clicked(Button sender)
        {
            if (TermsOfUseClicked != null)
                TermsOfUseClicked();
        }


    }
}
