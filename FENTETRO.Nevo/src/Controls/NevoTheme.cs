using System.Diagnostics;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using com.fentetro.nevo.render;
    using Image = com.fentetro.nevo.render.Image;

    /// <summary>
    ///     Theme
    /// </summary>
    public class NevoTheme : Theme
    {
        /// <summary>
        /// Button text align with Image left offset
        /// </summary>
        public const int ButtonTextToImageEdgeOffset = 30;

        /// <summary>
        /// The confirmation dialog button shape height.
        /// </summary>
        private const int ConfirmationDialogButtonShapeHeight = 60;

        /// <summary>
        /// The confirmation dialog button shape width.
        /// </summary>
        private const int ConfirmationDialogButtonShapeWidth = 244;

        /// <summary>
        /// The icons index offset.
        /// </summary>
        public const int IconsIndexOffset = 89;

        /// <summary>
        /// The large font size.
        /// </summary>
        public const int LargeFontSize = 32;

        /// <summary>
        /// The maximum font size.
        /// </summary>
        public const int MaximumFontSize = 22;

        /// <summary>
        /// The minimum font size.
        /// </summary>
        public const int MinimumFontSize = 8;

        /// <summary>
        /// The image name modifier for the pressed state.
        /// </summary>
        private const string ModifierDown = "_down";

        /// <summary>
        /// The image name modifier for the left part.
        /// </summary>
        private const string ModifierLeft = "_lt";

        /// <summary>
        /// The image name modifier for the right part.
        /// </summary>
        private const string ModifierRight = "_rt";

        /// <summary>
        /// The image name modifier for the tile part.
        /// </summary>
        private const string ModifierTile = "_tile";

        /// <summary>
        /// The device images delimiters
        /// </summary>
        protected static readonly string[] _deviceDelimiters = new[] { "," };

        /// <summary>
        /// The confirmation dialog button back ground.
        /// </summary>
        private static readonly Shape ConfirmationDialogButtonDdarkGreyBg = new Shape(
            ConfirmationDialogButtonShapeWidth,
            ConfirmationDialogButtonShapeHeight,
            ShapeType.Rectangle,
            Color.DarkGray);

        /// <summary>
        /// The confirmation dialog button fore ground.
        /// </summary>
        private static readonly Shape ConfirmationDialogButtonLightGreyBg = new Shape(
            ConfirmationDialogButtonShapeWidth,
            ConfirmationDialogButtonShapeHeight,
            ShapeType.Rectangle,
            Color.LightGray);

        /// <summary>
        /// The selected item background color.
        /// </summary>
        public static Color ItemSelectedBackgroundColor = Color.FromArgb(0, 109, 206);

        /// <summary>
        /// The landing item background color.
        /// </summary>
        public static Color LandingItemBackgroundColor = Color.FromArgb(42, 42, 42);

        /// <summary>
        /// The landing caption text color.
        /// </summary>
        public static Color LandingCaptionTextColor = Color.FromArgb(0, 173, 61);

        /// <summary>
        /// The landing text color.
        /// </summary>
        public static Color LandingTextColor = Color.FromArgb(166, 166, 166);

        /// <summary>
        /// The portal item box background color.
        /// </summary>
        public static Color PortalItemBoxBackgroundColor = Color.FromArgb(13, 13, 13);

        /// <summary>
        /// The device icon map.
        /// </summary>
        private static Dictionary<string, DeviceIcons> _deviceIconMap = new Dictionary<string, DeviceIcons>
                                                                            {
                                                                                { "T", DeviceIcons.tv_icon }, 
                                                                                { "C", DeviceIcons.cable_icon }, 
                                                                                { "N", DeviceIcons.video_accessory_icon }, 
                                                                                { "S", DeviceIcons.satellite_icon }, 
                                                                                { "V", DeviceIcons.vcr_icon }, 
                                                                                { "Y", DeviceIcons.dvd_icon }, 
                                                                                { "RM", DeviceIcons.receiver_icon }, 
                                                                                { "A", DeviceIcons.amplifier_icon }, 
                                                                                { "D", DeviceIcons.cd_icon }, 
                                                                                { "H", DeviceIcons.home_icon }
                                                                            };

        /// <summary>
        /// The device image map.
        /// </summary>
        private static Dictionary<string, IEnumerable<Icons>> _deviceImageMap = new Dictionary
            <string, IEnumerable<Icons>>
                                                                                    {
                                                                                        {
                                                                                            "A,R,M", AudioTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "T", TvTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "V", VcrTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "C,S", BoxTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "D", CdTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "Y", DvdTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "N", VideoAccessorTypeIcons
                                                                                        }, 
                                                                                        {
                                                                                            "H", HomeControlTypeIcons
                                                                                        }
                                                                                    };

        /// <summary>
        /// The app height.
        /// </summary>
        protected int _appHeight;

        /// <summary>
        /// The app width.
        /// </summary>
        protected int _appWidth;

        /// <summary>
        /// The buttons texture.
        /// </summary>
        protected TextureAtlas _buttons;

        /// <summary>
        /// The device images.
        /// </summary>
        protected Texture[] _deviceImages;

        /// <summary>
        /// The fonts.
        /// </summary>
        protected List<GLFont[]> _fonts = new List<GLFont[]>();

        /// <summary>
        /// The icons.
        /// </summary>
        protected TextureAtlas _icons;

        /// <summary>
        /// The mini remote.
        /// </summary>
        protected TextureAtlas _miniRemote;

        /// <summary>
        /// The Nevo portal.
        /// </summary>
        protected TextureAtlas _NevoPortal;

        /// <summary>
        /// The room icons.
        /// </summary>
        protected List<DeviceIcons> _roomIcons = new List<DeviceIcons>();

        /// <summary>
        /// The selection color.
        /// </summary>
        protected Color _selectionColor = Color.FromArgb(0, 110, 204);

        /// <summary>
        /// The setup.
        /// </summary>
        protected TextureAtlas _setup;

        /// <summary>
        /// Initializes a new instance of the <see cref="NevoTheme"/> class.
        /// </summary>
        /// <param name="resources">
        /// The resources.
        /// </param>
        /// <param name="icons">
        /// The icons.
        /// </param>
        /// <param name="setup">
        /// The setup.
        /// </param>
        /// <param name="miniRemote">
        /// The mini remote.
        /// </param>
        /// <param name="buttons">
        /// The buttons.
        /// </param>
        /// <param name="nevoportal">
        /// The nevoportal.
        /// </param>
        /// <param name="appWidth">
        /// The app width.
        /// </param>
        /// <param name="appHeight">
        /// The app height.
        /// </param>
        public NevoTheme(
            TextureAtlas resources, 
            TextureAtlas icons, 
            TextureAtlas setup, 
            TextureAtlas miniRemote, 
            TextureAtlas buttons, 
            TextureAtlas nevoportal, 
            int appWidth, 
            int appHeight)
            : base("Nevo", resources, 0)
        {
            // The atlases are kept as given. Each one is indexed by the matching enum type in the
            // indexer below.
            this._icons = icons;
            this._setup = setup;
            this._miniRemote = miniRemote;
            this._buttons = buttons;
            this._appWidth = appWidth;
            this._appHeight = appHeight;
            this._NevoPortal = nevoportal;

            // The order of these additions is the order RoomIcons returns.
            this._roomIcons.Add(DeviceIcons.bath);
            this._roomIcons.Add(DeviceIcons.dining);
            this._roomIcons.Add(DeviceIcons.bedroom);
            this._roomIcons.Add(DeviceIcons.gym);
            this._roomIcons.Add(DeviceIcons.kitchen);
            this._roomIcons.Add(DeviceIcons.living);
            this._roomIcons.Add(DeviceIcons.office);
            this._roomIcons.Add(DeviceIcons.pool);
        }

        /// <summary>
        /// Gets the audio type icons.
        /// </summary>
        /// <value>
        /// The audio type icons.
        /// </value>
        private static IEnumerable<Icons> AudioTypeIcons
        {
            get
            {
                // Each call builds a new list, so the static map stores the property value taken
                // once when the map was built.
                return new List<Icons> { Icons.audio1black, Icons.audio2black };
            }
        }

        /// <summary>
        /// Gets the box type icons.
        /// </summary>
        /// <value>
        /// The box type icons.
        /// </value>
        private static IEnumerable<Icons> BoxTypeIcons
        {
            get
            {
                return new List<Icons>
                           {
                               Icons.box1, Icons.box2, Icons.box3, Icons.box4, Icons.box5
                           };
            }
        }

        /// <summary>
        /// Gets the cd type icons.
        /// </summary>
        /// <value>
        /// The cd type icons.
        /// </value>
        private static IEnumerable<Icons> CdTypeIcons
        {
            get
            {
                return new List<Icons> { Icons.cd1 };
            }
        }

        /// <summary>
        /// Gets the dvd type icons.
        /// </summary>
        /// <value>
        /// The dvd type icons.
        /// </value>
        private static IEnumerable<Icons> DvdTypeIcons
        {
            get
            {
                return new List<Icons>
                           {
                              Icons.dvd1silver, Icons.dvd2black, Icons.dvd3black
                           };
            }
        }

        /// <summary>
        /// Gets the home control type icons.
        /// </summary>
        /// <value>
        /// The home control type icons.
        /// </value>
        private static IEnumerable<Icons> HomeControlTypeIcons
        {
            get
            {
                return new List<Icons> { Icons.hvac, Icons.light, Icons.light2, Icons.shades };
            }
        }

        /// <summary>
        /// Gets the tv type icons.
        /// </summary>
        /// <value>
        /// The tv type icons.
        /// </value>
        private static IEnumerable<Icons> TvTypeIcons
        {
            get
            {
                return new List<Icons> { Icons.tv1black, Icons.tv2black };
            }
        }

        /// <summary>
        /// Gets the VCR type icons.
        /// </summary>
        /// <value>
        /// The VCR type icons.
        /// </value>
        private static IEnumerable<Icons> VcrTypeIcons
        {
            get
            {
                return new List<Icons> { Icons.vcrblack, Icons.vcrsilver };
            }
        }

        /// <summary>
        /// Gets the video accessor type icons.
        /// </summary>
        /// <value>
        /// The video accessor type icons.
        /// </value>
        private static IEnumerable<Icons> VideoAccessorTypeIcons
        {
            get
            {
                return new List<Icons> { Icons.va1 };
            }
        }

        /// <summary>
        /// Gets the AboutPanel.bgColor
        /// </summary>
        public Color AboutPnlBgColor
        {
            get
            {
                return Color.FromArgb(26, 26, 26);
            }
        }

        /// <summary>
        /// Gets AppHeight.
        /// </summary>
        public int AppHeight
        {
            get
            {
                return this._appHeight;
            }
        }

        /// <summary>
        /// Gets AppWidth.
        /// </summary>
        public int AppWidth
        {
            get
            {
                return this._appWidth;
            }
        }

        /// <summary>
        /// Gets the CurrentMenuItemColor
        /// </summary>
        public Color CurrentMenuItemColor
        {
            get
            {
                return Color.FromArgb(0, 110, 204);
            }
        }

        /// <summary>
        /// Gets the ListSelectedBgColor
        /// </summary>
        public Color ListSelectedBgColor
        {
            get
            {
                return Color.FromArgb(110, 204, 255);
            }
        }

        /// <summary>
        /// Gets the PopupBgBoxColor
        /// </summary>
        public Color PopupBgBoxColor
        {
            get
            {
                return Color.FromArgb(9, 9, 9);
            }
        }

        /// <summary>
        /// Gets the PopupBgColor
        /// </summary>
        public Color PopupBgColor
        {
            get
            {
                return Color.FromArgb(29, 29, 29);
            }
        }

        /// <summary>
        /// Gets the ProgramDescriptionColor
        /// </summary>
        public Color ProgramDescriptionColor
        {
            get
            {
                return Color.FromArgb(153, 153, 153);
            }
        }

        /// <summary>
        /// Gets the ProgramNextColor
        /// </summary>
        public Color ProgramNextColor
        {
            get
            {
                return Color.FromArgb(102, 102, 102);
            }
        }

        /// <summary>
        /// Gets the ProgramNextMarkColor
        /// </summary>
        public Color ProgramNextMarkColor
        {
            get
            {
                return Color.FromArgb(255, 153, 0);
            }
        }

        /// <summary>
        /// Gets the RoomIcons.
        /// </summary>
        public ICollection<DeviceIcons> RoomIcons
        {
            get
            {
                // A copy is returned, so callers cannot change the theme's room icon list.
                var ri = new List<DeviceIcons>();
                ri.AddRange(this._roomIcons);
                return ri;
            }
        }

        /// <summary>
        /// Gets an enum.
        /// </summary>
        /// <param name="enumListType">
        /// The enum to get
        /// </param>
        public override Texture this[object enumListType]
        {
            get
            {
                Type type = enumListType.GetType();
                // Each enum value is turned into its integer position, and that position indexes
                // the atlas chosen by the enum's type. Reordering or inserting members in any of
                // these enums therefore changes which texture a name resolves to.
                int index = (int)Enum.Parse(type, enumListType.ToString());
                // Types are compared by full name, and the first match wins. An enum type not
                // listed here falls through to the base theme indexer with the original object.
                if (type.FullName == typeof(Setup).FullName)
                {
                    return this._setup[index];
                }

                if (type.FullName == typeof(ImageResource).FullName)
                {
                    return base[index];
                }

                if (type.FullName == typeof(Icons).FullName)
                {
                    return this._icons[index];
                }

                if (type.FullName == typeof(MiniRemote).FullName)
                {
                    return this._miniRemote[index];
                }

                if (type.FullName == typeof(DeviceIcons).FullName)
                {
                    // DeviceIcons live inside the buttons atlas, starting IconsIndexOffset (89)
                    // slots in. For example, bath (value 11) reads slot 100 and tv_icon (value 8)
                    // reads slot 97.
                    return this._buttons[index + IconsIndexOffset];
                }

                if (type.FullName == typeof(ImagePortal).FullName)
                {
                    return this._NevoPortal[index];
                }

                // Anything that is not one of the six enum types above is resolved by the base
                // theme.
                return base[enumListType];
            }
        }

        /// <summary>
        /// The create button up or down.
        /// </summary>
        /// <param name="upOrDownLeft">
        /// The up or down left.
        /// </param>
        /// <returns>
        /// The create button up or down.
        /// </returns>
        private CompositeDrawable CreateButtonUpOrDown(ImageResource upOrDownLeft)
        {
            // The image name is split into a stem plus the "_lt", "_tile" and "_rt" parts, with an
            // optional "_down" suffix. This only works while ImageResource member names keep that
            // pattern, so renaming members breaks the lookup.
            string imageString = upOrDownLeft.ToString();

            bool isDown = false;

            // Parse the string for the left image, check if it ends with "_down" and truncate
            if (imageString.EndsWith(ModifierDown))
            {
                isDown = true;
                imageString = imageString.Substring(0, imageString.Length - ModifierDown.Length);
            }

            // Next, look for the "_lt" and truncate it. 
            if (imageString.EndsWith(ModifierLeft))
            {
                imageString = imageString.Substring(0, imageString.Length - ModifierLeft.Length);
            }

            ImageResource left, tile, right;
            // Enum.Parse throws if any rebuilt name is not an ImageResource member.
            try
            {
                // Now that we've truncated everything we know about the left image, build the other usual suspects.
                left =
                    (ImageResource)
                    Enum.Parse(typeof(ImageResource), imageString + ModifierLeft + (isDown ? ModifierDown : string.Empty));
                tile =
                    (ImageResource)
                    Enum.Parse(typeof(ImageResource), imageString + ModifierTile + (isDown ? ModifierDown : string.Empty));
                right =
                    (ImageResource)
                    Enum.Parse(typeof(ImageResource), imageString + ModifierRight + (isDown ? ModifierDown : string.Empty));
            }
            catch (Exception e)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                // If any part name is missing, all three slices fall back to the given image, so
                // the button still draws as a single stretched image instead of failing.
                left = right = tile = upOrDownLeft;
            }

            // The order is left, tile, right. CompositeDrawable receives them in that order, and
            // callers set Width afterwards to stretch the tile.
            return new CompositeDrawable(this[left], this[tile], this[right]);
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="font">
        /// The font.
        /// </param>
        public void Add(GLFont font)
        {
            // Only the first font ever added is used. Later calls do nothing, and every lookup
            // reads _fonts[0].
            if (this._fonts.Count == 0)
            {
                // The array has 24 slots. Slots 8 to 22 hold the font cloned at that pixel size,
                // and slot 23 holds the large size (32). Slots 0 to 7 stay null.
                var fonts = new GLFont[24];

                // The loop stops before the last slot, because slot 23 is reserved for
                // LargeFontSize rather than size 23.
                for (int i = MinimumFontSize; i < fonts.Length - 1; i++)
                {
                    fonts[i] = font.Clone(i);
                }

                // Slot 23 is the large font. GetFont(32) and GetFontFor(AlphabetIndex) both read
                // this slot.
                fonts[23] = font.Clone(LargeFontSize);
                this._fonts.Add(fonts);
            }
        }

        /// <summary>
        /// Adds the eula text to a list panel.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="tint">
        /// The tint.
        /// </param>
        /// <returns>
        /// The eula list panel.
        /// </returns>
        public ListPanel AddEulaText(int width, int height, Color tint)
        {
            const string englishEulaText = "eula.txt";
            const string germanEulaText = "eula_de.txt";
            const string spanishEulaText = "eula_es.txt";
            const string frenchEulaText = "eula_fr.txt";
            string fileName = englishEulaText;
            // The low byte of the LCID is the primary language. For example, de-DE (0x0407) gives
            // 0x07 and fr-CA (0x0C0C) gives 0x0C, so every regional variant of a language gets the
            // same file.
            int endianLanguage = System.Globalization.CultureInfo.CurrentCulture.LCID & 0x0FF;

            switch (endianLanguage)
            {
                // Values from System.Globalization.CultureInfo.CurrentCulture.LCID used in the switch
                //      0x007 German_Germany in HEX
                //      0x00a Spanish_Spain_TraditionalSort in HEX
                //      0x00c French_France in HEX
                //      0x07f neutral (invariant) LID found on ON APP
                case 0x007: fileName = germanEulaText;   break;
                case 0x00a: fileName = spanishEulaText;  break;
                case 0x00c: fileName = frenchEulaText;   break;
                // 0x7F is the invariant culture. In that case the Java default locale is used
                // instead, and any language other than de, fr or es keeps the English file.
                case 0x07f:
                    switch (Java.Util.Locale.Default.Language)
                    {
                        case "de": fileName = germanEulaText; break;
                        case "fr": fileName = frenchEulaText; break;
                        case "es": fileName = spanishEulaText; break;
                    }
                    break;
                default: fileName = englishEulaText; break;
            }

            // The list is 10 px smaller than the requested area in each direction. The word-wrap
            // width below uses the same reduced width.
            var list = new ListPanel(width - 10, height - 10, Orientation.VERTICAL);
            byte[] rawBytes = NevoResourceManager.Singleton.ReadAssetsFile(fileName);
            // If the file is missing or empty, the empty list is returned.
            if (rawBytes != null && rawBytes.Length > 0)
            {
                GLFont font = this.GetFontFor(Elements.MenuBar);
                // The text is decoded from byte 3 onward, so every EULA asset is expected to start
                // with the three-byte UTF-8 byte order mark.
                string eulaText =
                    System.Text.Encoding.UTF8.GetString(rawBytes, 3, rawBytes.Length - 3)   // Skip 3 bytes, as they are UTF-8 indicators
                    .Replace("\r\n", "\n")                                                  // Do this so we don't go into infinity with the next line
                    .Replace("\n", " \n ");                                                 // Mark all LF to sorround them with spaces, so they'll be treaded as separate words

                // Each line is a fixed 25 px row, and the row width is the wrap limit for
                // MeasureString.
                list.ItemSize = new Size(width - 10, 25);

                var lines = new List<string>();               // Cut'n paste from Widget.cs WordWrap method

                // Cannot simply use "WordWrap(eulaText, list.ItemSize.Width);", because it will treat each CR as a space - we can't do that here.

                string line = string.Empty;
                // Because each LF was padded with spaces, it survives the split as a standalone
                // "\n" token. Runs of spaces collapse, because empty entries are removed.
                string[] words = eulaText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string word in words)
                {
                    // A line break flushes the pending line and then adds an empty row, so every
                    // LF in the file shows as a blank line after its text. Two consecutive LFs
                    // give two blank rows.
                    if (word == "\n")       // LF found so create a new line even if the previous one does not fill up the ListView width
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            lines.Add(line);
                        }

                        lines.Add(string.Empty);
                        line = string.Empty;
                    }
                    else if (font.MeasureString(line + " " + word) < list.ItemSize.Width)
                    {
                        if (string.IsNullOrEmpty(line))
                        {
                            line = word;
                        }
                        else
                        {
                            line = line + " " + word;
                        }
                    }
                    else
                    {
                        // A word that does not fit starts the next row. A single word wider than
                        // the row is still placed on its own row and is not broken.
                        lines.Add(line);
                        line = word;
                    }
                }

                // The last partial line has no trailing LF, so it is flushed here.
                if (line.Length > 0)
                {
                    lines.Add(line);
                }

                foreach (string l in lines)
                {
                    // One Text item per row, all sharing the MenuBar font and the caller's tint.
                    var text = new Text(font, l) { Tint = tint };
                    list.Add(text);
                }
            }

            return list;
        }

        /// <summary>
        /// Implements the bottom 2 top shadow background behavior
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <returns>
        /// The drawable for new background.
        /// </returns>
        public Drawable CreateBottom2TopShadowBackground(int width, int height)
        {
            return new Image(this[ImageResource.bottom2topshadow]) { Width = width, Height = height };
        }

        /// <summary>
        /// The create background.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="color">
        /// The color.
        /// </param>
        /// <returns>
        /// A background
        /// </returns>
        public Drawable CreateControlBackground(int width, int height, Color color)
        {
            // This is a plain filled rectangle with no border images, placed at the origin of a
            // panel of the same size.
            var background = new Panel(width, height);
            var shape = new Shape(width, height, ShapeType.Rectangle, color);
            background.Add(0, 0, shape);

            return background; 
        }

        /// <summary>
        /// Creates the busy animation.
        /// </summary>
        /// <returns>A busy animation</returns>
        public BusyAnimation CreateBusyAnimation()
        {
            // Frames are listed one by one because the Setup progress values are not in numeric
            // order in the enum. Frame order here is the playback order.
            var frames = new Drawable[8];
            frames[0] = new Image(this[Setup.progress_1]);
            frames[1] = new Image(this[Setup.progress_2]);
            frames[2] = new Image(this[Setup.progress_3]);
            frames[3] = new Image(this[Setup.progress_4]);
            frames[4] = new Image(this[Setup.progress_5]);
            frames[5] = new Image(this[Setup.progress_6]);
            frames[6] = new Image(this[Setup.progress_7]);
            frames[7] = new Image(this[Setup.progress_8]);

            // The animation is fixed at 48x48 regardless of the frame texture size.
            var busyAni = new BusyAnimation(48, 48, null, frames);
            return busyAni; 
        }

        /// <summary>
        /// The create cancel button.
        /// </summary>
        /// <returns>
        /// A cancel button
        /// </returns>
        public Button CreateCancelButton()
        {
            // The cancel button is 200 px wide and uses the localized "Bt_Cancel" string as its
            // label.
            return this.CreatePopupButton(ImageResource.pop_cancelup_lt, ImageResource.pop_canceldown_lt, 200, NevoResourceManager.GetString("Bt_Cancel"));
        }
       
        /// <summary>
        /// The create checkbox toggle.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The check box toggle button
        /// </returns>
        public Toggle CreateCheckboxToggle(Text text)
        {
            var offState = new Image(this[ImageResource.checkbox]);
            var onState = new Image(this[ImageResource.checkbox_on]);

            return new Toggle(offState, onState, null, text);
        }

        /// <summary>
        /// The create combobox button.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="fontSize">
        /// The font size.
        /// </param>
        /// <param name="alignment">
        /// The alignment.
        /// </param>
        /// <returns>
        /// The combo box button
        /// </returns>
        public Button CreateComboboxButton(int width, int fontSize, Alignment alignment)
        {
            // Three-slice combo box images. Setting Width stretches the middle tile between the
            // fixed end caps.
            var normal = new CompositeDrawable(
                this[Setup.combo1left], this[Setup.combo1tile], this[Setup.combo1right]);
            var down = new CompositeDrawable(
                   this[Setup.combo1downleft], this[Setup.combo1downtile], this[Setup.combo1downright]);

            normal.Width = width;
            down.Width = width;
            // The label starts empty and is filled in later by callers. GetFont returns null for
            // sizes outside 8 to 22 and other than 32.
            return new Button(normal, down, null, new Text(this.GetFont(fontSize), string.Empty))
                       {
                           Margin = 10, 
                           Padding = 5, 
                           HorizontalAlignment = alignment
                       };
        }

        /// <summary>
        /// The create confirmation dialog button.
        /// </summary>
        /// <param name="caption">
        /// The caption.
        /// </param>
        /// <returns>
        /// The Confirmation Dialog Button
        /// </returns>
        public Button CreateConfirmationDialogButton(string caption)
        {
            // The two static shapes are shared by every confirmation dialog button rather than
            // created per button. The label uses the 18 px font.
            return new Button(
                ConfirmationDialogButtonDdarkGreyBg, 
                ConfirmationDialogButtonLightGreyBg, 
                null, 
                new Text(this._fonts[0][18], caption));
        }

        /// <summary>
        /// Creates the descrete input button.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="clicked">The clicked.</param>
        /// <returns>
        /// The Descrete Input Button
        /// </returns>
        public Button CreateDescreteInputButton(
            string text, Image icon, object tag, ButtonDelegate clicked)
        {
            // The text is truncated so that long labels stay within the fixed DescreteInput width
            // (238).
            var buttonText = new Text(this.GetFontFor(Elements.SetupButton), text);
            buttonText.Truncate = true;
            var button = this.CreatePopupButton(
                ImageResource.pop_cancelup_lt, 
                ImageResource.pop_canceldown_lt, 
                this.GetWidth(Elements.DescreteInput), 
                icon, 
                buttonText);
            button.Tag = tag;
            // A null handler is allowed and leaves the button without a Clicked subscriber.
            if (clicked != null)
            {
                button.Clicked += clicked;
            }

            return button;
        }

        /// <summary>
        /// Creates the device drawer background.
        /// </summary>
        /// <returns>
        /// A drawable
        /// </returns>
        public CompositeDrawable CreateDeviceDrawerBackground()
        {
            // The same drawer tile is passed for the left, middle and right slices, so the
            // background is uniform at any width.
            return new CompositeDrawable(this[Icons.mini_drawer_tile], this[Icons.mini_drawer_tile], this[Icons.mini_drawer_tile]);
        }

        /// <summary>
        /// Create a shape indicating to the user which device icon is currently selected
        /// </summary>
        /// <param name="isSelected">if set to <c>true</c> [is selected].</param>
        /// <returns>
        /// A Drawable
        /// </returns>
        public Drawable CreateDeviceIconIndicator(bool isSelected)
        {
            // The indicator is a 9x9 square, blue when selected and white otherwise.
            Color paint = isSelected ? Color.Blue : Color.White;
            return new Shape(9, 9, ShapeType.Rectangle, paint);
        }

        /// <summary>
        /// Creates the dialog button.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// A Button
        /// </returns>
        public Button CreateDialogButton(string text)
        {
            // This uses the same 200 px OK-style images as CreateOkButton, but with a
            // caller-supplied label.
            return this.CreatePopupButton(ImageResource.pop_okup_lt, ImageResource.pop_okdown_lt, 200, text);
        }

        /// <summary>
        /// The create dialog close button.
        /// </summary>
        /// <returns>
        /// The create dialog close button.
        /// </returns>
        public Button CreateDialogCloseButton()
        {
            return new Button(
                new Image(this[ImageResource.close_button]), 
                new Image(this[ImageResource.close_button_down]), 
                null, 
                null);
        }

        /// <summary>
        /// Creates a drop down menu background
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <returns>
        /// The drop down background.
        /// </returns>
        public Drawable CreateDropDownBackground(int width, int height)
        {
            // Nine-slice order is top row, middle row, bottom row, each left to right. Null leaves
            // the centre unfilled.
            return new CompositeDrawable(
                this[ImageResource.dropdown_up_lt], 
                this[ImageResource.dropdown_up_tile], 
                this[ImageResource.dropdown_up_rt], 
                this[ImageResource.dropdown_lt_tile], 
                null, 
                this[ImageResource.dropdown_rt_tile], 
                this[ImageResource.dropdown_bottom_lt], 
                this[ImageResource.dropdown_bottom_tile], 
                this[ImageResource.dropdown_bottom_rt]) { Width = width, Height = height };
        }

        /// <summary>
        /// Creates the content background.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="color">
        /// The color.
        /// </param>
        /// <returns>
        /// The background for the content.
        /// </returns>
        public Drawable CreateContentBackground(int width, int height, Color color)
        {
            var background = new Panel(width, height);
            // This is the same nine-slice order as the drop-down background. Scale is turned on
            // before sizing.
            var cd = new CompositeDrawable(
                this[ImageResource.background_top_left], 
                this[ImageResource.background_top_tile], 
                this[ImageResource.background_top_right], 
                this[ImageResource.background_left_tile], 
                null, 
                this[ImageResource.background_right_tile], 
                this[ImageResource.background_bottom_left], 
                this[ImageResource.background_bottom_tile], 
                this[ImageResource.background_bottom_right]);
            cd.Scale = true;
            cd.Width = width;
            cd.Height = height;

            // The top-left corner size is used as the border thickness on every side.
            int edgeWidth = this[ImageResource.background_top_left].Width;
            int edgeHeight = this[ImageResource.background_top_left].Height;

            // The fill is inset by one corner on each side. For example, 300x200 with a 20x20
            // corner gives a 260x160 rectangle at (20, 20).
            var shape = new Shape(
                width - (edgeWidth * 2), height - (edgeHeight * 2), ShapeType.Rectangle, color);
            // The border is added before the fill, so the fill is drawn over the hollow centre.
            background.Add(0, 0, cd);
            background.Add(edgeWidth, edgeHeight, shape);

            return background;
        }

        /// <summary>
        /// Creates the drop down panel.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <returns>
        /// The drop down panel.
        /// </returns>
        public Panel CreateDropDownPanel(int width)
        {
            // This reuses the tested IR button slices as the strip background. The panel height
            // follows the slice height, and the strip is stretched to the requested width.
            var bg = this.CreateButtonUpOrDown(ImageResource.button_ir_tested_lt);
            var panel = new Panel(width, bg.Height);
            bg.Width = panel.Width;
            panel.Add(0, 0, bg);
            return panel;
        }

        /// <summary>
        /// Create Edit Menu Buttons
        /// </summary>
        /// <param name="editIcon">The edit icon.</param>
        /// <param name="label">The label.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <returns>
        /// A menu button
        /// </returns>
        public MenuButton CreateEditBubble(
            Icons editIcon,
            string label = "",
            ContextEvent eventType = ContextEvent.Edit)
        {
            // Special handling for Edit bubble text: it gets loaded from its own font with its own size ...
            var text = string.IsNullOrEmpty(label) ? null : new Text(this.GetFontFor(Elements.ConfirmDialogMessage), label);
            if (text != null)
            {
                // The 0.8 ratio leaves more room for capitals, which are otherwise clipped inside
                // the bubble.
                text.CharacterHeightRatio = 0.8f;       // ... but more relaxed, otherwise is cut-off make capitals rendering in the bubble appear off ...
            }

            return new MenuButton(this, new Image(this[editIcon]), text, eventType);
        }

        /// <summary>
        /// The create input button.
        /// </summary>
        /// <returns>
        /// The cream choice input button
        /// </returns>
        public Button CreateInputButton()
        {
            var normal = new Image(this[ImageResource.input_left]);
            var down = new Image(this[ImageResource.input_left_down]);
            // Both panels take the up image's size, so the up and down images are expected to
            // match.
            var buttonPanelUp = new Panel(normal.Width, normal.Height);
            var buttonPanelDown = new Panel(normal.Width, normal.Height);
            var iconUp = new Image(this[ImageResource.input_icon]);
            var iconDown = new Image(this[ImageResource.input_icon]);
            // The icon is forced to 32x32 (LargeFontSize), whatever its texture size.
            iconUp.Width = iconUp.Height = LargeFontSize;
            iconDown.Width = iconDown.Height = LargeFontSize;
            buttonPanelUp.Add(0, 0, normal);
            // The icon is centred, then nudged 6 px to the right.
            buttonPanelUp.Add(
                buttonPanelUp.CenterX - iconUp.CenterX + 6, buttonPanelUp.CenterY - iconUp.CenterY, iconUp);
            buttonPanelDown.Add(0, 0, down);
            buttonPanelDown.Add(
                buttonPanelDown.CenterX - iconDown.CenterX + 6, buttonPanelDown.CenterY - iconDown.CenterY, iconDown);
            return new Button(buttonPanelUp, buttonPanelDown, null, null);
        }

        /// <summary>
        /// The create input dropdown button.
        /// </summary>
        /// <returns>
        /// The cream choice input dropdown button
        /// </returns>
        public Button CreateInputDropdownButton()
        {
            var image1 = new Image(this[ImageResource.input_right]);
            var image2 = new Image(this[ImageResource.input_right_down]);
            var dropdown1 = new Image(this[ImageResource.dropdown_arrow]);
            var dropdown2 = new Image(this[ImageResource.dropdown_arrow]);
            // Only the pressed state tints the arrow light blue.
            dropdown2.Tint = Color.LightBlue;

            var panel1 = new Panel(image1.Width, image1.Height);
            panel1.Add(0, 0, image1);
            // The arrow is centred horizontally and sits 10 px above the bottom edge.
            panel1.Add(image1.CenterX - dropdown1.CenterX, image1.Bottom - dropdown1.Height - 10, dropdown1);

            var panel2 = new Panel(image1.Width, image1.Height);
            panel2.Add(0, 0, image2);
            // The pressed panel is positioned from image1's geometry, which assumes the up and
            // down images are the same size.
            panel2.Add(image1.CenterX - dropdown2.CenterX, image1.Bottom - dropdown2.Height - 10, dropdown2);

            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// Creates limited size button for IR Transceivers popup
        /// </summary>
        /// <param name="text">The button text.</param>
        /// <param name="green">If true - create green go button, else, creates red back button.</param>
        /// <returns>
        /// The cream choice button
        /// </returns>
        public Button CreateIrBridgesPopupButton(string text, bool green)
        {
            var buttonText = new Text(this.GetFontFor(Elements.IrBridgesPopup), text);
            buttonText.Truncate = true;

            Button button = null; 
            // The green flag picks the OK-style images, otherwise the cancel-style images. Both
            // use the fixed IrBridgesPopup width (250) and no icon.
            if (green)
            {
                button = this.CreatePopupButton(
                    ImageResource.pop_okup_lt,
                    ImageResource.pop_okdown_lt,
                    this.GetWidth(Elements.IrBridgesPopup),
                    null,
                    buttonText);
            }
            else
            {
                button = this.CreatePopupButton(
                    ImageResource.pop_cancelup_lt,
                    ImageResource.pop_canceldown_lt,
                    this.GetWidth(Elements.IrBridgesPopup),
                    null,
                    buttonText);
            }

            return button;
        }

        /// <summary>
        /// The create large combobox button.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="fontSize">
        /// The font size.
        /// </param>
        /// <returns>
        /// The create large combobox button.
        /// </returns>
        public Button CreateLargeComboboxButton(int width, int fontSize)
        {
            var normal = new CompositeDrawable(
                this[Setup.combo2left], this[Setup.combo2tile], this[Setup.combo2right]);
            var down = new CompositeDrawable(
                this[Setup.combo2downleft], this[Setup.combo2downtile], this[Setup.combo2downright]);

            normal.Width = width;
            down.Width = width;

            // This is the same as CreateComboboxButton, but with the combo2 images and always
            // left-aligned text.
            return new Button(normal, down, null, new Text(this.GetFont(fontSize), string.Empty))
                       {
                           Margin = 10, 
                           Padding = 5, 
                           HorizontalAlignment = Alignment.Left
                       };
        }

        /// <summary>
        /// Implements the left 2 right shadow background behavior
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <returns>
        /// The left 2 right shadow background.
        /// </returns>
        public Drawable CreateLeft2RightShadowBackground(int width, int height)
        {
            return new Image(this[ImageResource.left2rightshadow]) { Width = width, Height = height };
        }

        /// <summary>
        /// The create link button.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="font">
        /// The font.
        /// </param>
        /// <returns>
        /// Returns a link button
        /// </returns>
        public Button CreateLinkButton(string text, GLFont font)
        {
            var buttonText = new Text(font, text);
            // The link text uses the theme selection colour, and the button is sized to the text
            // width, with no background images.
            buttonText.Tint = this._selectionColor;
            buttonText.ShowLink = true;
            return new Button(null, null, null, buttonText) { Width = buttonText.Width };
        }

        /// <summary>
        /// Creates the macro button.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <returns>
        /// The macro button.
        /// </returns>
        public Button CreateMacroButton(Image icon)
        {
            // Macro buttons are 140 px wide on screens narrower than 700 px, otherwise 180 px. See
            // GetWidth(MacroItem).
            var up = this.CreateButtonUpOrDown(ImageResource.button_setup_type_lt);
            var down = this.CreateButtonUpOrDown(ImageResource.button_setup_type_down_lt);
            int width = this.GetWidth(Elements.MacroItem);
            up.Width = width;
            down.Width = width;
            return new Button(up, down, icon, null);
        }

        /// <summary>
        /// The create mini IR animation.
        /// </summary>
        /// <returns>
        /// The mini IR animation.
        /// </returns>
        public Animation CreateMiniIRAnimation()
        {
            // The animation is sized from the first frame, and all three frames are placed at the
            // origin. The frames are expected to share that size.
            var animation = new Animation(
                this[ImageResource.mini_ir1].Width, this[ImageResource.mini_ir1].Height);
            animation.Add(0, 0, new Image(this[ImageResource.mini_ir1]));
            animation.Add(0, 0, new Image(this[ImageResource.mini_ir2]));
            animation.Add(0, 0, new Image(this[ImageResource.mini_ir3]));

            return animation;
        }

        /// <summary>
        /// Creates the ok button.
        /// </summary>
        /// <returns>
        /// An okay button
        /// </returns>
        public Button CreateOkButton()
        {
            // The OK button is 200 px wide and uses the localized "Bt_OK" string.
            return this.CreatePopupButton(ImageResource.pop_okup_lt, ImageResource.pop_okdown_lt, 200, NevoResourceManager.GetString("Bt_OK"));
        }

        /// <summary>
        /// Create a Portal Item border box when portal item is selected
        /// </summary>
        /// <param name="width">
        /// box width
        /// </param>
        /// <param name="height">
        /// box height
        /// </param>
        /// <param name="selected">
        /// true if item is selected otherwise false.
        /// </param>
        /// <returns>
        /// border box
        /// </returns>
        public Drawable CreatePortalItemBoxBorder(int width, int height, bool selected)
        {
            // Each slice swaps to its "_overt" variant when the item is selected. The nine-slice
            // order matches the other bordered backgrounds.
            return new CompositeDrawable(
                selected
                    ? this[ImagePortal.select_accessory_top_left_overt]
                    : this[ImagePortal.select_accessory_top_left],
                selected
                    ? this[ImagePortal.select_accessory_top_tile_overt]
                    : this[ImagePortal.select_accessory_top_tile],
                selected
                    ? this[ImagePortal.select_accessory_top_right_overt]
                    : this[ImagePortal.select_accessory_top_right],
                selected
                    ? this[ImagePortal.select_accessory_left_tile_overt]
                    : this[ImagePortal.select_accessory_left_tile],
                null,
                selected
                    ? this[ImagePortal.select_accessory_right_tile_overt]
                    : this[ImagePortal.select_accessory_right_tile],
                selected
                    ? this[ImagePortal.select_accessory_bottom_left_overt]
                    : this[ImagePortal.select_accessory_bottom_left],
                selected
                    ? this[ImagePortal.select_accessory_bottom_tile_overt]
                    : this[ImagePortal.select_accessory_bottom_tile],
                selected
                    ? this[ImagePortal.select_accessory_bottom_right_overt]
                    : this[ImagePortal.select_accessory_bottom_right]) { Width = width, Height = height };
        }

        /// <summary>
        /// Create a portal item grapghic box
        /// </summary>
        /// <param name="width">
        /// box width.
        /// </param>
        /// <param name="height">
        /// box height
        /// </param>
        /// <returns>
        /// graphic box
        /// </returns>
        public Panel CreatePortalGraphicBox(int width, int height)
        {
            // The border images are nine-sliced to the requested size, and a fill rectangle is
            // placed inside them.
            var borderBox = 
                new CompositeDrawable(
                this[ImagePortal.graphic_box_top_left], 
                this[ImagePortal.graphic_box_top_tile],  
                this[ImagePortal.graphic_box_top_right], 
                this[ImagePortal.graphic_box_left_tile],
                null,
                this[ImagePortal.graphic_box_right_tile],
                this[ImagePortal.graphic_box_bottom_left], 
                this[ImagePortal.graphic_box_bottom_tile], 
                this[ImagePortal.graphic_box_bottom_right]); 
            borderBox.Width = width;
            borderBox.Height = height;
            var graphicBox = new Panel(borderBox.Width, borderBox.Height);
            graphicBox.Add(0, 0, borderBox);
                  
            // The fill is one corner smaller than the box and offset by half a corner, which
            // centres it. For example, 200 wide with a 16 px corner gives 184 wide at x = 8.
            var background = new Shape(
                borderBox.Width - this[ImagePortal.graphic_box_top_left].Width,
                borderBox.Height - this[ImagePortal.graphic_box_top_left].Height,
                ShapeType.Rectangle,
                PortalItemBoxBackgroundColor); 
            // The fill is added after the border, so it covers the border's inner half and leaves
            // the outer half visible.
            graphicBox.Add(this[ImagePortal.graphic_box_top_left].Width / 2, this[ImagePortal.graphic_box_top_left].Height / 2, background); 
            return graphicBox; 
        }

        /// <summary>
        /// Creates the popup background.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="title">
        /// The title.
        /// </param>
        /// <returns>
        /// A popup
        /// </returns>
        public Drawable CreatePopupBackground(int width, int height, bool title) 
        {
            // The title flag only swaps the top row. The sides and bottom are shared.
            return new CompositeDrawable(
                title ? this[ImageResource.popup_title_ltup] : this[ImageResource.popup_ltup], 
                title ? this[ImageResource.popup_title_tile] : this[ImageResource.popup_up_tile], 
                title ? this[ImageResource.popup_title_rtup] : this[ImageResource.popup_rtup], 
                this[ImageResource.popup_lt_tile], 
                null, 
                this[ImageResource.popup_rt_tile], 
                this[ImageResource.popup_ltdown], 
                this[ImageResource.popup_bottom_tile], 
                this[ImageResource.popup_rtdown]) { Width = width, Height = height };
        }

        /// <summary>
        /// Creates the popup border box.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="title">if set to <c>true</c> [title].</param>
        /// <returns>
        /// A border box
        /// </returns>
        public Drawable CreatePopupBoxBorder(int width, int height, bool title)
        {
            // This builds exactly the same drawable as CreatePopupBackground for the same
            // arguments.
            return new CompositeDrawable(
                       title ? this[ImageResource.popup_title_ltup] : this[ImageResource.popup_ltup],
                       title ? this[ImageResource.popup_title_tile] : this[ImageResource.popup_up_tile],
                       title ? this[ImageResource.popup_title_rtup] : this[ImageResource.popup_rtup],
                       this[ImageResource.popup_lt_tile],
                       null,
                       this[ImageResource.popup_rt_tile],
                       this[ImageResource.popup_ltdown],
                       this[ImageResource.popup_bottom_tile],
                       this[ImageResource.popup_rtdown]) { Width = width, Height = height };
        }

        /// <summary>
        /// Creates the popup button.
        /// </summary>
        /// <param name="upleft">The up left.</param>
        /// <param name="dnleft">The dn left.</param>
        /// <param name="width">The width.</param>
        /// <param name="label">The label.</param>
        /// <returns>
        /// A popup button
        /// </returns>
        public Button CreatePopupButton(ImageResource upleft, ImageResource dnleft, int width, string label)
        {
            // The up and down images each go through the slice-name rebuild in
            // CreateButtonUpOrDown. The label uses the 18 px font.
            var up = this.CreateButtonUpOrDown(upleft);
            var dn = this.CreateButtonUpOrDown(dnleft);
            up.Width = width;
            dn.Width = width;
            return new Button(up, dn, null, new Text(this._fonts[0][18], label));
        }

        /// <summary>
        /// Creates the popup button.
        /// </summary>
        /// <param name="upleft">The up left.</param>
        /// <param name="dnleft">The dn left.</param>
        /// <param name="width">The width.</param>
        /// <param name="label">The label.</param>
        /// <param name="font">The font.</param>
        /// <returns>
        /// A ,button
        /// </returns>
        public Button CreatePopupButton(ImageResource upleft, ImageResource dnleft, int width, string label, GLFont font)
        {
            var up = this.CreateButtonUpOrDown(upleft);
            var dn = this.CreateButtonUpOrDown(dnleft);
            up.Width = width;
            dn.Width = width;
            return new Button(up, dn, null, new Text(font, label));
        }

        /// <summary>
        /// Creates the popup button.
        /// </summary>
        /// <param name="upleft">The upleft.</param>
        /// <param name="dnleft">The dnleft.</param>
        /// <param name="width">The width.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="label">The label.</param>
        /// <returns>
        /// A button
        /// </returns>
        public Button CreatePopupButton(
            ImageResource upleft, ImageResource dnleft, int width, ImageResource icon, Text label)
        {
            // The icon enum is resolved to an image here, and the work is then passed to the Image
            // overload.
            return this.CreatePopupButton(upleft, dnleft, width, new Image(this[icon]), label);
        }

        /// <summary>
        /// Creates the popup button.
        /// </summary>
        /// <param name="upleft">The upleft.</param>
        /// <param name="dnleft">The dnleft.</param>
        /// <param name="width">The width.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="label">The label.</param>
        /// <returns>
        /// The SmartApp Nevo button.
        /// </returns>
        public Button CreatePopupButton(
            ImageResource upleft, ImageResource dnleft, int width, Image icon, Text label)
        {
            var up = this.CreateButtonUpOrDown(upleft);
            var dn = this.CreateButtonUpOrDown(dnleft);
            up.Width = width;
            dn.Width = width;
            // When both an icon and a label are present, the label gets the width left after the
            // icon and 20 px of spacing. For example, 300 − 32 − 20 = 248.
            if (icon != null && label != null)
            {
                label.Width = width - icon.Width - 20;
            }
            
            // This overload returns a NevoButton, while the string-label overloads return a plain
            // Button.
            return new NevoButton(up, dn, icon, label);
        }

        /// <summary>
        /// Creates the power drop down button.
        /// </summary>
        /// <returns>
        /// A drop down button.
        /// </returns>
        public Button CreatePowerDropDownButton()
        {
            var image1 = new Image(this[ImageResource.powerdropdownup]);
            var image2 = new Image(this[ImageResource.powerdropdowndown]);
            var dropdown1 = new Image(this[ImageResource.dropdown_arrow]);
            var dropdown2 = new Image(this[ImageResource.dropdown_arrow]);
            dropdown2.Tint = Color.LightBlue;

            var panel1 = new Panel(image1.Width, image1.Height);
            panel1.Add(0, 0, image1);
            panel1.Add(image1.CenterX - dropdown1.CenterX, image1.Bottom - dropdown1.Height - 10, dropdown1);

            var panel2 = new Panel(image1.Width, image1.Height);
            panel2.Add(0, 0, image2);
            panel2.Add(image1.CenterX - dropdown2.CenterX, image1.Bottom - dropdown2.Height - 10, dropdown2);

            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// Creates the power off button.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>
        /// Returns a power off button
        /// </returns>
        public Button CreatePowerOffButton(int width, int height)
        {
            var image1 = new Image(this[ImageResource.off]);
            var image2 = new Image(this[ImageResource.off]);
            var lbl = NevoResourceManager.GetString("DiscreetPowerOffLabel");
            var label1 = new Label(new Text(GetFontFor(Elements.MenuBar), lbl), width, height);
            var label2 = new Label(new Text(GetFontFor(Elements.MenuBar), lbl), width, height);

            var panel1 = new Panel(width, height);
            // A transparent rectangle gives the up state a full-size hit area with no visible
            // fill.
            panel1.Add(0, 0, new Shape(width, height, ShapeType.Rectangle, Color.Transparent));
            // The image sits 10 px from the left edge. The label spans the whole width at x = 0,
            // so its own alignment decides where the text lands over the image.
            panel1.Add(10, panel1.CenterY - image1.CenterY, image1);
            panel1.Add(0, panel1.CenterY - label1.CenterY, label1);

            var panel2 = new Panel(width, height);
            // The pressed state fills with the selected-item blue.
            panel2.Add(0, 0, new Shape(width, height, ShapeType.Rectangle, ItemSelectedBackgroundColor));
            panel2.Add(10, panel2.CenterY - image2.CenterY, image2);
            panel2.Add(0, panel2.CenterY - label2.CenterY, label2);
            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// The create power off button.
        /// </summary>
        /// <returns>
        /// A power off button
        /// </returns>
        public Button CreatePowerOffButton()
        {
            var image1 = new Image(this[ImageResource.powerrightup]);
            var image2 = new Image(this[ImageResource.powerrightdown]);

            var panel1 = new Panel(image1.Width, image1.Height);
            var panel2 = new Panel(image1.Width, image1.Height);
            // Two separate Label instances are built, one per state, because each panel needs its
            // own child.
            var label1 =
                new Label(
                    new Text(this.GetFont(14), NevoResourceManager.GetString("DiscreetPowerOffLabel")), image1.Width, image1.Height);             
            var label2 =
                new Label(
                    new Text(this.GetFont(14), NevoResourceManager.GetString("DiscreetPowerOffLabel")), image1.Width, image1.Height);
            panel1.Add(0, 0, image1);
            // The label is centred and then shifted 3 px to the left.
            panel1.Add(panel1.CenterX - label1.CenterX - 3, panel1.CenterY - label1.CenterY, label1);
            panel2.Add(0, 0, image2);
            panel2.Add(panel2.CenterX - label2.CenterX - 3, panel2.CenterY - label2.CenterY, label2);
            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// The create power on button.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>
        /// The create power on button.
        /// </returns>
        public Button CreatePowerOnButton(int width, int height)
        {
            // This is the same layout as the sized power-off button, with the "on" image and
            // label.
            var image1 = new Image(this[ImageResource.on]);
            var image2 = new Image(this[ImageResource.on]);
            var lbl = NevoResourceManager.GetString("DiscreetPowerOnLabel");

            var label1 = new Label(new Text(GetFontFor(Elements.MenuBar), lbl), width, height);
            var label2 = new Label(new Text(GetFontFor(Elements.MenuBar), lbl), width, height);
            var panel1 = new Panel(width, height);
            panel1.Add(0, 0, new Shape(width, height, ShapeType.Rectangle, Color.Transparent));
            panel1.Add(10, panel1.CenterY - image1.CenterY, image1);
            panel1.Add(0, panel1.CenterY - label1.CenterY, label1);

            var panel2 = new Panel(width, height);
            panel2.Add(0, 0, new Shape(width, height, ShapeType.Rectangle, ItemSelectedBackgroundColor));
            panel2.Add(10, panel2.CenterY - image2.CenterY, image2);
            panel2.Add(0, panel2.CenterY - label2.CenterY, label2);
            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// The create power on button.
        /// </summary>
        /// <returns>
        /// The power on button
        /// </returns>
        public Button CreatePowerOnButton()
        {
            return new Button(
                new Image(this[ImageResource.powerleftup]), 
                new Image(this[ImageResource.powerleftdown]), 
                null, 
                new Text(this.GetFont(14), NevoResourceManager.GetString("DiscreetPowerOnLabel")));
        }

        /// <summary>
        /// The create power toggle button.
        /// </summary>
        /// <returns>
        /// The power toggle button
        /// </returns>
        public Button CreatePowerToggleButton()
        {
            var image1 = new Image(this[ImageResource.powertoggleup]);
            var image2 = new Image(this[ImageResource.powertoggledown]);

            var panel1 = new Panel(image1.Width, image1.Height);
            var panel2 = new Panel(image1.Width, image1.Height);

            var icon1 = new Image(this[ImageResource.power_icon]);
            var icon2 = new Image(this[ImageResource.power_icon]);
            // The power icon is forced to 32x32 and placed 6 px right of centre, matching
            // CreateInputButton.
            icon1.Width = icon1.Height = LargeFontSize;
            icon2.Width = icon2.Height = LargeFontSize;
            panel1.Add(0, 0, image1);
            panel1.Add(panel1.CenterX - icon1.CenterX + 6, panel1.CenterY - icon1.CenterY, icon1);
            panel2.Add(0, 0, image2);
            panel2.Add(panel2.CenterX - icon2.CenterX + 6, panel2.CenterY - icon2.CenterY, icon2);
            return new Button(panel1, panel2, null, null);
        }

        /// <summary>
        /// The create red popup button.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="font">
        /// The font.
        /// </param>
        /// <returns>
        /// The create red popup button.
        /// </returns>
        public Button CreateRedPopupButton(int width, string label, GLFont font)
        {
            var normal = new CompositeDrawable(
                this[Setup.pop_redup_lt], this[Setup.pop_redup_tile], this[Setup.pop_redup_rt]);
            var down = new CompositeDrawable(
                this[Setup.pop_reddown_lt], this[Setup.pop_reddown_tile], this[Setup.pop_reddown_rt]);

            normal.Width = width;
            down.Width = width;
            
            return new Button(normal, down, null, new Text(font, label));
        }

        /// <summary>
        /// Implements the right to left shadow background behaviour
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <returns>
        /// The shadow behind the screen
        /// </returns>
        public Drawable CreateRight2LeftShadowBackground(int width, int height)
        {
            return new Image(this[ImageResource.right2leftshadow]) { Width = width, Height = height };
        }

        /// <summary>
        /// The create select list background.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>
        /// A image with the border to select a list of itens.
        /// </returns>
        public Drawable CreateSelectListBackground(int width, int height)
        {
            // The requested size is the inner content size. The border widths are added on top, so
            // for example 300 content with 10 px side tiles gives a 320 px wide drawable.
            var listBg = new CompositeDrawable(
                this[Setup.list_border_top_left],
                this[Setup.list_border_top_tile],
                this[Setup.list_border_top_right],
                this[Setup.list_border_left_tile],
                null,
                this[Setup.list_border_right_tile],
                this[Setup.list_border_bottom_left],
                this[Setup.list_border_bottom_tile],
                this[Setup.list_border_bottom_right])
            {
                Width =
                    width + this[Setup.list_border_left_tile].Width
                    + this[Setup.list_border_right_tile].Width,
                Height =
                    height + this[Setup.list_border_top_tile].Height
                    + this[Setup.list_border_bottom_tile].Height
            };

            return listBg;
        }

        /// <summary>
        /// Creates the settings button.
        /// </summary>
        /// <exception cref="NotImplementedException">
        /// No settings buttons
        /// </exception>
        /// <returns>
        /// The settings button
        /// </returns>
        public Button CreateSettingsButton()
        {
            // Every call throws NotImplementedException.
            throw new NotImplementedException("No settings buttons");
        }

        /// <summary>
        /// Create a Slider to use as a Settings button
        /// </summary>
        /// <returns>
        /// A slider to use as Settings button
        /// </returns>
        public Slider CreateSettingsSlider()
        {
            // Fixed 200x30 track and 30x30 thumb made from plain coloured shapes: gray, blue and
            // red.
            return new Slider(
                new Shape(200, 30, ShapeType.Rectangle, Color.Gray),
                new Shape(200, 30, ShapeType.Rectangle, Color.Blue),
                new Shape(30, 30, ShapeType.Rectangle, Color.Red));
        }

        /// <summary>
        /// The create setup IR animation.
        /// </summary>
        /// <returns>
        /// The setup IR animation.
        /// </returns>
        public Animation CreateSetupIRAnimation()
        {
            var animation = new Animation(
                this[ImageResource.irsignal1].Width, this[ImageResource.irsignal1].Height);
            animation.Add(0, 0, new Image(this[ImageResource.irsignal1]));
            animation.Add(0, 0, new Image(this[ImageResource.irsignal2]));
            animation.Add(0, 0, new Image(this[ImageResource.irsignal3]));

            return animation;
        }

        /// <summary>
        /// The create small popup button.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="font">
        /// The font.
        /// </param>
        /// <returns>
        /// The create small popup button.
        /// </returns>
        public Button CreateSmallPopupButton(int width, string label, GLFont font)
        {
            var normal = new CompositeDrawable(
                this[ImageResource.skip_button_left],
                this[ImageResource.skip_button_tile],
                this[ImageResource.skip_button_right]);
            var down = new CompositeDrawable(
                this[ImageResource.skip_button_left_down],
                this[ImageResource.skip_button_tile_down],
                this[ImageResource.skip_button_right_down]);

            normal.Width = width;
            down.Width = width;
            
            return new Button(normal, down, null, new Text(font, label));
        }

        /// <summary>
        /// The create switch button.
        /// </summary>
        /// <returns>
        /// A switch button
        /// </returns>
        public Switch CreateSwitchButton()
        {
            return new Switch(
                new Image(this[Setup.switch_base_off]), 
                new Image(this[Setup.switch_base_on]), 
                new Image(this[Setup.switch_handle]));
        }

        /// <summary>
        /// Creates the tested CodeSetTest button.
        /// </summary>
        /// <param name="functionId">
        /// The function id.
        /// </param>
        /// <param name="functionLabel">
        /// The function label.
        /// </param>
        /// <returns>
        /// A CodeSetTest button.
        /// </returns>
        public CodeSetTestButton CreateTestedIrButton(int functionId, Text functionLabel)
        {
            CompositeDrawable upDrawn = this.CreateButtonUpOrDown(ImageResource.button_ir_tested_lt);
            CompositeDrawable downDrawn = this.CreateButtonUpOrDown(ImageResource.button_ir_tested_down_lt);
            int width = this.GetWidth(Elements.TestedSetupIrButton);
            // The label is truncated to the button width minus ButtonTextToImageEdgeOffset. For
            // example, 200 − 30 = 170 px.
            functionLabel.Truncate = true;
            functionLabel.Width = width - ButtonTextToImageEdgeOffset;
            upDrawn.Width = width;
            downDrawn.Width = width;
            return new CodeSetTestButton(functionId, upDrawn, downDrawn, null, functionLabel) { Padding = 0 };
        }

        /// <summary>
        /// Creates the test CodeSetTest button.
        /// </summary>
        /// <param name="functionId">
        /// The function id.
        /// </param>
        /// <param name="functionLabel">
        /// The function label.
        /// </param>
        /// <param name="isTransparent">
        /// if set to <c>true</c> [is transparent].
        /// </param>
        /// <returns>
        /// A CodeSetTest button.
        /// </returns>
        public CodeSetTestButton CreateTestIrButton(int functionId, Text functionLabel, bool isTransparent)
        {
            Drawable upDrawn = this.CreateButtonUpOrDown(ImageResource.button_ir_lt);
            Drawable downDrawn = this.CreateButtonUpOrDown(ImageResource.button_ir_down_lt);
            int width = this.GetWidth(Elements.SetupIrButton);
            functionLabel.Truncate = true;
            functionLabel.Width = width - ButtonTextToImageEdgeOffset;
            // In transparent mode one transparent shape replaces both states. It keeps the height
            // of the normal image.
            if (isTransparent)
            {
                var st = new Shape(width, upDrawn.Height, ShapeType.Rectangle, Color.Transparent);
                upDrawn = st;
                downDrawn = st;
            }

            // Width is set after the possible swap, so it applies to whichever drawable is used.
            upDrawn.Width = width;
            downDrawn.Width = width;

            var button = new CodeSetTestButton(functionId, upDrawn, downDrawn, null, functionLabel) { Padding = 0 };
            
            return button;
        }

        /// <summary>
        /// The create toggle.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// A toggle theme
        /// </returns>
        public Toggle CreateToggle(Text text)
        {
            var offImage = new Image(this[ImageResource.radiobutton_off]);
            var onImage = new Image(this[ImageResource.radiobutton_on]);

            return new Toggle(offImage, onImage, null, text);
        }

        /// <summary>
        /// Implements the top 2 bottom shadow background behavior
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <returns>
        /// The top 2 bottom shadow background.
        /// </returns>
        public Drawable CreateTop2BottomShadowBackground(int width, int height)
        {
            return new Image(this[ImageResource.top2bottomshadow]) { Width = width, Height = height };
        }

        /// <summary>
        /// Creates the tour page indicator.
        /// </summary>
        /// <param name="isSelected">
        /// The is selected.
        /// </param>
        /// <returns>
        /// The tour page indicator.
        /// </returns>
        public Drawable CreateTourPageIndicator(bool isSelected)
        {
            // The grey image is the off state and the white image the on state. IsPressed reflects
            // which tour page is current.
            return new Toggle(
                new Image(this[ImageResource.circle_grey]), 
                new Image(this[ImageResource.circle_white]), 
                null, 
                null, 
                Orientation.HORIZONTAL) { IsPressed = isSelected };
        }

        /// <summary>
        /// The create wizard back button.
        /// </summary>
        /// <returns>
        /// The wizard back button
        /// </returns>
        public Button CreateWizardBackButton()
        {
            return new Button(
                new Image(this[ImageResource.back_button]), 
                new Image(this[ImageResource.back_button_down]), 
                null, 
                null);
        }

        /// <summary>
        /// The create wizard button.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="icon">
        /// The icon.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <param name="clicked">
        /// The clicked.
        /// </param>
        /// <returns>
        /// The wizard button
        /// </returns>
        public Button CreateWizardButton(string text, Image icon, object tag, ButtonDelegate clicked)
        {
            // Setup-button font and fixed SetupButton width (300). The text is truncated to fit.
            var buttonText = new Text(this.GetFontFor(Elements.SetupButton), text);
            buttonText.Truncate = true;
            var button = this.CreatePopupButton(
                ImageResource.button_setup_type_lt,
                ImageResource.button_setup_type_down_lt, 
                this.GetWidth(Elements.SetupButton), 
                icon, 
                buttonText);
            button.Tag = tag;
            if (clicked != null)
            {
                button.Clicked += clicked;
            }

            return button;
        }

        /// <summary>
        /// The create wizard green button.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="icon">
        /// The icon.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <param name="clicked">
        /// The clicked.
        /// </param>
        /// <returns>
        /// A Wizard Button
        /// </returns>
        public Button CreateWizardGreenButton(string text, Image icon, object tag, ButtonDelegate clicked)
        {
            var buttonText = new Text(this.GetFontFor(Elements.SetupButton), text);
            // Unlike the other wizard buttons, the green button does not truncate its text.
            buttonText.Truncate = false;
            var button = this.CreatePopupButton(
                ImageResource.button_setup_lt,
                ImageResource.button_setup_lt_down,
                this.GetWidth(Elements.SetupButton),
                icon,
                buttonText);
            button.Tag = tag;
            if (clicked != null)
            {
                button.Clicked += clicked;
            }

            return button;
        }

        /// <summary>
        /// The create wizard next button.
        /// </summary>
        /// <returns>
        /// The create wizard next button.
        /// </returns>
        public Button CreateWizardNextButton()
        {
            return new Button(
                new Image(this[Setup.forward_button]), 
                new Image(this[Setup.forward_button_down]), 
                null, 
                null);
        }

        /// <summary>
        /// The create wizard not work button.
        /// </summary>
        /// <returns>
        /// The create wizard not work button.
        /// </returns>
        public Button CreateWizardNotWorkButton()
        {
            return new Button(
                new Image(this[ImageResource.button_setup_notwork]), 
                new Image(this[ImageResource.button_setup_notwork_down]), 
                null, 
                null);
        }

        /// <summary>
        /// The create wizard small button.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="icon">
        /// The icon.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <param name="clicked">
        /// The clicked.
        /// </param>
        /// <returns>
        /// The create wizard small button.
        /// </returns>
        public Button CreateWizardSmallButton(string text, Image icon, object tag, ButtonDelegate clicked)
        {
            var buttonText = new Text(this.GetFontFor(Elements.SetupButton), text);
            buttonText.Truncate = true;
            // Despite the name, this uses the same 300 px SetupButton width as the other wizard
            // buttons, only with the cancel-style images.
            var button = this.CreatePopupButton(
                ImageResource.pop_cancelup_lt,
                ImageResource.pop_canceldown_lt, 
                this.GetWidth(Elements.SetupButton), 
                icon, 
                buttonText);
            button.Tag = tag;
            if (clicked != null)
            {
                button.Clicked += clicked;
            }

            return button;
        }

        /// <summary>
        /// The create wizard works button.
        /// </summary>
        /// <returns>
        /// The create wizard works button.
        /// </returns>
        public Button CreateWizardWorksButton()
        {
            return new Button(
                new Image(this[ImageResource.button_setup_work]), 
                new Image(this[ImageResource.button_setup_work_down]), 
                null, 
                null);
        }

        /// <summary>
        /// The get device icon.
        /// </summary>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// The get device icon.
        /// </returns>
        public Image GetDeviceIcon(string type)
        {
            Texture texture = null;
            if (!string.IsNullOrEmpty(type))
            {
                // Commas are stripped, so "C,S" is read as "CS".
                string withoutDelimiters = type;
                foreach (string deviceDelimater in _deviceDelimiters)
                {
                    withoutDelimiters = withoutDelimiters.Replace(deviceDelimater, string.Empty);
                }

                // Characters are tried left to right, and the first one found in any map key
                // decides. "CS" gives the cable icon, and "R" or "M" both match the "RM" key and
                // give the receiver icon. No single letter appears in two keys, so the map's
                // enumeration order does not matter.
                for (int i = 0; i < withoutDelimiters.Length; i++)
                {
                    foreach (var item in _deviceIconMap)
                    {
                        if (item.Key.Contains(withoutDelimiters[i].ToString()))
                        {
                            texture = this[item.Value];
                            break;
                        }
                    }

                    if (texture != null)
                    {
                        break;
                    }
                }
            }

            // Null, empty or unmatched types fall back to the TV icon.
            if (texture == null)
            {
                texture = this[DeviceIcons.tv_icon];
            }

            // The icon is always sized to the Icons element, which is 32x32.
            return new Image(texture) { Width = this.GetWidth(Elements.Icons), Height = this.GetHeight(Elements.Icons) };
        }

        /// <summary>
        /// Gets the type of the device icon.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        /// A device icon type.
        /// </returns>
        public DeviceIcons GetDeviceIconType(string type)
        {
            // This uses the same matching as GetDeviceIcon, but returns the enum value instead of
            // a sized image. The TV icon is the fallback.
            DeviceIcons icon = DeviceIcons.tv_icon;

            if (!string.IsNullOrEmpty(type))
            {
                string withoutDelimiters = type;
                foreach (string deviceDelimater in _deviceDelimiters)
                {
                    withoutDelimiters = withoutDelimiters.Replace(deviceDelimater, string.Empty);
                }

                bool found = false;
                for (int i = 0; i < withoutDelimiters.Length; i++)
                {
                    foreach (var item in _deviceIconMap)
                    {
                        if (item.Key.Contains(withoutDelimiters[i].ToString()))
                        {
                            icon = item.Value;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            return icon;
        }

        /// <summary>
        /// The get device image resource.
        /// </summary>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// The get device image resource.
        /// </returns>
        public IEnumerable<Icons> GetDeviceImageResource(string type)
        {
            // Matching is against keys such as "A,R,M". Because commas were removed from the
            // input, only letters are compared. "R" and "M" give the audio set, "C" and "S" give
            // the box set.
            if (!string.IsNullOrEmpty(type))
            {
                string withoutDelimiters = type;
                foreach (string deviceDelimater in _deviceDelimiters)
                {
                    withoutDelimiters = withoutDelimiters.Replace(deviceDelimater, string.Empty);
                }

                for (int i = 0; i < withoutDelimiters.Length; i++)
                {
                    int totalLetters = 0;
                    foreach (var item in _deviceImageMap)
                    {
                        if (item.Key.Contains(withoutDelimiters[i].ToString()))
                        {
                            // The shared list returned here is a fresh List built by the property
                            // getter, so callers may change it without affecting other callers.
                            return item.Value;
                        }

                        totalLetters++;
                    }
                }
            }

            // Null, empty or unmatched types give the TV set.
            return TvTypeIcons;
        }

        /// <summary>
        /// The get font.
        /// </summary>
        /// <param name="size">
        /// The size.
        /// </param>
        /// <returns>
        /// The FENTETRO.Nevo.Controls.GLFont.
        /// </returns>
        public GLFont GetFont(int size)
        {
            GLFont font = null;
            // Sizes 8 to 22 map straight to their slot. 32 maps to slot 23. Any other size returns
            // null. This requires Add to have been called first.
            if (size >= MinimumFontSize && size <= MaximumFontSize)
            {
                font = this._fonts[0][size];
            }
            else if (size == LargeFontSize)
            {
                font = this._fonts[0][23];
            }

            return font;
        }

        /// <summary>
        /// The get font for.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The FENTETRO.Nevo.Controls.GLFont.
        /// </returns>
        public GLFont GetFontFor(Elements element)
        {
            // All sizes come from the first font set added. An unlisted element gets the 18 px
            // font.
            switch (element)
            {
                case Elements.MenuBar:
                    return this._fonts[0][14];
                case Elements.Control:
                    return this._fonts[0][20];
                case Elements.Icons:
                    return this._fonts[0][18];
                case Elements.DeviceItem:
                    return this._fonts[0][14];
                case Elements.WaitDialogText:
                    return this._fonts[0][14];
                case Elements.DeviceDrawer:
                    return this._fonts[0][12];
                case Elements.VolumeDrawer:
                    return this._fonts[0][14];
                case Elements.SetupTitle:
                    return this._fonts[0][16];
                case Elements.SetupInstruction:
                    return this._fonts[0][14];
                case Elements.SetupButton:
                    return this._fonts[0][18];
                case Elements.SetupBackButton:
                    return this._fonts[0][12];
                case Elements.SetupIrButton:
                    return this._fonts[0][14];
                case Elements.PopupText:
                    return this._fonts[0][16];
                case Elements.InputText:
                    // Each call returns a new clone with spacing 2, so the shared 14 px font is
                    // never changed.
                    GLFont textInputfont = this._fonts[0][14].Clone(this._fonts[0][14].Size);
                    textInputfont.Spacing = 2;
                    return textInputfont;
                case Elements.Hint:
                    return this._fonts[0][14];
                case Elements.Other:
                    return this._fonts[0][16];
                case Elements.ConfirmDialogTitle:
                    return this._fonts[0][18];
                case Elements.ConfirmDialogMessage:
                    return this._fonts[0][14];
                case Elements.PopupButton:
                    return this._fonts[0][14];
                case Elements.AlphabetIndex:
                    // Slot 23 is the 32 px large font.
                    return this._fonts[0][23];
                case Elements.TabControl:
                    return this._fonts[0][14];
                case Elements.GuideTimeSlot:
                    return this._fonts[0][16];
                case Elements.IrBridgesPopup:
                    return this._fonts[0][18];
                case Elements.BlasterCaption:
                    return this._fonts[0][12];
                case Elements.IrBridgesPopupText:
                    return this._fonts[0][14];
                case Elements.WizardCaption:
                    return this._fonts[0][18];
                default:
                    return this._fonts[0][18];
            }
        }

        /// <summary>
        /// The get font for.
        /// </summary>
        /// <param name="obj">
        /// The drawable object.
        /// </param>
        /// <returns>
        /// The FENTETRO.Nevo.Controls.GLFont.
        /// </returns>
        public GLFont GetFontFor(Drawable obj)
        {
            // Checks run in order and the first match wins. A type deriving from two of the listed
            // types gets the font of the earlier check.
            if (obj is DeviceItem)
            {
                return this._fonts[0][14];
            }

            if (obj is FENTETRO.Nevo.Views.DeviceDrawerView)
            {
                return this._fonts[0][14];
            }

            if (obj is FENTETRO.Nevo.Views.ControlPanel)
            {
                return this._fonts[0][18];
            }

            if (obj is FENTETRO.Nevo.Views.DeviceListHorizontalView)
            {
                return this._fonts[0][14];
            }

            if (obj is FENTETRO.Nevo.Views.ProgramGuide.Landscape.SelectProviderWizardStepLandscapeView)
            {
                return this._fonts[0][16];
            }

            if (obj is ButtonGroup)
            {
                // ButtonGroup uses slot 22, the largest regular size.
                return this._fonts[0][MaximumFontSize];
            }

            if (obj is FENTETRO.Nevo.Abstract.NevoSmartAppViewBase)
            {
                return this._fonts[0][18];
            }
            
            if (obj is Views.CodeTestRemoteView)
            {
                return this._fonts[0][14];
            }
            
            if (obj is FENTETRO.Nevo.Controls.PowerInputPanel.PowerInputPopup)
            {
                return this._fonts[0][14];
            }

            if (obj is FENTETRO.Nevo.Views.VolumeDrawerView)
            {
                return this._fonts[0][18];
            }

            if (obj is FENTETRO.Nevo.Abstract.SettingsPageBase)
            {
                return this._fonts[0][14];
            }

            // Transport Group Landscape - guess I forgot this detail that a group may have different font sizes 
            //// based om contents!
            if (obj is GroupedDropDownButton)
            {
                return this._fonts[0][14];
            }

            // Any drawable not matched above gets the 20 px font.
            return this._fonts[0][20];
        }

        /// <summary>
        /// The get height.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <returns>
        /// The get height.
        /// </returns>
        public int GetHeight(Elements panel)
        {
            switch (panel)
            {
                case Elements.DeviceItem:
                    // A device item is as tall as the tv1black icon plus the device label strip.
                    return this[Icons.tv1black].Height + this[ImageResource.devicelabel].Height;
                case Elements.Icons:
                    return LargeFontSize;
                case Elements.Control:
                    return 436;
                default:
                    // Elements without a set height get 100.
                    return 100;
            }
        }

        /// <summary>
        /// Return the device icon specified by iconName.
        /// </summary>
        /// <param name="iconName">
        /// String name referencing the icon.
        /// </param>
        /// <returns>
        /// The icon texture specified by iconName. 
        /// </returns>
        public DeviceIcons GetRoomEnumIcon(string iconName)
        {
            // Null, blank or unparsable names give the living-room icon.
            DeviceIcons d = DeviceIcons.living;
            if (!string.IsNullOrWhiteSpace(iconName))
            {
                try
                {
                    // Parsing ignores case, so "Kitchen" and "kitchen" both work. Enum.Parse also
                    // accepts numeric strings.
                    d = (DeviceIcons)Enum.Parse(typeof(DeviceIcons), iconName, true);
                }
                catch
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(string.Format("Can't parse enum from specified iconName '{0}'", iconName));
                }
            }
            return d;
        }

        public Texture GetRoomIcon(string iconName)
        {
            // Unknown names resolve to the living-room icon, so this always returns a texture.
            return this[this.GetRoomEnumIcon(iconName)];
        }

        /// <summary>
        /// The get selection color.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <returns>
        /// The get selection color.
        /// </returns>
        public Color GetSelectionColor(Elements panel)
        {
            // The panel argument is not used, so every element gets the same selection colour.
            return this._selectionColor;
        }

        /// <summary>
        /// The get shortcut icon.
        /// </summary>
        /// <param name="iconType">
        /// The icon type.
        /// </param>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="ico">
        /// The ico.
        /// </param>
        /// <returns>
        /// The FENTETRO.Nevo.Controls.Image.
        /// </returns>
        public Image GetShortcutIcon(string iconType, string label, out DeviceIcons ico)
        {
            Texture texture = null;
            // ico is set before parsing, so a failed parse leaves it at shortcuts_alloff, matching
            // the fallback texture.
            ico = DeviceIcons.shortcuts_alloff;

            if (!string.IsNullOrEmpty(iconType))
            {
                try
                {
                    // Parsing ignores case, and a successful parse also sets the out value to the
                    // parsed icon.
                    ico = (DeviceIcons)Enum.Parse(typeof(DeviceIcons), iconType, true);
                    texture = this[ico];
                }
                catch (Exception ex)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                    texture = this[DeviceIcons.shortcuts_alloff];
                }
            }
            else
            {
                // Without an icon type, the label is compared with the localized default-shortcut
                // names. A label matching none of them keeps the all-off icon.
                if (label == NevoResourceManager.GetString("DefaultShortcut_AllOff"))
                {
                    ico = DeviceIcons.shortcuts_alloff;
                }
                else if (label == NevoResourceManager.GetString("DefaultShortcut_ListMusic"))
                {
                    ico = DeviceIcons.shortcuts_listenmusic;
                }
                else if (label == NevoResourceManager.GetString("DefaultShortcut_PlayGame"))
                {
                    ico = DeviceIcons.shortcuts_playgame;
                }
                else if (label == NevoResourceManager.GetString("DefaultShortcut_WatchTV"))
                {
                    ico = DeviceIcons.shortcuts_tv;
                }
                else if (label == NevoResourceManager.GetString("DefaultShortcut_WatchMovie"))
                {
                    ico = DeviceIcons.shortcuts_watchmovie;
                }

                texture = this[ico];
            }

            var result = new Image(texture);
            Drawable r = result;
            // Shortcut icons are always square, at the ShortcutIcon width (96).
            r.Width = r.Height = this.GetWidth(Elements.ShortcutIcon);
            return result;
        }

        /// <summary>
        /// Gets the UCE activity icon.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <returns>
        /// The uce activity icon.
        /// </returns>
        public Setup GetUCEActivityIcon(Device device)
        {
            // Modes not listed, including 2, keep uce_tv.
            Setup uce = Setup.uce_tv;
            var mode = FENTETRO.Nevo.Config.UCEConstants.GetActivityModeKey((device).UCEId);
            switch (mode)
            {
                case 1:
                    uce = Setup.uce_tv;
                    break;
                case 3:
                    uce = Setup.uce_dvd;
                    break;
                case 4:
                    uce = Setup.uce_media;
                    break;
                case 5:
                    uce = Setup.uce_game;
                    break;
                case 6:
                    uce = Setup.uce_music;
                    break;
            }

            return uce;
        }

        /// <summary>
        /// Gets the UCE activity small icon.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// The uce activity small icon.
        /// </returns>
        public Image GetUCEActivitySmallIcon(Device device)
        {
            // This uses the same mode numbers as GetUCEActivityIcon, but maps them to small device
            // icons, with the TV icon for unlisted modes.
            DeviceIcons ico = DeviceIcons.tv_icon;
            var mode = FENTETRO.Nevo.Config.UCEConstants.GetActivityModeKey((device).UCEId);
            switch (mode)
            {
                case 1:
                    ico = DeviceIcons.tv_icon;
                    break;
                case 3:
                    ico = DeviceIcons.dvd_icon;
                    break;
                case 4:
                    ico = DeviceIcons.tivo_icon;
                    break;
                case 5:
                    ico = DeviceIcons.home_icon;
                    break;
                case 6:
                    ico = DeviceIcons.amplifier_icon;
                    break;
            }
            // The image is sized to the 32x32 Icons element.
            return new Image(this[ico]) { Width = this.GetWidth(Elements.Icons), Height = this.GetHeight(Elements.Icons) };
        }

        /// <summary>
        /// The get width.
        /// </summary>
        /// <param name="panel">
        /// The panel.
        /// </param>
        /// <returns>
        /// The get width.
        /// </returns>
        public int GetWidth(Elements panel)
        {
            switch (panel)
            {
                case Elements.DeviceItem:
                    // A device item is 20 px wider than the tv1black icon.
                    return this[Icons.tv1black].Width + 20;
                case Elements.Icons:
                    return LargeFontSize;
                case Elements.SetupButton:
                    return 300;
                case Elements.SetupIrButton:
                    return 200;
                case Elements.TestedSetupIrButton:
                    return 200;
                case Elements.MenuBar:
                    return 300;
                case Elements.DescreteInput:
                    return 238;
                case Elements.MacroItem:
                    // The width depends on the live app width read on each call, so it is not
                    // fixed once at startup.
                    return NevoSmart.Instance.Width < 700 ? 140 : 180;
                case Elements.ShortcutIcon:
                    return 96;
                case Elements.ChanButton:
                    return 105; 
                case Elements.IrBridgesPopup:
                    return 250;
                default:
                    // Elements without a set width get 100.
                    return 100;
            }
        }

        /// <summary>
        /// The update imported device info.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        public void UpdateImportedDeviceInfo(Device device)
        {
            // Null devices and empty code sets are left unchanged.
            if (device != null && !string.IsNullOrEmpty(device.CodeSet))
            {
                // Only the first character of CodeSet is examined.
                switch (device.CodeSet[0])
                {
                    case 'T':
                        // Only TV, Movie (Y) and VCR set Label and Name. The other types change
                        // the icon only.
                        device.Label = device.Name = "TV";
                        device.Icon = Icons.tv1black.ToString();
                        break;
                    case 'A':
                    case 'R':
                    case 'M':
                    // 'N' gets the audio icon here, while GetDeviceImageResource maps 'N' to va1.
                    case 'N':
                        device.Icon = Icons.audio1black.ToString();
                        break;
                    case 'C':
                    case 'S':
                        device.Icon = Icons.box1.ToString();
                        break;
                    case 'D':
                        device.Icon = Icons.cd1.ToString();
                        break;
                    case 'Y':
                        device.Label = device.Name = "Movie";
                        device.Icon = Icons.dvd1silver.ToString();
                        break;
                    case 'V':
                        device.Label = device.Name = "VCR Player";
                        device.Icon = Icons.vcrblack.ToString();
                        break;
                    // Other leading characters leave the device untouched.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Mini remote images enumeration
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum MiniRemote
        {
            /// <summary>
            /// The mini remote.
            /// </summary>
            miniremote, 

            /// <summary>
            /// The keyboard icon.
            /// </summary>
            keyboard_icon, 

            /// <summary>
            /// The mini remote menukeys.
            /// </summary>
            miniremote_menukeys, 

            /// <summary>
            /// The mini remote transportkeys.
            /// </summary>
            miniremote_transportkeys, 

            /// <summary>
            /// The mini remote digitkeys.
            /// </summary>
            miniremote_digitkeys, 

            /// <summary>
            /// The mini remote advanced.
            /// </summary>
            miniremote_advanced, 

            /// <summary>
            /// The mini remote arrow.
            /// </summary>
            miniremote_arrow
        }

        /// <summary>
        /// The elements.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum Elements
        {
            /// <summary>
            /// The menu bar.
            /// </summary>
            MenuBar, 

            /// <summary>
            /// The content.
            /// </summary>
            Content, 

            /// <summary>
            /// The control.
            /// </summary>
            Control, 

            /// <summary>
            /// The icons.
            /// </summary>
            Icons, 

            /// <summary>
            /// The device item.
            /// </summary>
            DeviceItem, 

            /// <summary>
            /// The device drawer.
            /// </summary>
            DeviceDrawer, 

            /// <summary>
            /// The volume drawer.
            /// </summary>
            VolumeDrawer, 

            /// <summary>
            /// The setup title.
            /// </summary>
            SetupTitle, 

            /// <summary>
            /// The setup instruction.
            /// </summary>
            SetupInstruction, 

            /// <summary>
            /// The setup back button.
            /// </summary>
            SetupBackButton, 

            /// <summary>
            /// The setup button.
            /// </summary>
            SetupButton, 

            /// <summary>
            /// The popup text.
            /// </summary>
            PopupText, 

            /// <summary>
            /// The popup button.
            /// </summary>
            PopupButton, 

            /// <summary>
            /// The setup IR button.
            /// </summary>
            SetupIrButton, 

            /// <summary>
            /// The hint.
            /// </summary>
            Hint, 

            /// <summary>
            /// The other.
            /// </summary>
            Other, 

            /// <summary>
            /// The confirm dialog title.
            /// </summary>
            ConfirmDialogTitle, 

            /// <summary>
            /// The confirm dialog message.
            /// </summary>
            ConfirmDialogMessage, 

            /// <summary>
            /// The descrete input.
            /// </summary>
            DescreteInput, 

            /// <summary>
            /// The alphabet index.
            /// </summary>
            AlphabetIndex, 

            /// <summary>
            /// The input text.
            /// </summary>
            InputText, 

            /// <summary>
            /// The tab control.
            /// </summary>
            TabControl, 

            /// <summary>
            /// The macro item.
            /// </summary>
            MacroItem, 

            /// <summary>
            /// The shortcut icon.
            /// </summary>
            ShortcutIcon, 

            /// <summary>
            /// The chan button.
            /// </summary>
            ChanButton, 

            /// <summary>
            /// The guide time slot.
            /// </summary>
            GuideTimeSlot,

            /// <summary>
            /// The wait dialog text.
            /// </summary>
            WaitDialogText,

            /// <summary>
            /// Contains settings for IR Transceivers Info popup
            /// </summary>
            IrBridgesPopup,

            /// <summary>
            /// Contains settings for IR Transceivers Info popup
            /// </summary>
            IrBridgesPopupText,

            /// <summary>
            /// The tv1 blaster box captions
            /// </summary>
            BlasterCaption,

            /// <summary>
            /// The wizard caption
            /// </summary>
            WizardCaption,

            /// <summary>
            /// Smaller test IR button, with no Red "X" inside.
            /// </summary>
            TestedSetupIrButton
        }

        /// <summary>
        /// Icons enumeration.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum DeviceIcons
        {
            /// <summary>
            /// The amplifier icon.
            /// </summary>
            amplifier_icon, 

            /// <summary>
            /// The cable icon.
            /// </summary>
            cable_icon, 

            /// <summary>
            /// The cd icon.
            /// </summary>
            cd_icon, 

            /// <summary>
            /// The dvd icon.
            /// </summary>
            dvd_icon, 

            /// <summary>
            /// The home icon.
            /// </summary>
            home_icon, 

            /// <summary>
            /// The receiver icon.
            /// </summary>
            receiver_icon, 

            /// <summary>
            /// The satellite icon.
            /// </summary>
            satellite_icon, 

            /// <summary>
            /// The tivo icon.
            /// </summary>
            tivo_icon, 

            /// <summary>
            /// The tv icon.
            /// </summary>
            tv_icon, 

            /// <summary>
            /// The vcr icon.
            /// </summary>
            vcr_icon, 

            /// <summary>
            /// The video accessory icon.
            /// </summary>
            video_accessory_icon, 

            /// <summary>
            /// The bath.
            /// </summary>
            bath, 

            /// <summary>
            /// The dining.
            /// </summary>
            dining, 

            /// <summary>
            /// The bedroom.
            /// </summary>
            bedroom, 

            /// <summary>
            /// The gym.
            /// </summary>
            gym, 

            /// <summary>
            /// The kitchen.
            /// </summary>
            kitchen, 

            /// <summary>
            /// The living.
            /// </summary>
            living, 

            /// <summary>
            /// The office.
            /// </summary>
            office, 

            /// <summary>
            /// The pool.
            /// </summary>
            pool, 

            /// <summary>
            /// The shortcuts alloff.
            /// </summary>
            shortcuts_alloff, 

            /// <summary>
            /// The shortcuts listenmusic.
            /// </summary>
            shortcuts_listenmusic, 

            /// <summary>
            /// The shortcuts playgame.
            /// </summary>
            shortcuts_playgame, 

            /// <summary>
            /// The shortcuts tv.
            /// </summary>
            shortcuts_tv, 

            /// <summary>
            /// The shortcuts watchmovie.
            /// </summary>
            shortcuts_watchmovie
        }

        /// <summary>
        /// The icons.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum Icons
        {
            /// <summary>
            /// The audio 1 black.
            /// </summary>
            audio1black = 0, 

            /// <summary>
            /// The audio 1 blackglow.
            /// </summary>
            audio1blackglow, 

            /// <summary>
            /// The audio 2 black.
            /// </summary>
            audio2black, 

            /// <summary>
            /// The audio 2 blackglow.
            /// </summary>
            audio2blackglow, 

            /// <summary>
            /// The box 1.
            /// </summary>
            box1, 

            /// <summary>
            /// The box 1glow.
            /// </summary>
            box1glow, 

            /// <summary>
            /// The box 2.
            /// </summary>
            box2, 

            /// <summary>
            /// The box 2glow.
            /// </summary>
            box2glow, 

            /// <summary>
            /// The box 3.
            /// </summary>
            box3, 

            /// <summary>
            /// The box 3glow.
            /// </summary>
            box3glow, 

            /// <summary>
            /// The box 4.
            /// </summary>
            box4, 

            /// <summary>
            /// The box 4glow.
            /// </summary>
            box4glow, 

            /// <summary>
            /// The box 5.
            /// </summary>
            box5, 

            /// <summary>
            /// The box 5glow.
            /// </summary>
            box5glow, 

            /// <summary>
            /// The cd 1.
            /// </summary>
            cd1, 

            /// <summary>
            /// The cd 1glow.
            /// </summary>
            cd1glow, 

            /// <summary>
            /// The dvd 1silver.
            /// </summary>
            dvd1silver, 

            /// <summary>
            /// The dvd 1silverglow.
            /// </summary>
            dvd1silverglow, 

            /// <summary>
            /// The dvd 2black.
            /// </summary>
            dvd2black, 

            /// <summary>
            /// The dvd 2blackglow.
            /// </summary>
            dvd2blackglow, 

            /// <summary>
            /// The dvd 3black.
            /// </summary>
            dvd3black, 

            /// <summary>
            /// The dvd 3blacksliver.
            /// </summary>
            dvd3blacksliver, 

            /// <summary>
            /// The tv 1black.
            /// </summary>
            tv1black, 

            /// <summary>
            /// The tv 1blackglow.
            /// </summary>
            tv1blackglow, 

            /// <summary>
            /// The tv 2black.
            /// </summary>
            tv2black, 

            /// <summary>
            /// The tv 2blackglow.
            /// </summary>
            tv2blackglow, 

            /// <summary>
            /// The va 1.
            /// </summary>
            va1, 

            /// <summary>
            /// The va 1glow.
            /// </summary>
            va1glow, 

            /// <summary>
            /// The vcrblack.
            /// </summary>
            vcrblack, 

            /// <summary>
            /// The vcrblackglow.
            /// </summary>
            vcrblackglow, 

            /// <summary>
            /// The vcrsilver.
            /// </summary>
            vcrsilver, 

            /// <summary>
            /// The vcrsilverglow.
            /// </summary>
            vcrsilverglow, 

            /// <summary>
            /// The hvac.
            /// </summary>
            hvac, 

            /// <summary>
            /// The hvacglow.
            /// </summary>
            hvacglow, 

            /// <summary>
            /// The light.
            /// </summary>
            light, 

            /// <summary>
            /// The lightglow.
            /// </summary>
            lightglow, 

            /// <summary>
            /// The light 2.
            /// </summary>
            light2, 

            /// <summary>
            /// The light 2glow.
            /// </summary>
            light2glow, 

            /// <summary>
            /// The shades.
            /// </summary>
            shades, 

            /// <summary>
            /// The shadesglow.
            /// </summary>
            shadesglow,

            /// <summary>
            /// The mini drawer tile.
            /// </summary>
            mini_drawer_tile = 46,

            /// <summary>
            /// The favorites.
            /// </summary>
            favorites,

            /// <summary>
            /// The shortcuts.
            /// </summary>
            shortcuts,

            /// <summary>
            /// The guide.
            /// </summary>
            guide,

            /// <summary>
            /// The recording red 1.
            /// </summary>
            recording_red1,

            /// <summary>
            /// The recording red 2.
            /// </summary>
            recording_red2,

            /// <summary>
            /// The recording red 3.
            /// </summary>
            recording_red3,

            /// <summary>
            /// The peel logo.
            /// </summary>
            peel_logo,
            /// <summary>
            /// The edit icons
            /// </summary>
            editicondelete = 40,
            /// <summary>
            /// The edit icon edit icon
            /// </summary>
            editiconedit = 41,
            /// <summary>
            /// The edit icon function icon
            /// </summary>
            editiconfunction = 42,
            /// <summary>
            /// The edit icon keys icon
            /// </summary>
            editiconkeys = 43,
            /// <summary>
            /// The edit icon label icon
            /// </summary>
            editiconlabel = 44,
            editiconremote = 45 
         
        }

        /// <summary>
        /// The setup.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum Setup
        {
            /// <summary>
            /// The showitem.
            /// </summary>
            showitem = 0, 

            /// <summary>
            /// The demo_ribbon.
            /// </summary>
            demo_ribbon, 

            /// <summary>
            /// The combo 2 downright.
            /// </summary>
            combo2downright, 

            /// <summary>
            /// The combo 2 right.
            /// </summary>
            combo2right, 

            /// <summary>
            /// The combo 2 downleft.
            /// </summary>
            combo2downleft, 

            /// <summary>
            /// The combo 2 downtile.
            /// </summary>
            combo2downtile, 

            /// <summary>
            /// The combo 2 tile.
            /// </summary>
            combo2tile, 

            /// <summary>
            /// The combo 2 left.
            /// </summary>
            combo2left, 

            /// <summary>
            /// The uce media glow.
            /// </summary>
            uce_media_glow, 

            /// <summary>
            /// The uce media.
            /// </summary>
            uce_media, 

            /// <summary>
            /// The uce dvd glow.
            /// </summary>
            uce_dvd_glow, 

            /// <summary>
            /// The pop reddown rt.
            /// </summary>
            pop_reddown_rt, 

            /// <summary>
            /// The pop redup lt.
            /// </summary>
            pop_redup_lt, 

            /// <summary>
            /// The tabdivider.
            /// </summary>
            tabdivider, 

            /// <summary>
            /// The uce game.
            /// </summary>
            uce_game, 

            /// <summary>
            /// The uce music glow.
            /// </summary>
            uce_music_glow, 

            /// <summary>
            /// The uce music.
            /// </summary>
            uce_music, 

            /// <summary>
            /// The uce game glow.
            /// </summary>
            uce_game_glow, 

            /// <summary>
            /// The uce tv.
            /// </summary>
            uce_tv, 

            /// <summary>
            /// The defaultcast.
            /// </summary>
            defaultcast, 

            /// <summary>
            /// The pop reddown tile.
            /// </summary>
            pop_reddown_tile, 

            /// <summary>
            /// The pop redup tile.
            /// </summary>
            pop_redup_tile, 

            /// <summary>
            /// The timemarker.
            /// </summary>
            timemarker, 

            /// <summary>
            /// The emptydevice.
            /// </summary>
            emptydevice, 

            /// <summary>
            /// The uce dvd.
            /// </summary>
            uce_dvd, 

            /// <summary>
            /// The uce tv glow.
            /// </summary>
            uce_tv_glow, 

            /// <summary>
            /// The showicontv.
            /// </summary>
            showicontv, 

            /// <summary>
            /// The showiconnews.
            /// </summary>
            showiconnews, 

            /// <summary>
            /// The pop redup rt.
            /// </summary>
            pop_redup_rt, 

            /// <summary>
            /// The pop reddown lt.
            /// </summary>
            pop_reddown_lt, 

            /// <summary>
            /// The tabbardown.
            /// </summary>
            tabbardown, 

            /// <summary>
            /// The guidestripleftcont.
            /// </summary>
            guidestripleftcont,

            /// <summary>
            /// The showiconsports.
            /// </summary>
            showiconsports,

            /// <summary>
            /// The showiconmovie.
            /// </summary>
            showiconmovie, 

            /// <summary>
            /// The mask.
            /// </summary>
            mask, 

            /// <summary>
            /// The maskblue.
            /// </summary>
            maskblue, 

            /// <summary>
            /// The listtopshadow.
            /// </summary>
            listtopshadow, 

            /// <summary>
            /// The tabbar.
            /// </summary>
            tabbar, 

            /// <summary>
            /// The forward button.
            /// </summary>
            forward_button, 

            /// <summary>
            /// The forward button down.
            /// </summary>
            forward_button_down, 

            /// <summary>
            /// The guidestriptile.
            /// </summary>
            guidestriptile, 

            /// <summary>
            /// The channelbuttondown.
            /// </summary>
            channelbuttondown, 

            /// <summary>
            /// The channelbutton.
            /// </summary>
            channelbutton, 

            /// <summary>
            /// The guidestriprightcont.
            /// </summary>
            guidestriprightcont, 

            /// <summary>
            /// The guidestripleft.
            /// </summary>
            guidestripleft, 

            /// <summary>
            /// The guidestripright.
            /// </summary>
            guidestripright, 

            /// <summary>
            /// The bridge.
            /// </summary>
            bridge, 

            /// <summary>
            /// The textbox on rt.
            /// </summary>
            textbox_on_rt, 

            /// <summary>
            /// The textbox lt.
            /// </summary>
            textbox_lt, 

            /// <summary>
            /// The textbox rt.
            /// </summary>
            textbox_rt, 

            /// <summary>
            /// The textbox on lt.
            /// </summary>
            textbox_on_lt, 

            /// <summary>
            /// The textbox on tile.
            /// </summary>
            textbox_on_tile, 

            /// <summary>
            /// The textbox tile.
            /// </summary>
            textbox_tile, 

            /// <summary>
            /// The listbottomshadow.
            /// </summary>
            listbottomshadow, 

            /// <summary>
            /// The switch bg rt.
            /// </summary>
            switch_bg_rt, 

            /// <summary>
            /// The switch bg lt.
            /// </summary>
            switch_bg_lt, 

            /// <summary>
            /// The switch bg tile.
            /// </summary>
            switch_bg_tile, 

            /// <summary>
            /// The nevo notconnected 2.
            /// </summary>
            nevo_notconnected_2, 

            /// <summary>
            /// The nevo notconnected 3.
            /// </summary>
            nevo_notconnected_3, 

            /// <summary>
            /// The nevo connected.
            /// </summary>
            nevo_connected, 

            /// <summary>
            /// The nevo notconnected 1.
            /// </summary>
            nevo_notconnected_1, 

            /// <summary>
            /// The progress 2.
            /// </summary>
            progress_2, 

            /// <summary>
            /// The combo 1 downright.
            /// </summary>
            combo1downright, 

            /// <summary>
            /// The nevosendingir 1.
            /// </summary>
            nevosendingir1, 

            /// <summary>
            /// The nevosendingir 3.
            /// </summary>
            nevosendingir3, 

            /// <summary>
            /// The nevosendingir 4.
            /// </summary>
            nevosendingir4, 

            /// <summary>
            /// The nevosendingir 2.
            /// </summary>
            nevosendingir2, 

            /// <summary>
            /// The progress 1.
            /// </summary>
            progress_1, 

            /// <summary>
            /// The progress 7.
            /// </summary>
            progress_7, 

            /// <summary>
            /// The progress 3.
            /// </summary>
            progress_3, 

            /// <summary>
            /// The progress 6.
            /// </summary>
            progress_6, 

            /// <summary>
            /// The progress 8.
            /// </summary>
            progress_8, 

            /// <summary>
            /// The progress 4.
            /// </summary>
            progress_4, 

            /// <summary>
            /// The progress 5.
            /// </summary>
            progress_5, 

            /// <summary>
            /// The info blue.
            /// </summary>
            info_blue, 

            /// <summary>
            /// The info.
            /// </summary>
            info, 

            /// <summary>
            /// The record now button.
            /// </summary>
            record_now_button, 

            /// <summary>
            /// The photos.
            /// </summary>
            photos, 

            /// <summary>
            /// The stop recording button.
            /// </summary>
            stop_recording_button, 

            /// <summary>
            /// The photos blue.
            /// </summary>
            photos_blue, 

            /// <summary>
            /// The castandcrew blue.
            /// </summary>
            castandcrew_blue, 

            /// <summary>
            /// The castandcrew.
            /// </summary>
            castandcrew, 

            /// <summary>
            /// The combo 1 right.
            /// </summary>
            combo1right, 

            /// <summary>
            /// The combo 1 downleft.
            /// </summary>
            combo1downleft, 

            /// <summary>
            /// The combo 1 downtile.
            /// </summary>
            combo1downtile, 

            /// <summary>
            /// The combo 1 left.
            /// </summary>
            combo1left, 

            /// <summary>
            /// The combo 1 tile.
            /// </summary>
            combo1tile, 

            /// <summary>
            /// The guidetimelinetile.
            /// </summary>
            guidetimelinetile, 

            /// <summary>
            /// The guidetimelineright.
            /// </summary>
            guidetimelineright, 

            /// <summary>
            /// The guidetimelineleft.
            /// </summary>
            guidetimelineleft, 

            /// <summary>
            /// The currenttime.
            /// </summary>
            currenttime, 

            /// <summary>
            /// The switch base off.
            /// </summary>
            switch_base_off, 

            /// <summary>
            /// The switch base on.
            /// </summary>
            switch_base_on, 

            /// <summary>
            /// The channelfilter hd.
            /// </summary>
            channelfilter_hd, 

            /// <summary>
            /// The channelfilter favorite blue.
            /// </summary>
            channelfilter_favorite_blue, 

            /// <summary>
            /// The channelfilter hd blue.
            /// </summary>
            channelfilter_hd_blue, 

            /// <summary>
            /// The redcircle.
            /// </summary>
            redcircle, 

            /// <summary>
            /// The allshows.
            /// </summary>
            allshows, 

            /// <summary>
            /// The switch handle.
            /// </summary>
            switch_handle, 

            /// <summary>
            /// The news blue.
            /// </summary>
            news_blue, 

            /// <summary>
            /// The channelfilter all.
            /// </summary>
            channelfilter_all, 

            /// <summary>
            /// The channelfilter favorite.
            /// </summary>
            channelfilter_favorite, 

            /// <summary>
            /// The channelfilter all blue.
            /// </summary>
            channelfilter_all_blue, 

            /// <summary>
            /// The popular blue.
            /// </summary>
            popular_blue, 

            /// <summary>
            /// The popular.
            /// </summary>
            popular, 

            /// <summary>
            /// The mainmenuicon.
            /// </summary>
            mainmenuicon, 

            /// <summary>
            /// The sports blue.
            /// </summary>
            sports_blue, 

            /// <summary>
            /// The sports.
            /// </summary>
            sports, 

            /// <summary>
            /// The news.
            /// </summary>
            news, 

            /// <summary>
            /// The movies.
            /// </summary>
            movies, 

            /// <summary>
            /// The allshows blue.
            /// </summary>
            allshows_blue, 

            /// <summary>
            /// The movies blue.
            /// </summary>
            movies_blue, 

            /// <summary>
            /// The myshows blue.
            /// </summary>
            myshows_blue, 

            /// <summary>
            /// The myshows.
            /// </summary>
            myshows, 

            /// <summary>
            /// The showitemchbutton.
            /// </summary>
            showitemchbutton, 

            /// <summary>
            /// The showitemchbuttondown.
            /// </summary>
            showitemchbuttondown, 

            /// <summary>
            /// The changuidescrollhandle.
            /// </summary>
            changuidescrollhandle, 

            /// <summary>
            /// The onnext blue.
            /// </summary>
            onnext_blue, 

            /// <summary>
            /// The onnext.
            /// </summary>
            onnext, 

            /// <summary>
            /// The onnow blue.
            /// </summary>
            onnow_blue, 

            /// <summary>
            /// The onnow.
            /// </summary>
            onnow, 

            /// <summary>
            /// The volrightarrow porrtrait.
            /// </summary>
            volrightarrow_porrtrait, 

            /// <summary>
            /// The deviceleftarrow.
            /// </summary>
            deviceleftarrow, 

            /// <summary>
            /// The volrightarrow.
            /// </summary>
            volrightarrow, 

            /// <summary>
            /// The fav.
            /// </summary>
            fav, 

            /// <summary>
            /// The liked.
            /// </summary>
            liked, 

            /// <summary>
            /// The favon.
            /// </summary>
            favon, 

            /// <summary>
            /// The like.
            /// </summary>
            like, 

            /// <summary>
            /// The list_border_top_left
            /// </summary>
            list_border_top_left,

            /// <summary>
            /// The list_border_bottom_tile
            /// </summary>
            list_border_bottom_tile,

            /// <summary>
            /// The list_border_left_tile
            /// </summary>
            list_border_left_tile,

            /// <summary>
            /// The list_border_right_tile
            /// </summary>
            list_border_right_tile,

            /// <summary>
            /// The list_border_top_tile
            /// </summary>
            list_border_top_tile,

            /// <summary>
            /// The list_border_top_right
            /// </summary>
            list_border_top_right,

            /// <summary>
            /// The list_border_bottom_left
            /// </summary>
            list_border_bottom_left,

            /// <summary>
            /// The list_border_bottom_right
            /// </summary>
            list_border_bottom_right,

            /// <summary>
            /// The columnshadow.
            /// </summary>
            columnshadow, 

            /// <summary>
            /// The draghandledown.
            /// </summary>
            draghandledown, 

            /// <summary>
            /// The draghandleup.
            /// </summary>
            draghandleup, 

            /// <summary>
            /// The line_seperator.
            /// </summary>
            line_seperator, 

            /// <summary>
            /// The volumedial.
            /// </summary>
            volumedial, 

            /// <summary>
            /// The volumedial 2.
            /// </summary>
            volumedial2, 

            /// <summary>
            /// The volumedial 3.
            /// </summary>
            volumedial3, 

            /// <summary>
            /// The volumedial 4.
            /// </summary>
            volumedial4, 

            /// <summary>
            /// The volumedial 5.
            /// </summary>
            volumedial5, 

            /// <summary>
            /// The volumedial 6.
            /// </summary>
            volumedial6, 

            /// <summary>
            /// The volumedial 7.
            /// </summary>
            volumedial7, 

            /// <summary>
            /// The volumedial 8.
            /// </summary>
            volumedial8, 

            /// <summary>
            /// The volumedial 9.
            /// </summary>
            volumedial9, 

            /// <summary>
            /// The power_button
            /// </summary>
            power_button,

            /// <summary>
            /// The power_button_down
            /// </summary>
            power_button_down,

            /// <summary>
            /// The threedots
            /// </summary>
            threedots,

            /// <summary>
            /// The editbubbleover
            /// </summary>
            editbubbleover,

            /// <summary>
            /// The demo_icon
            /// </summary>
            demo_icon
        }

        /// <summary>
        /// The image resources.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum ImageResource
        {
            /// <summary>
            /// The mini drawer bg.
            /// </summary>
            mini_drawer_bg = 0, 

            /// <summary>
            /// The vol bg w.
            /// </summary>
            vol_bg_w, 

            /// <summary>
            /// The vol bg.
            /// </summary>
            vol_bg,

            /// <summary>
            /// The button setup type down lt.
            /// </summary>
            button_setup_type_down_lt, 

            /// <summary>
            /// The button setup type lt.
            /// </summary>
            button_setup_type_lt, 

            /// <summary>
            /// The button setup type rt.
            /// </summary>
            button_setup_type_rt, 

            /// <summary>
            /// The button setup type down rt.
            /// </summary>
            button_setup_type_down_rt, 

            /// <summary>
            /// The button setup type tile.
            /// </summary>
            button_setup_type_tile, 

            /// <summary>
            /// The button setup type down tile.
            /// </summary>
            button_setup_type_down_tile, 

            /// <summary>
            /// The button setup lt down.
            /// </summary>
            button_setup_lt_down, 

            /// <summary>
            /// The button setup rt down.
            /// </summary>
            button_setup_rt_down, 

            /// <summary>
            /// The button cancel rt.
            /// </summary>
            button_cancel_rt, 

            /// <summary>
            /// The button cancel rt down.
            /// </summary>
            button_cancel_rt_down, 

            /// <summary>
            /// The button setup tile down.
            /// </summary>
            button_setup_tile_down, 

            /// <summary>
            /// The button cancel lt down.
            /// </summary>
            button_cancel_lt_down, 

            /// <summary>
            /// The button setup rt.
            /// </summary>
            button_setup_rt, 

            /// <summary>
            /// The button cancel lt.
            /// </summary>
            button_cancel_lt, 

            /// <summary>
            /// The button setup lt.
            /// </summary>
            button_setup_lt, 

            /// <summary>
            /// The button setup tile.
            /// </summary>
            button_setup_tile, 

            /// <summary>
            /// The button cancel tile down.
            /// </summary>
            button_cancel_tile_down, 

            /// <summary>
            /// The button cancel tile.
            /// </summary>
            button_cancel_tile, 

            /// <summary>
            /// The button setup work.
            /// </summary>
            button_setup_work, 

            /// <summary>
            /// The button setup notwork down.
            /// </summary>
            button_setup_notwork_down, 

            /// <summary>
            /// The button setup notwork.
            /// </summary>
            button_setup_notwork, 

            /// <summary>
            /// The button setup work down.
            /// </summary>
            button_setup_work_down, 

            /// <summary>
            /// The button setup disagree rt down.
            /// </summary>
            button_setup_disagree_rt_down, 

            /// <summary>
            /// The button setup disagree rt.
            /// </summary>
            button_setup_disagree_rt, 

            /// <summary>
            /// The button setup disagree lt down.
            /// </summary>
            button_setup_disagree_lt_down, 

            /// <summary>
            /// The button setup disagree lt.
            /// </summary>
            button_setup_disagree_lt, 

            /// <summary>
            /// The button setup agree lt down.
            /// </summary>
            button_setup_agree_lt_down, 

            /// <summary>
            /// The button setup agree rt.
            /// </summary>
            button_setup_agree_rt, 

            /// <summary>
            /// The button setup agree rt down.
            /// </summary>
            button_setup_agree_rt_down, 

            /// <summary>
            /// The button setup agree lt.
            /// </summary>
            button_setup_agree_lt, 

            /// <summary>
            /// The button setup disagree tile down.
            /// </summary>
            button_setup_disagree_tile_down, 

            /// <summary>
            /// The button setup agree tile.
            /// </summary>
            button_setup_agree_tile, 

            /// <summary>
            /// The button setup agree tile down.
            /// </summary>
            button_setup_agree_tile_down, 

            /// <summary>
            /// The button setup disagree tile.
            /// </summary>
            button_setup_disagree_tile, 

            /// <summary>
            /// The popup title rtup.
            /// </summary>
            popup_title_rtup, 

            /// <summary>
            /// The popup title ltup.
            /// </summary>
            popup_title_ltup, 

            /// <summary>
            /// The popup title tile.
            /// </summary>
            popup_title_tile, 

            /// <summary>
            /// The button setup brand v down lt.
            /// </summary>
            button_setup_brand_v_down_lt, 

            /// <summary>
            /// The button setup brand v lt.
            /// </summary>
            button_setup_brand_v_lt, 

            /// <summary>
            /// The button setup brand v down rt.
            /// </summary>
            button_setup_brand_v_down_rt, 

            /// <summary>
            /// The button setup brand v rt.
            /// </summary>
            button_setup_brand_v_rt, 

            /// <summary>
            /// The button setup brand v down tile.
            /// </summary>
            button_setup_brand_v_down_tile, 

            /// <summary>
            /// The button setup brand v tile.
            /// </summary>
            button_setup_brand_v_tile, 

            /// <summary>
            /// The pop textbox rt.
            /// </summary>
            pop_textbox_rt, 

            /// <summary>
            /// The pop textbox lt.
            /// </summary>
            pop_textbox_lt, 

            /// <summary>
            /// The pop textbox tile.
            /// </summary>
            pop_textbox_tile, 

            /// <summary>
            /// The pop okdown rt.
            /// </summary>
            pop_okdown_rt, 

            /// <summary>
            /// The pop okup lt.
            /// </summary>
            pop_okup_lt, 

            /// <summary>
            /// The pop cancelup lt.
            /// </summary>
            pop_cancelup_lt, 

            /// <summary>
            /// The pop okdown lt.
            /// </summary>
            pop_okdown_lt, 

            /// <summary>
            /// The pop okup tile.
            /// </summary>
            pop_okup_tile, 

            /// <summary>
            /// The pop canceldown tile.
            /// </summary>
            pop_canceldown_tile, 

            /// <summary>
            /// The pop cancelup tile.
            /// </summary>
            pop_cancelup_tile, 

            /// <summary>
            /// The pop canceldown rt.
            /// </summary>
            pop_canceldown_rt, 

            /// <summary>
            /// The pop okup rt.
            /// </summary>
            pop_okup_rt, 

            /// <summary>
            /// The pop canceldown lt.
            /// </summary>
            pop_canceldown_lt, 

            /// <summary>
            /// The pop cancelup rt.
            /// </summary>
            pop_cancelup_rt, 

            /// <summary>
            /// The pop okdown tile.
            /// </summary>
            pop_okdown_tile, 

            /// <summary>
            /// The button ir tested rt.
            /// </summary>
            button_ir_tested_rt, 

            /// <summary>
            /// The button ir down tile.
            /// </summary>
            button_ir_down_tile, 

            /// <summary>
            /// The button ir down lt.
            /// </summary>
            button_ir_down_lt, 

            /// <summary>
            /// The button ir tested down rt.
            /// </summary>
            button_ir_tested_down_rt, 

            /// <summary>
            /// The button ir tested down lt.
            /// </summary>
            button_ir_tested_down_lt, 

            /// <summary>
            /// The button ir lt.
            /// </summary>
            button_ir_lt, 

            /// <summary>
            /// The button ir rt.
            /// </summary>
            button_ir_rt, 

            /// <summary>
            /// The button ir down rt.
            /// </summary>
            button_ir_down_rt, 

            /// <summary>
            /// The button ir tested lt.
            /// </summary>
            button_ir_tested_lt, 

            /// <summary>
            /// The button ir tile.
            /// </summary>
            button_ir_tile, 

            /// <summary>
            /// The button ir tested down tile.
            /// </summary>
            button_ir_tested_down_tile, 

            /// <summary>
            /// The button ir tested tile.
            /// </summary>
            button_ir_tested_tile, 

            /// <summary>
            /// The vol mute w.
            /// </summary>
            vol_mute_w, 

            /// <summary>
            /// The vol mute down w.
            /// </summary>
            vol_mute_down_w, 

            /// <summary>
            /// The close button down.
            /// </summary>
            close_button_down, 

            /// <summary>
            /// The nevos logo.
            /// </summary>
            nevos_logo, 

            /// <summary>
            /// The close button.
            /// </summary>
            close_button, 

            /// <summary>
            /// The vol mute down.
            /// </summary>
            vol_mute_down, 

            /// <summary>
            /// The vol mute.
            /// </summary>
            vol_mute, 

            /// <summary>
            /// The button setup back down.
            /// </summary>
            button_setup_back_down, 

            /// <summary>
            /// The button setup back.
            /// </summary>
            button_setup_back, 

            /// <summary>
            /// The add.
            /// </summary>
            add, 

            /// <summary>
            /// The settings.
            /// </summary>
            settings, 

            /// <summary>
            /// The help.
            /// </summary>
            help, 

            /// <summary>
            /// The popup bottom tile.
            /// </summary>
            popup_bottom_tile, 

            /// <summary>
            /// The radiobutton on.
            /// </summary>
            radiobutton_on, 

            /// <summary>
            /// The radiobutton off.
            /// </summary>
            radiobutton_off, 

            /// <summary>
            /// The devicelabel.
            /// </summary>
            devicelabel, 

            /// <summary>
            /// The popup rtdown.
            /// </summary>
            popup_rtdown, 

            /// <summary>
            /// The popup ltdown.
            /// </summary>
            popup_ltdown, 

            /// <summary>
            /// The dropdown bottom tile.
            /// </summary>
            dropdown_bottom_tile, 

            /// <summary>
            /// The magnify.
            /// </summary>
            magnify, 

            /// <summary>
            /// The setup miniremote mask up.
            /// </summary>
            setup_miniremote_mask_up, 

            /// <summary>
            /// The greencheck.
            /// </summary>
            greencheck, 

            /// <summary>
            /// The optionsmenu.
            /// </summary>
            optionsmenu, 

            /// <summary>
            /// The dropdown bottom lt.
            /// </summary>
            dropdown_bottom_lt, 

            /// <summary>
            /// The off.
            /// </summary>
            off, 

            /// <summary>
            /// The dropdown bottom rt.
            /// </summary>
            dropdown_bottom_rt, 

            /// <summary>
            /// The dropdown up lt.
            /// </summary>
            dropdown_up_lt, 

            /// <summary>
            /// The on.
            /// </summary>
            on, 

            /// <summary>
            /// The dropdown up rt.
            /// </summary>
            dropdown_up_rt, 

            /// <summary>
            /// The dropdown up tile.
            /// </summary>
            dropdown_up_tile, 

            /// <summary>
            /// The popup rtup.
            /// </summary>
            popup_rtup, 

            /// <summary>
            /// The popup ltup.
            /// </summary>
            popup_ltup, 

            /// <summary>
            /// The popup up tile.
            /// </summary>
            popup_up_tile, 

            /// <summary>
            /// The dropdown arrow.
            /// </summary>
            dropdown_arrow, 

            /// <summary>
            /// The popup rt tile.
            /// </summary>
            popup_rt_tile, 

            /// <summary>
            /// The dropdown lt tile.
            /// </summary>
            dropdown_lt_tile, 

            /// <summary>
            /// The dropdown rt tile.
            /// </summary>
            dropdown_rt_tile, 

            /// <summary>
            /// The popup lt tile.
            /// </summary>
            popup_lt_tile, 

            /// <summary>
            /// The vol drawer top.
            /// </summary>
            vol_drawer_top, 

            /// <summary>
            /// The vol drawer row.
            /// </summary>
            vol_drawer_row, 

            /// <summary>
            /// The vol drawer bottom.
            /// </summary>
            vol_drawer_bottom, 

            /// <summary>
            /// The voldown.
            /// </summary>
            voldown, 

            /// <summary>
            /// The alphabetbox.
            /// </summary>
            alphabetbox, 

            /// <summary>
            /// The back button.
            /// </summary>
            back_button, 

            /// <summary>
            /// The checkbox.
            /// </summary>
            checkbox, 

            /// <summary>
            /// The checkbox on.
            /// </summary>
            checkbox_on, 

            /// <summary>
            /// The top 2 bottom shadow.
            /// </summary>
            top2bottomshadow, 

            /// <summary>
            /// The bottom 2 top shadow.
            /// </summary>
            bottom2topshadow, 

            /// <summary>
            /// The left 2 right shadow.
            /// </summary>
            left2rightshadow, 

            /// <summary>
            /// The right 2 left shadow.
            /// </summary>
            right2leftshadow, 

            /// <summary>
            /// The rightarrow.
            /// </summary>
            rightarrow, 

            /// <summary>
            /// The back button down.
            /// </summary>
            back_button_down,

            /// <summary>
            /// The warning icon.
            /// </summary>
            warning_icon, 

            /// <summary>
            /// The powertoggleup.
            /// </summary>
            powertoggleup, 

            /// <summary>
            /// The powertoggledown.
            /// </summary>
            powertoggledown, 

            /// <summary>
            /// The powerleftup.
            /// </summary>
            powerleftup, 

            /// <summary>
            /// The powerleftdown.
            /// </summary>
            powerleftdown, 

            /// <summary>
            /// The powerrightup.
            /// </summary>
            powerrightup, 

            /// <summary>
            /// The powerrightdown.
            /// </summary>
            powerrightdown, 

            /// <summary>
            /// The powerdropdownup.
            /// </summary>
            powerdropdownup, 

            /// <summary>
            /// The powerdropdowndown.
            /// </summary>
            powerdropdowndown, 

            /// <summary>
            /// The input left.
            /// </summary>
            input_left, 

            /// <summary>
            /// The input left down.
            /// </summary>
            input_left_down, 

            /// <summary>
            /// The input right.
            /// </summary>
            input_right, 

            /// <summary>
            /// The input right down.
            /// </summary>
            input_right_down, 

            /// <summary>
            /// The power icon.
            /// </summary>
            power_icon, 

            /// <summary>
            /// The power input icon.
            /// </summary>
            power_input_icon, 

            /// <summary>
            /// The input icon.
            /// </summary>
            input_icon, 

            /// <summary>
            /// The vol sliding tab left.
            /// </summary>
            vol_sliding_tab_left, 

            /// <summary>
            /// The vol sliding tab right.
            /// </summary>
            vol_sliding_tab_right, 

            /// <summary>
            /// The vol sliding tab small left.
            /// </summary>
            vol_sliding_tab_small_left, 

            /// <summary>
            /// The vol sliding tab small right.
            /// </summary>
            vol_sliding_tab_small_right, 

            /// <summary>
            /// The irsignal 1.
            /// </summary>
            irsignal1, 

            /// <summary>
            /// The irsignal 2.
            /// </summary>
            irsignal2, 

            /// <summary>
            /// The irsignal 3.
            /// </summary>
            irsignal3, 

            /// <summary>
            /// The mini ir 1.
            /// </summary>
            mini_ir1, 

            /// <summary>
            /// The mini ir 2.
            /// </summary>
            mini_ir2, 

            /// <summary>
            /// The mini ir 3.
            /// </summary>
            mini_ir3, 

            /// <summary>
            /// The circle grey.
            /// </summary>
            circle_grey, 

            /// <summary>
            /// The circle white.
            /// </summary>
            circle_white, 

            /// <summary>
            /// The skip button left.
            /// </summary>
            skip_button_left, 

            /// <summary>
            /// The skip button tile.
            /// </summary>
            skip_button_tile, 

            /// <summary>
            /// The skip button right.
            /// </summary>
            skip_button_right, 

            /// <summary>
            /// The skip button left down.
            /// </summary>
            skip_button_left_down, 

            /// <summary>
            /// The skip button tile down.
            /// </summary>
            skip_button_tile_down, 

            /// <summary>
            /// The skip button right down.
            /// </summary>
            skip_button_right_down, 

            /// <summary>
            /// The textarea left.
            /// </summary>
            textarea_left, 

            /// <summary>
            /// The textarea tile.
            /// </summary>
            textarea_tile, 

            /// <summary>
            /// The textarea right.
            /// </summary>
            textarea_right, 

            /// <summary>
            /// The about icon.
            /// </summary>
            about_icon, 

            /// <summary>
            /// The portal icon.
            /// </summary>
            portal_icon,
            /// <summary>
            /// The vollock icon.
            /// </summary>
            vollock,

            /// <summary>
            /// The background_top_left.
            /// </summary>
            background_top_left, 

            /// <summary>
            /// The background_top_tile.
            /// </summary>
            background_top_tile, 

            /// <summary>
            /// The background_top_right.
            /// </summary>
            background_top_right, 

            /// <summary>
            /// The background_bottom_left.
            /// </summary>
            background_bottom_left, 

            /// <summary>
            /// The background_bottom_tile.
            /// </summary>
            background_bottom_tile, 

            /// <summary>
            /// The background_bottom_right.
            /// </summary>
            background_bottom_right, 

            /// <summary>
            /// The background_left_tile.
            /// </summary>
            background_left_tile, 

            /// <summary>
            /// The background_right_tile.
            /// </summary>
            background_right_tile, 

            /// <summary>
            /// The background_transparent_top_left.
            /// </summary>
            background_transparent_top_left, 

            /// <summary>
            /// The background_transparent_top_tile.
            /// </summary>
            background_transparent_top_tile, 

            /// <summary>
            /// The background_transparent_top_right.
            /// </summary>
            background_transparent_top_right, 

            /// <summary>
            /// The tourtop.
            /// </summary>
            tourtop, 

            /// <summary>
            /// The background_transparent_bottom_left.
            /// </summary>
            background_transparent_bottom_left, 

            /// <summary>
            /// The background_transparent_bottom_tile.
            /// </summary>
            background_transparent_bottom_tile, 

            /// <summary>
            /// The background_transparent_bottom_right.
            /// </summary>
            background_transparent_bottom_right, 

            /// <summary>
            /// The wizard_top.
            /// </summary>
            wizard_top
        }

        /// <summary>
        /// The image portal.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum ImagePortal
        {
            /// <summary>
            /// The portal placement.
            /// </summary>
            portal_placement = 0, 

            /// <summary>
            /// The connected.
            /// </summary>
            connected, 

            /// <summary>
            /// The pairing.
            /// </summary>
            pairing, 

            /// <summary>
            /// The edit_portal.
            /// </summary>
            edit_portal, 

            /// <summary>
            /// The portal.
            /// </summary>
            portal, 

            /// <summary>
            /// The bv_bridge.
            /// </summary>
            bv_brige, 

            /// <summary>
            /// The edit_volume.
            /// </summary>
            edit_volume, 

            /// <summary>
            /// The edit_channel.
            /// </summary>
            edit_channel, 

            /// <summary>
            /// The edit_play.
            /// </summary>
            edit_play, 

            /// <summary>
            /// The edit_power.
            /// </summary>
            edit_power, 

            /// <summary>
            /// The graphic_box_top_left.
            /// </summary>
            graphic_box_top_left, 

            /// <summary>
            /// The graphic_box_top_tile.
            /// </summary>
            graphic_box_top_tile, 

            /// <summary>
            /// The graphic_box_top_right.
            /// </summary>
            graphic_box_top_right, 

            /// <summary>
            /// The graphic_box_left_tile.
            /// </summary>
            graphic_box_left_tile, 

            /// <summary>
            /// The graphic_box_right_tile.
            /// </summary>
            graphic_box_right_tile, 

            /// <summary>
            /// The graphic_box_bottom_left.
            /// </summary>
            graphic_box_bottom_left, 

            /// <summary>
            /// The graphic_box_bottom_tile.
            /// </summary>
            graphic_box_bottom_tile, 

            /// <summary>
            /// The graphic_box_bottom_right.
            /// </summary>
            graphic_box_bottom_right, 

            /// <summary>
            /// The select_accessory_top_left.
            /// </summary>
            select_accessory_top_left, 

            /// <summary>
            /// The select_accessory_top_tile.
            /// </summary>
            select_accessory_top_tile, 

            /// <summary>
            /// The select_accessory_top_right.
            /// </summary>
            select_accessory_top_right, 

            /// <summary>
            /// The select_accessory_left_tile.
            /// </summary>
            select_accessory_left_tile, 

            /// <summary>
            /// The select_accessory_right_tile.
            /// </summary>
            select_accessory_right_tile, 

            /// <summary>
            /// The select_accessory_bottom_left.
            /// </summary>
            select_accessory_bottom_left, 

            /// <summary>
            /// The select_accessory_bottom_tile.
            /// </summary>
            select_accessory_bottom_tile, 

            /// <summary>
            /// The select_accessory_bottom_right.
            /// </summary>
            select_accessory_bottom_right, 

            /// <summary>
            /// The select_accessory_top_left_overt.
            /// </summary>
            select_accessory_top_left_overt, 

            /// <summary>
            /// The select_accessory_top_tile_overt.
            /// </summary>
            select_accessory_top_tile_overt, 

            /// <summary>
            /// The select_accessory_top_right_overt.
            /// </summary>
            select_accessory_top_right_overt, 

            /// <summary>
            /// The select_accessory_left_tile_overt.
            /// </summary>
            select_accessory_left_tile_overt, 

            /// <summary>
            /// The select_accessory_right_tile_overt.
            /// </summary>
            select_accessory_right_tile_overt, 

            /// <summary>
            /// The select_accessory_bottom_left_overt.
            /// </summary>
            select_accessory_bottom_left_overt, 

            /// <summary>
            /// The select_accessory_bottom_tile_overt.
            /// </summary>
            select_accessory_bottom_tile_overt, 

            /// <summary>
            /// The select_accessory_bottom_right_overt.
            /// </summary>
            select_accessory_bottom_right_overt,

            /// <summary>
            /// The vertical_devider
            /// </summary>
            vertical_devider
        }
    }
}
