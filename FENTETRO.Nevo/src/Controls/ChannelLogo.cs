/*
 * Shows a channel logo texture stretched to the control's size, with the channel name as tinted
 * text when there is no texture or it has not loaded yet. Each draw checks again, so a texture
 * that finishes loading later replaces the text.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    public class ChannelLogo : Panel
    {
        private Label _chanelLabel;
        private Image _logo;
        private Texture _logoTexture;

        public ChannelLogo(Texture t, string channel, GLFont font, Color tint, int width, int height)
            : base(width, height)
        {
            _logoTexture = t;

            if (t != null)
            {
                _logo = new Image(t);
                _logo.Width = width;
                _logo.Height = height;
                this.Add(0, 0, _logo);
            }

            // The image is added even for an unloaded texture. The label is added only as a
            // placeholder, for that case or for a null texture.
            if (null == t || false == t.Loaded)
            {
                Text text =  new Text(font, channel);
                text.Tint = tint;
                _chanelLabel = new Label(text, width, height);
                this.Add(0, 0, _chanelLabel);
            }
        }

        public override bool Draw(int deltaMs)
        {
            // Checked on every frame. Once a late texture reports Loaded, the label is removed and
            // nulled, so this test stops matching. A hidden label is left in place.
            if (null != _logoTexture && _logoTexture.Loaded && null != _chanelLabel && _chanelLabel.Visible)
            {
                this.Remove(_chanelLabel);
                _chanelLabel = null;
            }

            return base.Draw(deltaMs);
        }
    }
}
