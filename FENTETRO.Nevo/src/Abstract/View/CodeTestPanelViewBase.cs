/*
 * Runs a code test in which the user presses a test IR key on a CodeTestRemoteView and then says
 * whether the device reacted. It turns those button clicks into the panel's events. InitControl
 * builds and lays out the remote, the Works and Does-not-work buttons with their labels, the
 * instruction texts and the two search link buttons. SetCurrentFunction then loads a function and
 * wires up the remote's new test key. A test runs as press (handlers detached, TestIrPressed
 * raised), then release (TestIrReleased raised, answers enabled), then a Works or Does-not-work
 * click that disables the answers again. _processingNextKey makes test-key events be ignored while
 * an answer is being handled, and ProcessWorksClicked adds a worked button per new function until
 * MaxWorkedButtons ends the test with CodeTestFinished.
 */
using System;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class CodeTestPanelViewBase : Panel, ICodeTestPanelView
    {
        #region Events

        public event WorksClickedEventHandler WorksClicked;

        public event EmptyDelegate CodeTestFinished;

        public event EmptyDelegate DoesNotWorkClicked;

        public event IntDelegate TestIrPressed;

        public event EmptyDelegate TestIrReleased;

        public event EmptyDelegate CodeSearchClicked;

        public event EmptyDelegate ModelSearchClicked;

        public event EmptyDelegate SubscribeWizardButtonEvent;

        public event EmptyDelegate UnSubscribeWizardButtonEvent;
        #endregion Events

        #region Methods
        /// <summary>
        /// This field is static, so every instance shares it. InitControl sets it to 30 and then to
        /// -20 when the panel is taller than wide, and that value stays for later panels and later
        /// resets.
        /// </summary>
        protected static int SmallVerticalOffset = 10;
        protected const int ButtonsHorizontalOffset = 30;
        protected const int InstructionTextWidth = 500;
        protected const int OffsetLeft = 20;
        protected const int ParagraphVerticalOffset = 20;

        protected Button _btCodeSearch;
        protected Button _btDoesNotWork;
        protected Button _btModelSearch;
        protected Button _btWorks;
        protected string _codeSet;
        protected Text _instructionText;
        protected Label _instructionTitle1;
        protected Label _lblDoesNotWork;
        protected Label _lblWorks;
        protected CodeTestRemoteView _testRemote;
        protected ThemeManager _themes;

        /// <summary>
        /// Function id of the last Works answer that ProcessWorksClicked recorded; -1 means none.
        /// InitControl sets it back to -1, so a rebuilt panel accepts any id again.
        /// </summary>
        private int _lastWorkedFunctionId = -1;
        /// <summary>
        /// InitControl runs here, while MaxWorkedButtons is still 0. MaxWorkedButtons becomes
        /// int.MaxValue only afterwards, which means there is no limit on worked buttons until a
        /// caller sets one.
        /// </summary>
        protected CodeTestPanelViewBase(ThemeManager themes, int width, int height)
            : base(width, height)
        {
            if (themes == null)
            {
                throw new ArgumentNullException("themes");
            }

            _themes = themes;
            InitControl();
            MaxWorkedButtons = int.MaxValue;
        }

        public string CodeSet
        {
            get { return _codeSet; }
        }

        public string DeviceTypeName
        {
            get { return _deviceTypeName; }
        }

        public int MaxWorkedButtons
        {
            get;
            set;
        }

        public CodeTestRemoteView TestRemote
        {
            get { return _testRemote; }
        }

        /// <summary>
        /// Hiding the panel raises SubscribeWizardButtonEvent, and showing it raises nothing. In
        /// both cases the test remote's visibility follows the panel's.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                if (value == false)
                {
                    if (SubscribeWizardButtonEvent != null)
                    {
                        SubscribeWizardButtonEvent();
                    }
                }

                if (_testRemote != null)
                {
                    _testRemote.Visible = value;
                }
            }
        }

        private string _deviceTypeName;
        private bool _processingNextKey = false;
        /// <summary>
        /// Detaches the answer-button, search-link and wizard handlers together. It is called at
        /// the start of every test-key press and every answer click, so these controls stop
        /// reacting until RenewalEvents reattaches them.
        /// </summary>
        private void InterruptEvents()
        {
            InterruptEvents(true, true, true);
        }
        /// <summary>
        /// Each flag controls one group of handlers. In .NET, removing a handler that is not
        /// attached does nothing, so calling this more than once is harmless.
        /// </summary>
        private void InterruptEvents(bool isInterruptButtonEvents, bool isInterruptCallDialogEvents, bool isInterruptWizardEvents)
        {
            if (isInterruptButtonEvents)
            {
                _btWorks.Clicked -= OnWorksClicked;
                _btDoesNotWork.Clicked -= OnDoesNotWorkClicked;
            }

            if (isInterruptCallDialogEvents)
            {
                _btModelSearch.Clicked -= OnModelSearchClicked;
                _btCodeSearch.Clicked -= OnCodeSearchClicked;
            }

            if (isInterruptWizardEvents)
            {
                if (UnSubscribeWizardButtonEvent != null)
                {
                    UnSubscribeWizardButtonEvent();
                }
            }
        }
        private void OnCodeSearchClicked(Button sender)
        {
            if (CodeSearchClicked != null)
            {
                CodeSearchClicked();
            }
        }

        // When we have pressed "Not Work"
        private void OnDoesNotWorkClicked(Button sender)
        {
            Debug.DebugWriteLine("======= Does Not Work clicked");
            // The flag stays true until the finally block, so test-key press and release events
            // that arrive meanwhile do nothing. All handlers are detached and the answers disabled
            // before any listener runs.
            _processingNextKey = true;

            InterruptEvents();


            // Exceptions from listeners are only logged, so the click never throws out of the
            // button. The handlers are not reattached here; they come back on a later key release
            // or when the key animation finishes.
            try
            {
                DisableYesNoButtons();
                if (DoesNotWorkClicked != null)
                {
                    DoesNotWorkClicked();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("======= Does Not Work clicked: " + ex.ToString());
            }
            finally
            {
                _processingNextKey = false;
            }
        }

        private void OnModelSearchClicked(Button sender)
        {
            if (ModelSearchClicked != null)
            {
                ModelSearchClicked();
            }
        }

        /// <summary>
        /// Handlers are detached even when the press is ignored. The function id comes from the
        /// remote's current function, not from the sender button.
        /// </summary>
        private void OnTestIrPressed(Button sender)
        {
            InterruptEvents();
            if (_processingNextKey == false)
            {
                if (TestIrPressed != null)
                {
                    TestIrPressed(_testRemote.FunctionId);
                }
            }
        }

        /// <summary>
        /// A release enables the answers and raises TestIrReleased only when no answer is in
        /// progress. It always reattaches the search links and wizard events, while the answer
        /// handlers come back only through EnableYesNoButtons.
        /// </summary>
        private void OnTestIrReleased(Button sender)
        {
            if (_processingNextKey == false)
            {
                if (TestIrReleased != null)
                {
                    TestIrReleased();
                }

                EnableYesNoButtons();
            }
            RenewalEvents(false, true, true);
        }


        private void OnWorksClicked(Button sender)
        {
            Debug.DebugWriteLine("======= Works clicked");
            // The answer is recorded through ProcessWorksClicked before WorksClicked is raised.
            // Listeners therefore see the worked button already added, and if the limit was
            // reached, CodeTestFinished has already fired.
            _processingNextKey = true;

            InterruptEvents();

            try
            {
                DisableYesNoButtons();

                ProcessWorksClicked(_testRemote.FunctionId, _testRemote.TestIrButton.Label);

                if (WorksClicked != null)
                {
                    WorksClicked(_testRemote.FunctionId, _testRemote.TestIrButton.Label);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("======= Works clicked: " + ex.ToString());
            }
            finally
            {
                _processingNextKey = false;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so it ends up attached exactly once whatever
        /// state the button was in. Without the removal, a second += would make one click run the
        /// handler twice.
        /// </summary>
        private void RenewalEvents(bool isRenewalButtonEvents, bool isRenewalCallDialogEvents, bool isRenewalWizardEvents)
        {
            if (isRenewalButtonEvents)
            {
                _btWorks.Clicked -= OnWorksClicked;
                _btDoesNotWork.Clicked -= OnDoesNotWorkClicked;
                _btWorks.Clicked += OnWorksClicked;
                _btDoesNotWork.Clicked += OnDoesNotWorkClicked;
            }

            if (isRenewalCallDialogEvents)
            {
                _btModelSearch.Clicked -= OnModelSearchClicked;
                _btCodeSearch.Clicked -= OnCodeSearchClicked;
                _btModelSearch.Clicked += OnModelSearchClicked;
                _btCodeSearch.Clicked += OnCodeSearchClicked;
            }

            if (isRenewalWizardEvents)
            {
                if (SubscribeWizardButtonEvent != null)
                {
                    SubscribeWizardButtonEvent();
                }
            }
        }
        /// <summary>
        /// Runs when the test key's animation ends. It reattaches the search links and wizard
        /// events and leaves the answer buttons as they are.
        /// </summary>
        private void TestIrButton_AnimationIsFinished()
        {
            RenewalEvents(false, true, true);
        }

        protected void DisableYesNoButtons()
        {
            // The chained assignment sets both labels and both buttons to disabled in one
            // statement.
            _lblWorks.Enabled = _btWorks.Enabled = _lblDoesNotWork.Enabled = _btDoesNotWork.Enabled = false;
        }

        protected void EnableYesNoButtons()
        {
            _lblDoesNotWork.Enabled = _btDoesNotWork.Enabled = true;
            // Does-not-work is always enabled here, but Works is enabled and rewired only while
            // fewer worked buttons exist than MaxWorkedButtons. For example, with a limit of 3 and
            // 3 already recorded, Works stays disabled.
            if (_testRemote.WorkedButtons.Count() < MaxWorkedButtons)
            {
                _lblWorks.Enabled = _btWorks.Enabled = true;
                RenewalEvents(true, false, false);
            }

            RenewalEvents(false, true, true);
        }

        /// <summary>
        /// Reset also calls this after Clear, so any earlier remote is deactivated first. Every
        /// control is then created anew with its handlers attached, and the answers start disabled.
        /// </summary>
        protected virtual void InitControl()
        {
            if (_testRemote != null)
            {
                _testRemote.Deactivated();
            }

            _testRemote = new CodeTestRemoteView(_themes);
            _testRemote.WorkedButtonPressed += OnTestRemoteWorkedButtonPressed;
            _testRemote.WorkedButtonReleased += OnTestRemoteWorkedButtonReleased;

            _btWorks = _themes.AppTheme.CreateWizardWorksButton();
            _btDoesNotWork = _themes.AppTheme.CreateWizardNotWorkButton();
            _lblWorks =
                new Label(
                    new Text(_themes.AppTheme.GetFont(12), NevoResourceManager.GetString("BtnTestWorkedLabel")), 150, 20);
            _lblDoesNotWork =
                    new Label(
                        new Text(_themes.AppTheme.GetFont(12), NevoResourceManager.GetString("BtnTestNotWorkLabel")),
                        150, 20);
            DisableYesNoButtons();

            _btModelSearch = _themes.AppTheme.CreateLinkButton(NevoResourceManager.GetString("Bt_ModelSearch"), _themes.AppTheme.GetFont(14));
            _btCodeSearch = _themes.AppTheme.CreateLinkButton(NevoResourceManager.GetString("Bt_CodeSearch"), _themes.AppTheme.GetFont(14));
            _testRemote.TestIrButton.Pressed += OnTestIrPressed;
            _testRemote.TestIrButton.Released += OnTestIrReleased;
            _btWorks.Clicked += OnWorksClicked;
            _btDoesNotWork.Clicked += OnDoesNotWorkClicked;
            _btModelSearch.Clicked += OnModelSearchClicked;
            _btCodeSearch.Clicked += OnCodeSearchClicked;
            
            // Portrait panels, where width is less than height, use 30 instead of 10 as the gap
            // between the title and the remote.
            if (this.Width < this.Height)
            {
                SmallVerticalOffset = ButtonsHorizontalOffset;
            }

            _instructionTitle1 =
                new Label(
                    new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupTitle),
                        NevoResourceManager.GetString("Txt_PointTablet")), 700, 140);
            _instructionText =
                 new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupInstruction),
                     NevoResourceManager.GetString("Txt_SpeedUpSetup"), InstructionTextWidth);
            _instructionText.Tint = InstructionTextColor;
            _instructionText.Justification = Alignment.Center;

            _instructionTitle1.Truncate = false;

            // Displaying the all controls.
            this.Add<Label>((CenterX - _instructionTitle1.CenterX), ParagraphVerticalOffset * 1, _instructionTitle1);

            this.Add<CodeTestRemoteView>(CenterX - _testRemote.CenterX, _instructionTitle1.Bottom + SmallVerticalOffset,
                _testRemote);

            // Does-not-work sits to the left of the remote and Works to the right, both centred
            // vertically on the test key. The key's position on the panel is the remote's Y plus
            // the key's Y inside the remote.
            this.Add<Button>(CenterX - _testRemote.CenterX - _btDoesNotWork.Width - ButtonsHorizontalOffset,
                _testRemote.Y + _testRemote.TestIrButton.Y + _testRemote.TestIrButton.CenterY - _btDoesNotWork.CenterY,
                _btDoesNotWork);
            this.Add<Label>(_btDoesNotWork.X + _btDoesNotWork.CenterX - _lblDoesNotWork.CenterX,
                _btDoesNotWork.Bottom + 5, _lblDoesNotWork);

            this.Add<Button>(CenterX + _testRemote.CenterX + ButtonsHorizontalOffset, _btDoesNotWork.Y, _btWorks);
            this.Add<Label>(_btWorks.X + _btWorks.CenterX - _lblWorks.CenterX, _btWorks.Bottom + 5, _lblWorks);

            // With the offset at 10, the instruction text starts 10 pixels above the remote's
            // bottom edge. In portrait it becomes -20, so the text starts 20 pixels below that
            // edge.
            if (Width < Height)
            {
                SmallVerticalOffset = -ParagraphVerticalOffset;
            }

            this.Add<Text>(CenterX - _instructionText.CenterX, _testRemote.Bottom - SmallVerticalOffset, _instructionText);
            this.Add<Button>(CenterX - _btModelSearch.CenterX, _instructionText.Bottom + ParagraphVerticalOffset, _btModelSearch);
            this.Add<Button>(CenterX - _btCodeSearch.CenterX, _btModelSearch.Bottom + ParagraphVerticalOffset, _btCodeSearch);
            _lastWorkedFunctionId = -1;
        }

        /// <summary>
        /// Tint used for the instruction text; each derived panel supplies its own.
        /// </summary>
        protected abstract System.Drawing.Color InstructionTextColor
        {
            get;
        }

        /// <summary>
        /// Pressing an already recorded worked button raises TestIrPressed with that button's id.
        /// Unlike the test key, it does not detach handlers or check _processingNextKey.
        /// </summary>
        protected void OnTestRemoteWorkedButtonPressed(int i)
        {
            if (TestIrPressed != null)
            {
                TestIrPressed(i);
            }
        }

        protected void OnTestRemoteWorkedButtonReleased()
        {
            if (TestIrReleased != null)
            {
                TestIrReleased();
            }
        }

        /// <summary>
        /// Only the previous Works id is remembered. The same id twice in a row adds nothing, but
        /// an id seen earlier and not last is added again.
        /// </summary>
        public void ProcessWorksClicked(int functionId, string functionName)
        {
            Debug.DebugWriteLine("======= ProcessWorksClicked: " + functionId + " - " + functionName + " == " +
                                 _lastWorkedFunctionId);
            if (_lastWorkedFunctionId != functionId)
            {
                _lastWorkedFunctionId = functionId;
                _testRemote.AddWorkedButton(
                    new CodeTestWorkedButton(_themes.AppTheme.CreateTestedIrButton(functionId,
                        new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupIrButton), functionName)), _themes));

                // The test ends when the count reaches MaxWorkedButtons. For example, with
                // a limit of 3, it finishes when the third distinct function is added.
                if (_testRemote.WorkedButtons.Count() < MaxWorkedButtons)
                {
                    return;
                }
                // Once the limit is reached, the remote and its test key are hidden and the remote
                // is deactivated before CodeTestFinished is raised.
                _testRemote.Deactivated();
                _testRemote.Visible = false;
                _testRemote.TestIrButton.Visible = false;

                if (CodeTestFinished != null)
                {
                    CodeTestFinished();
                }
            }
        }

        /// <summary>
        /// Removes all child controls and rebuilds them through InitControl, which also forgets the
        /// last worked function id.
        /// </summary>
        public void Reset()
        {
            Clear();
            InitControl();
        }

        // Set the current function on device control.
        public void SetCurrentFunction(int functionId, string functionName, string deviceTypeName,
            IControl control, string codeSet,
            int currentFunctionItteration, int totalFunctionItterations)
        {
            // Passes an empty brand, so the title uses the device type name alone.
            SetCurrentFunction(functionId, functionName, deviceTypeName, "", control, codeSet, currentFunctionItteration,
                totalFunctionItterations);
        }

        /// <summary>
        /// deviceTypeName and codeSet are rejected when null, empty or whitespace, and control when
        /// null; each case throws ArgumentNullException before any state changes.
        /// </summary>
        public void SetCurrentFunction(int functionId, string functionName, string deviceTypeName,
            string brand, IControl control, string codeSet, int currentFunctionItteration, int totalFunctionItterations)
        {
            if (string.IsNullOrWhiteSpace(deviceTypeName))
            {
                throw new ArgumentNullException("deviceTypeName");
            }
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (string.IsNullOrWhiteSpace(codeSet))
            {
                throw new ArgumentNullException("codeSet");
            }

            _codeSet = codeSet;
            _deviceTypeName = deviceTypeName;

            // The answers stay disabled until the new test key is released.
            DisableYesNoButtons();

            _testRemote.Visible = true;

            _testRemote.SetCurrentFunction(functionId, functionName);
            // SetCurrentFunction above builds a new test button, so the handlers are added to it here.
            _testRemote.TestIrButton.Pressed += OnTestIrPressed;
            _testRemote.TestIrButton.Released += OnTestIrReleased;
            // When the key's animation finishes, the search links and wizard events are reattached
            // through TestIrButton_AnimationIsFinished.
            _testRemote.TestIrButton.AnimationIsFinished += TestIrButton_AnimationIsFinished;

            
            // With brand "Brand" and type "TV" the title is "Brand TV"; with an empty brand it is
            // just "TV".
            var deviceTypeTitle = String.IsNullOrEmpty(brand) ? deviceTypeName : brand + " " + deviceTypeName;
            // The resource string is formatted with three arguments in order: the combined title,
            // the type name and the function name. Which of them appear depends on the resource
            // string.
            _instructionTitle1.Value = String.Format(NevoResourceManager.GetString("Txt_PointTablet"), deviceTypeTitle, deviceTypeName, functionName);

        }
        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Signature of WorksClicked: the tested function's id and the text of the test key's
        /// label.
        /// </summary>
        public delegate void WorksClickedEventHandler(int functionId, string functionName);

        #endregion Nested Types
    }
}
