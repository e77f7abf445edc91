/*
 * Builds a fixed-size help popup: a black background with a blue border, a title, a topics column
 * on the left, an information panel on the right and a close button at the top-right corner. The
 * constructor lays everything out from the window size and the spacing constants, then fills the
 * topics column with the dictionary from GetTopicsDictionary. When a topic is picked, the topics
 * panel raises TopicSelected with that topic's text, and OnTopicSelected passes it to the
 * information panel. The close button ends the popup with PopupResult.Cancel.
 */
using System.Collections.Generic;
using System.Drawing;

using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Help
{
    public class HelpWindow : Popup
    {
        #region gui params constants

        private const int TOTAL_WIDTH = 1100;
        private const int TOTAL_HEIGHT = 600;
        /// <summary>
        /// Share of the width left after borders and spacing that goes to the topics column; the
        /// information panel gets the rest, so rounding loss falls on neither side.
        /// </summary>
        private const float TOPIC_WIDTH_PERCENTAGE = 0.35f;
        /// <summary>
        /// Divisor on the close button's width that sets its x position: with 1.5, two thirds of
        /// the button sit inside the window and one third extends past the right edge.
        /// </summary>
        private const float CLOSE_BTN_RELATIVE_SIZE = 1.5f;
        private static readonly int HORIZNT_SPACING = 3;
        private static readonly int BORDER_THICKNESS = 6;
        private static readonly int TITLE_AREA_HEIGHT = 70;
        /// <summary>
        /// Public because TopicsPanel uses this colour for its support forum button.
        /// </summary>
        public static readonly Color BorderColor = Color.FromArgb(255, 24, 173, 255);
        #endregion

        #region control members
        private Drawable _background;
        private Button _butClose;
        /// <summary>
        /// Kept as a field so OnTopicSelected can reach it; the topics panel stays a local because
        /// it is only reached through its event.
        /// </summary>
        private TopicInformationPanel _informPan;
        #endregion
               #region construction and initialization

        private readonly ThemeManager _themes;

        public HelpWindow(ThemeManager themes)
            : base(TOTAL_WIDTH, TOTAL_HEIGHT)
        {
            _themes = themes;

            // Background and border are added before any other child, so every later control comes
            // after them in the child order.
            InitBorder();
            AddTitle(themes);

            //work areas width computing:
            int totalSpacing = BORDER_THICKNESS * 2 + HORIZNT_SPACING * 3;
            // With Width 1100: totalSpacing = 6*2 + 3*3 = 21, topicsWidth = (int)(1079 * 0.35) =
            // 377, and the info area gets 1079 - 377 = 702; the height is 600 - 70 - 6 - 3 = 521.
            int topicsWidth = (int)((Width - totalSpacing) * TOPIC_WIDTH_PERCENTAGE);
            int infoAreaWith = Width - totalSpacing - topicsWidth;

            //work areas height computing:
            int workAreaHeight = Height - TITLE_AREA_HEIGHT - BORDER_THICKNESS - HORIZNT_SPACING;


            // TITLE_AREA_HEIGHT does two jobs here: the topics panel uses it as the height of each
            // row, and the info panel uses it as the height of its title strip.
            TopicsPanel topicsPanel = new TopicsPanel(themes, topicsWidth, workAreaHeight, TITLE_AREA_HEIGHT);
            _informPan = new TopicInformationPanel(themes, infoAreaWith, workAreaHeight, TITLE_AREA_HEIGHT);

            topicsPanel.SetTopicsList(GetTopicsDictionary());
            topicsPanel.TopicSelected += OnTopicSelected;

            Add(HORIZNT_SPACING + BORDER_THICKNESS, TITLE_AREA_HEIGHT, topicsPanel);
            // The info panel starts after the left border, the topics column and two gaps: 377 +
            // 3*2 + 6 = 389, so its right edge at 1091 leaves a 3-pixel gap before the right
            // border at 1094.
            Add(topicsWidth + (HORIZNT_SPACING * 2 + BORDER_THICKNESS), TITLE_AREA_HEIGHT, _informPan);

            // The close button is added last, after the panels, because it overlaps the window's
            // top-right corner.
            InitButtons();
        }

        private void InitBorder()
        {
            _background = new Shape(Width, Height, ShapeType.Rectangle, Color.Black);
            Add(0, 0, _background);
            AddBorder();
        }

        private void AddBorder()
        {
            //Top Line
            Shape borderBrush = new Shape(Width, BORDER_THICKNESS, ShapeType.Rectangle, BorderColor);
            Add(0, 0, borderBrush);
            //Right Line
            borderBrush = new Shape(BORDER_THICKNESS, Height, ShapeType.Rectangle, BorderColor);
            Add(Width - BORDER_THICKNESS, 0, borderBrush);
            //Bottom Line
            borderBrush = new Shape(Width, BORDER_THICKNESS, ShapeType.Rectangle, BorderColor);
            Add(0, Height - BORDER_THICKNESS, borderBrush);
            //Left Line
            borderBrush = new Shape(BORDER_THICKNESS, Height, ShapeType.Rectangle, BorderColor);
            // Overlaps the top line at the corner, so the corner pixels are painted twice; this
            // has no visible effect.
            Add(0, 0, borderBrush);
        }

        private void AddTitle(ThemeManager themes)
        {
            Text tbTitle = new Text(themes.AppTheme.GetFontFor(this), NevoResourceManager.GetString(nameof(Resource.String.MenuHelp)));
            AddControl(tbTitle, Alignment.CenterX, Alignment.End, 0, 20, 0);
        }


        private void InitButtons()
        {
            // Its x is Width minus two thirds of the button width, and its y is minus a third of
            // its height, so the button hangs over the top-right corner.
            _butClose = _themes.AppTheme.CreateDialogCloseButton();
            //keep the proportion with the window size:
            Add(Width - (int)(_butClose.Width / CLOSE_BTN_RELATIVE_SIZE),
                _butClose.Height / -3, _butClose);
            _butClose.Clicked += OnCloseButtonClicked;
        }

        #endregion
        #region Message handling

        private void OnCloseButtonClicked(Button sender)
        {
            // Closing is the only way this popup ends, so it always reports Cancel.
            Close(PopupResult.Cancel);
        }

        private void OnTopicSelected(string topicInfo)
        {
            // Receives the topic's information text (the dictionary value, not its title) from
            // TopicsPanel.
            _informPan.SetTopicInfo(topicInfo);
        }

        #endregion

        #region helper functions

        /// <summary>
        /// Eight fixed title-to-text pairs; the topics list shows the keys in the dictionary's
        /// enumeration order.
        /// </summary>
        private static Dictionary<string, string> GetTopicsDictionary()
        {
            return new Dictionary<string, string>
                       {
                           {"Topic 1", "Information by Topic 1"},
                           {"Topic 2", "Information by Topic 2"},
                           {"Topic 3", "Information by Topic 3"},
                           {"Topic 4", "Information by Topic 4"},
                           {"Topic 5", "Information by Topic 5"},
                           {"Topic 6", "Information by Topic 6"},
                           {"Topic 7", "Information by Topic 7"},
                           {"Topic 8", "Information by Topic 8"}
                       };
        }

        #endregion
    }
}
