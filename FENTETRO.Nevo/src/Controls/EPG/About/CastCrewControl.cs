/*
 * Shows the credits of a program whose credit type appears in CreditTypes as a grid of pictures,
 * and raises CelebritySelected with the chosen person's details. The grid is filled at most once,
 * by LoadCelebrities, and only when the control is visible, has program details with credits, and
 * the grid is still empty. Showing the control and calling SetProgramDetails both try that load,
 * so they work in either order. Each listed credit becomes a CelebrityItem that fetches the
 * celebrity details on its own low-priority thread. Its Draw swaps in a picture from those details
 * when the credit itself had no image URL.
 */
using System;
using System.Drawing;
using System.Threading;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.EPG.About
{
    class CastCrewControl : com.fentetro.nevo.render.Panel, IDisposable
    {
        /// <summary>
        /// Raised from _listPanel_IndexSelected with the chosen item's CelebrityInfo, which is
        /// still null if that item's background fetch has not finished or has failed.
        /// </summary>
        public event CelebritySelected CelebritySelected;
        /// <summary>
        /// Matched by substring, so any credit type contained in this string is listed, including
        /// parts of words. An empty credit type matches at index 0, and a null one is skipped.
        /// </summary>
        private const string CreditTypes = "Actor Analyst Anchor Appearing Announcer Author Casting Host Reporter Speaker Voice";
        /// <summary>
        /// Held while credits are added to the grid and while Dispose disposes and clears them, so
        /// the two never work on the grid at the same time.
        /// </summary>
        private object _lockObj = new object();
        private com.fentetro.nevo.render.GridListPanel _listPanel;
        private FENTETRO.Services.EPG.Model.TvProgramDetails _programDetails;
        private NevoTheme _theme;

        public CastCrewControl(FENTETRO.Nevo.Config.Room current, DateTime startTime, NevoTheme theme, int width, int height)
            : base(width, height)
        {
            _theme = theme;
            // The shadow spans the full height at the top-left, and the grid is placed at (5,5)
            // and made 10 pixels smaller, which leaves a 5-pixel margin on every side.
            var shadow = new com.fentetro.nevo.render.Image(theme[NevoTheme.Setup.columnshadow]);
            shadow.Height = height;
            Add(0, 0, shadow);
            _listPanel = new com.fentetro.nevo.render.GridListPanel(width - 10, height - 10, com.fentetro.nevo.render.Orientation.Vertical, 2);
            _listPanel.ItemSize = new Size(75, 135);
            _listPanel.IndexSelected += new com.fentetro.nevo.render.IntDelegate(_listPanel_IndexSelected);
            Add(5, 5, _listPanel);
            // The grid stays hidden until LoadCelebrities has filled it.
            _listPanel.Visible = false;
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The base value is set before loading, because LoadCelebrities checks Visible and
                // would otherwise see the old value and skip.
                base.Visible = value;
                if (value)
                {
                    LoadCelebrities();
                }
            }
        }

        private void LoadCelebrities()
        {
            // The Count == 0 test makes this a one-time load, so a later SetProgramDetails with
            // other details does not replace an already filled grid.
            if (Visible && _programDetails != null && _programDetails.Credits != null && _listPanel.Count == 0)
            {
                // The busy indicator is used only when the direct parent is a
                // ProgramInfoDialogBox, and it is turned off again after the loop.
                ProgramInfoDialogBox parentBox = Parent as ProgramInfoDialogBox;
                if (parentBox != null)
                {
                    parentBox.ShowBusy(true);
                }
                lock (_lockObj)
                {
                    foreach (var credit in _programDetails.Credits)
                    {
                        Debug.DebugWriteLine("----------- Celebrity : " + credit.Name + ", " + credit.CreditType);
                        // Credits whose type is not contained in CreditTypes are skipped; for
                        // example "Director" or "Producer" is not listed, so those people do not
                        // get a picture.
                        if (credit.CreditType != null && CreditTypes.IndexOf(credit.CreditType) >= 0)
                        {
                            _listPanel.Add(new CelebrityItem(_theme, credit));
                            Debug.DebugWriteLine("----------- Credit: " + credit.Name + " " + credit.CreditType + " " + credit.ImageURL);
                        }
                    }
                }
                if (parentBox != null)
                {
                    parentBox.ShowBusy(false);
                }
                _listPanel.Visible = true;
            }
        }

        /// <summary>
        /// i indexes the grid, and every grid item is a CelebrityItem because LoadCelebrities adds
        /// no other kind, so the cast holds.
        /// </summary>
        private void _listPanel_IndexSelected(int i)
        {
            if (CelebritySelected != null)
            {
                CelebritySelected(((CelebrityItem)_listPanel[i]).CelebrityInfo);
            }
        }

        public override void Dispose()
        {
            // Each item is disposed through PictureItem.Dispose, which runs CelebrityItem's
            // override and so stops any fetch thread that is still running. Any exception is
            // logged instead of being thrown.
            base.Dispose();
            try
            {
                lock (_lockObj)
                {
                    foreach (object d in _listPanel)
                    {
                        ((PictureItem)d).Dispose();
                    }
                    _listPanel.Clear();
                }
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Stores the details and tries to load them; if the control is not visible yet, the load
        /// happens later when Visible is set to true.
        /// </summary>
        public void SetProgramDetails(FENTETRO.Services.EPG.Model.TvProgramDetails programDetails)
        {
            this._programDetails = programDetails;
            LoadCelebrities();
        }

        /// <summary>
        /// A grid cell showing one credit's picture and name, and holding the celebrity details
        /// that are fetched in the background.
        /// </summary>
        private class CelebrityItem : PictureItem, IDisposable
        {
            public FENTETRO.Services.EPG.Model.CelebrityInfo CelebrityInfo;
            private FENTETRO.Services.EPG.Model.TvProgramCredit _credit;
            Thread _threadLoadingCelebrity;

            public CelebrityItem(NevoTheme theme, FENTETRO.Services.EPG.Model.TvProgramCredit credit) : 
                base(null, theme, credit.Name)
            {
                _credit = credit;
                // The first picture comes from the credit's own URL, with the theme's default cast
                // image passed in as well.
                _picture = ProgramUIHelper.GetProgramImage(_credit.ImageURL, theme[NevoTheme.Setup.defaultcast], false);
                _icon = new com.fentetro.nevo.render.Image(_picture);
                _label = _credit.Name;
                Init();

                // The fetch starts as soon as the item is built in LoadCelebrities, at Lowest
                // priority so it competes little with drawing.
                _threadLoadingCelebrity = new Thread(ThreadLoad);
                _threadLoadingCelebrity.Priority = ThreadPriority.Lowest;
                _threadLoadingCelebrity.Start();
            }

            /// <summary>
            /// Writes CelebrityInfo from the worker thread, and Draw reads it on the drawing side.
            /// On failure the exception is logged and CelebrityInfo stays null. The finally block
            /// clears the thread field so Dispose does not try to abort a thread that has already
            /// ended.
            /// </summary>
            private void ThreadLoad()
            {
                try
                {
                    Debug.DebugWriteLine("-----------  GETTING CELEBRITY DETAILS : " + _credit.CreditId);
                    CelebrityInfo = RoviDataManager.Instance.GetCelebrityDetails(_credit.CreditId);
                    Debug.DebugWriteLine("-----------  CELEBRITY DETAILS LOADED ------------------------");
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Get celebrity details: " + ex.ToString());
                }
                finally 
                {
                    _threadLoadingCelebrity = null;
                }
            }

            public override void Dispose()
            {
                base.Dispose();
                try
                {
                    // The thread is aborted only while it is still running, and any exception from
                    // doing so is swallowed.
                    if (_threadLoadingCelebrity != null && _threadLoadingCelebrity.IsAlive)
                    {
                        _threadLoadingCelebrity.Abort();
                    }
                }
                catch
                {
                }
            }

            public override bool Draw(int deltaMs)
            {
                // The swap runs only for a credit that came without an image URL and only once
                // details have arrived. After an http URL is copied into the credit, ImageURL is
                // no longer empty, so the block does not run again. If no URL starts with "http",
                // the check repeats on every frame.
                if (_picture != null && string.IsNullOrEmpty(_credit.ImageURL) && CelebrityInfo != null &&
                     CelebrityInfo.ImageUrls != null && CelebrityInfo.ImageUrls.Length > 0)
                {
                    foreach (var imgUrl in CelebrityInfo.ImageUrls)
                    {
                        if (!string.IsNullOrEmpty(imgUrl) && imgUrl.StartsWith("http"))
                        {
                            _credit.ImageURL = imgUrl;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(_credit.ImageURL))
                    {
                        Remove(_icon);
                        _picture = ProgramUIHelper.GetProgramImage(_credit.ImageURL, _theme[NevoTheme.Setup.defaultcast], false);
                        _icon = new com.fentetro.nevo.render.Image(_picture);
                        UpdateImageSize();
                        // Centres the new icon horizontally and centres it vertically within the
                        // top 110 pixels of the cell; for example, a 90-pixel-high icon is placed
                        // at y = 10.
                        Insert(CenterX - _icon.CenterX, (110 - _icon.Height) / 2, _icon, 0);
                    }
                }
                return base.Draw(deltaMs);
            }
        }
    }
}
