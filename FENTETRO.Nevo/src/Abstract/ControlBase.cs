/*
 * Holds a landscape and a portrait view of one control and chooses which one to show. Assigning
 * either view property first passes the previously current view and the new one to SwitchView,
 * then records that view and its orientation as current. Exceptions from SwitchView are logged and
 * swallowed, so the assignment still happens. CurrentView resolves from the orientation and falls
 * back to whichever view is set.
 */
namespace FENTETRO.Nevo.Abstract
{
    using System;
    using com.fentetro.nevo.render;
    using System.Linq;
    using FENTETRO.Nevo.Enums;
    using FENTETRO.Nevo.Views.Interfaces;
    using FENTETRO.NevoCommon.Diagnostic;

    public abstract class ControlBase<TView> where TView : class, IView
    {
        private OrientationMode _orientationMode;
        protected TView _landscapeView;
        protected TView _portraitView;

        /// <summary>
        /// Returns the view for the current orientation, or the other one when that is null, so it
        /// is null only when neither is set; Portrait with only LandscapeView set yields
        /// LandscapeView.
        /// </summary>
        public TView CurrentView
        {
            get
            {
                TView view = Orientation == OrientationMode.Landscape ? LandscapeView : PortraitView;
                if (view == null) view = LandscapeView ?? PortraitView;

                return view;
            }
        }

        public virtual TView LandscapeView
        {
            get { return _landscapeView; }
            set
            {
                try
                {
                    // CurrentView is read before the field is assigned, so SwitchView receives the
                    // view shown until now.
                    SwitchView(CurrentView, value);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(string.Format("Switching view from {0} to {1} exception:\r\n{2}", CurrentView == null ? null : CurrentView.GetType(), value == null ? null : value.GetType(), e));
                }
                // Reached even when SwitchView threw, so the stored view and orientation change
                // regardless.
                _orientationMode = OrientationMode.Landscape;
                _landscapeView = value;
            }
        }

        public virtual OrientationMode Orientation
        {
            get { return _orientationMode; }
        }

        public virtual TView PortraitView
        {
            get { return _portraitView; }
            set
            {
                try
                {
                    SwitchView(CurrentView, value);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(string.Format("Switching view from {0} to {1} exception:\r\n{2}", CurrentView == null ? null : CurrentView.GetType(), value == null ? null : value.GetType(), e));
                }
                _orientationMode = OrientationMode.Portrait;
                _portraitView = value;
            }
        }

        public IViewState ViewState { get; set; }

        /// <summary>
        /// Receives the outgoing and incoming views before either field changes; either may be
        /// null.
        /// </summary>
        protected virtual void SwitchView(TView oldView, TView newView)
        {
            oldView = null;
        }

        /// <summary>
        /// Requires ViewState and view to be non-null; copies only the visibility flag onto the
        /// view.
        /// </summary>
        public virtual void UpdateViewState(TView view)
        {
            view.Visible = ViewState.IsViewVisible;
        }
    }
}
