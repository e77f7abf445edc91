/*
 * Builds the themed power button for one device function, limited to power-on, power-off and
 * power-toggle. Two constructors choose between a sized list-item button and the theme's
 * default-size button through the _createListItem flag, which CreateButton reads when it picks the
 * theme factory.
 */
using System;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Abstract;
using FENTETRO.NevoCommon;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.PowerInputPanel.Buttons
{
    public class DevicePowerButton : DevicePowerInputButtonBase<DevicePowerButton>
    {
        public Device SourceDevice;
        /// <summary>
        /// False by default, so only the sizing constructor yields Width by Height buttons.
        /// </summary>
        bool _createListItem;

        public DevicePowerButton(ThemeManager themes, KeyType powerType, int functionId, string codeSet, int width, int height)
            : base(themes, functionId, powerType, codeSet, string.Empty)
        {
            if (powerType != KeyType.PowerOn && powerType != KeyType.PowerOff && powerType != KeyType.PowerToggle)
            {
                throw new ArgumentException("Specified power type is incorrect. Must be only power commands.");
            }

            Width = width;
            Height = height;

            // The flag is set only here, after the base constructor, so the content is cleared and
            // a new button is made with the now-set Width and Height and placed at the origin.
            _createListItem = true;

            Clear();
            _button = CreateButton(string.Empty);
            Add(0, 0, _button);
        }
        
        
        
        public DevicePowerButton(ThemeManager themes, KeyType powerType, int functionId, string codeSet)
            : base(themes, functionId, powerType, codeSet, string.Empty)
        {
            if (powerType != KeyType.PowerOn && powerType != KeyType.PowerOff && powerType != KeyType.PowerToggle)
            {
                throw new ArgumentException("Specified power type is incorrect. Must be only power commands.");
            }
        }

        protected override Button CreateButton(string buttonLabel)
        {
            Button button = null;

            // Each power type maps to its own theme factory; a type outside the switch returns
            // null.
            switch (FunctionType)
            {
                case KeyType.PowerOn:
                    if (_createListItem)
                    {
                        button = _themes.AppTheme.CreatePowerOnButton(Width, Height);
                    }
                    else
                    {
                        button = _themes.AppTheme.CreatePowerOnButton();
                    }
                    break;

                case KeyType.PowerOff:
                    if (_createListItem)
                    {
                        button = _themes.AppTheme.CreatePowerOffButton(Width, Height);
                    }
                    else
                    {
                        button = _themes.AppTheme.CreatePowerOffButton();
                    }
                    break;

                // Toggle ignores the list-item flag and always uses the theme's default size.
                case KeyType.PowerToggle:
                    button = _themes.AppTheme.CreatePowerToggleButton();
                    break;

            }

            return button;
        }
    }
}
