/*
 * Wraps a single control inside a button group and reports each press through the Pressed event
 * before the base class handles it. Press handling is allowed when the control is enabled, or in
 * edit mode even when it is disabled. When the parent is a ButtonGroup, the group decides whether
 * a press at a point is accepted. Menu moves are passed to the context menu given in the
 * constructor.
 */
using com.fentetro.nevo.render;


using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Services.Data;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
    public class ButtonContainer : ControlContainerBase
    {
        // Event
        public delegate void ControlPressedDelegate(Drawable sender);

        public ButtonContainer(NevoTheme theme, Drawable control, ContextMenu menu)
            : base(theme, control)
        {
            _contextMenu = menu;
        }

        protected override bool SupportsHandleDown
        {
            // In Edit mode even a disabled control accepts presses, so it can be edited.
            get { return _control != null && (_control.Enabled || Mode == ButtonGroupMode.Edit); }
        }

        protected override void CallMenuMove(int x, int y)
        {
            if (_contextMenu != null)
            {
                // Adds the container's own position, so the menu receives coordinates in the
                // parent's space.
                _contextMenu.HandleMove(x + X, y + Y);
            }
        }

        protected override void CreateContextMenu()
        {
        }

        protected override bool IsHandleDownAllowed(Drawable control, int x, int y)
        {
            // Outside a ButtonGroup the base rule applies; inside one, the group decides.
            if (Parent == null || (!(Parent is ButtonGroup)))
            {
                return base.IsHandleDownAllowed(control, x, y);
            }
            return (Parent as ButtonGroup).IsSupportsHandleDown(control, x, y);
        }

        public event ControlPressedDelegate Pressed;

        public override bool HandleDown(int x, int y)
        {
            // Pressed fires on every down event, before and regardless of what the base handler
            // returns.
            if (Pressed != null)
            {
                Pressed(this);
            }
            return base.HandleDown(x, y);
        }
    }
}
