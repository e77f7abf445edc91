/*
 * Wraps one Drawable in a panel sized to it, lets the control be dragged while in Edit mode, and
 * shows a subclass-built context menu after a long press. HandleDown stores the anchor and starts
 * a countdown in _holdTime, Draw lowers it by each frame's delta, and HandleUp clears it and snaps
 * the control back to the panel origin. _holdTime is 0 when idle, positive while counting and
 * negative once the press has lasted long enough.
 */
using System.Drawing;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo
{
    public abstract class ControlContainerBase : Panel, IHasMode
    {
        #region Fields

        /// <summary>
        /// Gap kept between the container and the context menu when the menu is placed.
        /// </summary>
        private const int ControlToMenuDistance = 20;
        protected ContextMenu _contextMenu;
        protected Drawable _control;
        protected int _holdTime;
        protected Point _ptAnchor;
        protected Point _ptMouse;
        protected NevoTheme _theme;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// CreateContextMenu is called from here, so a subclass override runs before the subclass
        /// constructor body and cannot rely on fields that body assigns.
        /// </summary>
        protected ControlContainerBase(NevoTheme theme, Drawable control)
            : base(control.Width, control.Height)
        {
            _theme = theme;
            _control = control;
            _control.CanHandleEvents = true;
            this.Add(0, 0, _control);
            InitContextMenu();
            Mode = ButtonGroupMode.Edit;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Presses are accepted only when a control is present and enabled.
        /// </summary>
        protected virtual bool SupportsHandleDown
        {
            get
            {
                return _control != null ? _control.Enabled : false;
            }
        }

        public ButtonGroupMode Mode { get; set; }

        #endregion Properties

        #region Methods

        protected abstract void CreateContextMenu();

        protected virtual void CallMenuMove(int x, int y)
        {
            if (_contextMenu != null)
            {
                _contextMenu.HandleMove(x, y);
            }
        }

        /// <summary>
        /// Subclasses must assign _contextMenu in CreateContextMenu; if it stays null, no menu is
        /// added. Top and any unlisted direction both center the menu above the container.
        /// </summary>
        protected void InitContextMenu()
        {
            CreateContextMenu();
            if (_contextMenu != null)
            {
                switch (_contextMenu.ContextMenuPosition)
                {
                    case Direction.Top:
                        Add(base.CenterX - _contextMenu.Width / 2, this.Y - _contextMenu.Height - ControlToMenuDistance, _contextMenu);
                        break;
                    case Direction.Right:
                        Add(this.Width + ControlToMenuDistance, this.Y, _contextMenu);
                        break;
                    case Direction.Left:
                        Add(this.X - _contextMenu.Width - ControlToMenuDistance, this.Y, _contextMenu);
                        break;
                    default:
                        Add(base.CenterX - _contextMenu.Width / 2, this.Y - _contextMenu.Height - ControlToMenuDistance, _contextMenu);
                        break;
                }
            }
        }

        #endregion Methods

        #region Overrides

        public override bool Draw(int deltaMs)
        {
            // A negative count means the long press has finished, so the menu is shown once and
            // the timer returns to idle. Outside Edit mode a negative count is left in place.
            if ((_holdTime < 0) && (Mode == ButtonGroupMode.Edit))
            {
                _holdTime = 0;
                if (_contextMenu != null)
                {
                    _contextMenu.Visible = true;
                }
            }
            else if (_holdTime > 0)
            {
                _holdTime -= deltaMs;
                // An exact landing on zero is turned into -1 so it is not read as idle. For
                // example, 30 ms left and a 30 ms frame give 0 and then -1. A 40 ms frame gives
                // -10, which counts as finished too.
                if (_holdTime == 0)
                {
                    _holdTime = -1;
                }
            }
            return base.Draw(deltaMs);
        }

        public override bool HandleDown(int x, int y)
        {
            if (SupportsHandleDown)
            {
                _ptAnchor.X = x;
                _ptAnchor.Y = y;
                _holdTime = Drawable.LongPressTimeMs;

                return base.HandleDown(x, y);
            }

            return false;
        }

        public override void HandleMove(int x, int y)
        {
            if (Mode == ButtonGroupMode.Edit)
            {
                // For example, anchor X 100 and pointer X 110 give deltaX -10. The control moves
                // right by 10 and the anchor becomes 110, so the next move is measured from the
                // new pointer position.
                int deltaX = _ptAnchor.X - x;
                int deltaY = _ptAnchor.Y - y;

                _control.X = _control.X - deltaX;
                _ptAnchor.X = _ptAnchor.X - deltaX;

                _control.Y = _control.Y - deltaY;
                _ptAnchor.Y = _ptAnchor.Y - deltaY;

                CallMenuMove(x, y);
            }
            else
            {
                _control.HandleMove(x, y);
            }
        }

        public override bool HandleUp(int x, int y)
        {
            // Resetting here cancels any pending long press. Any drag offset exists only while the
            // pointer is held.
            _ptAnchor = Point.Empty;
            _holdTime = 0;
            _control.X = 0;
            _control.Y = 0;

            if (_contextMenu != null)
            {
                _contextMenu.HandleUp(x, y);
            }

            return base.HandleUp(x, y);
        }

        #endregion Overrides
    }
}
