/*
 * Context menu actions, with Nothing as zero, plus the callback that reports which action was
 * chosen.
 */
namespace FENTETRO.Nevo.Controls.Menu
{
    public enum ContextEvent
    {
        Nothing = 0,
        Edit = 1,
        Delete = 2,
        Customize = 3,
        EditLabel = 4,
        EditFunction = 5
    }

    public delegate void ContextMenuDelegate(ContextEvent eventType);
}
