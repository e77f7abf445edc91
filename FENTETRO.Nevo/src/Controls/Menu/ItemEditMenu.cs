/*
 * Two-bubble context menu offering edit and delete. The label-edit icon raises ContextEvent.Edit.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class ItemEditMenu : ContextMenu
    {
        public ItemEditMenu(NevoTheme theme) : base(theme, Direction.Down, Orientation.Horizontal)
        {
        }

        protected override void InitButtons(NevoTheme theme)
        {
            _buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editiconlabel, NevoResourceManager.GetString("EditContextMenuLabel"),ContextEvent.Edit));

            _buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editicondelete, NevoResourceManager.GetString("DeleteContextMenuLabel"),ContextEvent.Delete));
        }
    }
}
