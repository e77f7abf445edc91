/*
 * Wraps a texture whose image is loaded on demand from a local file or a URL, drawing an optional
 * default texture in its place until the load completes. Every Draw records the current tick and,
 * if not yet loaded, calls LoadResource, which sends URLs to ExternalResourcesManager and existing
 * files to GLView.LoadExternalTexture. GLView reports back through
 * ExternalTextureLoadedEventHandler, which moves the state from loading to loaded; Unload and
 * FreeResource reset it so drawing can load again. LastReferenceTick lets callers judge how
 * recently the texture was used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
    public class LoadableTexture : TextureAtlas
    {
        public LoadableTexture(Texture t) : base(string.Empty)
        {
            _defaultTexture = t;
            if (t != null)
            {
                _bounds = new Rectangle(0, 0, t.Width, t.Height);
            }
            // The name comes from the tick count and is used to match the load callback; two
            // textures built in the same tick can share it, so the handler also checks the
            // instance.
            _name = Environment.TickCount.ToString();
            _textureLoadedEventHandler = new TextureLoaded(ExternalTextureLoadedEventHandler);
        }

        public LoadableTexture(int width, int height) : base(string.Empty)
        {
            _name = Environment.TickCount.ToString();
            _textureLoadedEventHandler = new TextureLoaded(ExternalTextureLoadedEventHandler);
            _bounds = new Rectangle(0, 0, width, height);
        }

        #region Public Properties

        public override bool Loaded
        {
            get
            {
                return _loaded;
            }
            protected set
            {
                _loaded = value;
            }
        }

        public bool CanBeUnloadedOnUnreferenced
        {
            get
            {
                return _unloadOnUnreferenced;
            }
            set
            {
                _unloadOnUnreferenced = value;
            }
        }

        public int LastReferenceTick
        {
            get
            {
                // When the texture may not be unloaded, it reports the current tick so it always
                // looks just used.
                if (_unloadOnUnreferenced)
                    return _lastReferenceTick;

                return Environment.TickCount;
            }
        }

        public bool ScaleToFit
        {
            get
            {
                return _scaleToFit;
            }
            set
            {
                _scaleToFit = value;
            }
        }

        #endregion Public Properties

        public void LoadResource(string path, List<Rectangle> rects, Size size)
        {
            _resource = new FileResource(0u, 0.0f, 0.0f, path);
            _path = path;
            _areas = rects;
            _size = size;
            // Loaded stays false until GLView calls the stored handler with this texture's name
            // and instance.
            GLView.LoadExternalTexture(this, _name, null, _size, _areas, _textureLoadedEventHandler);
        }

        public void LoadResource(string path, List<Rectangle> rects, Size bufsize, Size size, Int32[] dataBuffer)
        {
            _resource = new FileResource(0u, 0.0f, 0.0f, path);
            _path = path;
            _areas = rects;
            _size = size;
            // Same as the overload above, but hands GLView a pixel buffer sized bufsize along with
            // the target size instead of a null buffer.
            GLView.LoadExternalTexture(this, _name, dataBuffer, bufsize, _size, _areas, _textureLoadedEventHandler);
        }

        public void SetResourceUrl(string url)
        {
            _path = null;
            _imageUrl = url;
        }

        public void SetResourceUrl(string url, string saveToLocalFile)
        {
            // Here _path is the local-file argument later passed with the URL to
            // ExternalResourcesManager.
            _path = saveToLocalFile;
            _imageUrl = url;
        }

        public void SetResourcePath(string path, List<Rectangle> rects, Size size)
        {
            _imageUrl = null;
            _path = path;
            _areas = rects;
            _size = size;
        }

        /// <summary>
        /// A URL takes precedence over a path, and a path is used only when the file exists.
        /// _loading blocks repeat requests while one is pending; if neither source is usable
        /// nothing is set, so the next Draw retries.
        /// </summary>
        public void LoadResource()
        {
            if (Loaded || _loading)
            {
                return;
            }
            if (!string.IsNullOrEmpty(_imageUrl))
            {
                _loading = true;
                ExternalResourcesManager.Instance.AddExternalResource(this, _imageUrl, _path);
            }
            else if (!string.IsNullOrEmpty(_path) && File.Exists(_path))
            {
                _loading = true;
                LoadResource(_path, _areas, _size);
            }
        }

        public override void Unload()
        {
            Debug.DebugWriteLine(" ---- LoadableTexture.UnLoad: " + Id);
            // Resetting the tick to 0 makes the texture look least recently used, and clearing
            // _loading lets a later Draw request a reload.
            _lastReferenceTick = 0;
            base.Unload();
            _loading = false;
         }

        public void FreeResource()
        {
            _lastReferenceTick = 0;
            // Unlike Unload, hands the texture to NevoSmart for deletion instead of calling the
            // base unload.
            NevoSmart.Instance.DeleteExternal(this);
            _loading = false;
        }

        public void SetSize(int width, int height)
        {
            // Bounds can be changed only before the image is loaded.
            if (!Loaded)
            {
                _bounds.Width = width;
                _bounds.Height = height;
            }
        }

        public override void Draw()
        {
            _lastReferenceTick = Environment.TickCount;
            if (Loaded)
            {
                Draw(0, 0, Width, Height, Color.White);
            }
            else if (_defaultTexture != null)
            {
                _defaultTexture.Draw();
            }
        }

        public override void Draw(int x, int y)
        {
            _lastReferenceTick = Environment.TickCount;
            if (Loaded)
            {
                Draw(x, y, Width, Height, Color.White);
            }
            else if (_defaultTexture != null)
            {
                _defaultTexture.Draw(x, y);
            }
        }

        public override void Draw(int x, int y, int w, int h, Color tint)
        {
            _lastReferenceTick = Environment.TickCount;
            if (Loaded)
            {
                // A loaded flag with no texture id above 0 cannot be drawn, so the flag is cleared
                // and a reload requested; nothing is drawn this frame.
                if (_resource == null || _resource.TextureId <= 0)
                {
                    _loaded = false;
                    LoadResource();
                }
                else
                {
                    SetOutput(x, y, w, h);
                    GLView.DrawTexture(_resource.TextureId, _vertices, _imageCoordinates, tint);
                }
            }
            else if (_defaultTexture != null)
            {
                // While not loaded, the default texture stands in at the requested rectangle and
                // each draw asks for loading; LoadResource returns at once while a load is
                // pending.
                _defaultTexture.Draw(x, y, w, h, tint);
                LoadResource();
            }else
                LoadResource();
        }

        //Event Handler .....

        private void ExternalTextureLoadedEventHandler(string name, Texture t)
        {            
            // Only a callback for this texture's own name and instance finishes the load.
            if (string.Compare(name, _name) == 0 && t == this)
            {
                _loading = false;
                _loaded = true;
            }
        }

        //variables .......

        private string _name = string.Empty;
        private bool _loaded;
        private bool _loading;
        private string _path = string.Empty;
        private List<Rectangle> _areas;
        private Size _size = Size.Empty;
        private string _imageUrl = string.Empty;
        private int _lastReferenceTick;
        private bool _unloadOnUnreferenced = true;
        private bool _scaleToFit = true;
        private Texture _defaultTexture;
        private TextureLoaded _textureLoadedEventHandler;
    }
}
