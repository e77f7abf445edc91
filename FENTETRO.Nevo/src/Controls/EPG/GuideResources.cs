/*
 * Keeps the channel logo textures of one guide service in a folder named after the service id,
 * with a Logos subfolder and an XML index that records each logo's source id, URL and local file.
 * Logos arrive by two routes. LoadResources reads an existing index on a long-running task and
 * binds each entry either to its local file or to its URL. SetChannels and SetGuideInfo start a
 * low-priority thread that builds entries from the channel lineup and writes the index at the end.
 * Both loops block on _eventLoadingChanResources, which an app pause resets and a resume sets, and
 * both stop once _loadingChanIcons is cleared.
 */
using System.Threading.Tasks;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Controls.EPG.Resources;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Formats;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Controls.EPG
{
    public delegate void GuideResourceDelegate(GuideResourceTypes type, float percent);

    // Loads and caches the channel logos of a guide service
    public class GuideResources:IDisposable
    {
        /// <summary>
        /// Every logo texture is sized to 92x36, and this is also the single source rectangle used
        /// for logos loaded from disk.
        /// </summary>
        private const int ChanIconWidth = 92;
        private const int ChanIconHeight = 36;
        private const string ChanLogoFolder = "Logos";
        private const string ChanLogoResourceFile = "ChanResources.xml";

        private string _baseFolder = string.Empty;
        private string _rscFolder = string.Empty;
        private string _ChanLogosFolder = string.Empty;
        private int _serviceId;
        /// <summary>
        /// Acts as a gate for both loading loops: they wait on it before each item. It is reset in
        /// the constructor and on app pause, and it is set on resume, in Dispose so that blocked
        /// loops can wake and exit, and at the start of each loop.
        /// </summary>
        private ManualResetEvent _eventLoadingChanResources = new ManualResetEvent(false);
        private bool _chanLogosLoaded;
        private ChanLogoResources _chanLogoResources;
        private TvChannel[] _channels;
        private Thread _threadLoadingChanIcons;
        /// <summary>
        /// Cleared to ask either loop to stop; the loops check it right after passing the gate.
        /// </summary>
        private bool _loadingChanIcons;
        /// <summary>
        /// A new event is created for each loader thread, and the thread sets it in its finally
        /// block; StopLoadChanIcons waits on it for up to 5 seconds.
        /// </summary>
        private ManualResetEvent _eventLoadingChanIcons;
        /// <summary>
        /// Serializes loading the index from disk against the check for a running loader thread,
        /// and against SetChannels' test for an empty collection.
        /// </summary>
        private readonly object _resourcesLock = new object();

        public event com.fentetro.nevo.render.EmptyDelegate ChannelLogosLoaded;

        public GuideResources(int serviceId)
        {
            _baseFolder = NevoResourceManager.NevoEPGFolder;
            _serviceId = serviceId;
            _rscFolder = Path.Combine(_baseFolder, _serviceId.ToString());
            _ChanLogosFolder = Path.Combine(_rscFolder, ChanLogoFolder);
            _chanLogoResources = new ChanLogoResources(_ChanLogosFolder);

            NevoSmart.Instance.AppResumedPausedEvent += new com.fentetro.nevo.render.BoolDelegate(Instance_AppResumedPausedEvent);
            // Starts closed, so no loop runs until LoadResources, the loader thread or an app
            // resume opens it.
            _eventLoadingChanResources.Reset();
            if (!Directory.Exists(_rscFolder))
            {
                Directory.CreateDirectory(_rscFolder);
                Debug.DebugWriteLine("Guide Resources: create resource folder: " + _rscFolder);
            }
            // An existing Logos folder is taken to mean the logos were loaded before, so the index
            // is reloaded from it. Otherwise the folder is created and _chanLogosLoaded stays
            // false, which lets SetGuideInfo start the loader thread.
            if (Directory.Exists(_ChanLogosFolder))
            {
                _chanLogosLoaded = true;
                LoadResources();
            }
            else
            {
                Directory.CreateDirectory(_ChanLogosFolder);
                Debug.DebugWriteLine("Guide Resources: create resource folder: " + _ChanLogosFolder);
            }
        }

        private void Instance_AppResumedPausedEvent(bool resumed)
        {
            if (resumed)
            {
                _eventLoadingChanResources.Set();
            }
            else
            {
                _eventLoadingChanResources.Reset();
            }
        }

        public int ServiceId
        {
            get { return _serviceId; }
        }

        public TvChannel[] ChannelLineUp
        {
            get { return _channels; }
        }

        public bool ChanLogosLoaded
        {
            get { return _chanLogosLoaded; }
        }

        public string ResourceFolder
        {
            get { return _rscFolder; }
        }

        public void Dispose()
        {
            try
            {
                // The order matters here. The flag is cleared first, then the gate is opened so a
                // loop blocked in WaitOne wakes and sees the flag, then the thread is stopped, and
                // only then are the textures freed. Afterwards GetChanResource returns null.
                _loadingChanIcons = false;
                _eventLoadingChanResources.Set();
                StopLoadChanIcons();
                _chanLogoResources.FreeResources();
                _chanLogoResources = null;
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void FireChanLogosLoaded()
        {
            if (ChannelLogosLoaded != null)
            {
                ChannelLogosLoaded();
            }
        }

        public void LoadResources()
        {
            // LongRunning gives this work its own thread, because the loop sleeps and waits on the
            // gate.
            Task.Factory.StartNew(() =>
                {
                    _loadingChanIcons = true;
                    // Opens the gate itself, so loading goes ahead even if the app was paused
                    // beforehand.
                    _eventLoadingChanResources.Set();
                    
                    Debug.DebugWriteLine("------- Start GuideResource.LoadResources -------------");

                    string logoFile = Path.Combine(_ChanLogosFolder, ChanLogoResourceFile);
                    if (Directory.Exists(_ChanLogosFolder) && File.Exists(logoFile))
                    {
                        try
                        {
                            lock (_resourcesLock)
                            {
                                // When the lineup loader thread is running, the index is not read
                                // at all. The task returns here without raising
                                // ChannelLogosLoaded, and the loader writes a fresh index when it
                                // finishes.
                                if (_threadLoadingChanIcons != null)
                                {
                                    return;
                                }
                                _chanLogoResources.Load(logoFile);
                            }
                            var resources = _chanLogoResources.GetResources();
                            var items = new System.Collections.Generic.List<Rectangle>();
                            // A single rectangle covering the whole 92x36 image, passed to every
                            // logo loaded from a local file.
                            items.Add(new Rectangle(0, 0, ChanIconWidth, ChanIconHeight));
                            foreach (var resource in resources)
                            {
                                // A pause blocks here between logos; after a resume or Dispose,
                                // the flag check below decides whether to go on.
                                _eventLoadingChanResources.WaitOne();
                                if (!_loadingChanIcons)
                                {
                                    return;
                                }
                                resource.Texture = new LoadableTexture(null);
                                resource.Texture.CanBeUnloadedOnUnreferenced = false;
                                // If the cached file exists, the texture is bound to that path;
                                // otherwise it gets the URL together with the local path.
                                if (File.Exists(resource.LocalFile))
                                {
                                    resource.Texture.SetSize(ChanIconWidth, ChanIconHeight);
                                    resource.Texture.SetResourcePath(resource.LocalFile, items, new Size(ChanIconWidth, ChanIconHeight));
                                }
                                else
                                {
                                    resource.Texture.SetSize(ChanIconWidth, ChanIconHeight);
                                    resource.Texture.SetResourceUrl(resource.Url, resource.LocalFile);
                                }
                                // Waits 20 ms between logos.
                                Thread.Sleep(20);
                            }
                            // Raised only when the loop has gone through every entry; a stop
                            // request returns earlier.
                            FireChanLogosLoaded();
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                    }

                    Debug.DebugWriteLine("------- Start GuideResource.LoadResources FINISHED -------------");
                }, TaskCreationOptions.LongRunning);

        }

        public void DeleteResources()
        {
            // Reset already deletes and recreates the folders, so this second delete removes the
            // recreated service folder too, leaving no folder on disk.
            Reset();
            if (Directory.Exists(_rscFolder))
            {
                Directory.Delete(_rscFolder, true);
            }
        }

        public com.fentetro.nevo.render.Texture GetChanResource(int sourceId)
        {
            com.fentetro.nevo.render.Texture t = null;
            // _chanLogoResources is null after Dispose, and then the result is null.
            if (_chanLogoResources != null)
            {
                t = _chanLogoResources.GetChanResource(sourceId);
            }
            return t;
        }

        public void Reset()
        {
            if (Directory.Exists(_rscFolder))
            {
                Debug.DebugWriteLine("Deleting directory: " + _rscFolder);
                Directory.Delete(_rscFolder, true);
            }
            if (!Directory.Exists(_rscFolder))
            {
                Debug.DebugWriteLine("Creating directory: " + _rscFolder);
                Directory.CreateDirectory(_rscFolder);
            }
            if (!Directory.Exists(_ChanLogosFolder))
            {
                Debug.DebugWriteLine("Creating directory: " + _ChanLogosFolder);
                Directory.CreateDirectory(_ChanLogosFolder);
            }
            // With the service id set to 0 and the loaded flag cleared, the next SetGuideInfo
            // stores its id and, because the flag is false, starts the loader thread.
            _serviceId = 0;
            _chanLogosLoaded = false;
            _chanLogoResources.DeleteResources();
        }

        /// <summary>
        /// Unlike SetGuideInfo, this method neither compares service ids nor resets anything. It
        /// starts the loader only when the collection is empty, for example when no index was read.
        /// The lock keeps that test from overlapping an index load.
        /// </summary>
        public void SetChannels(int serviceId, TvChannel[] lineUp)
        {
            _serviceId = serviceId;
            _channels = lineUp;
            lock (_resourcesLock)
            {
                if (_chanLogoResources.Count == 0)
                {
                    _chanLogoResources.FreeResources();
                    LoadChannelIcons();
                }
            }
        }

        public void SetGuideInfo(int serviceId, TvChannel[] lineUp)
        {
            // Example: switching from service 5 to service 7 stops the loader, wipes the folder
            // and reloads. Calling again with 7 once the logos are loaded only replaces the
            // lineup.
            if (_serviceId != serviceId)
            {
                StopLoadChanIcons();
                Reset();
            }
            _serviceId = serviceId;
            _channels = lineUp;
            if (!_chanLogosLoaded)
            {
                LoadChannelIcons();
            }
        }


        private void ExternalTextureLoadedEventHandler(string name, com.fentetro.nevo.render.Texture t)
        {
        }



        private void LoadChannelIcons()
        {
            StartLoadChanIcons();
        }

        private void StartLoadChanIcons()
        { 
            // At most one loader thread exists at a time. The field is cleared by the thread's
            // finally block or by StopLoadChanIcons.
            if (_threadLoadingChanIcons == null)
            {
                _threadLoadingChanIcons = new Thread(ThreadLoadChanIcons);
                _threadLoadingChanIcons.Priority = ThreadPriority.Lowest;
                _eventLoadingChanIcons = new ManualResetEvent(false);
                _eventLoadingChanIcons.Reset();
                _loadingChanIcons = true;
                _threadLoadingChanIcons.Start();
            }
        }

        private void StopLoadChanIcons() 
        {
            if (_threadLoadingChanIcons != null)
            {
                _loadingChanIcons = false;
                try
                {
                    // Resets the thread's event, then waits up to 5000 ms for the thread's finally
                    // block to set it, and aborts the thread if the wait times out.
                    _eventLoadingChanIcons.Reset();
                    if (!_eventLoadingChanIcons.WaitOne(5000, false))
                    {
                        _threadLoadingChanIcons.Abort();
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
                _threadLoadingChanIcons = null;
            }
        }

        private void ThreadLoadChanIcons()
        {
            try
            {
                // Opens the gate, so loading goes ahead even if the app was paused beforehand.
                _eventLoadingChanResources.Set();
                Debug.DebugWriteLine(" -------- GuideResource loading Channel logo resources... ----------");
                if (_channels != null)
                {
                    var channels = new System.Collections.Generic.List<TvChannel>();
                    var logoSourceIds = new System.Collections.Generic.List<int>();
                    // Fetches the service's default channel images once before the loop; if the
                    // result is null, channels that have no images of their own are skipped.
                    var defaultChannelImages = RoviDataManager.Instance.GetGridChannelImages(_serviceId, DateTime.Now, 30);
                    // Set before the loop, so the logos count as loaded while the thread is still
                    // working.
                    _chanLogosLoaded = true;
                    // Iterates over a copy, so a lineup that is swapped in by SetChannels or
                    // SetGuideInfo during loading does not change this loop.
                    channels.AddRange(_channels);
                    foreach(var channel in channels)
                    {                        
                        _eventLoadingChanResources.WaitOne();
                        if (!_loadingChanIcons)
                        {
                            break;
                        }
                        // Stops when GuideResourceManager no longer holds this service id.
                        if (!GuideResourceManager.Instance.ContainsService(this._serviceId))
                        {
                            Debug.DebugWriteLine(string.Format("Guide Resources: stopped loading images for service {0}", _serviceId));
                            break;
                        }
                        // Only the first channel with a given source id gets a logo; for example,
                        // two channels with SourceId 1201 share the single entry stored as
                        // "1201.png".
                        if (!logoSourceIds.Contains(channel.SourceId))
                        {
                            if (!channel.HasImages)
                            {
                                if (defaultChannelImages == null)
                                {
                                    continue;
                                }
                                // Matches default images by the Channel value and stores the first
                                // match on the channel before its ImageUrl is read below.
                                var chaImages = defaultChannelImages.Where(c => c.Channel == channel.Channel).FirstOrDefault();
                                if (chaImages == null || chaImages.ImageUrls == null || chaImages.ImageUrls.Length == 0)
                                {
                                    continue;
                                }
                                channel.Images = chaImages;
                            }
                            var resource = new LoadableTexture(null);
                            resource.CanBeUnloadedOnUnreferenced = false;
                            resource.SetSize(ChanIconWidth, ChanIconHeight);
                            // The file is named after the source id, and the index keeps only this
                            // name, not the full path.
                            var f = channel.SourceId.ToString() + ".png";
                            var localFile = Path.Combine(_ChanLogosFolder, f);
                            resource.SetResourceUrl(channel.ImageUrl, localFile);
                            _chanLogoResources.AddResource(channel.SourceId, resource, channel.ImageUrl, f);
                            logoSourceIds.Add(channel.SourceId);
                            Thread.Sleep(10);
                        }
                    }
                }
                // ChannelLogosLoaded is skipped after a stop request, but the index is still
                // written, so the entries added up to that point are saved.
                if (_loadingChanIcons)
                {
                    FireChanLogosLoaded();
                }
                _chanLogoResources.Write(Path.Combine(_ChanLogosFolder, ChanLogoResourceFile));
                Debug.DebugWriteLine(" -------- GuideResource loading Channel logo resources DONE ----------");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // Clears the field only if it still refers to this thread, so a thread started
                // later by StartLoadChanIcons is not lost.
                Interlocked.CompareExchange(ref _threadLoadingChanIcons, null, Thread.CurrentThread);
                // Releases StopLoadChanIcons, which may be waiting for this signal.
                _eventLoadingChanIcons.Set();
            }
        }
    }
}
