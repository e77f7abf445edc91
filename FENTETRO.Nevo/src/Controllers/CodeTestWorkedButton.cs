/*
 * A panel sized to match a given code-set test button, which places that button at its top-left
 * corner and exposes it through a property; a null theme manager or button is rejected.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controllers
{
    public class CodeTestWorkedButton : Panel
    {
        private const int IconOffsetRight = 20;


        public CodeTestWorkedButton(CodeSetTestButton button, ThemeManager themes)
            : base(button.Width, button.Height)
        {
            if (themes == null)
                throw new ArgumentNullException("themes");

            if (button == null)
                throw new ArgumentNullException("button");

            Button = button;

            Add(0, 0, button);
        }

        public CodeSetTestButton Button { get; private set; }
    }
}
