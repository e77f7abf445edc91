/*
 * Wraps a caller-supplied list of drawables in a MenuOptions with arrow, sorting, proxy and
 * selection display switched off, and lets each drawable handle its own events. The subscribed
 * IndexSelected handler has an empty body.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class DiscreetPowerButtonOptions : MenuOptions
    {
        public DiscreetPowerButtonOptions(NevoTheme theme, List<Drawable> buttons)
            : base(theme)
        {
            this.SetList(buttons);
            this.IndexSelected += _options_IndexSelected;
            this.ShowArrow = false;
            this.AllowSorting = false;
            this.ShowProxy = false;
            this.ShowSelection = false;
            if (buttons != null)
            {
                foreach (Drawable d in buttons)
                {
                    d.CanHandleEvents = true;
                }
            }
        }

        private void _options_IndexSelected(int i)
        {
        }
    }
}
