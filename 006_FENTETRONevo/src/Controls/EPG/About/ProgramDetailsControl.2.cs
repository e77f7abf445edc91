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
    /// <summary>
    /// One "next program" tile. Controls chain through NextControl so that program images load one
    /// after another instead of all at once.
    /// </summary>
    class NextProgramControl : Panel, IDisposable
    {
        private FENTETRO.Services.EPG.Model.TvProgram _program;
        /// <summary>
        /// Left margin of the control, used to move the logo to a left position
        /// 
        /// </summary>
        private const int LeftMargin = 5;
        /// <summary>
        /// The texture of the logo
        /// </summary>
        private LoadableTexture _programTexture;
        /// <summary>
        /// tTHE THREAD LOADING THE PROGRAM DETAILS
        /// </summary>
        private System.Threading.Thread _threadLoading;
        /// <summary>
        /// The airing 
        /// </summary>
        private FENTETRO.Services.EPG.Model.TvAiring _airing;
        /// <summary>
        /// The next control, for recursive loading all items in screen
        /// </summary>
        private NextProgramControl _nextControl;
        /// <summary>
        /// Determines if the control was loaded
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// Contructor
        /// </summary>
        public NextProgramControl(Room current, FENTETRO.Services.EPG.Model.TvAiring airing, NevoTheme theme, int width, int height, bool isFirst)
            : base(width, height)
        {
            // The program must already be in ProgramManager under the airing's program id; the
            // title and the image lookup below rely on it.
            _program = ProgramManager.Instance[airing.ProgramId];
            _airing = airing;

            Text programName = new Text(theme.GetFont(12), _program.Title);
            programName.Tint = theme.ProgramNextColor;
            programName.Truncate = true;

            Label labelProgramName = new Label(programName, width - 10, 18);
            labelProgramName.LabelAlignnment = Alignment.Left;
            Add<Label>(LeftMargin, 0, labelProgramName);

            Text programDatesText = new Text(theme.GetFont(10), ProgramUIHelper.GetTimeRangeString(airing));
            // This sets the title's tint a second time; programDatesText keeps its default tint.
            programName.Tint = theme.ProgramNextColor;
            Add<Text>(LeftMargin, labelProgramName.Height + 2, programDatesText);

            int imageYOffset = programDatesText.Bottom;

            // Only the first tile carries the "Next" mark; the image is pushed below it so the two
            // do not overlap.
            if (isFirst)
            {
                Text nextMark = new Text(theme.GetFont(10), NevoStringManager.GetResourceString("Next"));
                nextMark.Tint = theme.ProgramNextMarkColor;
                Add<Text>(LeftMargin, programDatesText.Bottom + 2, nextMark);
                imageYOffset = nextMark.Bottom;
            }

            // The texture starts from whatever ProgramUIHelper returns; ThreadLoad may later point
            // it at a fetched URL.
            _programTexture = ProgramUIHelper.GetProgramImage(GuideResourceManager.Instance.GetGuideResources(current.ChannelGuideSettings.ServiceId), theme, _program);

            Image programImage = new Image(_programTexture);

            // Centred horizontally by subtracting the image's half-width from the panel's
            // half-width.
            Add<Image>(CenterX - programImage.CenterX, imageYOffset + 5, programImage);
        }
        /// <summary>
        /// Loads the program detail information, mainly the image
        /// </summary>
        private void ThreadLoad()
        {
            // Runs on a worker thread. The finally block always marks the control loaded and
            // clears the thread, even after a failure, so LoadProgramDetail never retries.
            try
            {
                if (_airing != null)
                {
                    int ticks = Environment.TickCount;
                    NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM DETAILS ------------------------");
                    var programDetails = RoviDataManager.Instance.GetProgramDetailImage(_airing.ProgramId, _airing.AiringTime);
                    NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM DETAILS FINISHED : " + (Environment.TickCount - ticks));

                    // After disposal the texture has been freed, so the URL is not applied and the
                    // chain stops here.
                    if (!_disposed)
                    {
                        // Only the first image URL is used, and only when it is non-empty.
                        if (programDetails != null && programDetails.ImageUrls != null && programDetails.ImageUrls.Length > 0 && !string.IsNullOrEmpty(programDetails.ImageUrls[0]))
                        {
                            this._programTexture.SetResourceUrl(programDetails.ImageUrls[0]);
                            // Stores the URL on the shared program, so later tiles for the same
                            // program skip the fetch in LoadProgramDetail.
                            this._program.ImageURL = programDetails.ImageUrls[0];
                        }

                        // Starts the next tile only after this fetch has finished, which keeps at
                        // most one fetch running along the chain.
                        if (_nextControl != null)
                            _nextControl.LoadProgramDetail();
                    }
                }
            }
            catch (Exception ex)
            {
                NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                if (!_disposed && _nextControl != null)
                    _nextControl.LoadProgramDetail();
            }
            finally
            {
                _loaded = true;
                // Cleared last, once loading is over, so LoadProgramDetail's null check sees no
                // thread still in flight.
                _threadLoading = null;
            }
        }
        /// <summary>
        ///  set's the next control to start loading the program details
        /// </summary>
        public NextProgramControl NextControl
        {
            set
            {
                _nextControl = value;
                // If this tile has already loaded, the link starts the next one right away;
                // otherwise ThreadLoad starts it once its own fetch ends.
                if (value != null && _loaded)
                    _nextControl.LoadProgramDetail();
            }
        }
        /// <summary>
        /// Does nothing once loaded, after disposal, or while a load thread exists, so repeated
        /// calls start at most one thread.
        /// </summary>
        public void LoadProgramDetail()
        {
            if (!_loaded && !_disposed && _threadLoading == null)
            {
                NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM CONTROL...");
                // A program that already has an image URL, or no program at all, is marked loaded
                // without a thread. The next control in the chain, if already linked, is then
                // started from here.
                if (_program != null && String.IsNullOrEmpty(_program.ImageURL))
                {
                    _threadLoading = new System.Threading.Thread(ThreadLoad);
                    _threadLoading.Start();
                }
                else 
                {
                    _loaded = true;
                    if (_nextControl != null)
                        _nextControl.LoadProgramDetail();
                    NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM CONTROL: LOADED!!!!");
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// releases resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            try
            {
                // Stops a fetch that is still running; any exception from Abort is logged and
                // ignored so the texture below is still freed.
                if (_threadLoading != null && _threadLoading.IsAlive)
                    _threadLoading.Abort();
            }
            catch (Exception ex)
            {
                NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
            }

            if (_programTexture != null)
                _programTexture.FreeResource();
        }

        #endregion
    }
}
