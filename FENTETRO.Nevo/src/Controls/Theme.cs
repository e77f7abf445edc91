/*
 * Base skin holding a name, a texture atlas and an offset. Its keyed lookup returns null unless a
 * subclass overrides it.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class Theme
    {
        protected string _name;
        protected TextureAtlas _textures;
        protected int _offset;

        public Theme(string name, TextureAtlas textures, int offset)
        {
            _name = name;
            _textures = textures;
            _offset = offset;
        }

        public string Name
        {
            get { return _name; }
        }

        public virtual Texture this[object enumListType]
        {
            get { return null; }
        }

        protected virtual Texture this[int index]
        {
            // The offset lets several themes share one atlas, each starting at its own slot.
            get { return _textures[index + _offset]; }
        }
    }
}
