/*
 * Builds a framed vertical list of 50 px rows. A themed background is inset 2 px from the panel
 * edges, and a filled box plus a ListPanel are inset 6 px further. UpdateList replaces all rows
 * and hands each one the current event-handling flag.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
    public class ButtonList : Panel
    {
        private const int BorderMargin = 2;
        private const int FieldHeight = 50;
        private const int ItemMargin = 6;
        private ListPanel _buttonListPanel = null;
        private bool _isButtonHandleEvents = true;
        private ThemeManager _themes;

        public ButtonList(int width, int height, ThemeManager themes)
            : base(width, height)
        {
            _themes = themes;

            Drawable root = _themes.AppTheme.CreateSelectListBackground(width, height);
            // For a 300 px wide panel the background is 296 px wide at x = 2.
            root.Width = width - BorderMargin * 2;
            root.Height = height - BorderMargin * 2;
            Add<Drawable>(BorderMargin, BorderMargin, root);

            // The same 300 px panel gives a 284 px wide list (296 minus 6 on each side).
            int listWidth = root.Width - ItemMargin * 2;
            int listHeight = root.Height - ItemMargin * 2;
            _buttonListPanel = new ListPanel(listWidth, listHeight, Orientation.Portrait);            

            Image divider = new Image(_themes.AppTheme[NevoTheme.Setup.line_seperator]);

            Shape container = new Shape(_buttonListPanel.Width, _buttonListPanel.Height, ShapeType.Box, NevoTheme.LandingItemBackgroundColor);
            // Same size and position as the list and added before it, so it gives the rows a
            // backing fill.
            Add<Shape>(root.X + ItemMargin, root.Y + ItemMargin, container);

            Add<ListPanel>(root.X + ItemMargin, root.Y + ItemMargin, _buttonListPanel);
            _buttonListPanel.AllowSorting = false;
            _buttonListPanel.DividerMargin = 0;
            _buttonListPanel.Divider = divider;
            _buttonListPanel.ItemSize = new System.Drawing.Size(_buttonListPanel.Width, FieldHeight);
        }

        public ListPanel ButtonListPanel
        {
            get
            {
                return _buttonListPanel;
            }
        }

        /// <summary>
        /// Read only inside UpdateList, so a change affects rows added later and not the rows
        /// already shown.
        /// </summary>
        public bool IsButtonHandleEvents
        {
            get
            {
                return _isButtonHandleEvents;
            }
            set
            {
                _isButtonHandleEvents = value;
            }
        }

        /// <summary>
        /// The list is emptied first; rows are then added in the given order, and each row's
        /// CanHandleEvents is set just after it is added.
        /// </summary>
        public void UpdateList(List<ListButtonItem> buttons)
        {
            _buttonListPanel.Clear();

            foreach (ListButtonItem bt in buttons)
            {
                _buttonListPanel.Add(bt);
                bt.CanHandleEvents = _isButtonHandleEvents;
            }
        }
    }
}
