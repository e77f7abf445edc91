/*
 * Landscape shortcut wizard that adds nothing to ShortcutWizardViewBase and passes width, height
 * and the theme manager straight through.
 */
namespace FENTETRO.Nevo.Views.Landscape
{
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Abstract.View;
    using FENTETRO.Nevo.Controls;

    public class ShortcutWizardHorizontalView : ShortcutWizardViewBase
    {
        public ShortcutWizardHorizontalView(int width, int height, ThemeManager themes) : base(width, height, themes)
        { }
    }
}
