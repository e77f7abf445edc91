/*
 * Wizard step that places the given image at its top edge, offset by the difference between its
 * own CenterX and the image's CenterX.
 */
namespace FENTETRO.Nevo.Views.Landscape
{
    using com.fentetro.nevo.render;

    using FENTETRO.Nevo.Abstract.View.Wizard;
    using FENTETRO.Nevo.Controls;
    
    public class TurnStepView : WizardStepViewBase
    {
        public TurnStepView(int width, int height, ThemeManager themes, Drawable image) : base(width, height, themes)
        {            
            this.Add(this.CenterX - image.CenterX , 0, image);
        }
    }
}
