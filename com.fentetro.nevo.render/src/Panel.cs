using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// Windows or dialogs are types of controls
    /// </summary>
    public class Panel : Drawable, IEnumerable<Drawable>
    {
        /// <summary>
        /// The width of a Panel when it opens and closes
        /// </summary>
        public const int AnimationThreshold = 30;

        /// <summary>
        /// Called when the panel animation ends
        /// </summary>
        public event EmptyDelegate AnimationIsFinished;

        /// <summary>
        /// Determines if controls are clipped
        /// </summary>
        public bool ClipControls;

        /// <summary>
        /// List of all controls on the panel
        /// </summary>
        protected IDrawableList _controls;
        
        /// <summary>
        /// The control that has focus
        /// </summary>
        protected Drawable _focusedControl;

        /// <summary>
        /// The amount of time to move the panel
        /// </summary>
        private volatile int _animationTime;

        /// <summary>
        /// Bounds at the moment Animate(Rectangle, int) was called and the target bounds; each
        /// frame interpolates linearly between the two.
        /// </summary>
        private Rectangle _rectStart;
        private Rectangle _rectEnd;

        /// <summary>
        /// Popups waiting to be shown. A popup that is hidden by a newer one is pushed here and
        /// restored when the newer one closes.
        /// </summary>
        protected Stack<Popup> _popups = new Stack<Popup>();
        /// <summary>
        /// Remaining animation time in milliseconds. -1 means no animation is running, so Animating
        /// reads false at both -1 and 0.
        /// </summary>
        private volatile int _time = -1;

        /// <summary>
        /// Initializes a new instant of the <see cref="Panel"/> class.
        /// </summary>
        /// <param name="width">The width of the panel.</param>
        /// <param name="height">The height of the panel.</param>
        public Panel(int width, int height)
        {
            // A default list is used until SetList replaces it with another implementation.
            _controls = new DrawableList();
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Determines if the panel is animating
        /// </summary>
        public bool Animating
        {
            get { return _time > 0; }
        }

        /// <summary>
        /// The number of controls on the panel
        /// </summary>
        public virtual int Count
        {
            get { return _controls.Count; }
        }

        /// <summary>
        /// Enables controls on the panel
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                for (int i = 0; i < _controls.Count; i++)
                    _controls[i].Enabled = Enabled;
            }
        }

        /// <summary>
        /// The root panel
        /// </summary>
        public virtual Panel Root
        {
            get { return _parent == null ? this : _parent.Root; }
        }

        /// <summary>
        /// Drawables on the panel
        /// </summary>
        /// <param name="index">The index of the control to get or set.</param>
        public virtual Drawable this[int index]
        {
            get
            {
                if (index < 0 || index >= _controls.Count)
                    return null;
                return _controls[index];
            }
        }

        /// <summary>
        /// Animates the movement of a control or panel
        /// </summary>
        /// <param name="deltaMs">The amount of time to move</param>
        protected bool Animate(int deltaMs)
        {
            bool animating = true;
            // With no animation running, Bounds is left alone and false is returned, so Draw does
            // not report ongoing drawing.
            if (_time < 0)
            {
                animating = false;
            }
            else if (_time < AnimationThreshold)
            {
                Bounds = _rectEnd;
                _time = -1;
                AnimationFinished();
            }
            else
            {
                // Clamping to zero keeps t at most _animationTime, so the panel never overshoots
                // _rectEnd.
                _time -= deltaMs;
                if (_time < 0)
                    _time = 0;
                // Elapsed time drives the linear interpolation. Example: a start X of 0, an end X
                // of 200, an _animationTime of 400 and t = 100 give X = 200*100/400 + 0 = 50.
                int t = _animationTime - _time;
                // Multiplying before dividing keeps integer precision. _animationTime must be
                // nonzero, which holds here because this branch needs _time >= AnimationThreshold.
                Bounds.X = (_rectEnd.X - _rectStart.X)*t/_animationTime + _rectStart.X;
                Bounds.Y = (_rectEnd.Y - _rectStart.Y)*t/_animationTime + _rectStart.Y;
                Bounds.Width = (_rectEnd.Width - _rectStart.Width)*t/_animationTime + _rectStart.Width;
                Bounds.Height = (_rectEnd.Height - _rectStart.Height)*t/_animationTime + _rectStart.Height;
            }
            return animating;
        }

        /// <summary>
        /// Determines the X coordinate where a control will go relative to panel size
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="horizontal">Horizontal alignment</param>
        /// <param name="dockX">The X coordinate docking point</param>
        /// <param name="padding">Padding </param>
        private int GetXCoordinate(Drawable control, Alignment horizontal, int dockX = 0, int padding = 0)
        {
            int x = 0;
            switch (horizontal)
            {
                case Alignment.Near:
                    x = padding;
                    break;
                case Alignment.Far:
                    x = Width - control.Width - padding;
                    break;
                case Alignment.Center:
                    // Padding is subtracted after centring, so a padded Center alignment sits left
                    // of the true centre.
                    x = (Width - control.Width) / 2 - padding;
                    break;
                case Alignment.Custom:
                    x = dockX;
                    break;
            }
            return x;
        }

        /// <summary>
        /// Determines the Y coordinate where a control will go relative to panel size
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="vertical">Vertical alignment</param>
        /// <param name="dockY">The Y coordinate docking point</param>
        /// <param name="padding">Padding </param>
        private int GetYCoordinate(Drawable control, Alignment vertical, int dockY = 0, int padding = 0)
        {
            int y = 0;
            switch (vertical)
            {
                case Alignment.Near:
                    y = padding;
                    break;
                case Alignment.Far:
                    y = Height - control.Height - padding;
                    break;
                case Alignment.Center:
                    // Padding is subtracted after centring, so a padded Center alignment sits
                    // above the true centre.
                    y = (Height - control.Height) / 2 - padding;
                    break;
                case Alignment.Custom:
                    y = dockY;
                    break;
            }
            return y;
        }

        /// <summary>
        /// When animation has stopped
        /// </summary>
        protected virtual void AnimationFinished()
        {
            if (AnimationIsFinished != null)
                AnimationIsFinished();
        }

        /// <summary>
        /// Determines if a control has been drawn
        /// </summary>
        /// <param name="deltaMs">Time since last draw</param>
        /// <param name="d">The control</param>
        protected bool Draw(int deltaMs, Drawable d)
        {
            return d != null && d.Draw(deltaMs, d.X, d.Y);
        }

        /// <summary>
        /// Inserts a control on the panel. If the control to insert before is not found, the control will be added
        /// </summary>
        /// <param name="d">The control</param>
        /// <param name="before">The control the new control is inserted before</param>
        protected virtual Drawable Insert(int x, int y, Drawable d, Drawable before)
        {
            // If before is null or not on the panel, Find returns a negative index and the control
            // is appended at the end instead.
            int index = _controls.Find(before);
            if (index >= 0)
            {
                Insert(x, y, d, index);
            }
            else
            {
                Add(x, y, d);
            }
            return d;
        }

        /// <summary>
        /// Determines if the controlof interest has been touched
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        protected virtual bool IsHandleDownAllowed(Drawable control, int x, int y)
        {
            // Coordinates passed to the child are made relative to its own origin. The child's
            // HandleDown must also return true for it to take focus.
            return control.Visible && control.Enabled && control.Contains(x, y) && control.HandleDown(x - control.X, y - control.Y);
        }

        /// <summary>
        /// Detaches the closed popup and returns focus to the previously stacked popup, if there is
        /// one. The callback runs last, after this panel's state is consistent, so it can safely
        /// show another popup.
        /// </summary>
        protected void p_Closed(Popup p)
        {
            // The handler is unhooked first so that a second Closed raise cannot run this logic
            // twice.
            p.Closed -= p_Closed;
            // Callback is captured and cleared before it is invoked, so a reused popup does not
            // carry over the old callback.
            var callback = p.Callback;
            p.Callback = null;
            _controls.Remove(p);
            _focusedControl = null;
            if (_popups.Count > 0)
            {
                // The restored popup was never removed from _controls when it was stacked, so it
                // is not added again here.
                _focusedControl = _popups.Pop();
                var popup = _focusedControl as Popup;
                if (popup != null)
                    popup.Closed += p_Closed;
            }
            if (callback != null)
                callback(p);
        }

        /// <summary>
        /// Adds a control
        /// </summary>
        /// <param name="x">X coordinate where the drawable is placed</param>
        /// <param name="y">Y coordinate where the drawable is placed</param>
        /// <param name="d">The control</param>
        public virtual T Add<T>(int x, int y, T d) where T:Drawable
        {
            // A null control is ignored and null is returned.
            if (d != null)
            {
                d.X = x;
                d.Y = y;
                _controls.Add(d);
                // Parent is set after the control enters the list, so anything reacting to the
                // parent change sees the control in place.
                d.Parent = this;
            }

            return d;
        }

        /// <summary>
        /// GL clipping feature is not implemented in package
        /// </summary>
        public virtual void AddClip(Rectangle clip)
        {
        }

        /// <summary>
        /// Adds a control to the list of controls and determines X and Y coordinates relative to the panel size
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="vertical">Determines the vertical location</param>
        /// <param name="horizontal">Determines the horizontal location</param>
        /// <param name="dockX">X docking point</param>
        /// <param name="dockY">Y docking point</param>
        /// <param name="padding">Padding</param>
        public virtual Drawable AddControl(Drawable control, Alignment vertical, Alignment horizontal, int dockX = 0, int dockY = 0, int padding = 0)
        {
            // Alignment uses control.Width and control.Height, so the control must be sized before
            // it is added.
            return Add(GetXCoordinate(control, horizontal, dockX, padding), GetYCoordinate(control, vertical, dockY, padding), control);
        }

        /// <summary>
        /// Changes the bounds of either the control or the panel
        /// </summary>
        /// <param name="e">New dimensions</param>
        /// <param name="animationTime">Speed to enact changes</param>
        public void Animate(Rectangle e, int animationTime)
        {
            // The current Bounds becomes the starting rectangle. Calling this again during an
            // animation restarts it from the panel's present position.
            _rectStart = Bounds;
            _rectEnd = e;
            // An animationTime below AnimationThreshold finishes on the next frame with no
            // intermediate steps. Zero or a negative value means the panel never moves.
            _animationTime = _time = animationTime;
        }

        /// <summary>
        /// Clears the list of controls
        /// </summary>
        public virtual void Clear()
        {
            // Parent links are cleared before the list is emptied, so removed controls no longer
            // resolve Root through this panel.
            for (int i = 0; i < _controls.Count; i++)
                _controls[i].Parent = null;
            _controls.Clear();
        }

        public virtual void Deactivated()
        {
        }

        /// <summary>
        /// Renders the control to the display
        /// </summary>
        /// <param name="deltaMs">Time since last draw</param>
        public override bool Draw(int deltaMs)
        {
            bool drawing = false;
            if (Visible)
            {
                // When focus is free, the next stacked popup is shown here during drawing and is
                // added to the end of _controls so it draws on top.
                if (_focusedControl == null && _popups.Count > 0)
                {
                    var popup = _popups.Pop();
                    _focusedControl = popup;
                    popup.Closed += p_Closed;
                    Add(popup.X, popup.Y, popup);
                }
                // Animation runs before clipping and child drawing so that children are drawn
                // against this frame's Bounds.
                drawing = Animate(deltaMs);

                var clipRect = new Rectangle(0, 0, Width, Height);

                Panel r = Root;
                // The clip is given in screen coordinates and registered on the root panel. The
                // same rectangle is removed after the children are drawn, so the calls stay
                // paired.
                if (ClipControls)
                {
                    ClientToScreen(ref clipRect);
                    r.AddClip(clipRect);
                }

                // Controls are drawn in list order, so later controls appear above earlier ones.
                for (int i = 0; i < _controls.Count; i++)
                {
                    var d = _controls[i];
                    if (d.Visible)
                        drawing |= Draw(deltaMs, d);
                }
                if (ClipControls)
                    r.RemoveClip(clipRect);
            }
            return drawing;
        }

        IEnumerator<Drawable> IEnumerable<Drawable>.GetEnumerator()
        {
            return _controls.GetEnumerator();
        }

        /// <summary>
        /// Get enumerator
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _controls.GetEnumerator();
        }

        /// <summary>
        /// A touch message has been received for the control
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public override bool HandleDown(int x, int y)
        {
            if (!Animating)
            {
                // A focused popup captures all touches. Touching outside a non-modal popup cancels
                // it, while a modal popup receives every touch.
                if (_focusedControl is Popup)
                {
                    var popup = _focusedControl as Popup;
                    if (!popup.IsModal && !_focusedControl.Contains(x, y))
                    {
                        popup.Close(PopupResult.Cancel);
                    }
                    else
                    {
                        return _focusedControl.HandleDown(x - _focusedControl.X, y - _focusedControl.Y);
                    }
                }
                else
                {
                    // Hit testing goes from the last control to the first, which is the reverse of
                    // drawing order, so the topmost control wins.
                    for (int i = _controls.Count - 1; i >= 0; i--)
                    {
                        var d = _controls[i];
                        if (IsHandleDownAllowed(d, x, y))
                        {
                            _focusedControl = d;
                            return true;
                        }
                    }
                    // Focus is cleared when nothing accepts the touch, so later move and up events
                    // go to the base handler.
                    _focusedControl = null;
                }
            }
            return base.HandleDown(x, y);
        }

        /// <summary>
        /// A key has been pressed
        /// </summary>
        /// <param name="unicode">The Unicode value of the key</param>
        public override bool HandleKey(int unicode)
        {
            // Input is ignored during an animation. The focused control gets first refusal, then
            // the remaining controls from topmost down.
            if (!Animating)
            {
                if (_focusedControl != null && _focusedControl.HandleKey(unicode))
                {
                    return true;
                }
                for (int i = _controls.Count - 1; i >= 0; i--)
                {
                    var d = _controls[i];
                    if (d.Visible && d.Enabled && d.HandleKey(unicode))
                    {
                        return true;
                    }
                }
            }
            return base.HandleKey(unicode);
        }

        /// <summary>
        /// The control has moved to a new position
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public override void HandleMove(int x, int y)
        {
            if (_focusedControl != null)
            {
                _focusedControl.HandleMove(x - _focusedControl.X, y - _focusedControl.Y);
            }
            else
                base.HandleMove(x, y);
        }

        /// <summary>
        /// The control has been released
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public override bool HandleUp(int x, int y)
        {
            if (_focusedControl != null)
            {
                var d = _focusedControl;
                // Focus from an ordinary control ends when the touch is released. A popup keeps
                // focus until it closes.
                if (!(_focusedControl is Popup))
                    _focusedControl = null;
                return d.HandleUp(x - d.X, y - d.Y);
            }
            return base.HandleUp(x, y);
        }

        /// <summary>
        /// Inserts a control at a specified index
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="d">The control to insert</param>
        /// <param name="index">Location index</param>
        public virtual Drawable Insert(int x, int y, Drawable d, int index)
        {
            // Unlike Add, a null control is not checked here, and index must be valid for the
            // list.
            d.X = x;
            d.Y = y;
            _controls.Insert(index, d);
            d.Parent = this;
            return d;
        }

        /// <summary>
        /// Removes a control from the list of controls
        /// </summary>
        /// <param name="control">Control to remove</param>
        public void Remove(Drawable control)
        {
            // Parent is not cleared here, unlike Clear.
            _controls.Remove(control);
        }

        /// <summary>
        /// GL clipping feature is not implemented in package
        /// </summary>
        public virtual void RemoveClip(Rectangle clip)
        {
        }

        /// <summary>
        /// Sets the list that controls are stored in
        /// </summary>
        /// <param name="list">The list object</param>
        public void SetList(IDrawableList list)
        {
            // A null list is ignored. Existing controls are not copied into the new list.
            if (list != null)
            {
                _controls = list;
            }
        }

        /// <summary>
        /// Shows a popup
        /// </summary>
        /// <param name="p">The popup</param>
        /// <param name="callback">The function to call when the popup closes</param>
        public virtual void ShowPopup(Popup p, PopupDelegate callback = null)
        {
            // The popup is centred on this panel before being passed up to the root.
            if (p != null)
                ShowPopup(p, callback, (Width - p.Width) / 2, (Height - p.Height) / 2);
        }

        /// <summary>
        /// Shows a popup
        /// </summary>
        /// <param name="p">The popup</param>
        /// <param name="callback">The function to call when the popup closes</param>
        /// <param name="x">X coordinate to place popup</param>
        /// <param name="y">Y coordinate to place popup</param>
        public void ShowPopup(Popup p, PopupDelegate callback, int x, int y)
        {
            if (p != null)
            {
                // Popups always end up on the root panel. Each level adds its own offset, so x and
                // y become root-relative.
                if (Parent != null)
                {
                    Parent.ShowPopup(p, callback, X + x, Y + y);
                    return;
                }
                // Clamping keeps the popup's top-left inside the root bounds. Only a position past
                // the far edge is pulled back by the popup's size.
                if (y < Y)
                    y = Y;
                else if (y > Y + Height)
                    y = Y + Height - p.Height;
                if (x < X)
                    x = X;
                else if (x > X + Width)
                    x = X + Width - p.Width;

                // A popup that currently has focus is stacked without being removed from
                // _controls. Its Closed handler is detached so that only the top popup drives
                // p_Closed.
                var oldPopup = _focusedControl as Popup;
                if (oldPopup != null)
                {
                    oldPopup.Closed -= p_Closed;
                    _popups.Push(oldPopup);
                }
                p.X = x;
                p.Y = y;
                p.Callback = callback;
                Add(p.X, p.Y, p);
                p.Closed += p_Closed;
                _focusedControl = p;
            }
        }
    }
}
