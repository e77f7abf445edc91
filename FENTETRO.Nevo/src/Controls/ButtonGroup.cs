/*
 * Builds a panel of remote-control widgets from a Page's Controls list and turns touches on them
 * into key-function events. Setting Page clears the children, maps each control's ControlType to a
 * themed button, rocker, slider or nav widget, resets Mode to Default and adds the key-edit menu
 * last. Press and release handlers tag each widget with its Control and raise FunctionPressed with
 * the Pick of the event whose Anchor matches the touched part, and FunctionReleased afterwards. In
 * Edit mode nothing is sent; touches anchor the KeyEditController menu instead, and its callback
 * UpdateButton refreshes the edited widget and sets WasEdited.
 */
namespace FENTETRO.Nevo.Controls
{
    using Controllers;
    using Controls.KeyEdit;
    using Controls.Menu;
    using com.fentetro.nevo.render;
    using Render = com.fentetro.nevo.render;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using FENTETRO.Nevo;
    using FENTETRO.Nevo.Config;
    using FENTETRO.Nevo.Controls;
    using FENTETRO.Nevo.Helpers;
    using FENTETRO.Nevo.Views.Interfaces;
    using FENTETRO.NevoCommon;
    using FENTETRO.NevoCommon.Constants;
    using FENTETRO.NevoCommon.Diagnostic;

    public class ButtonGroup : Panel
    {
        /// <summary>
        /// Semi-transparent white (alpha 50 of 255) passed to both remote-button creation paths in
        /// CreateButton.
        /// </summary>
        public Color DisabledButtonTint = Color.FromArgb(50, 0xff, 0xff, 0xff);
        protected ButtonTheme _buttonTheme;
        protected KeyEditMenu _contextMenu;
        protected GLFont _font;
        protected ButtonGroupMode _mode = ButtonGroupMode.Default;
        /// <summary>
        /// Guards _mode, the child list and _activeWidget, which the setters, press handlers and
        /// the edit callback all touch.
        /// </summary>
        protected object _objLock = new object();
        protected Drawable _activeWidget;
        protected Page _page;
        /// <summary>
        /// Width given to a button whose control declares width 0: 190 in landscape, 140 in
        /// portrait; CreateRemotePage may still clamp it against the panel width.
        /// </summary>
        private readonly int _controlWith;
        private readonly bool _isLandscapeViewMode;
        private readonly KeyEditController _keyEditController;
        private readonly NevoTheme _theme;
        /// <summary>
        /// Set by UpdateButton after a key edit; cleared on every Mode assignment, and so also when
        /// a new Page is loaded.
        /// </summary>
        private bool _wasEdited;

        public ButtonGroup(ThemeManager themes, int width, int height) : base(width, height)
        {
            _isLandscapeViewMode = SystemInfo.IsLandscapeViewMode;
            _controlWith = _isLandscapeViewMode ? 190 : 140;
            _theme = themes.AppTheme;
            _font = _theme.GetFontFor(NevoTheme.Elements.PopupText);
            _buttonTheme = themes.GetButtonTheme(ConfigConstants.DefaultButtonThemeName);
            _contextMenu = new KeyEditMenu(themes);
            // After the user edits a key, the controller calls UpdateButton with the control's CId
            // so the matching widget is redrawn.
            _keyEditController = new KeyEditController(_contextMenu, themes, _buttonTheme)
            {
                OnControlUpdated = UpdateButton
            };
        }

