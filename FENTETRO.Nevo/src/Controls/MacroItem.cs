/*
 * A panel that shows one shortcut as a centered macro button with a toggle label beneath it,
 * keeping the shortcut in Tag. Initialize builds both controls from the theme and writes the
 * resolved icon name back into the shortcut. UpdateState enables the button only when the shortcut
 * has commands and shows the label only when there is label text; Selected presses button and
 * label together and reads back the label's state.
 */
using System.Drawing;

using com.fentetro.nevo.render;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Actions;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls
{
    public class MacroItem : Panel, IOrderable<Config.Shortcut>
    {
        public const int LabelHeight = 30;
        public const int LabelWidth = 160;
        protected Button _button;
        protected Toggle _label;
        protected bool _showLabel = true;

        public MacroItem(NevoTheme nevoTheme, Config.NevoBase shortcut)
            : base(nevoTheme.GetWidth(NevoTheme.Elements.MacroItem), nevoTheme.GetHeight(NevoTheme.Elements.MacroItem))
        {
            // Initialize and UpdateState read the shortcut back from Tag and need it to be a
            // Config.Shortcut.
            Tag = shortcut;
            Initialize(nevoTheme);
        }

        #region Public Properties

        /// <summary>
        /// Enabled applies only to the button, so UpdateState's Enabled = false leaves the label
        /// untouched.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return _button.Enabled;
            }
            set
            {
                _button.Enabled = value;
            }
        }

        public Config.Shortcut OrderableConfigEntity
        {
            get
            {
                return Tag as Config.Shortcut;
            }
        }

        public bool Selected
        {
            get
            {
                return _label.IsPressed;
            }
            set
            {
                _button.IsPressed = value;
                _label.IsPressed = value;
                // Selecting forces the item shown and enabled even without commands; deselecting
                // falls back to UpdateState.
                if (value == true)
                {
                    Visible = true;
                    Enabled = true;
                }
                else
                    UpdateState();
            }
        }

        #endregion Public Properties

        #region Private Methods

       protected virtual void Initialize(NevoTheme nevoTheme)
        {
            Config.Shortcut shortcut = Tag as Config.Shortcut;
            
            //Label
            Text text = new Text(nevoTheme.GetFontFor(NevoTheme.Elements.DeviceItem), shortcut.Label);
            text.Truncate = true;
            // Text is truncated to the label background width less 10 pixels.
            text.Width = nevoTheme[NevoTheme.ImageResource.devicelabel].Width - 10;
            _label = new Toggle(null, new Image(nevoTheme[NevoTheme.ImageResource.devicelabel]),null,text);
            _label.HorizontalAlignment = Alignment.Center;
            _label.CanHandleEvents = false;

            // Create Icon
            NevoTheme.DeviceIcons icon;
            Image iconImage;
            // The theme resolves the icon from the stored icon name and label and returns the
            // chosen one, whose name is written back into the shortcut.
            iconImage = nevoTheme.GetShortcutIcon(shortcut.Icon, shortcut.Label, out icon);
            shortcut.Icon = icon.ToString();

            _button = nevoTheme.CreateMacroButton(iconImage);

            // Button is centered at the top, and the label is centered directly beneath it.
            Add((Width - _button.Width) / 2, 0, _button);
            Add((Width - _label.Width) / 2, _button.Height, _label);

            this.UpdateState();
        }



        #endregion Private Methods

        #region Public Methods
             
        public void ExceuteActions()
        {
            
        }

        public virtual void UpdateState()
        {
            Config.Shortcut shortcut = (Config.Shortcut)this.Tag;
            if (shortcut == null || !shortcut.HasCommands)
            {
                Visible = true;
                Enabled = false;
            }
            else
            {
                Visible = true;
                Enabled = true;
            }
            // The label shows only for a shortcut with a non-empty label.
            _label.Visible = (shortcut != null && !string.IsNullOrEmpty(shortcut.Label));
        }

        #endregion Public Methods

    }
}
