/*
 * Theme with no atlas of its own that serves tutorial images from an array of atlases, two
 * textures per atlas, and releases them all in FreeTextures.
 */
using System;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class TutorialTheme : Theme
    {
        public enum TutorialResources
        {
            SendingLocalIR=0,
            SendingIRBridges,
            Rooms,
            Devices,
            VolumeDrawers,
            PowerPanel,
            Shortcuts,
            Editing,
            EditInputs,
            TVGuide
        }
        protected TextureAtlas[] _resources;

        public TutorialTheme(string name, TextureAtlas[] resources)
            : base(name, null, 0)
        {
            _resources = resources;
        }

        public override Texture this[object enumListType]
        {
            get
            {
                var enumType = enumListType.GetType();
                if (enumType.FullName == typeof(TutorialResources).FullName)
                {
                    int index = (int)Enum.Parse(enumType, enumListType.ToString());
                    // Value n maps to atlas n/2, texture n%2: Rooms (2) gives atlas 1, texture 0,
                    // and Devices (3) gives atlas 1, texture 1. Values past the atlases and other
                    // enum types return null.
                    if (index >= 0 && index < (_resources.Length*2))
                    {
                        int resourceIndex = index/2;
                        int iconIndex = index%2;
                        return _resources[resourceIndex][iconIndex];
                    }
                }
                return null;
            }
        }

        public void FreeTextures()
        {
            if (_resources != null)
            {
                foreach (var item in _resources)
                {
                    // Each atlas is handed to NevoSmart.Instance.DeleteExternal in turn.
                    NevoSmart.Instance.DeleteExternal(item);
                }                
            }
        }
    }
}
