/*
 * Context menu for editing a key, with label, function and delete bubbles. Which of them show
 * depends on the control's EditRestriction flags and whether it has events.
 */
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class KeyEditMenu : ContextMenu
    {
        private MenuButton _editLabel, _editFunction, _delete;

        public KeyEditMenu(ThemeManager theme) : base(theme.AppTheme, Direction.Down, Orientation.Horizontal)
        {
        }

        /// <summary>
        /// Ignores the passed point and reads the event position from the parent App. This needs
        /// Parent to be an App, which SetPosition arranges by adding the menu to the root app.
        /// </summary>
        protected override Point GetInternalCoordinats(int x, int y)
        {
            var app = Parent as App;
            return new Point(app.EventX - X, app.EventY - Y);
        }

        protected override void InitButtons(NevoTheme theme)
        {
            _editLabel = theme.CreateEditBubble(NevoTheme.Icons.editiconlabel, NevoResourceManager.GetString("EditLabel"), ContextEvent.EditLabel);
            _buttons.Add(_editLabel);

            _editFunction = theme.CreateEditBubble(NevoTheme.Icons.editiconfunction, NevoResourceManager.GetString("EditFunction"), ContextEvent.EditFunction);
            _buttons.Add(_editFunction);

            _delete = theme.CreateEditBubble(NevoTheme.Icons.editicondelete, NevoResourceManager.GetString("txt_KeyEditRemoveFunction"), ContextEvent.Delete);
            _buttons.Add(_delete);
        }

        /// <summary>
        /// Shows all buttons first, then hides them by flag. NoEdit hides all three and returns
        /// without re-layout. The label button is hidden only when both NoLabel and NoIcon are set.
        /// Delete is also hidden when the control has no events or when enabled is false.
        /// </summary>
        internal void UpdateMenuButtonsState(Control control,bool enabled)
        {
            var editRes = control.EditRestriction;
            _editLabel.Visible = _editFunction.Visible = _delete.Visible = true;
            if ((editRes & EditRestriction.NoEdit) == EditRestriction.NoEdit)
            {
                _editLabel.Visible = _editFunction.Visible = _delete.Visible = false;
                return;
            }
            if ((editRes & EditRestriction.NoLabel) == EditRestriction.NoLabel && (editRes & EditRestriction.NoIcon) == EditRestriction.NoIcon)
            {
                _editLabel.Visible = false;
            }
            if ((editRes & EditRestriction.NoReplace) == EditRestriction.NoReplace)
            {
                _editFunction.Visible = false;
            }
            if ((editRes & EditRestriction.NoRemove) == EditRestriction.NoRemove || control.Events.Count == 0 || !enabled)
            {
                _delete.Visible = false;
            }
            UpdateMenuButtonsPosition();
        }

        /// <summary>
        /// Same rules as the overload above, except that delete does not depend on an enabled flag.
        /// </summary>
        internal void UpdateMenuButtonsState(Control control)
        {
            var editRes = control.EditRestriction;
            _editLabel.Visible = _editFunction.Visible = _delete.Visible = true;
            if ((editRes & EditRestriction.NoEdit) == EditRestriction.NoEdit)
            {
                _editLabel.Visible = _editFunction.Visible = _delete.Visible = false;
                return;
            }
            if ((editRes & EditRestriction.NoLabel) == EditRestriction.NoLabel && (editRes & EditRestriction.NoIcon) == EditRestriction.NoIcon)
            {
                _editLabel.Visible = false;
            }
            if ((editRes & EditRestriction.NoReplace) == EditRestriction.NoReplace)
            {
                _editFunction.Visible = false;
            }
            if ((editRes & EditRestriction.NoRemove) == EditRestriction.NoRemove || control.Events.Count == 0)
            {
                _delete.Visible = false;
            }
            UpdateMenuButtonsPosition();
        }
    }
}
