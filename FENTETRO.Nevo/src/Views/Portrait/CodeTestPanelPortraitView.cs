/*
 * Portrait variant of the code test panel: the base class does all layout and behavior, and this
 * class only supplies a mid-grey color for the instruction text.
 */
using System.Drawing;

using static com.fentetro.nevo.render.App;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views.Portrait
{
    public class CodeTestPanelPortraitView : Abstract.View.CodeTestPanelViewBase
    {
        public CodeTestPanelPortraitView(ThemeManager themes, int width, int height)
            : base(themes, width, height) { }

        protected override Color InstructionTextColor
        {
            get { return Color.FromArgb(102, 102, 102); }
        }
    }
}
