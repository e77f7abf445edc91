/*
 * Remote skin theme with a fixed 98 by 300 size and a background drawable. Its indexer turns a
 * RemoteShapeType key into a position in the texture atlas. It does this by mapping the shape to a
 * local ImageResource value and reading the atlas at that value's ordinal plus the theme offset.
 * Any other key is passed on to the base Theme.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Controls
{
    public class RemoteTheme : Theme
    {
        public const int Height = 300;
        public const int Width = 98;
        protected TextureAtlas _atlas;
        protected Drawable _bg;

        public RemoteTheme(string name, TextureAtlas textures, int offset, Drawable bg)
            : base(name, textures, offset)
        {
            _bg = bg;
        }

        public Drawable Background
        {
            get { return _bg; }
        }

        /// <summary>
        /// The key's type is compared by full name, so only RemoteShapeType values take the shape
        /// path.
        /// </summary>
        public override Texture this[object enumListType]
        {
            get
            {
                if (enumListType.GetType().FullName == typeof(FENTETRO.Nevo.Enums.RemoteShapeType).FullName)
                {
                    FENTETRO.Nevo.Enums.RemoteShapeType shapeId = ((FENTETRO.Nevo.Enums.RemoteShapeType)(enumListType));

                    // A shape with no case below keeps this default, which is ordinal 2.
                    ImageResource imageType = ImageResource.RectangularSharpEdges;
                    switch (shapeId)
                    {
                        case FENTETRO.Nevo.Enums.RemoteShapeType.RectangularSlantedTopBottom:
                            imageType = ImageResource.RectangularSlantedTopBottom;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.PeanutShape:
                            imageType = ImageResource.PeanutShape;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.AtlasStyle:
                            imageType = ImageResource.AtlasStyle;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.RectangularSharpEdges:
                            imageType = ImageResource.RectangularSharpEdges;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.RectangularRoundedBottom:
                            imageType = ImageResource.RectangularRoundedBottom;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.Rectangular:
                            imageType = ImageResource.Rectangular;
                            break;
                        case FENTETRO.Nevo.Enums.RemoteShapeType.RectangularVShaped:
                            imageType = ImageResource.RectangularVShaped;
                            break;
                    }
                    // The ordinal goes through the base int indexer, which adds the offset. With
                    // an offset of 10, PeanutShape (0) reads atlas slot 10 and
                    // RectangularSlantedTopBottom (6) reads slot 16.
                    return this[(int)imageType];
                }

                return base[enumListType];
            }
        }

        /// <summary>
        /// The order of these members sets the atlas slots, so reordering them changes which
        /// texture each shape gets.
        /// </summary>
        protected enum ImageResource
        {
            PeanutShape,
            AtlasStyle,
            RectangularSharpEdges,
            RectangularRoundedBottom,
            Rectangular,
            RectangularVShaped,
            RectangularSlantedTopBottom
        }

    }
}
