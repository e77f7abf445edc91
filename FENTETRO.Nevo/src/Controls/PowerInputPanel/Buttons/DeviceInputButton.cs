/*
 * Input button for a device whose function id may be missing; with no id the inner button is
 * disabled, and the down and up notifications surface as this class's ButtonDown and ButtonUp
 * events.
 */
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Abstract;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.PowerInputPanel.Buttons
{
    public class DeviceInputButton : DevicePowerInputButtonBase<DeviceInputButton>
    {
        public event ButtonClickedEventHandler ButtonDown; 
        public event ButtonClickedEventHandler ButtonUp;

        public DeviceInputButton(ThemeManager themes, int? functionId, KeyType functionType, string codeSet)
            : base (themes, functionId, functionType, codeSet, string.Empty)
        {
            
            _button.Enabled = (functionId.HasValue);
            
        }

        protected override Button CreateButton(string buttonLabel)
        {
            // The theme may return null, so the enabled state is set only when a real button comes
            // back.
            Button button = null;

            button = _themes.AppTheme.CreateInputButton();
            if (button != null)
            {
                button.Enabled = FunctionId.HasValue;
            }

            return button;
        }

        /// <summary>
        /// Raised only when a handler is attached and this control is Enabled; otherwise the press
        /// is dropped without notice.
        /// </summary>
        protected override void FireButtonDown()
        {
            if (ButtonDown != null && Enabled)
            {
                ButtonDown(this);
            }

        }

        protected override void FireButtonUp()
        {
            if (ButtonUp != null && Enabled)
            {
                ButtonUp(this);
            }
        }

        public Device SourceDevice { get; set; }


    }
}
