/*
 * Full-size wizard overlay with a dark background, a header strip holding back and close buttons
 * and a centred caption, and a container below the header for one step at a time. The constructor
 * builds these in order. AddBackground must run first because the header buttons are centred
 * vertically on _topBg. Setting Content swaps the step view and copies its header into the
 * caption. Back and close clicks are re-raised as BackButtonClicked and CloseButtonClicked, and
 * subclasses can override the header, button and container factories.
 */
using com.fentetro.nevo.render;
using System.Drawing;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Controls
{
    public class WizardViewOverlay : Panel, FENTETRO.Nevo.Views.Interfaces.IWizardViewBase, IView
    {
        #region [ Data Members ]

        private Label _txtCaption;
        protected WizardBackButtonView _btnBack;

        protected Button _btnClose;
        protected const int CaptionMargin = 120;
        protected readonly NevoTheme _theme;

        protected ThemeManager _themes;

        protected Panel _container;
        protected const int HeaderHeight = 60;
        protected Drawable _topBg;

        #endregion

        #region [ Ctor ]

        public WizardViewOverlay(ThemeManager themes, int width, int height)
            : base(width, height)
        {
            // themes.AppTheme supplies every image and font below, so null is rejected before
            // anything is built.
            if (themes == null)
            {
                throw new System.ArgumentNullException("theme manager");
            }

            _themes = themes;
            _theme = themes.AppTheme;

            AddBackground();
            CreateHeader();

            // The container fills the panel below the fixed HeaderHeight strip.
            _container = CreateWizardViewContainer();

            Add(0, HeaderHeight, _container);
        }

        #endregion

        #region [ Private Methods ]

        private void AddBackground()
        {
            var bg = _theme.CreateControlBackground(Width, Height, System.Drawing.Color.FromArgb(34, 34, 34));
            Add(0, 0, bg);
            _topBg = new com.fentetro.nevo.render.Image(_themes.AppTheme[NevoTheme.ImageResource.wizard_top]);
            _topBg.Width = Width;
            _topBg.Height = HeaderHeight;
            Add(0, 0, _topBg);
        }

        #endregion

        #region [ Protected Methods ]

        protected virtual void AddBackButton()
        {
            _btnBack = new WizardBackButtonView(_theme, string.Empty);
            _btnBack.Clicked += OnBackButtonClicked;
            // Placed 10 from the left and centred vertically on the header image.
            Add(10, _topBg.CenterY - _btnBack.CenterY, _btnBack);
        }
        protected virtual void AddCloseButton()
        {
            _btnClose = _theme.CreateDialogCloseButton();
            _btnClose.Clicked += OnFinishButtonClicked;
            Add(Width - _btnClose.Width - 10, _topBg.CenterY - _btnClose.CenterY, _btnClose);
        }

        protected virtual void CreateHeader()
        {
            AddCloseButton();
            AddBackButton();

            // The caption leaves CaptionMargin for the buttons and is centred both ways: an
            // 800-wide overlay gets a 680x40 caption at y (60 - 40) / 2 = 10.
            _txtCaption = new Label(string.Empty,
                _theme.GetFontFor(NevoTheme.Elements.ConfirmDialogTitle),
                    Width - CaptionMargin, 40, Alignment.Center);
            Add(CenterX - _txtCaption.CenterX, (HeaderHeight - _txtCaption.Height) / 2, _txtCaption);
        }

        protected virtual Panel CreateWizardViewContainer()
        {
            return new Panel(Width, Height - HeaderHeight);
        }

        protected virtual void OnBackButtonClicked(Button sender)
        {
            if (BackButtonClicked != null)
            {
                BackButtonClicked(sender);
            }
        }

        protected virtual void OnFinishButtonClicked(Button sender)
        {
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked(sender);
            }
        }

        #endregion

        #region [ Public Methods ]

        public override bool Draw(int deltaMs)
        {
            return base.Draw(deltaMs);
        }

        public virtual void GoBack()
        {
            // Fires only while the back button is visible and passes a null sender, so
            // BackButtonClicked handlers must accept null.
            if (_btnBack.Visible)
            {
                OnBackButtonClicked(null);
            }
        }

        #endregion

        #region [ Touch Screen ]

        public override bool HandleDown(int x, int y)
        {
            // Returns true whatever the base reports, so a press on the overlay always counts as
            // handled.
            base.HandleDown(x, y);

            return true;
        }

        #endregion

        #region [ Events ]
        /// <summary>
        /// Occurs when [back button clicked].
        /// </summary>
        public event ButtonDelegate BackButtonClicked;

        /// <summary>
        /// Occurs when [close button clicked].
        /// </summary>
        public event ButtonDelegate CloseButtonClicked;
        #endregion

        #region [ Public Properties ]
        public string Caption
        {
            set
            {
                _txtCaption.Value = value;
            }
        }

        public ShortcutStepViewBase Content
        {
            set
            {
                // Only one step is shown: earlier content is cleared before the new view is added,
                // and the caption takes the step's Header.
                _container.Clear();
                _container.AddControl(value, Alignment.Fill, Alignment.Center, 0, 20, 0);
                this.Caption = value.Header;
            }
        }

        public bool EnableCloseButton
        {
            // False when no close button exists, which an override of AddCloseButton can cause;
            // setting it then does nothing.
            get
            {
                return _btnClose != null && _btnClose.Visible;
            }
            set
            {
                if (_btnClose != null)
                {
                    _btnClose.Visible= value;
                }
            }
        }

        public ThemeManager Themes
        {
            get
            {
                return _themes;
            }
        }

        #endregion

        #region IWizardViewBase Members


        /// <summary>
        /// The explicit IView members forward to the Panel base members of the same name.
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


        #endregion


    }
}
