/*
 * Base panel for wizard views: it keeps the ThemeManager, forwards the IView members to the Panel
 * base through explicit implementations, and offers a Hide event.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class WizardViewBase : Panel, IWizardViewBase
    {
        protected ThemeManager _themes;

        public WizardViewBase(int width, int height, ThemeManager themes)
            : base(width, height)
        {
            Init(themes);
        }

        public event EmptyDelegate Hide;

        public ThemeManager Themes
        {
            get { return _themes; }
        }

        /// <summary>
        /// Explicit implementations let IView callers reach Panel's members.
        /// </summary>
        int IView.CenterX
        {
            get { return base.CenterX; }
        }

        int IView.CenterY
        {
            get { return base.CenterY; }
        }

        Panel IView.Parent
        {
            get { return base.Parent; }
        }

        object IView.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        private void Init(ThemeManager themes)
        {
            _themes = themes;
        }

        public void Add(int x, int y, IView view)
        {
            // An IView that is not a Drawable is passed on as null.
            Add(x, y, view as Drawable);
        }

        /// <summary>
        /// The default back action only hides this panel.
        /// </summary>
        public virtual void GoBack()
        {
            Visible = false;
        }

        /// <summary>
        /// Raises Hide for subscribers without changing Visible.
        /// </summary>
        public void HideView()
        {
            if (Hide != null)
            {
                Hide();
            }
        }
    }
}
