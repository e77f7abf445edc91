namespace FENTETRO.Nevo.Views.Landscape
{
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Controls;

    public class VolumeDrawerLandscapeView : VolumeDrawerView
    {
        /// <summary>
        /// Landscape volume drawer that uses the "_w" background and the mute up/down images from
        /// the theme.
        /// </summary>
        public VolumeDrawerLandscapeView(NevoTheme theme)
            : base(theme:theme,
            bg: theme[NevoTheme.ImageResource.vol_bg_w] ,
            mute: new Button(new Image(theme[NevoTheme.ImageResource.vol_mute_w]),
            new Image(theme[NevoTheme.ImageResource.vol_mute_down_w]), null, null))
        {
            
        }
    }
}
