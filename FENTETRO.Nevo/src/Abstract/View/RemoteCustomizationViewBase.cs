/*
 * Provides a sliding drawer for customizing a device's remote, with a shape list, remote-colour
 * and key-colour buttons, and a live mini-remote preview shown through a proxy. Setting
 * CurrentDevice copies the device's theme, button-theme and shape IDs into private fields, builds
 * the preview, fills the shape list, rebuilds the button panel, lays the drawer out off-screen and
 * closes it. The colour buttons and the list selection each change one ID and rebuild the preview
 * from all three IDs. Subclasses must implement AddControlsToButtonPanel, which InitButtonPanel
 * calls to place its labels and buttons.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Nevo.Views.Interfaces;
using Color = System.Drawing.Color;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class RemoteCustomizationViewBase : Drawer, IDeviceCustomizationMiniRemoteView
    {
        /*
         * Size controller.
         */
        protected double ShapeItemsResizeCoef = 1;

        /// <summary>
        /// Controller of true width value.
        /// </summary>
        /// <param name="val">Value to resize.</param>
        /// <returns></returns>
        private int GetValueDueResizeCoefficient(int val)
        {
            // Convert.ToInt32 rounds halves to the even integer, so with a coefficient of 0.75, 98
            // gives 73.5 and becomes 74, while with 0.25 it gives 24.5 and becomes 24.
            return Convert.ToInt32(val * ShapeItemsResizeCoef);
        }

        private const int DefaultDeviceNameFieldWidth = 200;
        private const int SetupIconSize = 48;
        /// <summary>
        /// SetList loads exactly this many shape images per theme, casting each loop index to
        /// RemoteShapeType.
        /// </summary>
        private const int ShapesCount = 7;
        protected Panel _bg;
        protected Button _btnClose;
        protected CollorButtonView _btnKeyBlack;
        protected CollorButtonView _btnKeyWhite;
        protected Panel _btnPanel;
        protected int _btnPanelHeight;
        protected CollorButtonView _btnRemoteBlack;
        protected CollorButtonView _btnRemoteSilver;
        protected CollorButtonView _btnRemoteWhite;

        protected Color _clear = Color.Transparent;
        protected Device _device;
        protected GLFont _font;
        protected NevoTheme _images;
        protected Text _lblButtonTheme;
        protected Text _lblKeyBlack;
        protected Text _lblKeyWhite;
        protected Text _lblName;
        protected Text _lblRemoteAluminum;
        protected Text _lblRemoteDarkMetal;
        protected Text _lblRemoteShape;
        protected Text _lblRemoteTheme;
        protected Text _lblRemoteWhite;
        protected ListPanel _list;
        protected Drawable _listBg;
        protected Proxy _proxy;
        protected MiniRemoteCustomization _remote;
        protected Text _remoteLabel;
        protected Color _tint = Color.FromArgb(128, 0, 0, 128);
        protected ThemeManager _themes;
        protected int _visibleShapes;

        /// <summary>
        /// Contains current remote button theme ID.
        /// </summary>
        private string _currentRemoteButtonThemeId;

        /// <summary>
        /// Contains current remote button shape ID.
        /// </summary>
        private string _currentRemoteShapeId;

        /// <summary>
        /// Contains current remote theme ID.
        /// </summary>
        private string _currentRemoteThemeId;

        /// <summary>
        /// For RemoteCustomizationViewBase controller.
        /// </summary>
        /// <param name="images">Images to paint.</param>
        /// <param name="themes">Themes.</param>
        /// <param name="height">Height view.</param>
        /// <param name="visibleShapes">Shapes count which wil be visible in list.</param>
        /// <param name="btnPanelHeight">Button panel.</param>
        /// <param name="resizeCoef">Coefficient size of panels.</param>
        protected RemoteCustomizationViewBase(NevoTheme images, ThemeManager themes, int height, int visibleShapes,
            int btnPanelHeight, double resizeCoef) : base(98, height, new Shape(98, 58, ShapeType.Rhombus, Color.Transparent),
                Orientation.Right, 0)
        {
            // Both arguments are used right away for images and fonts, so null fails here rather
            // than inside later calls.
            if (images == null)
                throw new ArgumentNullException("images");
            if (themes == null)
                throw new ArgumentNullException("themes");

            ShapeItemsResizeCoef = resizeCoef;
            _visibleShapes = visibleShapes;
            _images = images;
            _btnPanelHeight = btnPanelHeight;
            _font = themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer);
            _themes = themes;
            var bg = new Image(images[NevoTheme.ImageResource.mini_drawer_bg]);
            bg.Height = Height;
            var image = new Image(images[NevoTheme.Icons.editiconedit]);
            image.Width = image.Height = SetupIconSize;

            _bg = new Panel(bg.Width, Height);
            _bg.Add(0, 0, bg);
            _bg.Add(57, 13, image);
            // The background panel ignores events so touches reach the list and controls under it.
            _bg.CanHandleEvents = false;

            // The list starts with zero width and takes the height left below the button panel,
            // and it is added at y = btnPanelHeight so the two do not overlap.
            _list = new ListPanel(0, Height - btnPanelHeight, Orientation.Right);
            _list.ClipControls = false;
            _list.ItemSize = new System.Drawing.Size(GetValueDueResizeCoefficient(98), GetValueDueResizeCoefficient(300));
            _list.IndexSelected += _list_IndexSelected;
            _list.SelectedBackground = new Shape(_list.ItemSize.Width + _list.Padding, _list.ItemSize.Height,
                ShapeType.Rhombus, Color.FromArgb(0xff, 128, 128, 255));
            // Temporary blocked while new default shapes for UI7 are not ready.
            _list.AllowSorting = false;
            _listBg = _themes.AppTheme.CreateDeviceDrawerBackground();
            _listBg.Height = Height;
            Add(0, 0, _listBg);

            Add(0, _btnPanelHeight, _list);
            Add(-15, 0, _bg);
            // The proxy has no target until a device is set, and UpdateRemoteProxy later assigns
            // the preview to it.
            Add(_handle.X, _handle.Height + 20, _proxy = new Proxy(null));

            _btnClose = new Button(new Image(_themes.AppTheme[NevoTheme.ImageResource.back_button]),
                new Image(_themes.AppTheme[NevoTheme.ImageResource.back_button_down]), null, null);
            Add(0, 0, _btnClose);
            _btnClose.Visible = false;
            _remoteLabel = new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText),
                string.Empty);

            // Starts with the closed geometry; the CurrentDevice setter recomputes the layout once
            // the list has content.
            Bounds = _rectOff;
        }

        /// <summary>
        /// The order here matters: the IDs are copied first because UpdateRemoteProxy, SetList and
        /// InitButtonPanel all read them. A null device keeps the previous IDs, and
        /// UpdateRemoteProxy then leaves the preview unchanged.
        /// </summary>
        public Device CurrentDevice
        {
            set
            {
                _device = value;

                if (value != null)
                {
                    _currentRemoteThemeId = value.RemoteThemeID;
                    _currentRemoteButtonThemeId = value.ButtonThemeID;
                    _currentRemoteShapeId = value.RemoteShapeID;
                    RemoteName = value.Brand;
                }

                UpdateRemoteProxy();

                RemoteThemeType currentRemoteTheme;
                // The parse ignores case, and an unparsable or null theme ID falls back to Black
                // for the shape list. The stored ID itself is not changed.
                if (!Enum.TryParse(CurrentRemoteThemeId, true, out currentRemoteTheme))
                {
                    currentRemoteTheme = RemoteThemeType.Black;
                }

                SetList(currentRemoteTheme);
                InitButtonPanel();

                // The layout is derived from the filled list. For a list width of 300 and a handle
                // width of 98, the handle sits at 300, _bg at 285, X becomes -300 so only the
                // handle shows, the slide distance is 300 and Width is 398.
                _listBg.Width = _list.Width;

                _handle.X = _list.Width;

                _bg.X = _handle.X - 15;
                _proxy.X = _list.Width;
                _slideDistance = _list.Width;
                X = -_list.Width;
                Width = _list.Width + _handle.Width;
                UpdateBounds();
                Close();
            }
        }

        /// <summary>
        /// Returns or Sets current remote button theme ID.
        /// </summary>
        public string CurrentRemoteButtonThemeId
        {
            get { return _currentRemoteButtonThemeId; }
            private set
            {
                _currentRemoteButtonThemeId = value;
            }
        }

        /// <summary>
        /// Returns or Sets current remote shape ID.
        /// </summary>
        public string CurrentRemoteShapeId
        {
            get { return _currentRemoteShapeId; }
            private set
            {
                _currentRemoteShapeId = value;
            }
        }

        /// <summary>
        /// Returns or Sets current remote theme ID.
        /// </summary>
        public string CurrentRemoteThemeId
        {
            get { return _currentRemoteThemeId; }
            private set
            {
                _currentRemoteThemeId = value;
            }
        }

        public string RemoteName
        {
            get { return _remoteLabel.Value; }
            set
            {
                _remoteLabel.Value = value;
            }
        }

        /// <summary>
        /// Builds a new preview from all three current IDs each time. Enum.Parse throws if
        /// CurrentRemoteShapeId does not name a RemoteShapeType member.
        /// </summary>
        private void UpdateRemoteProxy()
        {
            if (_device != null)
            {
                _remote = new MiniRemoteCustomization(_themes,
                    _font,
                    _device,
                    _themes.GetRemoteTheme(CurrentRemoteThemeId),
                    _themes.GetButtonTheme(CurrentRemoteButtonThemeId),
                    RemoteName,
                    (int)Enum.Parse(typeof(RemoteShapeType), CurrentRemoteShapeId));
                _remote.AllowSorting = false;
                _proxy.Target = _remote;
            }
        }

        /// <summary>
        /// Called when animation finished.
        /// </summary>
        protected override void AnimationFinished()
        {
            // The close button is shown only while the drawer is open, and is placed 5 pixels
            // beyond the handle's top-right corner.
            _btnClose.Visible = _isOpen;
            if (_isOpen)
            {
                _btnClose.X = _handle.Right - _btnClose.Width + 5;
                _btnClose.Y = _handle.Y - 5;
            }
        }

        /// <summary>
        /// Clearing the other key button makes the two key colours act as a mutually exclusive
        /// pair.
        /// </summary>
        protected void btnKeyBlack_Clicked(Button sender)
        {
            CurrentRemoteButtonThemeId = FENTETRO.Nevo.Enums.RemoteButhonThemeType.Black.ToString();
            UpdateRemoteProxy();
            _btnKeyWhite.ChangeState(false);
        }

        protected void btnKeyWhite_Clicked(Button sender)
        {
            CurrentRemoteButtonThemeId = FENTETRO.Nevo.Enums.RemoteButhonThemeType.White.ToString();
            UpdateRemoteProxy();
            _btnKeyBlack.ChangeState(false);
        }

        protected void btnRemoteBlack_Clicked(Button sender)
        {
            // SetList takes the theme directly, so rebuilding the list before the ID changes still
            // loads the new theme's shape images. It reselects the current shape after the
            // rebuild.
            SetList(FENTETRO.Nevo.Enums.RemoteThemeType.Black);
            CurrentRemoteThemeId = RemoteThemeType.Black.ToString();
            UpdateRemoteProxy();
            _btnRemoteSilver.ChangeState(false);
            _btnRemoteWhite.ChangeState(false);
        }

        protected void btnRemoteSilver_Clicked(Button sender)
        {
            SetList(FENTETRO.Nevo.Enums.RemoteThemeType.Silver);
            CurrentRemoteThemeId = RemoteThemeType.Silver.ToString();
            UpdateRemoteProxy();
            _btnRemoteBlack.ChangeState(false);
            _btnRemoteWhite.ChangeState(false);
        }

        protected void btnRemoteWhite_Clicked(Button sender)
        {
            SetList(FENTETRO.Nevo.Enums.RemoteThemeType.White);
            CurrentRemoteThemeId = RemoteThemeType.White.ToString();
            UpdateRemoteProxy();
            _btnRemoteSilver.ChangeState(false);
            _btnRemoteBlack.ChangeState(false);
        }

        /// <summary>
        /// Initializes the button panel contianing remote style buttons.
        /// </summary>
        protected virtual void InitButtonPanel()
        {
            // The old panel is removed first, so repeated device changes do not stack panels. The
            // buttons are recreated with fresh handlers each time.
            Remove(_btnPanel);
            _btnPanel = new Panel(_list.Width, _btnPanelHeight);
            _lblName = new Text(_font,
                NevoResourceManager.GetString("txtRemoteNameLabel"));
            _lblRemoteTheme = new Text(_font,
                NevoResourceManager.GetString("txtRemoteColorLabel"));
            _btnRemoteBlack = new CollorButtonView(_font, Color.Black, Color.Blue, 40, 4);
            _btnRemoteSilver = new CollorButtonView(_font, Color.Silver, Color.Blue, 40, 4);
            _btnRemoteWhite = new CollorButtonView(_font, Color.White, Color.Blue, 40, 4);

            _lblRemoteDarkMetal = new Text(_font,
                NevoResourceManager.GetString("txtRemouteDarkMetalButton"));
            _lblRemoteAluminum = new Text(_font,
                NevoResourceManager.GetString("txtRemouteAluminumButton"));
            _lblRemoteWhite = new Text(_font,
                NevoResourceManager.GetString("txtRemouteLightButton"));

            _btnRemoteBlack.Clicked += btnRemoteBlack_Clicked;
            _btnRemoteWhite.Clicked += btnRemoteWhite_Clicked;
            _btnRemoteSilver.Clicked += btnRemoteSilver_Clicked;
            _lblButtonTheme = new Text(_font,
                NevoResourceManager.GetString("txtRemoteKeyColorLabel"));
            _btnKeyBlack = new CollorButtonView(_font, Color.Black, Color.Blue, 40, 4);
            _btnKeyWhite = new CollorButtonView(_font, Color.White, Color.Blue, 40, 4);
            _lblKeyBlack = new Text(_font,
                NevoResourceManager.GetString("txtButtonKeyDarkButton"));
            _lblKeyWhite = new Text(_font,
                NevoResourceManager.GetString("txtButtonKeyLightButton"));

            _btnKeyWhite.Clicked += btnKeyWhite_Clicked;
            _btnKeyBlack.Clicked += btnKeyBlack_Clicked;

            _lblRemoteShape = new Text(_font,
               NevoResourceManager.GetString("txtRemoteShapesLabel"));
            // The cases match the enum names stored by the click handlers through ToString. An ID
            // that matches no case leaves every remote-colour button unselected.
            switch (CurrentRemoteThemeId)
            {
                case "Black":
                    _btnRemoteBlack.ChangeState(true);
                    break;
                case "Silver":
                    _btnRemoteSilver.ChangeState(true);
                    break;
                case "White":
                    _btnRemoteWhite.ChangeState(true);
                    break;
            }
            // The same matching applies to the key colour: only "Black" and "White" preselect a
            // button.
            switch (CurrentRemoteButtonThemeId)
            {
                case "Black":
                    _btnKeyBlack.ChangeState(true);
                    break;
                case "White":
                    _btnKeyWhite.ChangeState(true);
                    break;
            }

            // Subclasses place the controls created above into _btnPanel before the panel is added
            // to the drawer.
            AddControlsToButtonPanel();
            Add(0, 0, _btnPanel);
        }

        /// <summary>
        /// The list index maps to the RemoteShapeType value with the same number, which holds
        /// because SetList adds images in enum order. A negative index, such as when nothing is
        /// selected, is treated as the first shape.
        /// </summary>
        protected void _list_IndexSelected(int i)
        {
            i = i < 0 ? 0 : i;
            CurrentRemoteShapeId = Enum.GetName(typeof(RemoteShapeType), i);
            UpdateRemoteProxy();
        }

        /// <summary>
        /// The label is disabled while closed, and the close button is hidden until
        /// AnimationFinished shows it again on open.
        /// </summary>
        public override void Close()
        {
            _btnClose.Visible = false;
            _proxy.Enabled = true;
            _remoteLabel.Enabled = false;

            base.Close();
        }

        public override bool HandleDown(int x, int y)
        {
            // A tap on the visible close button is consumed here, before the base drawer can treat
            // it as a drag or tap on the handle.
            if (_btnClose.Visible && _btnClose.Contains(x, y))
            {
                Close();
                return true;
            }

            return base.HandleDown(x, y);
        }

        /// <summary>
        /// Enables the label before the base open animation starts. AnimationFinished then reveals
        /// the close button.
        /// </summary>
        public override void Open()
        {
            _proxy.Enabled = true;
            _remoteLabel.Enabled = true;

            base.Open();
        }

        /// <summary>
        /// Update the appropriate list according to drawer type and the current remote theme.
        /// </summary>
        /// <param name="remoteTheme">The selected remote theme.</param>
        public void SetList(RemoteThemeType remoteTheme)
        {
            // Clearing the list first means switching themes replaces the images rather than
            // appending to them.
            var theme = _themes.GetRemoteTheme(remoteTheme.ToString());
            _list.Clear();
            for (int i = 0; i < ShapesCount; i++)
            {
                var image = new Image(theme[(RemoteShapeType)i]);
                // Each image is scaled by the same coefficient as the list item size, so images
                // and item slots stay in proportion.
                image.Width = GetValueDueResizeCoefficient(image.Width);
                image.Height = GetValueDueResizeCoefficient(image.Height);
                _list.Add(image);
            }

            _list.SelectedIndex = (int)Enum.Parse(typeof(RemoteShapeType), CurrentRemoteShapeId);
            // Sizes the list to show the configured number of shapes. The CurrentDevice setter
            // then reads the resulting width for its layout.
            _list.FitVisibleItems(_visibleShapes);
        }

        protected abstract void AddControlsToButtonPanel();
    }
}
