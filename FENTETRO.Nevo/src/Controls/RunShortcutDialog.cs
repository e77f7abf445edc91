/*
 * Shows a modal progress popup while RunShortcutManager runs a shortcut: a title with the
 * shortcut's label, the device and function of the running action, and a Stop button.
 * CreateRunShortcutdialog keeps one instance in a static field, and Dispose clears it. Start hands
 * a shortcut to the manager, while Show reattaches to a run already in progress. Both subscribe to
 * ExecutingNevoAction, whose handler refreshes the labels for each action and closes the popup on
 * null. Close unsubscribes before closing, and Draw reports true while the manager is executing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls
{
    public class RunShortcutDialog : Popup
    {
        /// <summary>
        /// Layout sizes in pixels; MarginTop is the height of the band the title is centred in.
        /// </summary>
        const int Margin = 15;
        const int MarginBottom = 30;
        const int MarginLeft = 17;
        const int MarginRight = 33;
        public const int MarginTop = 83;
        const int DialogWidth = 500;
        const int DialogHeight = 350;

        static RunShortcutDialog _singleton;
        private Shape _background;
        Drawable _border;
        Button _btnStop;
        Config.Shortcut _shortcut;
        NevoTheme _theme;
        Label _title;

        Label _currentAction;
        Image _deviceIcon;
        Label _functionName;

        List<NevoAction> _queue = new List<NevoAction>();
        Text _hint;
        RunShortcutManager _runShortcutManager;

        public RunShortcutDialog(NevoTheme theme)
            : base(DialogWidth, DialogHeight)
        {
            _theme = theme;
            _isModal = true;
            _border = theme.CreatePopupBackground(DialogWidth, DialogHeight, false);
            // Inset from the border: 500 - 17 - 33 gives a fill 450 wide and 330 high, placed at x
            // 17, y 10.
            _background = new Shape(DialogWidth - MarginLeft - MarginRight, DialogHeight - 20, ShapeType.RECTANGLE, theme.PopupBgColor);

            Text t = new Text(theme.GetFontFor(NevoTheme.Elements.ConfirmDialogTitle), NevoResourceManager.GetString("RunShortcutTitle"));
            _title = new Label(t, Width - 10, t.Height);
            Add(MarginLeft, 10, _background);
            Add(0, 0, _border);
            // Centred horizontally and, vertically, within the top band: y is (83 - title height)
            // / 2.
            Add(CenterX - _title.CenterX, (MarginTop - _title.Height) / 2, _title);
            _hint = new Text(theme.GetFontFor(NevoTheme.Elements.Hint), NevoResourceManager.GetString("RunShortcutLocalIRHint"));
            _hint.Width = Width - 60;
            _hint.Height = 60;
            // With truncation off, the hint can wrap within its 440 by 60 box.
            _hint.Truncate = false;
            Add(CenterX - _hint.CenterX, 88, _hint);

            _deviceIcon = new Image(theme[NevoTheme.DeviceIcons.tv_icon]);
            // The icon, action label and function label start hidden. UpdateDisplay(NevoAction)
            // shows them once an action with a source device arrives.
            _deviceIcon.Visible = false;
            _deviceIcon.Width = 32;
            _deviceIcon.Height = 32;

            Add(50, _hint.Bottom + 5, _deviceIcon);

            // Fills the width to the right of the icon: 500 - 32 - 50 = 418.
            _currentAction = new Label(new Text(theme.GetFontFor(NevoTheme.Elements.PopupText), string.Empty), Width - _deviceIcon.Width - 50, MarginBottom);
            _currentAction.LabelAlignnment = Alignment.Left;
            _currentAction.Visible = false;
            Add(_deviceIcon.Right + 5, _deviceIcon.Y, _currentAction);

            _functionName = new Label(new Text(theme.GetFontFor(NevoTheme.Elements.PopupText), string.Empty), 200, MarginBottom);
            _functionName.LabelAlignnment = Alignment.Left;
            _functionName.Visible = false;
            Add(_deviceIcon.Right + 5, _currentAction.Bottom + 5, _functionName);

            _btnStop = theme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt, NevoTheme.ImageResource.pop_canceldown_lt, 200, NevoResourceManager.GetString("RunShortcut_Stop"));
            _btnStop.Clicked += new ButtonDelegate(_btnStop_Clicked);
            // Centred horizontally, Margin pixels below the function name.
            Add(CenterX - _btnStop.CenterX, _functionName.Bottom + Margin, _btnStop);
        }

        public static RunShortcutDialog Singleton
        {
            get
            {
                // Null until CreateRunShortcutdialog runs, and null again after Dispose.
                return RunShortcutDialog._singleton;
            }
        }

        public Config.Shortcut CurrentShortcut
        {
            get
            {
                return _shortcut;
            }
            set
            {
                _shortcut = value;
                // Assigning a shortcut retitles the dialog and, through UpdateDisplay(), hides the
                // icon and action label and disables the Stop button.
                UpdateDisplay();
            }
        }

        void AdjustDisplay()
        {
            // The hint is visible only when the current room's blaster has the label LOCALIR; a
            // null blaster hides it.
            _hint.Visible = NevoSmart.Instance.CurrentRoom.Blaster != null && NevoSmart.Instance.CurrentRoom.Blaster.Label == "LOCALIR";
            _currentAction.Value = string.Empty;
            _functionName.Value = string.Empty;
            // Without the hint, the icon and action label move up to y 108; with it, they sit 5
            // pixels below the hint. The function name always follows 5 pixels under the action
            // label.
            if (!_hint.Visible)
            {
                _currentAction.Y = _deviceIcon.Y = 108;
            }
            else
            {
                _currentAction.Y = _deviceIcon.Y = _hint.Bottom + 5;
            }
            _functionName.Y = _currentAction.Bottom + 5;
        }

        void _btnStop_Clicked(Button sender)
        {
            // The manager is told to close only if it is still executing; the popup closes either
            // way.
            if (_runShortcutManager != null && _runShortcutManager.IsExecuting)
            {
                _runShortcutManager.Close();
            }
            Close(PopupResult.Ok);
        }

        void _runShortcutManager_ExecutingNevoAction(NevoAction action)
        {
            // A null action from the manager closes the popup.
            if (action == null)
            {
                Close(PopupResult.Ok);
                return;
            }
            UpdateDisplay(action);
        }

        void UpdateDisplay(NevoAction action)
        {
            if (action != null)
            {
                try
                {
                    if (action.SourceDevice != null)
                    {
                        // The icon lookup has its own try, so a failed lookup is logged and the
                        // device label and function name are still shown.
                        try
                        {
                            _deviceIcon.Texture = _theme.GetDeviceIcon(action.SourceDevice.DeviceType).Texture;
                            _deviceIcon.Visible = true;
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine(e.ToString());
                        }
                        _currentAction.Value = action.SourceDevice.Label;
                        _currentAction.Visible = true;
                        _functionName.Value = NevoResourceManager.Singleton.GetFunctionLabel(action.KeyId);
                        _functionName.Visible = true;
                    }
                    else
                    {
                        // An action without a source device hides all three details; a null action
                        // leaves them as they are.
                        _deviceIcon.Visible = false;
                        _currentAction.Visible = false;
                        _functionName.Visible = false;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        public override bool HandleDown(int x, int y)
        {
            // Every press is reported as handled, whatever the base returns.
            base.HandleDown(x, y);
            return true;
        }

        public override bool HandleUp(int x, int y)
        {
            base.HandleUp(x, y);
            return true;
        }

        public static RunShortcutDialog CreateRunShortcutdialog(NevoTheme theme)
        {
            // Each call replaces the stored instance; the previous one is not disposed here.
            RunShortcutDialog._singleton = new RunShortcutDialog(theme);
            return RunShortcutDialog._singleton;
        }

        public override void Dispose()
        {
            try
            {
                if (_runShortcutManager != null)
                {
                    // Removing with a new delegate works because delegates for the same method and
                    // target compare equal.
                    _runShortcutManager.ExecutingNevoAction -= new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            base.Dispose();
            // Cleared after disposal so that Singleton no longer returns this instance.
            RunShortcutDialog._singleton = null;
        }

        public override void Close(PopupResult r)
        {
            // When neither Show nor Start has attached a manager, nothing happens, base.Close
            // included.
            if (_runShortcutManager != null)
            {
                _runShortcutManager.ExecutingNevoAction -= new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
                base.Close(r);
            }
        }

        public void Show()
        {
            // Reattaches to a run in progress: it resets the layout, shows the current action and
            // subscribes the handler.
            AdjustDisplay();
            _visible = true;
            if (_runShortcutManager == null)
            {
                _runShortcutManager = RunShortcutManager.Singleton;
            }
            UpdateDisplay(_runShortcutManager.CurrentAction);
            // Removing before adding means a repeated Show or Start never subscribes the handler
            // twice, which would run each update twice.
            _runShortcutManager.ExecutingNevoAction -= new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
            _runShortcutManager.ExecutingNevoAction += new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
            // This assignment disables Stop, so Stop must be re-enabled after it, as the next line
            // does.
            CurrentShortcut = _runShortcutManager.CurrentShortcut;
            _btnStop.Enabled = true;
            // If the run has already finished, the popup closes straight away.
            if (!_runShortcutManager.IsExecuting)
            {
                Close(PopupResult.Ok);
            }
        }

        public override bool Draw(int deltaMs)
        {
            bool isBusy = false;
            if (_runShortcutManager != null)
            {
                isBusy = _runShortcutManager.IsExecuting;
            }
            // The busy flag is or-ed in, so Draw returns true while the manager is executing even
            // when the base reports false.
            return base.Draw(deltaMs) | isBusy;
        }

        public void Start(Config.Shortcut shortcut)
        {
            // The shortcut is assigned before Stop is enabled, because the assignment disables it.
            CurrentShortcut = shortcut;
            AdjustDisplay();
            _visible = true;
            _btnStop.Enabled = true;
            if (_runShortcutManager == null)
            {
                _runShortcutManager = RunShortcutManager.Singleton;
            }
            _runShortcutManager.ExecutingNevoAction -= new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
            _runShortcutManager.ExecutingNevoAction += new RunShortcutManager.ExecuteNevoAction(_runShortcutManager_ExecutingNevoAction);
            // The handler is subscribed before the manager starts, so events raised during Start
            // already reach this popup.
            _runShortcutManager.Start(shortcut);
        }

        public void UpdateDisplay()
        {
            // A null shortcut leaves the title and controls unchanged.
            if (_shortcut != null)
            {
                _title.Value = string.Format(NevoResourceManager.GetString("RunShortcutTitle"), _shortcut.Label);
                _deviceIcon.Visible = false;
                _currentAction.Visible = false;
                _btnStop.Enabled = false;
            }
        }
    }
}
