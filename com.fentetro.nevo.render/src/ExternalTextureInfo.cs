using System;
using System.Collections.Generic;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// A texture queued by GLView.LoadExternalTexture for upload on the render thread: the texture,
    /// its name, the pixels (or none, to read the texture's file), the visible size and the size of
    /// the pixel buffer, and the sub-rectangles to add when the texture is an atlas.
    /// </summary>
    public class ExternalTextureInfo : IDisposable
    {
        /// <summary>
        /// Raised once the texture has been uploaded, with the name and the texture.
        /// </summary>
        public event TextureLoaded TextureLoadedEvent;

        public ExternalTextureInfo(Texture texture, string name, List<Rectangle> textureRects, Size size, int[] dataBuffer)
        {
            Texture = texture;
            Name = name;
            TextureRects = textureRects;
            Size = size;
            BufferSize = size;
            DataBuffer = dataBuffer;
        }

        /// <summary>
        /// The texture to load.
        /// </summary>
        public Texture Texture { get; private set; }

        /// <summary>
        /// The name handed back to the loaded callback.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Sub-images added to the texture when it is an atlas; may be null.
        /// </summary>
        public List<Rectangle> TextureRects { get; private set; }

        /// <summary>
        /// The visible size of the texture; empty for a packaged atlas read from its own header.
        /// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// The size of DataBuffer, which may be wider or taller than Size.
        /// </summary>
        public Size BufferSize { get; set; }

        /// <summary>
        /// The pixels (ARGB) to upload, or null to read the texture's file.
        /// </summary>
        public int[] DataBuffer { get; set; }

        public void FireTextureLoadedEvent()
        {
            var handler = TextureLoadedEvent;
            if (handler != null)
                handler(Name, Texture);
        }

        /// <summary>
        /// Drops the pixels and the callbacks; the texture itself stays with its owner.
        /// </summary>
        public void Dispose()
        {
            TextureLoadedEvent = null;
            DataBuffer = null;
            TextureRects = null;
        }
    }
}
