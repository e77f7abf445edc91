/*
 * Defines a context menu laid out vertically whose single button is an edit bubble that raises
 * ContextEvent.EditLabel.
 */
using System.Text;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class InputEditMenu : ContextMenu
    {
        public InputEditMenu(NevoTheme theme) :
            base(theme, Direction.Vertical, Orientation.Horizontal)
        {
        }

        protected override void InitButtons(NevoTheme theme)
        {
            this._buttons.Add(theme.CreateEditBubble(NevoTheme.Icons.editiconedit, NevoResourceManager.GetString("EditContextMenuLabel"), ContextEvent.EditLabel));
        }
    }
}
