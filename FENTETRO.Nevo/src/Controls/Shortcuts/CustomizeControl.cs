/*
 * Builds the customization step of the shortcut wizard as a centred column: a caption, an icon
 * picker, a name field, an optimization switch with its note, and a finish button, each placed
 * Offset pixels below the one above. Bind loads a Shortcut's label and icon into these controls
 * and falls back to defaults when either is empty. Editing the name enables or disables the finish
 * button, and also the wizard overlay's close button once an overlay is set. Clicking finish
 * raises Finish with the current name, icon name and switch state.
 */
using System;
using System.Collections.Generic;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Shortcuts {
    /// <summary>
    /// Initiates the customization control
    /// </summary>
    public class CustomizeControl :ShortcutStepViewBase,
        Interfaces.IBindToObject<Shortcut> {
        /// <summary>
        /// Vertical gap in pixels between stacked controls, and also the caption's top margin.
        /// </summary>
        private const int Offset = 20;
        #region Properties

        private com.fentetro.nevo.render.Button _finish;   
        /// <summary>
        /// Set by Bind, but InitImgSelector reads it during construction before any Bind can run,
        /// so at that point it holds the enum's default value.
        /// </summary>
        private NevoTheme.DeviceIcons _icon;
        /// <summary>
        /// Button that shows the current icon and opens _imgSelector as a drop-down below itself.
        /// </summary>
        private com.fentetro.nevo.render.Button _imageComboBox;
        private com.fentetro.nevo.render.Text _imgLabel;
        private ImageSelector<NevoTheme.DeviceIcons> _imgSelector;
        private com.fentetro.nevo.render.Text _optimizeText;
        private NevoInputText _shortcutLabel;
        private LabelSwitch _swOptimize;
        private  NevoTheme _theme;
        private static readonly string DefaultShortcutName =
            NevoResourceManager.GetString("DefaultShortcutName");
        private static readonly NevoTheme.DeviceIcons DefaultShortcutIcon =
            NevoTheme.DeviceIcons.shortcuts_tv;

        public event EventHandler <CustomizeEventArgs> Finish;
   
        #endregion  Properties

        /// <summary>
        /// Controls are created top to bottom because each one is placed at the Bottom of the one
        /// above, e.g. the name field at _imageComboBox.Bottom + 20; reordering these steps would
        /// read controls that do not exist yet.
        /// </summary>
        public CustomizeControl(ThemeManager themes, int width = 600, int height = 600)
            : base(width, height) {
            _theme = themes.AppTheme;
            
            _imgLabel = new com.fentetro.nevo.render.Text(themes.AppTheme.GetFont(12),
                NevoResourceManager.GetString("CustomizeDescr"));
            _imgLabel.Tint = _theme.ProgramDescriptionColor;
            // Centres horizontally: with Width 600 and a 200-wide caption, X is (600 - 200) / 2 =
            // 200.
            int tmpX = (Width - _imgLabel.Width)/2;
            Add(tmpX, Offset, _imgLabel);

            InitImgSelector(themes);

            _shortcutLabel = new NevoInputText(themes.AppTheme, 200);
            _shortcutLabel.MaxLength = 56;
            _shortcutLabel.TextChanged += _shortcutLabel_TextChanged;
            tmpX = (Width - _shortcutLabel.Width)/2;
            Add(tmpX, _imageComboBox.Bottom + Offset, _shortcutLabel);

            InitOptimization();

            _finish = _theme.CreatePopupButton(NevoTheme.ImageResource.pop_okup_lt,
                NevoTheme.ImageResource.pop_okdown_lt, 200,
                NevoResourceManager.GetString("BtnFinish"));
            _finish.Clicked += onFinish;
            tmpX = (Width - _finish.Width)/2;
            Add(tmpX, _optimizeText.Bottom + Offset, _finish);
        }

        /// <summary>
        /// An empty or null name disables the finish button, and the overlay's close button copies
        /// that state; the overlay is only touched once WizardOverlay has been assigned.
        /// </summary>
        private void _shortcutLabel_TextChanged ( string text ) {
            _finish.Enabled = !String.IsNullOrEmpty( text );
            if (WizardOverlay != null) {
                WizardOverlay.EnableCloseButton = _finish.Enabled;
            }
        }

        public override string Header {
            get {
                return NevoResourceManager.GetString("CustomizeHeader");
            }
        }

        /// <summary>
        /// Null until assigned from outside; until then, name edits affect only the finish button.
        /// </summary>
        public WizardViewOverlay WizardOverlay { get; set; }

        #region Private Methods

        private void InitImgSelector ( ThemeManager themes ) {
            _imageComboBox = _theme.CreateLargeComboboxButton(150, 12);
            _imageComboBox.Clicked += _imageComboBox_Clicked;
            _imageComboBox.HorizontalAlignment = com.fentetro.nevo.render.Alignment.Center;

            // The icons offered in the selector; the selector's initial choice falls back to
            // DefaultShortcutIcon when _icon is not one of these five.
            var icons =
                new List<NevoTheme.DeviceIcons> {
                    NevoTheme.DeviceIcons.shortcuts_watchmovie,
                    NevoTheme.DeviceIcons.shortcuts_tv,
                    NevoTheme.DeviceIcons.shortcuts_playgame,
                    NevoTheme.DeviceIcons.shortcuts_listenmusic,
                    NevoTheme.DeviceIcons.shortcuts_alloff
                };
            NevoTheme.DeviceIcons defaultIcon =
                icons.Contains(_icon) ? _icon : DefaultShortcutIcon;

            _imgSelector = new ImageSelector<NevoTheme.DeviceIcons>(icons, defaultIcon, defaultIcon, themes,
                themes.AppTheme, 150, 100, 3);
            _imgSelector.ImageSelected += OnImageSelected;
            _imgSelector.ImageSelectorClosed += _imgSelector_ImageSelectorClosed;
            _imgSelector.ShowProxy = false;

            // Selector and button start at the same position; each click on the button moves the
            // selector to just below it.
            Add(CenterX - _imageComboBox.CenterX, _imgLabel.Bottom+Offset, _imgSelector);
            Add(CenterX - _imageComboBox.CenterX, _imgLabel.Bottom+Offset, _imageComboBox);

        }

        /// <summary>
        /// Must run after the name field exists, because the switch is placed below it, and before
        /// the finish button, which is placed below _optimizeText.
        /// </summary>
        private void InitOptimization () {
            _swOptimize = new LabelSwitch(_theme,
                new com.fentetro.nevo.render.Text(_theme.GetFont(14),
                    NevoResourceManager.GetString("OptimizeDescr")), true, 350);
            Add(CenterX - _swOptimize.CenterX, _shortcutLabel.Bottom + Offset, _swOptimize);
            _optimizeText = new com.fentetro.nevo.render.Text(_theme.GetFont(10),
                NevoResourceManager.GetString("ShortcutOptimizationText"));
            _optimizeText.Tint = _theme.ProgramDescriptionColor;
            // Giving the note the switch's width lets it centre under the switch.
            _optimizeText.Width = _swOptimize.Width;
            Add(CenterX - _optimizeText.CenterX, _swOptimize.Bottom + Offset, _optimizeText);
        }

        /// <summary>
        /// Does nothing without subscribers; Icon is sent as the enum member's name, the same form
        /// Bind parses back.
        /// </summary>
        private void onFinish (com.fentetro.nevo.render.Button sender) {
            if (Finish != null) {
                Finish(this, new CustomizeEventArgs {
                    Label = _shortcutLabel.Value,
                    Icon = _imgSelector.SelectedImage.ToString(),
                    Optimize = _swOptimize.IsOn
                });
            }
        }

        #region Image field

        /// <summary>
        /// Puts the chosen icon on the button, then closes the drop-down and clears the pressed
        /// look.
        /// </summary>
        private void OnImageSelected ( NevoTheme.DeviceIcons selectedimage ) {
            _imageComboBox.Icon = new com.fentetro.nevo.render.Image(_theme[selectedimage]);
            _imgSelector.ShowDropDown(false);
            _imageComboBox.IsPressed = false;
        }

        private void _imageComboBox_Clicked ( com.fentetro.nevo.render.Button sender ) {
            // Opens the selector 3 pixels under the button, left-aligned with it.
            _imgSelector.Y = _imageComboBox.Bottom + 3;
            _imgSelector.X = _imageComboBox.X;
            _imgSelector.ShowDropDown(true);
            _imageComboBox.IsPressed = true;
        }
        /// <summary>
        /// Clears the button's pressed look whenever the selector reports that it closed.
        /// </summary>
        void _imgSelector_ImageSelectorClosed () {
            _imageComboBox.IsPressed = false;
        }

        #endregion Add image field

        #endregion Private Methods

        #region Binding Data


        /// <summary>
        /// Empty or null label and icon fall back to DefaultShortcutName and DefaultShortcutIcon; a
        /// non-empty Icon must name a DeviceIcons member in any letter case, or Enum.Parse throws.
        /// The selector is given the icon too, so its choice matches the button.
        /// </summary>
        public void Bind (Shortcut target) {
            _shortcutLabel.Value = !String.IsNullOrEmpty(target.Label) ? target.Label : DefaultShortcutName;
            _icon = !String.IsNullOrEmpty(target.Icon)
                ? (NevoTheme.DeviceIcons) Enum.Parse(typeof (NevoTheme.DeviceIcons), target.Icon, true)
                : DefaultShortcutIcon;
            _imageComboBox.Icon = new com.fentetro.nevo.render.Image(_theme[_icon]);
            if (_imgSelector != null) {
                _imgSelector.SetButton(_icon);
            }

           
        }
        #endregion Binding Data
    }
}
