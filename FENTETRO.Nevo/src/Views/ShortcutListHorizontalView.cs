/*
 * A horizontal variant of the shortcut list: it passes the theme's MacroItem width to the base
 * constructor and builds a centred horizontal ListPanel sized from the DeviceItem element.
 */
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{
    public class ShortcutListHorizontalView : ShortcutListViewBase
    {
        public ShortcutListHorizontalView(Configuration config, int width, NevoTheme theme)
            : base(config, width, theme.GetWidth(NevoTheme.Elements.MacroItem), theme)
        {
        }
        
        protected override void Init()
        {
            // The list width leaves _ShortcutListLeftOffset on both sides, and its height and item
            // size come from DeviceItem.
            _shortcutList = new ListPanel(this.Width - _ShortcutListLeftOffset * 2, _theme.GetWidth(NevoTheme.Elements.DeviceItem), Orientation.Horizontal);
            _shortcutList.CenterItems = true;
            _shortcutList.ScrollPositionColor = _theme.GetSelectionColor(NevoTheme.Elements.DeviceItem); 
            _shortcutList.ItemSize = new System.Drawing.Size(_theme.GetWidth(NevoTheme.Elements.DeviceItem), _theme.GetHeight(NevoTheme.Elements.DeviceItem));
            _shortcutList.VisibilityMargin = 20;
        }
    }
}
