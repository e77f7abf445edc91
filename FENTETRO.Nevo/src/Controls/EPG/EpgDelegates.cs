/*
 * Callback signatures for EPG channel button clicks, favorite check changes and guide cell clicks.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.EPG
{
    public delegate void ChannelButtonClicked(string channel, Button sender);

    public delegate void FavoriteChecked(string channel, bool check);

    public delegate void GuideCellClicked(ChanGuideCell cell);
}
