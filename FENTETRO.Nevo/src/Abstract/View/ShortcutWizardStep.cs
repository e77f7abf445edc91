/*
 * Names the shortcut wizard steps: select action, recording, landing and customize.
 */
namespace FENTETRO.Nevo.Abstract.View
{
    public enum ShortcutWizardStep
    {
        SelectAction = 0,
        Recording = 1,
        Landing = 2,
        Customize = 3
    }
}
