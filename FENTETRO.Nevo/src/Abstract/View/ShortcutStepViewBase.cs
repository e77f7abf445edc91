/*
 * Serves as an abstract panel for one shortcut wizard step; it passes its size to Panel and
 * requires each subclass to supply a Header string.
 */
using System;
using com.fentetro.nevo.render;


using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Shortcuts;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class ShortcutStepViewBase : Panel
    {
        public ShortcutStepViewBase(int width, int height)
            : base(width, height)
        {
        }

        public abstract String Header { get; }
    }
}
