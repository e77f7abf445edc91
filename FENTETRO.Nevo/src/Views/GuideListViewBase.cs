using System;
using System.Drawing;
using System.Collections.Generic;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    /// Base View for all of the Guide List Views. Shows the guide items in a horizontally scrolling list.
    /// </summary>
    public abstract class GuideListViewBase : Panel
    {
        private const int GuideItemHeight = 180;
        private const int GuideItemWidth = 120;
        private const int GuideListOffset = 10;

        #region Members

        protected ListPanel _activeListView;
        protected Drawable _bg;
        /// <summary>
        /// -1 means no item is pressed.
        /// </summary>
        protected int _currentPressedIndex = -1;

        /// <summary>
        /// Font to be used to construct BoxSetting Names.
        /// </summary>
        protected GLFont _font;

        /// <summary>
        /// Grid List with Channel Listings.
        /// </summary>
        protected GridListPanel _gridList;

        protected ListPanel _horizontalList;

        protected Room _room;

        protected Panel _setupGuideSettings;

        /// <summary>
        /// Theme of the current Nevo Interface.
        /// </summary>
        protected NevoTheme _theme;

        /// <summary>
        /// Time of the Guide Listing.
        /// </summary>
        protected DateTime _timeSlot;
        #endregion

        #region Initialization

        public GuideListViewBase(NevoTheme theme, Image bg)
            : base(bg.Width, bg.Height)
        {
            _theme = theme;
            _font = theme.GetFontFor(NevoTheme.Elements.DeviceItem);

            // Setup Background
            _bg = bg;
            Add(0, 0, _bg);

            // The list is inset by GuideListOffset on each side, so it is 20 px narrower than the
            // view and placed at x = 10.
            _horizontalList = new ListPanel(Width - GuideListOffset*2, GuideItemHeight, Orientation.Horizontal);
            _horizontalList.ItemSize = new Size(GuideItemWidth, GuideItemHeight);
            _horizontalList.CenterItems = true;
            _horizontalList.ScrollPositionColor = theme.GetSelectionColor(NevoTheme.Elements.DeviceItem);
            // Items up to 20 px outside the visible area are still treated as visible.
            _horizontalList.VisibilityMargin = GuideListOffset*2;
            _horizontalList.IndexSelected += OnGuideListIndexSelected;
            _horizontalList.IndexPressed += OnGuideListIndexPressed;

            _activeListView = _horizontalList;
            // Vertically centres the 180 px high list within the background height.
            Add(GuideListOffset, CenterY - _horizontalList.CenterY, _horizontalList);
        }
        #endregion

        #region Properties

        public Room Room
        {
            get
            { return _room; }
            set
            {
                _room = value;
                if (_room != null)
                {
                    // Setting a non-null room resets the time slot to now before loading listings.
                    // A null room keeps the old time slot.
                    _timeSlot = DateTime.Now;
                    GetChannelListing();
                }
            }
        }
        #endregion

        #region Operations

        protected void GetChannelListing()
        {
        }

        #endregion
        #region UI Operations (Show/Hide/Etc)

        /// <summary>
        /// Remembers the index of the pressed item.
        /// </summary>
        /// <param name="i">Item index</param>
        protected void OnGuideListIndexPressed(int i)
        {
            _currentPressedIndex = i;
        }

        /// <summary>
        /// Resets the pressed index once an item has been selected.
        /// </summary>
        /// <param name="i">Item index</param>
        protected void OnGuideListIndexSelected(int i)
        {
            _currentPressedIndex = -1; // Resetting index;
        }
        #endregion
        #region Draw

        public override bool Draw(int deltaMs)
        {
            return base.Draw(deltaMs);
        }
        #endregion

        #region User Inputs

        /// <summary>
        /// Handles pointer movement.
        /// </summary>
        /// <param name="x">Mouseover position.</param>
        /// <param name="y">Mouseover position.</param>
        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);
        }
        #endregion
    }
}
