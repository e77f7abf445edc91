using System;

using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Config;
using System.Drawing;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Controls.EPG.About
{
    /// <summary>
    /// Shows one airing's title, channel logo, number and name, a favourite toggle, its time range
    /// and, while it is airing, an on-air label.
    /// </summary>
    class ProgramDescriptionControl : Panel
    {
        protected NevoTheme _theme;

        private FENTETRO.Services.EPG.Model.TvAiring _airing;
        /// <summary>
        /// current room
        /// </summary>
        private Room _currentRoom;
        /// <summary>
        /// the favorite channel control
        /// </summary>
        private Toggle _favorite;
        /// <summary>
        /// Guides resources to get the channel logos
        /// </summary>
        private GuideResources _resources;
        /// <summary>
        /// Channel number associated to this programm
        /// </summary>
        private string _channelNumber;
        /// <summary>
        /// handles the favorite channel events
        /// </summary>
        public event BoolDelegate FavoriteChannelClicked;
        /// <summary>
        /// Handles the like it event
        /// </summary>
        public event BoolDelegate ProgramLiked;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theme">The theme to apply the resources to the program description</param>
        /// <param name="airing">The airing to show</param>
        public ProgramDescriptionControl(Room current,NevoTheme theme, FENTETRO.Services.EPG.Model.TvAiring airing, int width, int height,string channel)
            : base(width, height)
        {
            _theme = theme;
            _airing = airing;
            _currentRoom = current;
            _channelNumber = channel;
            // Channel logos come from the guide resources of the current room's guide service, so
            // a room with another service gets different logos.
            _resources = GuideResourceManager.Instance.GetGuideResources(current.ChannelGuideSettings.ServiceId);
            InitControls(width, height);
        }
        /// <summary>
        /// Determines if the current channel is a favorite one
        /// </summary>
        public bool IsFavoriteChannel
        {
            // Reads and writes the toggle built in InitControls; before InitControls has run,
            // _favorite is null and this throws.
            get { return _favorite.IsPressed; }
            set { _favorite.IsPressed = value; }
        }
        /// <summary>
        /// Determines if the program was liked
        /// </summary>
        public bool Likeit
        {
            // Always reports false and ignores any value written; nothing in this control tracks a
            // like.
            get { return false; }
            set { }
        }
        /// <summary>
        /// handles the favorite channel change event
        /// </summary>
        private void _favorite_StateChanged(Button sender)
        {
            // Passes on the toggle's new state, so subscribers get true when the channel has just
            // been marked favourite.
            if (FavoriteChannelClicked != null)
                FavoriteChannelClicked(_favorite.IsPressed);
        }
        /// <summary>
        /// Layout runs top-down in rows; each row's y comes from the bottom of the row above, so a
        /// change to one height moves every row below it.
        /// </summary>
        protected virtual void InitControls(int width, int height)
        {
            int yTop = 0;
            // The title is looked up by program id and must be present in ProgramManager. yTop is
            // 0 here, so the marquee is width - 20 wide.
            MarqueeText programName = new MarqueeText(ProgramManager.Instance[_airing.ProgramId].Title, _theme.GetFont(18), width - yTop - 20, 30);
            Add<MarqueeText>(0, 10, programName);

            int yBottom = programName.Height + 20;

            Drawable channelLogo = ChannelUIHelper.GetChannelLogo(_airing.ChannelKey, _resources, _theme);
            // The logo is centred in a 20-pixel-tall row: (20 - height) / 2, so a 14-pixel logo
            // sits 3 pixels below yBottom. A logo taller than 20 gives a negative offset and rises
            // above the row.
            Add<Drawable>(0, yBottom + (20 - channelLogo.Height) / 2, channelLogo);

            Text channelNumber = new Text(_theme.GetFont(12), _channelNumber);
            Add<Text>(channelLogo.Width + 10, yBottom + (20 - channelNumber.Height) / 2, channelNumber);

            Text channelName = new Text(_theme.GetFont(12), ChannelUIHelper.GetChannelName(_airing.ChannelKey));

            Add<Text>(channelNumber.Right + 10, yBottom + (20 - channelName.Height) / 2, channelName);
            _favorite = new Toggle(new Image(_theme[NevoTheme.Setup.fav]), new Image(_theme[NevoTheme.Setup.favon]), null, null);
            // Right-aligned on Width, the panel's own width, rather than the width parameter
            // passed in.
            Add<Toggle>(Width - _favorite.Width, yBottom + (20 - _favorite.Height) / 2, _favorite);
            // Subscribed only after the toggle is added, so the IsPressed setter above is what
            // reports state changes once layout is done.
            _favorite.StateChanged += new ButtonDelegate(_favorite_StateChanged);

            // The time row starts under the channel name, not under the logo, so a logo taller
            // than the name can overlap it.
            yBottom = channelName.Bottom + 10;

            Text programDatesText = new Text(_theme.GetFont(10), ProgramUIHelper.GetTimeRangeString(_airing));
            Label programTime = new Label(programDatesText, width, programDatesText.Height);
            Add<Label>(0, yBottom, programTime);

            // Both bounds are strict and checked against local time: an airing that starts exactly
            // now gets no on-air label yet.
            if (_airing.AiringTime < DateTime.Now && _airing.AiringEndTime > DateTime.Now)
            {
                Text nowOnAir = new Text(_theme.GetFont(12), StringResourcesManager.GetResourceString("onAir"));
                nowOnAir.Tint = Color.Green;

                Label nowOnAirLabel = new Label(nowOnAir, width, nowOnAir.Height);
                Add<Label>(0, programTime.Bottom, nowOnAirLabel);
            }
        }
    }
}
