/*
 * Tells whether a button group is in Edit mode or Default mode.
 */
namespace FENTETRO.Nevo.Controls
{
    public enum ButtonGroupMode
    {
        Edit = 0,
        Default = 1
    }
}
