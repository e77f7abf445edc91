/*
 * Terms-of-use page: below the inherited header band it places a scrollable EULA list sized to
 * leave 20-pixel margins.
 */
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controls
{
    public class TermOfUsePage : AboutPageBase
    {
        #region Public Properties
        #endregion

        #region Constructors
        public TermOfUsePage(Drawable parent, ThemeManager themes)
            : base(parent, themes, NevoResourceManager.GetString("AboutMenu_Terms"))
        {
        }
        #endregion
        #region Private Methods

        protected override void InitPage(ThemeManager themes)
        {
            base.InitPage(themes);
            // Example: a 480-pixel-high page gives 480 - 40 - 65 = 375, so the list placed at y 85
            // (the band's 65 plus 20) ends at 460, leaving 20 below.
            ListPanel txtTerms = themes.AppTheme.AddEulaText(this.Width - 40, this.Height - 40 - 65, Color.White);
            txtTerms.ScrollPositionColor = themes.AppTheme.GetSelectionColor(NevoTheme.Elements.DeviceItem);
            Add(20, 85, txtTerms);
        }


        #endregion
    }
}
