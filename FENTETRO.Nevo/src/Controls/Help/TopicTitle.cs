/*
 * Shows one topic row: the panel takes the background's size, and the label is centred on top of
 * it; with a null background the panel stays 0×0 and the label is not added.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Help
{
    class TopicTitle : Panel
    {
        public TopicTitle(Drawable backGround, Text label)
            : base(0, 0)
        {
            if (backGround != null)
            {
                Width = backGround.Width;
                Height = backGround.Height;

                Add(0, 0, backGround);
                AddControl(label, Alignment.CenterX, Alignment.CenterY, 0, 0, 0);
            }
        }
    }
}
