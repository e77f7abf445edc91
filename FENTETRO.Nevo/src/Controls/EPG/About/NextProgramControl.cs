/*
 * Shows one upcoming airing of a program: its title, its time range, a "Next" mark on the first
 * control only, and the program image centred below. The image's details are fetched on a
 * background thread, and controls are linked through NextControl so that each control starts its
 * successor's load once its own load has ended. A chain of these controls therefore loads one
 * after another rather than all at once. _loaded, _threadLoading and _disposed together decide
 * whether a load may start. Dispose aborts a fetch that is still running and frees the texture.
 */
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
            // The program is looked up by the airing's ProgramId. Its Title feeds the label, and
            // its ImageURL decides later whether a background fetch is needed at all.
            _program = ProgramManager.Instance[airing.ProgramId];
            _airing = airing;

            Text programName = new Text(theme.GetFont(12), _program.Title);
            programName.Tint = theme.ProgramNextColor;
            programName.Truncate = true;

            // The label is 10 px narrower than the control and starts at LeftMargin. For example,
            // a width of 200 gives a 190 px label at x = 5, which leaves 5 px on the right.
            Label labelProgramName = new Label(programName, width - 10, 18);
            labelProgramName.LabelAlignnment = Alignment.Left;
            Add<Label>(LeftMargin, 0, labelProgramName);

            Text programDatesText = new Text(theme.GetFont(10), ProgramUIHelper.GetTimeRangeString(airing));
            programName.Tint = theme.ProgramNextColor;
            // The time range sits 2 px below the 18 px label, so it starts at y = 20.
            Add<Text>(LeftMargin, labelProgramName.Height + 2, programDatesText);

            // The image goes below the lowest text. That is the time range, or the "Next" mark
            // when this is the first control.
            int imageYOffset = programDatesText.Bottom;

            if (isFirst)
            {
                Text nextMark = new Text(theme.GetFont(10), NevoStringManager.GetResourceString("Next"));
                nextMark.Tint = theme.ProgramNextMarkColor;
                Add<Text>(LeftMargin, programDatesText.Bottom + 2, nextMark);
                imageYOffset = nextMark.Bottom;
            }

            // ThreadLoad later points this same texture object at a fetched URL through
            // SetResourceUrl.
            _programTexture = ProgramUIHelper.GetProgramImage(GuideResourceManager.Instance.GetGuideResources(current.ChannelGuideSettings.ServiceId), theme, _program);

            Image programImage = new Image(_programTexture);

            // CenterX minus the image's CenterX centres the image horizontally; it sits 5 px below
            // the text.
            Add<Image>(CenterX - programImage.CenterX, imageYOffset + 5, programImage);
        }
        /// <summary>
        /// Loads the program detail information, mainly the image
        /// </summary>
        private void ThreadLoad()
        {
            // Runs on _threadLoading. The rovi fetch blocks, so it is kept off the caller's
            // thread.
            try
            {
                if (_airing != null)
                {
                    // The start tick is used only for the elapsed time in the debug line.
                    int ticks = Environment.TickCount;
                    NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM DETAILS ------------------------");
                    var programDetails = RoviDataManager.Instance.GetProgramDetailImage(_airing.ProgramId, _airing.AiringTime);
                    NevoCommon.Diagnostic.Debug.DebugWriteLine("-----------  LOADING NEXT PROGRAM DETAILS FINISHED : " + (Environment.TickCount - ticks));

                    // The control may have been disposed while the fetch blocked. In that case
                    // neither the texture nor the chain is touched.
                    if (!_disposed)
                    {
                        // Only the first URL is used. Storing it in _program.ImageURL makes a
                        // later LoadProgramDetail on a control holding this program object take
                        // the no-thread path.
                        if (programDetails != null && programDetails.ImageUrls != null && programDetails.ImageUrls.Length > 0 && !string.IsNullOrEmpty(programDetails.ImageUrls[0]))
                        {
                            this._programTexture.SetResourceUrl(programDetails.ImageUrls[0]);
                            this._program.ImageURL = programDetails.ImageUrls[0];
                        }

                        if (_nextControl != null)
                            _nextControl.LoadProgramDetail();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed fetch still starts the next control, so one bad item does not stop the
                // rest of the chain.
                NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                if (!_disposed && _nextControl != null)
                    _nextControl.LoadProgramDetail();
            }
            finally
            {
                // The control is marked loaded even after a failure, so LoadProgramDetail never
                // retries it. Clearing the thread reference also keeps Dispose from aborting a
                // finished thread.
                _loaded = true;
                _threadLoading = null;
            }
        }
        /// <summary>
        ///  set's the next control to start loading the program details
        /// </summary>
        public NextProgramControl NextControl
        {
            // If this control has already finished loading, the successor is started at once.
            // Otherwise ThreadLoad or LoadProgramDetail starts it when this load ends.
            set
            {
                _nextControl = value;
                if (value != null && _loaded)
                    _nextControl.LoadProgramDetail();
            }
        }
        /// <summary>
        /// The guard allows at most one load per control: a call made while a thread is running,
        /// after loading or after disposal does nothing.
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
            // The base is disposed first. The abort and the texture release follow.
            base.Dispose();

            try
            {
                // Aborts a fetch that is still running. Any exception from the abort is only
                // logged.
                if (_threadLoading != null && _threadLoading.IsAlive)
                    _threadLoading.Abort();
            }
            catch (Exception ex)
            {
                NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
            }

            // Releases the texture that both the image and any fetched URL use.
            if (_programTexture != null)
                _programTexture.FreeResource();
        }

        #endregion
    }
}
