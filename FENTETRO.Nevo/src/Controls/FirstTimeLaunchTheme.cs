/*
 * Theme over one atlas with no offset whose first texture is the background; FreeTextures hands
 * the theme's textures to NevoSmart.Instance.DeleteExternal.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class FirstTimeLaunchTheme:Theme
    {
        public FirstTimeLaunchTheme(string name, TextureAtlas resources)
            : base(name, resources,0){
        }
        public Texture Background
        {
            get { return this[0]; }
        }

        public void FreeTextures()
        {
            if (_textures != null)
            {
                NevoSmart.Instance.DeleteExternal(_textures);
            }
        }
     }
 }
