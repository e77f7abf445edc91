using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    /// <summary>
    /// Base class for full screen views which are used in wizard.
    /// </summary>
    internal abstract class FirstTimeViewBase : Panel
    {
        /// <summary>
        /// For internal ThemeManager instance field.
        /// </summary>
        protected ThemeManager _themes;

        /// <summary>
        /// For abstract initialize controls method.
        /// </summary>
        protected abstract void InitControls();

        /// <summary>
        /// For FirstTimeViewBase constructor
        /// </summary>
        /// <param name="themes"></param>
        /// <param name="parent"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected FirstTimeViewBase(ThemeManager themes, Panel parent, int width, int height) : base(width, height)
        {
            // The theme manager is kept for subclasses, which build their controls from it in
            // InitControls.
            _themes = themes;

            // By default control is invisible.
            Visible = false;

            // The view registers itself with the parent at construction, centred with zero
            // offsets, so every wizard page exists in the parent from the start and is only
            // toggled by visibility.
            parent.AddControl(this, Alignment.Center, Alignment.Center, 0, 0, 0);
        }

        /// <summary>
        /// For Visible method. Invocates if Visibility is changed.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The base state is set before the notification so that any handler reading
                // Visible already sees the new value.
                base.Visible = value;
                FireVisibilityChanged(value);
            }
        }

        /// <summary>
        /// For FireVisibilityChanged method.
        /// </summary>
        /// <param name="visible"></param>
        private void FireVisibilityChanged(bool visible)
        {

        }

        /// <summary>
        /// Cancel wizard by clicking cancel button.
        /// </summary>
        /// <param name="sender">Sender</param>
        protected void Cancel(Drawable sender)
        {
            // A page with no subscriber ignores the click; the event carries the page itself as
            // sender, not the button that was pressed.
            if (onCancel != null)
                onCancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Next wizard view.
        /// </summary>
        /// <param name="sender">Sender.</param>
        protected void Next(Drawable sender)
        {
            if (onNext != null)
                onNext(this, EventArgs.Empty);
        }

        /// <summary>
        /// Prev wizard view.
        /// </summary>
        /// <param name="sender">Sender.</param>
        protected void Prev(Drawable sender)
        {
            if (onPrev != null)
                onPrev(this, EventArgs.Empty);
        }

        /// <summary>
        /// Temporary duplicate the view's functionality by pressing back button
        /// until the NavigationButtonPanel will be shown.
        /// Can be overrided.
        /// </summary>
        /// <param name="unicode">Unicode char.</param>
        /// <returns></returns>
        public override bool HandleKey(int unicode)
        {
            //Temporary duplicate the view's functionality by pressing back button
            //until the NavigationButtonPanel will be shown
            if (unicode == 0)
            {
                // A key code of 0 is treated as the back key and always consumed here, so the base
                // class never sees it.
                Prev(this);
                return true;
            }

            // Every other key goes through the normal panel handling.
            return base.HandleKey(unicode);
        }

        /// <summary>
        /// Hides the current view.
        /// </summary>
        public virtual void Hide()
        {
            // Hiding does not undo InitControls; the next Show rebuilds the controls again.
            Visible = false;
        }

        /// <summary>
        /// For Show method. Make wizard view as visible.
        /// </summary>
        public virtual void Show()
        {
            // Controls are built on every Show, before the page becomes visible, so a page shown
            // twice runs InitControls twice.
            InitControls();
            Visible = true;
        }

        /// <summary>
        /// For onCancel public event.
        /// </summary>
        public event EventHandler onCancel;

        /// <summary>
        /// For onNext public event.
        /// </summary>
        public event EventHandler onNext;

        /// <summary>
        /// For onPrev public event.
        /// </summary>
        public event EventHandler onPrev;

    }
}
