/*
 * Carries the customization result to Finish handlers; its properties are internal, so code
 * outside this assembly cannot read them.
 */
using System;
namespace FENTETRO.Nevo.Controls.Shortcuts {
    public class CustomizeEventArgs : EventArgs {
        public CustomizeEventArgs () {
        }

        internal string Icon { get; set; }
        internal string Label { get; set; }
        internal bool Optimize { get; set; }
        internal bool SkipCustomization { get; set; }
    }
}
