/*
 * Shows a test-IR button for the current function, a hidden status label and a scrolling list of
 * worked buttons, and turns presses on them into its four events. SetCurrentFunction swaps in a
 * new test button and slides it into place. While that slide runs, _isInAnimation is true and all
 * four button handlers ignore input until the new button's AnimationIsFinished clears it. While
 * the view is visible it listens to NevoActionManager status events and starts or stops the IR
 * animation from them. Test presses are stretched to at least MinimumKeyPressInterval before the
 * release event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views
{

    public class CodeTestRemoteView : Panel
    {
        /// <summary>
        /// Raised with FunctionId when the test button is pressed outside an animation;
        /// TestIrReleased follows no sooner than the minimum press time.
        /// </summary>
        public event IntDelegate TestIrPressed;
        public event EmptyDelegate TestIrReleased;
        /// <summary>
        /// Raised with the pressed worked button's FunctionId.Value, so each worked button is
        /// expected to carry a function id.
        /// </summary>
        public event IntDelegate WorkedButtonPressed;
        public event EmptyDelegate WorkedButtonReleased;

        /// <summary>
        /// Shortest press, in milliseconds, that OnTestIrReleased lets through before raising
        /// TestIrReleased.
        /// </summary>
        const int MinimumKeyPressInterval = 350;
        const int TestButtonTopOffset = 40;
        const int TestIrButtonToWorkedButtonsPanelOffset = 10;
        const int VisibleWorkedButtonsListHeight = 220;
        const int VisibleWorkedButtonsListXOffset = 28;
        CodeSetTestButton _btTestIr;
        int _functionId;
        string _functionName;
        Animation _irAnimation;
        /// <summary>
        /// True from the start of the slide in SetCurrentFunction until the new button's
        /// AnimationIsFinished fires; all four button handlers do nothing while it is set.
        /// </summary>
        bool _isInAnimation;
        /// <summary>
        /// Time of the last accepted test press, read by OnTestIrReleased.
        /// </summary>
        DateTime _keyPressStart;
        Label _statusLabel;
        ThemeManager _themes;
        List<CodeTestWorkedButton> _workedButtons;
        ListPanel _workedButtonsView;

        public CodeTestRemoteView(ThemeManager themes) : base(0, 0)
        {
            if (themes == null)
                throw new ArgumentNullException("themes");
            _themes = themes;
            _irAnimation = _themes.AppTheme.CreateSetupIRAnimation();
            this.Width = 200;
            this.Height = 370;
            // InitControl positions controls from CenterX, so Width and Height are set first.
            InitControl();

            // The IR animation is added after the other controls, centred horizontally and 3
            // pixels above the top edge.
            this.Add(this.CenterX - _irAnimation.CenterX, -3, _irAnimation);
        }

        #region Properties

        public bool EnableTestStatus
        {
            // Only hides or shows the label; its text is not updated here.
            set { _statusLabel.Visible = value; }
        }

        public int FunctionId
        {
            get { return _functionId; }
        }

        public string FunctionName
        {
            get { return _functionName; }
        }

        public Label StatusLabel
        {
            get { return _statusLabel; }
            set { _statusLabel = value; }
        }

        public CodeSetTestButton TestIrButton
        {
            get { return _btTestIr; }
        }

        public IEnumerable<CodeTestWorkedButton> WorkedButtons
        {
            get { return _workedButtons; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Copied to a list first, then each button goes through AddWorkedButton, which
                // appends it to the emptied list once.
                List<CodeTestWorkedButton> buttons = value.ToList();
                _workedButtons = new List<CodeTestWorkedButton>();
                foreach (CodeTestWorkedButton b in buttons)
                    AddWorkedButton(b);
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // Detaching before each attach keeps at most one subscription however often
                // Visible is set to true; setting it to false leaves the handler detached.
                NevoActionManager.Singleton.NevoActionStatusEvent -= Singleton_NevoActionStatusEvent;
                if (value)
                {
                    NevoActionManager.Singleton.NevoActionStatusEvent += Singleton_NevoActionStatusEvent;
                }
            }
        }

        #endregion

        #region Setup

        private void InitControl()
        {
            // Created while _functionId is still 0 and with empty text; SetCurrentFunction later
            // replaces this button.
            _btTestIr = _themes.AppTheme.CreateTestIrButton(_functionId, new Text(_themes.AppTheme.GetFontFor(this), string.Empty), true);
            _btTestIr.Pressed += OnTestIrPressed;
            _btTestIr.Released += OnTestIrReleased;
            Add(CenterX - _btTestIr.CenterX, TestButtonTopOffset, _btTestIr);

            // The status text starts formatted with 0 and 0.
            _statusLabel = new Label(new Text(_themes.AppTheme.GetFont(12), string.Format(NevoResourceManager.GetString("Txt_CodeSetStatus"), 0, 0)), _btTestIr.Width, 20);
            Add(CenterX - _statusLabel.CenterX, _btTestIr.Bottom + TestIrButtonToWorkedButtonsPanelOffset, _statusLabel);
            _statusLabel.Visible = false;

            // Sized to the SetupIrButton width and 220 pixels high, with 72-high items; it sits at
            // the left edge under the status label, whether or not the label is visible.
            _workedButtonsView = new ListPanel(_themes.AppTheme.GetWidth(NevoTheme.Elements.SetupIrButton), VisibleWorkedButtonsListHeight, Orientation.Vertical);
            _workedButtonsView.AllowSorting = false;
            _workedButtonsView.DrawScrollPosition = false;
            _workedButtonsView.ItemSize = new System.Drawing.Size(_themes.AppTheme.GetWidth(NevoTheme.Elements.SetupIrButton), 72);
            Add(0, _statusLabel.Bottom + TestIrButtonToWorkedButtonsPanelOffset, _workedButtonsView);

            _workedButtons = new List<CodeTestWorkedButton>();
        }

        #endregion

        #region Event handling

        private void OnTestIrPressed(Button sender)
        {
            if (!_isInAnimation)
            {
                // The start time is taken only for accepted presses, and a release during an
                // animation is ignored as well.
                _keyPressStart = DateTime.Now;
                if (TestIrPressed != null)
                    TestIrPressed(FunctionId);
            }
        }

        private void OnTestIrReleased(Button sender)
        {
            if (!_isInAnimation)
            {
                TimeSpan elapsed = DateTime.Now - _keyPressStart;
                // Example: released after 100 ms, the thread sleeps the remaining 250 ms before
                // TestIrReleased fires; releases at 350 ms or later fire at once. Thread.Sleep
                // blocks the calling thread for that time.
                if (elapsed.TotalMilliseconds < MinimumKeyPressInterval)
                {
                    int delay = (int)(MinimumKeyPressInterval - elapsed.TotalMilliseconds);
                    System.Threading.Thread.Sleep(delay);
                    Debug.DebugWriteLine("CodeTestRemoteView - OnTestIrReleased: " + delay.ToString());
                }
                if (TestIrReleased != null)
                    TestIrReleased();
            }
        }

        private void OnWorkedButtonPressed(CodeSetTestButton sender)
        {
            if (!_isInAnimation)
            {
                if (WorkedButtonPressed != null)
                    WorkedButtonPressed(sender.FunctionId.Value);
            }
        }

        private void OnWorkedButtonReleased(Button sender)
        {
            if (!_isInAnimation)
            {
                if (WorkedButtonReleased != null)
                    WorkedButtonReleased();
            }
        }

        private void Singleton_NevoActionStatusEvent(NevoActionStatus status, NevoAction action)
        {
            // Status changes that arrive while hidden are ignored here as well.
            if (Visible)
            {
                Debug.DebugWriteLine("CodeTestRemoteView - NevoAction status : " + status);

                switch (status)
                {
                    // Complete and Failed stop the IR animation and Processing starts it; every
                    // other status leaves it as it is.
                    case NevoActionStatus.Complete:
                    case NevoActionStatus.Failed:
                        _irAnimation.Stop();
                        break;

                    case NevoActionStatus.Processing:
                        _irAnimation.Start(5, 30);
                        break;
                }
            }
        }

        /// <summary>
        /// Event that occurs when test IR button animation is finished
        /// </summary>
        private void _btTestIr_AnimationFinished()
        {
            // Lets the press and release handlers act again.
            _isInAnimation = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wraps the button in a panel of its own size, records it, forwards its button's press and
        /// release to the worked-button events and shows it in the list view. It also detaches the
        /// animation-finished handler from the test button and removes the test button from this
        /// view.
        /// </summary>
        public void AddWorkedButton(CodeTestWorkedButton workedButton)
        {
            Panel panel = new Panel(workedButton.Width, workedButton.Height);
            panel.Add(0, 0, workedButton);
            workedButton.CanHandleEvents = true;
            panel.CanHandleEvents = true;
            _workedButtons.Add(workedButton);
            workedButton.Button.Pressed += OnWorkedButtonPressed;
            workedButton.Button.Released += OnWorkedButtonReleased;

            _workedButtonsView.Insert(0, 0, panel, 0);

            if (_btTestIr != null)
                _btTestIr.AnimationIsFinished -= _btTestIr_AnimationFinished;
            Remove(_btTestIr);
        }

        public override void Deactivated()
        {
            NevoActionManager.Singleton.NevoActionStatusEvent -= Singleton_NevoActionStatusEvent;
        }

        public void SetCurrentFunction(int functionId, string functionName)
        {
            // Stores the function, then replaces the test button with one labelled functionName
            // and created with false as its last argument.
            _functionId = functionId;
            _functionName = functionName;
            if (_btTestIr != null)
                Remove(_btTestIr);
            _btTestIr = _themes.AppTheme.CreateTestIrButton(functionId, new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupIrButton), functionName), false);
            _btTestIr.Pressed += OnTestIrPressed;
            _btTestIr.Released += OnTestIrReleased;
            // Stops any IR animation left over from the previous function.
            _irAnimation.Stop();
            // The target is centred at TestButtonTopOffset, while the button is first added
            // CenterX + Width across. For example, with CenterX 100 and a button 160 wide whose
            // CenterX is 80, it starts at x 260 and animates to x 20.
            System.Drawing.Rectangle toRectangle = new System.Drawing.Rectangle(this.CenterX - _btTestIr.CenterX, TestButtonTopOffset, _btTestIr.Width, _btTestIr.Height);
            this.Add(this.CenterX + _btTestIr.Width, TestButtonTopOffset, _btTestIr);
            // Set before Animate so that presses during the 200-duration slide are ignored; the
            // handler attached next clears it.
            _isInAnimation = true;
            _btTestIr.AnimationIsFinished += _btTestIr_AnimationFinished;
            _btTestIr.Animate(toRectangle, 200);
        }

        #endregion
    }
}
