/*
 * Builds the base for pop-up menus made of bubble buttons, which a subclass fills in through
 * InitButtons during construction. The visible buttons are laid out in a row or a column, and the
 * menu's Width and Height are computed from them. SetPosition attaches the menu to the anchor's
 * root app and places it above or below the anchor, centred on it and clamped to the screen.
 * HandleMove marks the button under the pointer as pressed. HandleUp hides the menu, raises
 * OnContextMenuEvent for the pressed button, then clears every pressed state.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public abstract class ContextMenu : com.fentetro.nevo.render.Panel
    {
        protected enum MenuAlignment
        {
            Up,
            Down,
        }

        /// <summary>
        /// Filled only by InitButtons; the list order is the layout order and also decides which
        /// button wins a lookup by event type.
        /// </summary>
        protected List<MenuButton> _buttons;
        protected Orientation _orientation;
        public ContextMenuDelegate OnContextMenuEvent;

        /// <summary>
        /// Runs inside the base constructor, before any constructor body of the subclass, so it may
        /// rely only on the theme and on _buttons.
        /// </summary>
        protected abstract void InitButtons(NevoTheme theme);

        /// <summary>
        /// With no buttons, First() throws, so every subclass must add at least one button.
        /// </summary>
        protected ContextMenu(NevoTheme theme,Direction menuDirection=Direction.Down,Orientation menuOrientation=Orientation.Horizontal) : base (0,0)
        {
            _buttons = new List<MenuButton>();
            InitButtons(theme);

            Width = _buttons.Sum((t) => t.Width);
            Height = _buttons.First().Height;
            _buttons.ForEach((g) =>
            {
                Add(0, 0, g);
            });
            Visible = false;
            CanHandleEvents = true;
            ContextMenuPosition = menuDirection;
            // Setting the orientation last also triggers UpdateMenuButtonsPosition, moving the
            // buttons from their 0,0 insertion point into their layout slots.
            ContextMenuOrientation = menuOrientation;
        }

        private List<MenuButton> VisibleButtons
        {
            get{return _buttons.Where((f) => f.Visible).ToList();}
        }

        public Orientation ContextMenuOrientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                _orientation = value;
                UpdateMenuButtonsPosition ();
            }
        }

        public Direction ContextMenuPosition{get;set;}

        /// <summary>
        /// A row is as tall as its first visible button, and a column spans from the top of its
        /// first visible button to the bottom of its last. With no visible buttons the height is 0.
        /// The setter only stores the value in the base panel and does not change what the getter
        /// returns.
        /// </summary>
        public override int Height
        {
            get
            {
                if (VisibleButtons.Count == 0)
                {
                    return 0;
                }
                if (_orientation == Orientation.Horizontal || VisibleButtons.Count == 1)
                {
                    return VisibleButtons[0].Height;
                }
                return VisibleButtons.Last().Y + VisibleButtons.Last().Height - VisibleButtons.First().Y; 
            }
            set
            {
                base.Height = value;
            }
        }

        /// <summary>
        /// This mirrors Height: a column is as wide as its first visible button, and a row spans
        /// from the left of its first visible button to the right of its last.
        /// </summary>
        public override int Width
        {
            get
            {
                if (VisibleButtons.Count == 0)
                {
                    return 0;
                }
                if (_orientation == Orientation.Vertical || VisibleButtons.Count == 1)
                {
                    return VisibleButtons[0].Width;
                }
                return VisibleButtons.Last().X + VisibleButtons.Last().Width - VisibleButtons.First().X; 
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// Adds the X and Y of every parent in the chain to the anchor's own position, giving
        /// coordinates relative to the topmost panel.
        /// </summary>
        private Point BaseCoordinats(Drawable anchorControl)
        {
            var x = anchorControl.X;
            var y = anchorControl.Y;
            for (Panel d=anchorControl.Parent;d!=null ;d=d.Parent )
            {
                x += d.X;
                y += d.Y;
            }
            return new Point (x, y);
        }

        /// <summary>
        /// The test is strict, so a menu touching the left edge or ending exactly at the right edge
        /// does not count as fitting.
        /// </summary>
        private bool FitX(int x)
        {
            return x > 0 && x + Width < RootApp.Width;
        }

        private bool FitY(int y)
        {
            return y > 0 && y + Height < RootApp.Height;
        }

        /// <summary>
        /// Centres the menu over the anchor and clamps it to the root app's width. For example, an
        /// anchor at absolute X 10 with CenterX 20 and a menu CenterX of 90 gives x = -60, which is
        /// clamped to 0.
        /// </summary>
        private int GetCenterToAnchorX(Drawable anchorControl)
        {
            var baseCoordinats = BaseCoordinats(anchorControl);
            int x = baseCoordinats.X + anchorControl.CenterX - CenterX;
            if (x < 0)
            {
                return 0;
            }
            else if (x + Width <= RootApp.Width)
            {
                return x;
            }
            return RootApp.Width - Width;
        }

        private void SetSmartPosition(Drawable anchorControl)
        {
            var baseCoordinats = BaseCoordinats(anchorControl);
            MenuAlignment vertical= GetBestFitAlignment(baseCoordinats,anchorControl);
            switch (vertical)
            {
                case MenuAlignment.Up:
                    X = baseCoordinats.X;
                    Y = baseCoordinats.Y - Height;
                    break;
                case MenuAlignment.Down:
                    X = baseCoordinats.X;
                    Y = baseCoordinats.Y + anchorControl.Height;
                    break;
            }
            // The final X always comes from centring, whatever alignment was chosen above.
            X = GetCenterToAnchorX(anchorControl);
        }

        /// <summary>
        /// Prefers placing the menu above the anchor, then below it. If neither fits it falls back
        /// to above. For example, anchor Y 50 and menu Height 120 give 50-120 = -70, which fails
        /// Up; with an anchor height of 40, Down starts at 90 and fits if 210 is less than the root
        /// height.
        /// </summary>
        protected MenuAlignment GetBestFitAlignment(Point baseCoord, Drawable anchor)
        {
            int y = baseCoord.Y;

            if (FitY(y - Height))
            {
                return MenuAlignment.Up;
            }
            else if(FitY(y + anchor.Height))
            {
                return MenuAlignment.Down;
            }
            return MenuAlignment.Up;
        }

        protected virtual Point GetInternalCoordinats(int x, int y)
        {
            return new Point() { X = x - X, Y = y - Y };
        }

        /// <summary>
        /// IsPressed is reset here only when a listener exists; ClearButtonState resets the rest.
        /// </summary>
        protected virtual void HandleButtons()
        {
            foreach (var b in _buttons)
            {
                if (b.IsPressed&&OnContextMenuEvent!=null)
                {
                    OnContextMenuEvent.Invoke(b.EventType);
                    b.IsPressed = false;
                }
            }
        }

        /// <summary>
        /// Only visible buttons get slots. Each button moves on by two thirds of the width (in a
        /// row) or three quarters of the height (in a column) of the visible buttons before it, so
        /// neighbours overlap. For example, three 90-wide buttons sit at X 0, 60 and 120.
        /// </summary>
        protected void UpdateMenuButtonsPosition()
        {
            var i = 0;
            foreach (var b in _buttons)
            {
                if (b.Visible)
                {
                    switch (ContextMenuOrientation)
                    {
                        case Orientation.Horizontal:
                            b.Y = 0;
                            b.X = i == 0 ? 0 : _buttons.Where((g) => g.Visible).Take(i).Sum((t) => (t.Width / 3)*2);
                            break;
                        case Orientation.Vertical:
                            b.X = 0;
                            b.Y = i == 0 ? 0 : _buttons.Where((g) => g.Visible).Take(i).Sum((t) => ((t.Height / 4) * 3));
                            break;
                    }
                    i++;
                }
            }
        }

        public void ClearButtonState()
        {
            _buttons.ForEach((t) => t.IsPressed = false);
        }

        public override bool Draw(int deltaMs)
        {
            return base.Draw(deltaMs);
        }

        /// <summary>
        /// Enables or disables one of the menu buttons by updateing the context menu.
        /// </summary>
        /// <param name="type">The type of event handled by the button.</param>
        /// <param name="enabled">A boolean describing whether the button should be displayed.</param>
        public void EnableMenuButton(ContextEvent type, bool enabled)
        {
            foreach (var button in _buttons)
            {
                if (button.EventType == type)
                {
                    button.Visible = enabled;
                    return;
                }
            }
        }

        /// <summary>
        /// Updates the label of the first buttonwith the specified ContextEvent type.
        /// </summary>
        /// <param name="type">The type of ContextEvent associated with the desired button.</param>
        /// <param name="label">The new button text.</param>
        public virtual void UpdateMenuButtonText(ContextEvent type, string label)
        {
            foreach (var button in _buttons)
            {
                if (button.EventType == type)
                {
                    button.Label = label;
                    return;
                }
            }
        }

        /// <summary>
        /// Acts as hover tracking: all visible buttons are cleared, then only the first one that
        /// contains the point, in menu-local coordinates, is marked pressed.
        /// </summary>
        public override void HandleMove(int x, int y)
        {
            var p = GetInternalCoordinats(x, y);
            VisibleButtons.ForEach(t => t.IsPressed = false);
            var button = VisibleButtons.FirstOrDefault(f => f.Contains(p.X, p.Y));
            if (button != null) button.IsPressed = true;
        }

        /// <summary>
        /// HandleButtons must run before ClearButtonState, because the event is raised only for
        /// buttons still marked pressed.
        /// </summary>
        public override bool HandleUp(int x, int y)
        {
            Visible = false;
            HandleButtons();
            ClearButtonState();
            return base.HandleUp(x, y);
        }

        /// <summary>
        /// The menu is moved under the anchor's root app before positioning, because positioning
        /// reads RootApp's width and height.
        /// </summary>
        public void SetPosition(Drawable anchorControl)
        {
            if (Parent != null)
            {
                Parent.Remove(this);
            }
            anchorControl.RootApp.Add(0, 0, this);
            SetSmartPosition(anchorControl);
        }

        /// <summary>
        /// Only makes the menu visible; the placement comes from SetPosition.
        /// </summary>
        public virtual void Show()
        {
            Visible = true;
        }
    }
}
