/*
 * Context menu with label-edit, replace and delete bubbles. ShowEditBubbles can hide the first
 * two, leaving delete alone, and then lays the buttons out again.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class DeviceListMenu:ContextMenu
    {
        public DeviceListMenu (NevoTheme theme) :base(theme, Direction.Down, Orientation.Horizontal)
        {
        }

        protected override void InitButtons (NevoTheme theme)
        {
            _buttons.Add (theme.CreateEditBubble (NevoTheme.Icons.editiconlabel, NevoResourceManager.GetString("EditContextMenuLabel"), ContextEvent.EditLabel));

            _buttons.Add (theme.CreateEditBubble (NevoTheme.Icons.editiconedit, NevoResourceManager.GetString("ReplaceContextMenuLabel"), ContextEvent.Edit));

            _buttons.Add (theme.CreateEditBubble (NevoTheme.Icons.editicondelete, NevoResourceManager.GetString("DeleteContextMenuLabel"), ContextEvent.Delete));
        }

        public void ShowEditBubbles(bool show)
        {
            // Indexes 0 and 1 are the label-edit and replace buttons, because of the order used in
            // InitButtons.
            _buttons [0].Visible = _buttons [1].Visible = show;
            UpdateMenuButtonsPosition ();
        }
    }
}