        internal KeyEditController KeyEditController
        {
            get
            {
                return _keyEditController;
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public ButtonGroupMode Mode
        {
            // The new mode is pushed to every child implementing IHasMode so wrappers and buttons
            // switch behaviour together; other children are left as they are.
            set
            {
                lock (_objLock)
                {
                    _mode = value;
                    _wasEdited = false;

                    if( _controls != null && _controls.Count > 0 )
                    {
                        foreach (Drawable widget in _controls)
                        {
                            IHasMode child = widget as IHasMode;

                            if (child != null)
                            {
                                child.Mode = value;
                            }
                        }
                    }
                }
            }

            get
            {
                return this._mode;
            }
        }

        public Page Page
        {
            get
            {
                return _page;
            }
            // Order matters: children are cleared, new widgets are built, Mode is reset so each
            // IHasMode child gets Default, and only then is the context menu added, keeping it
            // last in the child list.
            set
            {
                lock (_objLock)
                {
                    if (_controls != null)
                        _controls.Clear();
                }
                _page = value;
                if ((_page != null))
                {
                    CreateRemotePage();
                }

                Mode = ButtonGroupMode.Default;
                // Add reads 0 as 0% of the free space, so the menu starts at the panel origin
                // until the controller anchors it on a widget.
                this.Add(0, 0, _contextMenu);
            }
        }

        public ButtonTheme Theme
        {
            set
            {
                _buttonTheme = value;
            }
        }

        public bool WasEdited
        {
            get
            {
                return _wasEdited;
            }
        }

        private void AddButton(ButtonTheme.Common type, Control control)
        {
            // Common buttons always get a Text object, empty when the control has no label, while
            // Colored buttons below get null instead.
            var text = string.IsNullOrEmpty(control.Label) ? new Render.Text(_font, string.Empty) : new Render.Text(_font, control.Label);
            var button = this.CreateButton(type, control, text);
            
            AddButton(control, button);
        }

        private void AddButton(ButtonTheme.Colored type, int width, Control control)
        {
            this.AddButton(type, width, control, _font);
        }

        private void AddButton(ButtonTheme.Colored type, int width, Control control, GLFont font)
        {
            // The label text is sized to the button width so it lays out within the same span as
            // the button.
            var text = string.IsNullOrEmpty(control.Label) ? null: new Render.Text(font, control.Label);
            if (text != null)
                text.Width = width;
            var button = this.CreateButton(type, control, text, width);

            AddButton(control, button);
        }

        /// <summary>
        /// Shared final step for both button kinds: tag with the control, hook press and release,
        /// set Enabled from the full-button anchor, then place at the control's coordinates.
        /// </summary>
        private void AddButton(Control control, Render.Button b)
        {
            (b as Drawable).Tag = control;
            b.Pressed += new Render.ButtonDelegate(this.b_Pressed);
            b.Released += new Render.ButtonDelegate(this.b_Released);
            (b as Drawable).Enabled = IsButtonEnabled(control, Anchor.Full);

            this.Add(control.X, control.Y, b);
        }

        /// <summary>
        /// Rockers are not added directly but inside a ButtonContainer, whose Enabled comes from
        /// the Left anchor via WrapControl.
        /// </summary>
        private void AddRocker(bool large, Control control)
        {
            var text = string.IsNullOrEmpty(control.Label) ? null : new Render.Text(_font, control.Label);

            var rocker = _buttonTheme.CreateRocker(large, text);
            (rocker as Drawable).Tag = control;
            rocker.StateChanged += ChannelStateChanged;

            this.Add(control.X, control.Y, (WrapControl(rocker, Anchor.Left)));
        }

        private void b_Clicked(Render.Button sender)
        {
            FireFunctionPressed(sender, Anchor.Full);
            FireFunctionReleased();
        }

        private void b_Pressed(Render.Button sender)
        {
            // In Edit mode a press only anchors the key-editing menu on the button and sends
            // nothing. Only other modes fire the key function.
            if (_mode == ButtonGroupMode.Edit)
            {
                _keyEditController.AnchorContextMenu(sender);
            }
            else
            {
                FireFunctionPressed(sender, Anchor.Full);
            }
        }

        private void b_Released(Render.Button sender)
        {
            FireFunctionReleased();
        }

        /// <summary>
        /// A rocker's up side (Inc) sends the Left-anchored event and its down side (Dec) the
        /// Right-anchored one; returning to None releases.
        /// </summary>
        private void ChannelStateChanged(Drawable sender, Direction dir)
        {
            switch (dir)
            {
                case Direction.None:
                    FireFunctionReleased();
                    break;

                case Direction.Inc:
                    FireFunctionPressed(sender, Anchor.Left);
                    break;

                case Direction.Dec:
                    FireFunctionPressed(sender, Anchor.Right);
                    break;
            }

            // The menu is anchored on sender.Parent, the ButtonContainer added to this panel, not
            // on the inner rocker; in Edit mode FireFunctionPressed above only records the active
            // widget.
            if (_mode == ButtonGroupMode.Edit)
            {
                _keyEditController.AnchorContextMenu(sender.Parent);
            }
        }

        /// <summary>
        /// The boxed enum's runtime type name picks the theme overload; a type that is neither
        /// ButtonTheme.Common nor ButtonTheme.Colored yields null.
        /// </summary>
        private Render.Button CreateButton(object type, Control control, Render.Text text, int width = 0)
        {
            Render.Button b = null;
            if (type.GetType().FullName == typeof(ButtonTheme.Common).FullName)
                b = this._buttonTheme.CreateRemoteButton((ButtonTheme.Common)type, text, this._contextMenu, control, DisabledButtonTint);

            if (type.GetType().FullName == typeof(ButtonTheme.Colored).FullName)
                b = this._buttonTheme.CreateRemoteButton((ButtonTheme.Colored)type, width, text, this._contextMenu, control, DisabledButtonTint);

            return b;
        }

        /// <summary>
        /// Nothing is built without a button theme; null entries in the page are skipped, and
        /// control types missing from the switch add no widget.
        /// </summary>
        private void CreateRemotePage()
        {
            if (_buttonTheme == null)
                return;

            foreach (Control control in _page.Controls)
            {
                if (control == null)
                {
                    continue;
                }

                // Example with a 480-wide panel in portrait and width 0: 140 * 4 = 560 > 480, so
                // the width becomes 480 / 4 - 2 = 118.
                int buttonWidth = control.Width == 0 ? _controlWith : control.Width;
                if (buttonWidth * 4 > Width)
                {
                    buttonWidth = (Width / 4) - 2;
                }

                // Example with a 2000-wide panel and width 140: 140 * 8 = 1120 < 2000, so the
                // width grows to 2000 / 4 - 2 = 498.
                if (buttonWidth * 8 < Width)
                {
                    buttonWidth = (Width / 4) - 2;
                }

                switch (control.ControlType)
                {
                    case ControlType.lt_sq:
                        // In portrait this type and smlt_sq get an explicit theme font, in
                        // landscape the group's _font.
                        if (_isLandscapeViewMode)
                            AddButton(ButtonTheme.Colored.button_s_lt, buttonWidth, control);
                        else
                            AddButton(ButtonTheme.Colored.button_s_lt, buttonWidth, control, _theme.GetFontFor(NevoTheme.Elements.PopupText));
                        break;

                    case ControlType.smlt_sq:
                        if (_isLandscapeViewMode)
                            AddButton(ButtonTheme.Colored.button_tran_ltdown_lt, buttonWidth, control);
                        else
                            AddButton(ButtonTheme.Colored.button_tran_ltdown_lt, buttonWidth, control, _theme.GetFontFor(NevoTheme.Elements.DeviceItem));
                        break;

                    case ControlType.w_lt:
                        AddButton(ButtonTheme.Colored.button_w_lt, buttonWidth, control);
                        break;

                    case ControlType.dot:
                        AddButton(ButtonTheme.Common.button_tran_center, control);
                        break;

                    case ControlType.ltup_rt:
                        AddButton(ButtonTheme.Colored.button_tran_ltup_rt, buttonWidth, control);
                        break;

                    case ControlType.rtup_lt:
                        AddButton(ButtonTheme.Colored.button_tran_rtup_lt, buttonWidth, control);
                        break;

                    case ControlType.ltdown_rt:
                        AddButton(ButtonTheme.Colored.button_tran_ltdown_rt, buttonWidth, control);
                        break;

                    case ControlType.rtdown_lt:
                        AddButton(ButtonTheme.Colored.button_tran_rtdown_lt, buttonWidth, control);
                        break;

                    // Sliders and nav pads are wrapped like rockers, with the Top anchor deciding
                    // whether the wrapper is enabled.
                    case ControlType.slider:
                        var sliderWidget = _buttonTheme.CreateSlider();
                        sliderWidget.Tag = control;
                        sliderWidget.DirectionPressed += SliderDirectionPressed;
                        this.Add(control.X, control.Y, WrapControl(sliderWidget, Anchor.Top));
                        break;

                    case ControlType.nav:
                        var navWidget = _buttonTheme.CreateNav();
                        navWidget.Tag = control;
                        navWidget.DirectionPressed += NavDirectionPressed;
                        this.Add(control.X, control.Y, WrapControl(navWidget, Anchor.Top));
                        break;

                    case ControlType.rocker:
                        AddRocker(true, control);
                        break;

                    case ControlType.rocker_small:
                        AddRocker(false, control);
                        break;

                    case ControlType.red:
                        AddButton(ButtonTheme.Common.red, control);
                        break;

                    case ControlType.green:
                        AddButton(ButtonTheme.Common.green, control);
                        break;

                    case ControlType.yellow:
                        AddButton(ButtonTheme.Common.yellow, control);
                        break;

                    case ControlType.blue:
                        AddButton(ButtonTheme.Common.blue, control);
                        break;

                    case ControlType.a:
                        AddButton(ButtonTheme.Common.a, control);
                        break;

                    case ControlType.b:
                        AddButton(ButtonTheme.Common.b, control);
                        break;

                    case ControlType.c:
                        AddButton(ButtonTheme.Common.c, control);
                        break;

                    case ControlType.d:
                        AddButton(ButtonTheme.Common.d, control);
                        break;
                }
            }
        }

        /// <summary>
        /// Records the touched widget as active, then, outside Edit mode, plays a click and raises
        /// FunctionPressed with the Pick of the control's event matching the anchor.
        /// </summary>
        private void FireFunctionPressed(Drawable sender, Anchor anchor)
        {
            var control = sender.Tag as Control;

            lock (_objLock)
            {
                _activeWidget = sender;
            }

            // Nothing is sent in Edit mode, with no subscriber, or for a control without
            // events. The active widget is still recorded so a later release clears it.
            if (FunctionPressed != null && control != null && control.Events != null && _mode != ButtonGroupMode.Edit)
            {
                AudioHelper.AudioClick();
                // Only the first event with the requested anchor is used; if none matches, the
                // click still plays but no function is raised.
                var events = from evt in control.Events
                             where evt.Anchor == anchor
                             select evt;
                var current = events.FirstOrDefault();
                if (current != null)
                {
                    Debug.DebugWriteLine("Page.Button.FunctionID: " + current.Pick);
                    this.FunctionPressed(current.Pick, true);
                }
            }
        }

        /// <summary>
        /// Clears the active widget in every mode, but raises FunctionReleased only outside Edit
        /// mode and only with a subscriber.
        /// </summary>
        private void FireFunctionReleased()
        {
            lock (_objLock)
            {
                _activeWidget = null;
            }
            if (_mode != ButtonGroupMode.Edit && FunctionReleased != null)
            {
                FunctionReleased();
            }
        }

        private static string GetPick(List<Event> events, Anchor anchor)
        {
            string pick = string.Empty;
            if (events != null)
            {
                var enumerable = from evt in events
                                 where evt.Anchor == Anchor.Full
                                 select evt;
                var event2 = enumerable.FirstOrDefault<Event>();
                if (event2 != null)
                {
                    pick = event2.Pick;
                }
            }
            return pick;
        }

        /// <summary>
        /// A widget is enabled only when its control has a parent device with a non-empty code set,
        /// the key number for this anchor and the current blaster variant is valid for that code
        /// set, and the control has at least one event.
        /// </summary>
        private bool IsButtonEnabled(Control control, Anchor anchor)
        {
            var enabled = false;
            BlasterVariant variant = NevoSmart.Instance.BlasterVariant;
            int keyNumber = MasterControl.Instance.GetKeyNumber(control, anchor, variant);

            if (control.ParentDevice != null && (!string.IsNullOrEmpty(control.ParentDevice.CodeSet) && MasterControl.Instance.IsKeyNumberValid(variant, control.ParentDevice.CodeSet, keyNumber) && control.Events.Count > 0))
            {
                enabled = true;
            }

            return enabled;
        }

        /// <summary>
        /// Nav pad mapping: Ok uses the Middle anchor, Inc and Dec the Left and Right anchors, and
        /// the Left and Right directions the Top and Bottom anchors.
        /// </summary>
        private void NavDirectionPressed(Drawable sender, Direction dir)
        {
            switch (dir)
            {
                case Direction.None:
                    FireFunctionReleased();
                    break;

                case Direction.Ok:
                    FireFunctionPressed(sender, Anchor.Middle);
                    break;

                case Direction.Inc:
                    FireFunctionPressed(sender, Anchor.Left);
                    break;

                case Direction.Dec:
                    FireFunctionPressed(sender, Anchor.Right);
                    break;

                case Direction.Left:
                    FireFunctionPressed(sender, Anchor.Top);
                    break;

                case Direction.Right:
                    FireFunctionPressed(sender, Anchor.Bottom);
                    break;
            }
        }

        /// <summary>
        /// Only Render.Button widgets get the theme font colour; wrapped widgets such as rockers
        /// pass through unchanged.
        /// </summary>
        private void SetLabelColor(Drawable control)
        {
            Render.Button b = control as Render.Button;
            if (b != null)
                b.SetLabelColor(_buttonTheme.FontColor);
        }

        /// <summary>
        /// Slider Left and Right map to the Top and Bottom anchored events; in Edit mode the menu
        /// anchors on the wrapping container.
        /// </summary>
        private void SliderDirectionPressed(Drawable sender, Direction dir)
        {
            switch (dir)
            {
                case Direction.None:
                    FireFunctionReleased();
                    break;

                case Direction.Left:
                    FireFunctionPressed(sender, Anchor.Top);
                    break;

                case Direction.Right:
                    FireFunctionPressed(sender, Anchor.Bottom);
                    break;
            }

            if (_mode == ButtonGroupMode.Edit)
            {
                _keyEditController.AnchorContextMenu(sender.Parent);
            }
        }

        /// <summary>
        /// Called by KeyEditController after an edit: finds the child whose tagged control has this
        /// CId, refreshes its icon, label and colour, marks the group edited and re-derives
        /// Enabled.
        /// </summary>
        private void UpdateButton(string cid)
        {
            if (_controls != null)
            {
                lock (_objLock)
                {
                    // First throws if no child carries a control with this CId.
                    Drawable drawable = _controls.First(t => (t.Tag as Control).CId == cid);
                    Control control = drawable.Tag as Control;
                    if (drawable is ControlPanelButton)
                    {
                        ControlPanelButton btn = drawable as ControlPanelButton;
                        FENTETRO.Nevo.Config.Button controlButton = control as FENTETRO.Nevo.Config.Button;
                        ShowMode ShowMode = controlButton.ShowMode;
                        // TextOnly clears the icon and shows the label; IconOnly swaps in the icon
                        // with an empty label (as the buttons are built); any other show mode
                        // leaves the button as it is.
                        if (ShowMode != ShowMode.TextOnly)
                        {
                            if (ShowMode == ShowMode.IconOnly)
                            {
                                btn.Label = string.Empty;
                                btn.Icon = _buttonTheme.GetImageForButton(controlButton.Icon);
                            }
                        }
                        else
                        {
                            btn.Icon = null;
                            btn.Label = control.Label;
                        }
                    }

                    // Rockers sit inside a ButtonContainer, so the label is pushed to the
                    // container's first child.
                    if (drawable is ButtonContainer && (drawable as ButtonContainer)[0] is Rocker)
                    {
                        ((drawable as ButtonContainer)[0] as Rocker).Label = control.Label;
                    }

                    SetLabelColor(drawable);

                    _wasEdited = true;
                    // Unlike IsButtonEnabled, this re-enables from the event count alone, with no
                    // device or key-number check.
                    drawable.Enabled = control.Events.Count > 0;
                }
            }
        }

        /// <summary>
        /// The wrapper copies the inner widget's Tag so lookups by CId and press handling see the
        /// same control, and its Pressed only acts in Edit mode.
        /// </summary>
        private ButtonContainer WrapControl(Drawable control, Anchor anchor)
        {
            var wrappingSurface = new ButtonContainer(_theme, control, _contextMenu)
            {
                Mode = ButtonGroupMode.Default,
                Tag = control.Tag
            };

            Control c = control.Tag as Control;
            wrappingSurface.Enabled = IsButtonEnabled(c, anchor);

            wrappingSurface.Pressed += new ButtonContainer.ControlPressedDelegate(this.WrappedControlPressed);

            return wrappingSurface;
        }

        private void WrappedControlPressed(Drawable sender)
        {
            if (_mode == ButtonGroupMode.Edit)
            {
                _keyEditController.AnchorContextMenu(sender);
            }
        }

        protected override bool IsHandleDownAllowed(Drawable control, int x, int y)
        {
            return this.IsSupportsHandleDown(control, x, y);
        }

        /// <summary>
        /// A positive coordinate is absolute; zero or a negative one is a percentage of the free
        /// space, e.g. panel width 480, widget width 140, cx = -50 gives (480 - 140) * 50 / 100 =
        /// 170, centring the widget.
        /// </summary>
        public override T Add<T>(int cx, int cy, T d)
        {
            var widgetX = (cx > 0) ? cx : (((Width - d.Width) * (-cx)) / 100);
            var widgetY = (cy > 0) ? cy : (((Height - d.Height) * (-cy)) / 100);
            return base.Add(widgetX, widgetY, d);
        }

        /// <summary>
        /// A touch goes to a child only if it is visible, contains the point and accepts HandleDown
        /// in its own local coordinates; disabled children qualify only in Edit mode and only for
        /// the editable widget types, so unassigned keys can still be picked for editing.
        /// </summary>
        public bool IsSupportsHandleDown(Drawable control, int x, int y)
        {
            return control.Visible
                 && control.Contains(x, y)
                 && control.HandleDown(x - control.X, y - control.Y)
                 && (control.Enabled || 
                     ((control is FENTETRO.Nevo.Controls.KeyEdit.ControlPanelButton ||
                      control is FENTETRO.Nevo.Controls.KeyEdit.ButtonContainer ||
                      control is Rocker ||
                      control is Render.Slider ||
                      control is JogButton) 
                     && Mode == ButtonGroupMode.Edit));
        }

        /// <summary>
        /// Raised with the Pick of the matched event and true; FunctionReleased follows with no
        /// arguments when the touch ends.
        /// </summary>
        public event StringBoolDelegate FunctionPressed;

        public event EmptyDelegate FunctionReleased;

        public delegate void StringBoolDelegate(string s, bool b);
    }
}
