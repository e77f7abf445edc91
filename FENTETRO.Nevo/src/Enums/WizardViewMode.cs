/*
 * Wizard view modes: Add, Edit or Empty, numbered from zero.
 */
namespace FENTETRO.Nevo.Enums
{
    public enum WizardViewMode
    {
        Add = 0,
        Edit = 1,
        Empty = 2
    }
}
