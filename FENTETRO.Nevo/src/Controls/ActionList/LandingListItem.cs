/*
 * A list item variant for the landing list. It swaps in the setup-button font and 36-pixel icons,
 * adds a right arrow for entries that have a submenu, and vertically re-centres both text states.
 * Its separator is a theme image repeated along the bottom edge.
 */
using System.Drawing;

using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.ActionList
{
    internal class LandingListItem : ListItem
    {
        public LandingListItem(ListItemData data)
            : base(data)
        { }

        protected override void InitControls()
        {
            base.InitControls();

            // The arrow is right-aligned and vertically centred on top of the button that the base
            // class built.
            if (_data.HasSubmenu)
            {
                // Add arrow
                AddControl(new Image(_theme[NevoTheme.ImageResource.rightarrow]), Alignment.Right, Alignment.Center);
            }
            // Both text states get the same y, computed from the pressed text's height, so the
            // text does not shift when the button is pressed.
            _textDown.Y = _textUp.Y = (Height - _textDown.Height) / 2;
        }

        /// <summary>
        /// Runs from the base constructor before InitControls, so this font is already set when the
        /// texts are created.
        /// </summary>
        protected override void InitFont()
        {
            _itemFont = _theme.GetFontFor(NevoTheme.Elements.SetupButton);
        }

        #region UI Operations (Show/Hide/Etc)

        protected override Image InitIcon(object icon)
        {
            var img = new Image(_theme[icon]);
            // Icons are forced to 36 by 36 whatever the source image size is.
            img.Height = img.Width = 36;

            return img;
        }

        protected override void InitSeparator()
        {
            var s = new Image(_data.Theme[NevoTheme.Setup.line_seperator]);
            s.Repeat = RepeatDirection.X;
            // The line image is tiled horizontally across the full item width and sits flush with
            // the bottom edge.
            s.RepeatLength = Width;
            Add(0, Height - s.Height, s);
        }
        #endregion
    }
}
