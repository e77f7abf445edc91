/*
 * Builds a fixed-width popup with a title, a message and a grey bottom strip, and closes it as
 * accepted or cancelled when one of its two buttons is clicked. The constructor stacks the content
 * top to bottom with a running y offset that becomes the popup's Height, and the border and
 * background are then sized from that Height. Buttons are not made in the constructor:
 * CreateButtons is called afterwards and places them in the grey strip relative to the final
 * Height.
 */
namespace FENTETRO.Nevo.Abstract
{
    using System.Drawing;
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Controls;

    public abstract class ConfirmationDialogBase : Popup
    {
        /// <summary>
        /// X is the left inset of the title and message; Y is used only as the title's top offset.
        /// </summary>
        private static readonly Point MARGIN = new Point(10, 10);
        protected static readonly Color BUTTON_FORE_COLOR = Color.Black;

        private static readonly Color BG_COLOR = Color.Black;
        private static readonly Color BUTTON_COLOR_DOWN = Color.FromArgb(185, 185, 185);
        private static readonly Color BUTTON_COLOR_UP = Color.FromArgb(160, 160, 160);
        private static readonly Color BUTTON_BG_COLOR = Color.FromArgb(140, 140, 140);
        private const int BORDER_THICKNESS = 2;
        private const int DIALOG_WIDTH = 540;
        private const int VERTICAL_FREE_SPACE = 35;
        private const int BUTTON_FREE_SPACE = 7;
        private const int BUTTON_HEIGHT = 50;
        private NevoTheme _theme;

        /// <summary>
        /// The popup starts with zero height; Height is assigned only once all content has been
        /// stacked.
        /// </summary>
        protected ConfirmationDialogBase(NevoTheme theme,string titleTxt, string messageTxt)
            : base(DIALOG_WIDTH, 0) 
        {
            _theme = theme;

            var top = MARGIN.Y;

            var title = new Text(theme.GetFontFor(NevoTheme.Elements.ConfirmDialogTitle),titleTxt);
            Add(MARGIN.X, top, title);

            // The message row starts VERTICAL_FREE_SPACE below the title's height, measured from
            // the popup top rather than from the title's own MARGIN.Y offset.
            top = VERTICAL_FREE_SPACE + title.Height;

            var message = new Text(theme.GetFontFor(NevoTheme.Elements.ConfirmDialogMessage),messageTxt);
            message.Width = DIALOG_WIDTH - MARGIN.X;
            Add(MARGIN.X, top, message);
            top += message.Height + 23;

            // CreateGreyRect returns the strip height (68), so top ends as the full content
            // height.
            top += CreateGreyRect(top);

            // For a 30-pixel title and a 40-pixel message: top = 35 + 30 = 65, then 65 + 40 + 23 =
            // 128, then 128 + 68 = 196, so Height is 196.
            this.Height = top;

            // Must come after the Height assignment, because the bottom line's position and the
            // vertical lines' length are taken from Height.
            CreateBorder();

            var background = new Shape(DIALOG_WIDTH, Height, ShapeType.Solid, BG_COLOR);
            // Inserted at index 0 rather than added, so the background comes before every child
            // added above in the control list.
            _controls.Insert(0, background);
        }

        private void CancelButtonClicked(Button sender)
        {
            this.Close(PopupResult.Cancelled);
        }

        private void CreateBorder()
        {
            var horBorderLine = GetHorizontalBorderLine();
            this.Add(0, 0, horBorderLine);

            var verBorderLine = GetVerticalBorderLine();
            this.Add(DIALOG_WIDTH-BORDER_THICKNESS, 0, verBorderLine);

            horBorderLine = GetHorizontalBorderLine();
            this.Add(0, this.Height - BORDER_THICKNESS, horBorderLine);

            verBorderLine = GetVerticalBorderLine();
            this.Add(0, 0, verBorderLine);
        }

        /// <summary>
        /// Both states are 259 wide, so two buttons and three 7-pixel gaps (7 + 259 + 7 + 259 =
        /// 532) fit inside DIALOG_WIDTH.
        /// </summary>
        private Button CreateConfirmationDialogButton(string butText, Color foreColor)
        {
            var buttonUp = new Shape(259, BUTTON_HEIGHT, ShapeType.Solid,
                                 BUTTON_COLOR_UP);

            var buttonDown = new Shape(259, BUTTON_HEIGHT, ShapeType.Solid,
                                       BUTTON_COLOR_DOWN);

            var text = new Text(_theme.GetFontFor(NevoTheme.Elements.SetupBackButton), butText);
            text.Tint = foreColor;

            return new Button(buttonUp, buttonDown, null, text);
        }

        /// <summary>
        /// Adds a 68-pixel grey band at y with a 1-pixel lighter line BUTTON_FREE_SPACE below its
        /// top, and returns the band height so the caller can advance its offset.
        /// </summary>
        private int CreateGreyRect(int y)
        {
            var rect = new Shape(DIALOG_WIDTH, 68, ShapeType.Solid, BUTTON_BG_COLOR);
            this.Add(0, y, rect);

            var upperLine = new Shape(DIALOG_WIDTH, 1, ShapeType.Solid, BUTTON_COLOR_UP);
            this.Add(0, y + BUTTON_FREE_SPACE, upperLine);

            return 68;
        }

        private static Shape GetHorizontalBorderLine()
        {
            return new Shape(DIALOG_WIDTH, BORDER_THICKNESS, ShapeType.Solid,
                                 BUTTON_BG_COLOR);
        }

        private Shape GetVerticalBorderLine()
        {
            return new Shape(BORDER_THICKNESS, Height,
                                 ShapeType.Solid, BUTTON_BG_COLOR);
        }

        private void OkButtonClicked(Button sender)
        {
            this.Close(PopupResult.Accepted);
        }

        public void CreateButtons(string okText, string cancelText)
        {
            CreateButtons(okText, cancelText, BUTTON_FORE_COLOR, BUTTON_FORE_COLOR);
        }

        /// <summary>
        /// Reads the final Height, so call it after construction, and call it once, as each call
        /// adds another pair. With Height 196, y = 196 - 50 - 7 = 139; OK sits at x = 7, cancel at
        /// 7 * 2 + 259 = 273.
        /// </summary>
        public void CreateButtons(string okText, string cancelText, Color okForeColor, Color cancelForeColor)
        {
            var y = this.Height - BUTTON_HEIGHT - BUTTON_FREE_SPACE;

            var yesBut = CreateConfirmationDialogButton(okText, okForeColor);
            yesBut.Clicked += OkButtonClicked;
            this.Add(BUTTON_FREE_SPACE, y, yesBut);

            var noBut = CreateConfirmationDialogButton(cancelText, cancelForeColor);
            noBut.Clicked += CancelButtonClicked;
            this.Add(BUTTON_FREE_SPACE * 2 + noBut.Width, y, noBut);
        }
    }
}
