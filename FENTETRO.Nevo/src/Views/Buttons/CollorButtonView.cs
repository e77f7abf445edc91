/*
 * Square colour button that stays selected once pressed and shows a border while selected.
 * Pressing swaps the button's up and down drawables from plain shapes to SelectedShape ones
 * through ChangeState. Releasing outside the button undoes that only when the button was not
 * already selected at the press, so HandleDown must run before HandleUp for _currentState to mean
 * anything. Within this class, a selection is cleared only by ChangeState(false) or by such a
 * cancelled press. The interface members pass straight through to NevoButton.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using System.Linq;
    using com.fentetro.nevo.render;
    using System.Drawing;
    using FENTETRO.Nevo.Views.Interfaces;
    using FENTETRO.Nevo.Controls;

    public class CollorButtonView: NevoButton, IButtonView, IView 
    {
        /// <summary>
        /// Both base drawables are plain squares of buttonColor, shapeSize on each side. The
        /// selected pair uses the same size and colour plus a selectColor border that is
        /// _selectWidth wide.
        /// </summary>
        public CollorButtonView(GLFont font, Color buttonColor, Color selectColor, int shapeSize, int _selectWidth) :
            base(new Shape(shapeSize, shapeSize, ShapeType.Rectangle, buttonColor),
                new Shape(shapeSize, shapeSize, ShapeType.Rectangle, buttonColor), null, null)
        {
            this._selectedShapeUp = new SelectedShape(shapeSize, shapeSize, buttonColor, selectColor, _selectWidth);
            this._selectedShapeDown = new SelectedShape(shapeSize, shapeSize, buttonColor, selectColor, _selectWidth);
            // The plain shapes are read back from the base's _up and _down after construction, so
            // that ChangeState(false) can restore them.
            this._unselectedShapeUp = (Shape)this._up;
            this._unselectedShapeDown = (Shape)this._down;
            this._selected = false;
            // These are set before Layout, so the layout pass sees zero margin and zero padding.
            Margin = 0;
            Padding = 0;
            Layout();
        }

        public bool Selected
        {
            get { return this._selected; }
        }

        public void ChangeState(bool selected)
        {
            this._selected = selected;
            if (this._selected)
            {
                base.UpdateUpDown(this._selectedShapeUp, this._selectedShapeDown);
            }
            else
            {
                base.UpdateUpDown(this._unselectedShapeUp, this._unselectedShapeDown);
            }
        }

        public override bool HandleDown(int x, int y)
        {
            bool dirty = base.HandleDown(x, y);
            // The state before this press is saved first, because reading it after
            // ChangeState(true) would always record true.
            this._currentState = this._selected;
            if (!this._selected)
                ChangeState(true);
            return dirty;
        }

        public override bool HandleUp(int x, int y)
        {
            // x and y are shifted by the button's own X and Y before Contains is called; for
            // example, X=100 and a local x of 10 give 110. A release off the button cancels only a
            // selection made by this press, and an already selected button stays selected.
            if (!base.Contains(x + this.X, y + this.Y) && !this._currentState)
                ChangeState(false);
            return base.HandleUp(x, y);
        }

        Orientation IButtonView.DisplayOrientation
        {
            get
            {
                return base.DisplayOrientation;
            }
            set
            {
                base.DisplayOrientation = value;
            }
        }

        Alignment IButtonView.HorizontalAlignment
        {
            get
            {
                return base.HorizontalAlignment;
            }
            set
            {
                base.HorizontalAlignment = value;
            }
        }

        Alignment IButtonView.VerticalAlignment
        {
            get
            {
                return base.VerticalAlignment;
            }
            set
            {
                base.VerticalAlignment = value;
            }
        }

        event ButtonDelegate IButtonView.Pressed
        {
            add
            {
                base.Pressed += value;
            }
            remove
            {
                base.Pressed -= value;
            }
        }

        event ButtonDelegate IButtonView.Released
        {
            add
            {
                base.Released += value;
            }
            remove
            {
                base.Released -= value;
            }
        }

        event ButtonDelegate IButtonView.Clicked
        {
            add
            {
                base.Clicked += value;
            }
            remove
            {
                base.Clicked -= value;
            }
        }

        event ButtonDelegate IButtonView.LongPressed
        {
            add
            {
                base.LongPressed += value;
            }
            remove
            {
                base.LongPressed -= value;
            }
        }

        int IView.CenterX
        {
            get
            {
                return base.CenterX;
            }
        }

        int IView.CenterY
        {
            get
            {
                return base.CenterY;
            }
        }

        Panel IView.Parent
        {
            get
            {
                return base.Parent;
            }
        }

        object IView.Tag
        {
            get
            {
                return base.Tag;
            }
            set
            {
                base.Tag = value;
            }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        /// <summary>
        /// Selected state captured in HandleDown and read in HandleUp.
        /// </summary>
        private bool _currentState;
        private bool _selected;
        private Shape _selectedShapeDown;
        private Shape _selectedShapeUp;
        private Shape _unselectedShapeDown;
        private Shape _unselectedShapeUp;
    }
}
