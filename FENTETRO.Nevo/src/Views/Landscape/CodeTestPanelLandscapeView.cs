/*
 * Landscape variant of the code test panel. The constructor passes everything straight to the base
 * view, and only the instruction text color is overridden, so all layout and behavior come from
 * the base class.
 */
using FENTETRO.Nevo.Controls;
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.Nevo.Views.Portrait;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Views.Landscape
{
public class CodeTestPanelLandscapeView:CodeTestPanelViewBase
    {
        /// <summary>
        /// Width and height are forwarded unchanged; this class adds no sizing of its own.
        /// </summary>
        public CodeTestPanelLandscapeView(ThemeManager themes,int width,int height):base(themes,width,height)
        {
            
        }

        /// <summary>
        /// Instruction text in this panel is drawn in a fixed gray, RGB 102, 102, 102.
        /// </summary>
        protected override System.Drawing.Color InstructionTextColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(102, 102, 102);
            }
        }
    }
}
