/*
 * Context menu holding one edit-keys bubble that raises ContextEvent.Edit, so its size equals that
 * one button's size.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class MiniRemoteMenu:ContextMenu
    {
        public MiniRemoteMenu (NevoTheme theme) : base (theme, Direction.Down, Orientation.Horizontal)
        {
        }

        protected override void InitButtons(NevoTheme theme)
        {
            _buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editiconkeys, NevoResourceManager.GetString("EditKeysLabel"), ContextEvent.Edit));
        }
    }
}
