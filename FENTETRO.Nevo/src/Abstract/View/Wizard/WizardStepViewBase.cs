/*
 * Represents one wizard page that raises OnNext and OnBack for its container. Whenever it is made
 * visible, it reloads and pushes its Title to the container's Caption.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Abstract.View.Wizard
{
    public abstract class WizardStepViewBase : Panel
    {
        protected readonly ThemeManager _themes;
        protected string _title;
        protected WizardContainerViewBase _wizardParent;

        protected WizardStepViewBase(int width, int height, Flow.Abstract.Context context, ThemeManager themes):base(width,height)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            if (themes == null)
                throw new ArgumentNullException("themes");
            
            _themes = themes;
            Context = context;
        }

        /// <summary>
        /// Context stays null when this constructor is used.
        /// </summary>
        protected WizardStepViewBase(int width, int height, ThemeManager themes):base(width,height)
        {
            if (themes == null)
                throw new ArgumentNullException("themes");
            _themes = themes;
        }

        protected Flow.Abstract.Context Context { get; private set; }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Every assignment of true calls Reload, even if the panel was already visible, so setting
        /// Visible to true is how a step refreshes.
        /// </summary>
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value; 
                if(value)
                    Reload();
            }
        }

        public WizardContainerViewBase WizardParent
        {
            get { return _wizardParent; }
            set { _wizardParent = value; }
        }

        /// <summary>
        /// OnBack and OnNext are raised only if something has subscribed, so a step that is not
        /// attached to a container navigates nowhere.
        /// </summary>
        protected virtual void Back()
        {
            if (OnBack != null)
            {
                OnBack();
            }
        }

        protected virtual void Next()
        {
            if (OnNext != null)
            {
                OnNext();
            }
        }

        /// <summary>
        /// The Caption changes only when there is a parent and a non-empty Title, so an untitled
        /// step leaves the previous step's caption in place.
        /// </summary>
        public virtual void Reload()
        {
            if (_wizardParent != null && !string.IsNullOrEmpty(Title))
            {
                _wizardParent.Caption = Title;
            }
        }

        public delegate void NavigationEventHandler();

        public event NavigationEventHandler OnBack;

        public event NavigationEventHandler OnNext;
    }
}
