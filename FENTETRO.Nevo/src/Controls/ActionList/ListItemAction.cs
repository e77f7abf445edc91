/*
 * Callback that receives the list item on which an action was triggered.
 */
namespace FENTETRO.Nevo.Controls.ActionList
{
    internal delegate void ListItemAction(ListItem sender);
}
