/*
 * Wraps a themed discrete-input button for one discrete function: the constructor rejects any
 * other key type, and the inner button's press and release are passed on to the base class as
 * button-down and button-up.
 */
using System;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Abstract;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.PowerInputPanel.Buttons
{
    public class DeviceDiscreteInputButton : DevicePowerInputButtonBase<DeviceDiscreteInputButton>
    {
        /// <summary>
        /// The base takes the function id before the type, so the arguments are reordered here; the
        /// ArgumentException is thrown only after the base constructor has run.
        /// </summary>
        public DeviceDiscreteInputButton(ThemeManager themes, KeyType functionType, int functionId, string buttonLabel, string codeSet)
            : base(themes, functionId, functionType, codeSet, buttonLabel)
        {
            if (functionType != KeyType.Discrete)
            {
                throw new ArgumentException("This button operates with only discrete input functions.");
            }
            _button.Pressed += OnButtonPressed;
            _button.Released += OnButtonReleased;
        }

        void OnButtonPressed(Button sender)
        {
            this.FireButtonDown();
        }

        void OnButtonReleased(Button sender)
        {
            this.FireButtonUp();
        }

        protected override Button CreateButton(string buttonLabel)
        {
            return _themes.AppTheme.CreateDescreteInputButton(buttonLabel, null, null, null);
        }
    }
}
