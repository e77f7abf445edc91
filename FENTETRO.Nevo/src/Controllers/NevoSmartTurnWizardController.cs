/*
 * Builds and shows a paged tour of the app. Each tour page is a panel made from a tutorial image,
 * a top border, and localized title and body text chosen by the page's tutorial resource. Start
 * picks the parent panel, builds the pages, then either creates the tour view or reuses the
 * existing one, and resets and shows it. When the view reports it is finished, the controller
 * raises OnTurnFinished and selects the default device; Finish hides the view and clears the
 * tutorials, and only a first-time run discards the view.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Nevo.Controls;
using static FENTETRO.Nevo.Controls.NevoTheme;
using static FENTETRO.Nevo.Controls.TutorialTheme;
using FENTETRO.Nevo.Views.Landscape;

namespace FENTETRO.Nevo.Controllers
{
    public class NevoSmartTurnWizardController
    {
        /// <summary>
        /// These are the pages after the opening page; the local-blaster page is held separately in
        /// _tourLocalBlasterImage, and both are handed to the view.
        /// </summary>
        private List<Drawable> _defaultTourImages;
        private bool _isFirstTimeStarted;
        private Panel _parent;
        private ThemeManager _themes;
        private Drawable _tourLocalBlasterImage;
        private NevoSmartTurnWizardLandscapeView _turnWizard;

        public NevoSmartTurnWizardController(ThemeManager themes)
        {
            _themes = themes;
        }

        public NevoSmartTurnWizardLandscapeView CurrentView
        {
            get { return _turnWizard; }
        }

        public bool IsFirsTimeStarted
        {
            get { return _isFirstTimeStarted; }
        }

        private Drawable CreateTourPage(TutorialTheme.TutorialResources pageResource)
        {
            // Layout inside a 600-high panel as wide as the tutorial image: the border sits at the
            // top with the image below it. The title is placed at y = 50 minus its height so its
            // bottom edge lands on 50, and the body text starts 5 below the title, wrapped to the
            // panel width minus 80.
            var tour = new Image(NevoSmart.Instance.NevoTutorialTheme[pageResource]);
            var panel = new Panel(tour.Width, 600);

            var topBorder = new Image(_themes.AppTheme[ImageResource.tourtop]);

            panel.Add(0, 0, topBorder);
            panel.Add(0, topBorder.Bottom, tour);

            var tourTitle = new Text(_themes.AppTheme.GetFont(18), GetPageTitle(pageResource));

            panel.Add(50, 50 - tourTitle.Height, tourTitle);

            var tourText = new Text(_themes.AppTheme.GetFont(12), GetPageDescription(pageResource), panel.Width - 80);

            panel.Add(50, tourTitle.Bottom + 5, tourText);

            return panel;
        }

        /// <summary>
        /// Resources not listed give an empty string. The bridge page text depends on whether a
        /// local IR blaster exists at the moment the page is built, and PowerPanel maps to the
        /// Page6 string while VolumeDrawers maps to Page5.
        /// </summary>
        private string GetPageDescription(TutorialTheme.TutorialResources pageResource)
        {
            string pageDescription = "";

            switch (pageResource)
            {
                case TutorialTheme.TutorialResources.SendingLocalIR:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page1");
                    break;
                case TutorialTheme.TutorialResources.SendingIRBridges:
                    if (BlasterManager.Singleton.HasLocalIRBlaster)
                    {
                        pageDescription = NevoResourceManager.GetString("NevoTour_Page2_WithLocalIR");
                    }
                    else
                    {
                        pageDescription = NevoResourceManager.GetString("NevoTour_Page2");
                    }
                    break;
                case TutorialTheme.TutorialResources.Rooms:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page3");
                    break;
                case TutorialTheme.TutorialResources.Devices:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page4");
                    break;
                case TutorialTheme.TutorialResources.PowerPanel:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page6");
                    break;
                case TutorialTheme.TutorialResources.VolumeDrawers:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page5");
                    break;
                case TutorialTheme.TutorialResources.Shortcuts:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page7");
                    break;
                case TutorialTheme.TutorialResources.Editing:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page8");
                    break;
                case TutorialTheme.TutorialResources.EditInputs:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page9");
                    break;
                case TutorialTheme.TutorialResources.TVGuide:
                    pageDescription = NevoResourceManager.GetString("NevoTour_Page10");
                    break;
            }

            return pageDescription;
        }

        /// <summary>
        /// Pages are grouped under three titles: the two sending pages share one; rooms, devices,
        /// volume and power share another; and shortcuts through the TV guide share the third. Any
        /// other resource gets an empty title.
        /// </summary>
        private string GetPageTitle(TutorialTheme.TutorialResources pageResource)
        {
            string pageTitle = "";
            switch (pageResource)
            {
                case TutorialTheme.TutorialResources.SendingLocalIR:
                case TutorialTheme.TutorialResources.SendingIRBridges:
                    pageTitle = NevoResourceManager.GetString("NevoTourTitle_Connect");
                    break;
                case TutorialTheme.TutorialResources.Rooms:
                case TutorialTheme.TutorialResources.Devices:
                case TutorialTheme.TutorialResources.VolumeDrawers:
                case TutorialTheme.TutorialResources.PowerPanel:
                    pageTitle = NevoResourceManager.GetString("NevoTourTitle_Control");
                    break;
                case TutorialTheme.TutorialResources.Shortcuts:
                case TutorialTheme.TutorialResources.Editing:
                case TutorialTheme.TutorialResources.EditInputs:
                case TutorialTheme.TutorialResources.TVGuide:
                    pageTitle = NevoResourceManager.GetString("NevoTourTitle_Interact");
                    break;
            }

            return pageTitle;
        }

        private void InitImages()
        {
            // Without a tutorial theme the page fields keep their earlier values, which are null
            // on a first run, and the view is built with whatever they hold.
            if (NevoSmart.Instance.NevoTutorialTheme != null)
            {
                _tourLocalBlasterImage = CreateTourPage(TutorialTheme.TutorialResources.SendingLocalIR);

                _defaultTourImages = new List<Drawable>
                {
                    CreateTourPage(TutorialTheme.TutorialResources.SendingIRBridges),
                    CreateTourPage(TutorialTheme.TutorialResources.Rooms),
                    CreateTourPage(TutorialTheme.TutorialResources.Devices),
                    CreateTourPage(TutorialTheme.TutorialResources.VolumeDrawers),
                    CreateTourPage(TutorialTheme.TutorialResources.PowerPanel),
                    CreateTourPage(TutorialTheme.TutorialResources.Shortcuts),
                    CreateTourPage(TutorialTheme.TutorialResources.Editing),
                    CreateTourPage(TutorialTheme.TutorialResources.EditInputs)
                };
            }
        }

        private void Start(bool isFirstTimeStart)
        {
            // A first-time run attaches the tour to the app's root panel; later runs attach it to
            // the active view.
            _parent = isFirstTimeStart ? (Panel)NevoSmart.Instance : NevoSmart.Instance.ActiveView;
            InitImages();

            if (_turnWizard == null) //it will exists between orientation changes
            {

                _turnWizard = new NevoSmartTurnWizardLandscapeView(_themes,
                    _parent, _tourLocalBlasterImage,
                   _defaultTourImages);

                _turnWizard.OnFinished += _turnWizard_OnFinished;
                _parent.Add(0, 0, _turnWizard); //don't need to reattach panel when source is the same
            }
            else
            {
                // A reused view gets freshly built pages and is moved only when the chosen parent
                // differs, detaching from its current parent first.
                _turnWizard.ReloadImages(_tourLocalBlasterImage, _defaultTourImages);
                if (_turnWizard.Parent != _parent)
                {
                    if (_turnWizard.Parent != null)
                        _turnWizard.Parent.Remove(_turnWizard);
                    _parent.Add(0, 0, _turnWizard);
                }
               
            }

            // The reset runs for both new and reused views, so every Start begins the tour afresh.
            _turnWizard.ResetWizard();
            _turnWizard.Visible = true;
            _isFirstTimeStarted = isFirstTimeStart;
        }

        protected void _turnWizard_OnFinished()
        {
            // With no subscriber nothing happens here, including the default device selection.
            if (OnTurnFinished != null)
            {
                OnTurnFinished();

                //select default device
                NevoSmart.Instance.ActiveView.SelectDefaultDevice();
            }
        }

        public void Finish()
        {
            _turnWizard.Visible = false;

            // Only a first-time tour drops the view, so the next Start builds a new one under the
            // active view; other runs keep the view for reuse.
            if (_isFirstTimeStarted)
            {
                _turnWizard = null;
            }
           
            _isFirstTimeStarted = false;

            NevoSmart.Instance.ClearTutorials();
        }

        public void Start()
        {
            Start(false);
        }

        public void StartFirstTime()
        {
            Start(true);
        }

        public event EmptyDelegate OnTurnFinished;
    }
}
