/*
 * Right-hand panel of the help window: a grey background, a title centred in the top strip, a text
 * box in the middle and a Clear and a Post button along the bottom. The constructor's call order
 * matters: AddButtons sets _buttonsAreaHeight, and AddTextBox then uses it to size the text box.
 * SetTopicInfo loads a topic's text with no hint, and Clear puts back the empty box with its hint.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Help
{
    class TopicInformationPanel : Panel
    {
        static readonly Color ITEMS_BG_COLOR = Color.FromArgb(40, 40, 40);
        private readonly string _hint;
        private readonly int _titleAreHeight;
        private readonly ThemeManager _themes;
        private Button _butClear;
        private Button _butPost;
        private int _buttonsAreaHeight;
        private int _horizontalSpacing;
        private NevoInputText _tbInfo;

        public TopicInformationPanel(ThemeManager themes, int width, int height, int titleAreaHeight)
            : base(width, height)
        {
            _themes = themes;
            _titleAreHeight = titleAreaHeight;
            // Side margin of 5% of the width, used by the title, the buttons and the text box; for
            // width 702 it is (int)35.1 = 35.
            _horizontalSpacing = (int)(width * 0.05f);
            _hint = NevoResourceManager.GetString("Txt_IssueFieldHint");

            AddBackGround();
            AddTitle();
            AddButtons();
            AddTextBox();
        }

        private void AddBackGround()
        {
            Shape bg = new Shape(Width, Height, ShapeType.Rectangle, ITEMS_BG_COLOR);
            Add(0, 0, bg);
        }

        private void AddButtons()
        {
            int buttonsWidth = 150;
            _butClear = _themes.AppTheme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt,
                                                           NevoTheme.ImageResource.pop_canceldown_lt,
                                                           buttonsWidth, NevoResourceManager.GetString("Bt_Clear"));
            _butClear.Clicked += OnClearClicked;
            int buttonsHeight = _butClear.Height;
            // The button row sits a quarter of a button height above the bottom edge: with height
            // 40 in a 521-tall panel, rowOffset = 521 - 40 - 10 = 471.
            int rowOffset = Height - buttonsHeight - (int)(buttonsHeight * 0.25f);
            // Space kept for the button row: 1.5 times the button height (60 for a 40-pixel
            // button); the text box height is reduced by this value.
            _buttonsAreaHeight = (int)(buttonsHeight * 1.5f);
            Add(_horizontalSpacing, rowOffset, _butClear);

            _butPost = _themes.AppTheme.CreatePopupButton(NevoTheme.ImageResource.pop_okup_lt,
                                                          NevoTheme.ImageResource.pop_okdown_lt,
                                                          buttonsWidth, NevoResourceManager.GetString("Bt_Post"));
            _butPost.Clicked += OnPostClicked;
            // Post is right-aligned with the same margin that Clear keeps on the left.
            Add(Width - _horizontalSpacing - _butPost.Width, rowOffset, _butPost);
        }

        private void AddTextBox()
        {
            _tbInfo = new NevoInputText(_themes.AppTheme, (Width - 2 * _horizontalSpacing));
            _tbInfo.Reset(_hint, string.Empty);
            // With Height 521, a 60-pixel button area and a 70-pixel title strip, the box is 391
            // tall; placed at y = 70, it ends at 461, above the button row at 471.
            _tbInfo.Height = Height - _buttonsAreaHeight - _titleAreHeight;
            Add(_horizontalSpacing, _titleAreHeight, _tbInfo);
        }

        private void AddTitle()
        {
            string title = NevoResourceManager.GetString("Txt_HelpQuestion");
            Text tbTitle = new Text(_themes.AppTheme.GetFontFor(this), title);
            // Centres the title vertically within the title strip handed in by HelpWindow.
            int yPos = (_titleAreHeight - tbTitle.Height) / 2;
            Add(_horizontalSpacing, yPos, tbTitle);
        }


        private void OnClearClicked(Button sender)
        {
            _tbInfo.Reset(_hint, string.Empty);
        }

        private void OnPostClicked(Button sender)
        {
        }

        public void SetTopicInfo(string info)
        {
            // The hint is cleared and the topic text becomes the box content; Clear does the
            // reverse with the _hint.
            _tbInfo.Reset(string.Empty, info);
        }
    }
}
