/*
 * Container base that keeps the theme manager and offers ButtonDown and ButtonUp events with the
 * same handler type as its buttons, so subclasses can relay each button's events through the
 * virtual OnButtonDown and OnButtonUp.
 */
namespace FENTETRO.Nevo.Abstract
{
    using FENTETRO.Nevo.Controls;

    public abstract class DevicePowerInputPanelBase<T> : FENTETRO.Nevo.Controls.PowerInputPanel.DropDownButtonContainer where T : DevicePowerInputButtonBase<T>
    {
        protected ThemeManager _themes;

        public event DevicePowerInputButtonBase<T>.ButtonClickedEventHandler ButtonDown;
        public event DevicePowerInputButtonBase<T>.ButtonClickedEventHandler ButtonUp;

        protected DevicePowerInputPanelBase(ThemeManager themes)
            : base(0, 0)
        {
            if (themes == null) throw new System.ArgumentNullException("themes");
            _themes = themes;
        }

        protected virtual void OnButtonDown(T sender)
        {
            if (ButtonDown != null) ButtonDown(sender);
        }

        protected virtual void OnButtonUp(T sender)
        {
            if (ButtonUp != null) ButtonUp(sender);
        }
    }
}
