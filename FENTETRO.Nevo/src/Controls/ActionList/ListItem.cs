/*
 * A list row built as one two-state Button. Its normal and pressed faces are separate panels, each
 * holding an optional icon and the item text, with the pressed text tinted in the theme's
 * current-item colour. The constructor calls InitFont and then InitControls, both virtual, so
 * subclasses can change the font, icons and separator. IsCurrent is stored in the shared
 * ListItemData and mirrored into the button's pressed state. Pressing the button, or calling
 * Click, runs the data's Action and then raises onItemClick.
 */
using System;
using System.Drawing;

using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.ActionList
{
    /// <summary>
    /// List Item that is used in most applications
    /// </summary>
    internal class ListItem : Panel
    {
        #region Members

        /// <summary>
        /// Horizontal gap in pixels between an icon's right edge and the text, and the text's left
        /// inset when there is no icon.
        /// </summary>
        private const int Margin = 5;

        #region Supers
        protected ListItemData _data;
        protected Image _iconUp;
        protected Image _iconDown;
        protected GLFont _itemFont;
        protected Button _menuBtn;
        protected Text _textUp;
        protected Text _textDown;
        protected NevoTheme _theme;
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// Raised after the item's Action has run; ActionList listens to it to mark this item as
        /// current.
        /// </summary>
        public event EventHandler onItemClick;
        #endregion

        #region Ctors
        public ListItem(ListItemData data)
            : base(data.Width, data.Height)
        {
            _data = data;
            _theme = data.Theme;

            // The font must be set before InitControls, because the Text controls are created from
            // _itemFont.
            InitFont();

            InitControls();

            // The data's Tag is copied onto the control so that owners can find the item by its
            // tag.
            Tag = _data.Tag;
        }
        #endregion

        #region Props
        /// <summary>
        /// Flag used to set if this item is the current item in the list
        /// </summary>
        public bool IsCurrent
        {
            get { return _data.IsCurrent; }
            // The value is written to the data object first, so UpdateColor reads the new state.
            set { _data.IsCurrent = value; UpdateColor(); }
        }
        #endregion

        #region UI Operations (Show/Hide/Etc)

        private void UpdateColor()
        {
            // The pressed face doubles as the highlight for the current item.
            _menuBtn.IsPressed = _data.IsCurrent;
        }

        protected virtual void InitControls()
        {
            var l_btnUp = new Panel(Width, Height);
            int x = 0;
            if (_data.Icon != null)
            {
                _iconUp = InitIcon(_data.Icon);
                // Display icon, subtract height for text
                l_btnUp.Add(0, CenterY - _iconUp.CenterY, _iconUp);
                // Text starts after the icon. Without an icon it starts at Margin, 5 pixels from
                // the left.
                x = _iconUp.Right;
            }
            _textUp = new Text(_itemFont, _data.Text);
            l_btnUp.Add(x + Margin, CenterY - _textUp.CenterY, _textUp);

            var l_btnDown = new Panel(Width, Height);
            x = 0;
            // The pressed face falls back to the normal icon when no IconDown is given, so both
            // faces line up the same way.
            if (_data.IconDown != null || _data.Icon != null)
            {
                _iconDown = InitIcon(_data.IconDown ?? _data.Icon);
                // Display icon, subtract height for text
                l_btnDown.Add(0, CenterY - _iconDown.CenterY, _iconDown);
                x = _iconDown.Right;
            }
            _textDown = new Text(_itemFont, _data.Text);
            _textDown.Tint = _theme.CurrentMenuItemColor;
            // Each text is centred vertically on the item's centre line.
            l_btnDown.Add(x + Margin, CenterY - _textDown.CenterY, _textDown);


            // The normal and pressed panels become the button's two faces.
            _menuBtn = new Button(l_btnUp, l_btnDown, null, null);
            _menuBtn.Enabled = _data.Enabled;
            // Pressed runs the action and notifies listeners, while Clicked only keeps the button
            // showing its pressed face.
            _menuBtn.Pressed += new ButtonDelegate(OnItemPressed);
            _menuBtn.Clicked += new ButtonDelegate(OnItemClick);

            Add(0, 0, _menuBtn);

            // The last item in a list gets no divider below it.
            if (!_data.IsLast)
                InitSeparator();

            // Brings the pressed look into line with the IsCurrent value already in the data.
            UpdateColor();
        }

        protected virtual void InitFont()
        {
            _itemFont = _theme.GetFontFor(NevoTheme.Elements.MenuBar);
        }

        /// <summary>
        /// Handle creation of the icon
        /// </summary>
        /// <param name="icon">Icon identifier</param>
        /// <returns>Image to use as icon</returns>
        protected virtual Image InitIcon(object icon)
        {
            return new Image(_theme[icon]);
        }

        /// <summary>
        /// Add a Divider below the item
        /// </summary>
        protected virtual void InitSeparator()
        {
            // One-pixel gray rectangle across the full width, placed on the item's last row.
            var sep = new Shape(Width, 1, ShapeType.Rectangle, System.Drawing.Color.Gray);
            Add(0, Bottom - 1, sep);
        }
        #endregion

        #region UI Events

        protected void OnItemClick(Button btn)
        {
            // Only the visual state changes here; the data's IsCurrent flag is not touched.
            _menuBtn.IsPressed = true;
        }

        /// <summary>
        /// Handle clicking item
        /// </summary>
        /// <param name="btn"></param>
        protected void OnItemPressed(Button btn)
        {
            // The action runs before the click event, so it runs before the owning list updates
            // which item is current.
            if (_data.Action != null)
                _data.Action(this);

            if (onItemClick != null)
                onItemClick(this, EventArgs.Empty);
        }
       
        /// <summary>
        /// Simulate clicking item
        /// </summary>
        public void Click()
        {
            // Goes through the same path as a real press, but the Button's own Pressed and Clicked
            // events are not raised.
            OnItemPressed(_menuBtn);
        }

        #endregion
    }
}
