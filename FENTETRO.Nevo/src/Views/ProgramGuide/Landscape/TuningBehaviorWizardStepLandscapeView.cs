/*
 * Runs a setup-wizard step in which the user picks a device from the default room and finds out
 * which channel-entry behavior tunes it. It does this by sending channel-change macros and asking
 * the user whether each one worked. GetDevices fills the device dropdown and, through the
 * selection handler, CreateTestBehaviors builds an ordered list of candidate behaviors, while
 * Reload takes up to three sample channels of growing length from the setup context.
 * SetCurrentChannel builds the macro for the current candidate and sample, the test button queues
 * it, and NevoActionCallback re-enables the answer buttons when it runs. Each Works answer moves
 * on to the next sample, and each Does Not Work answer moves on to the next candidate and restarts
 * from the first sample. Finish writes the device and the current candidate back into the context.
 */
#region Using Statements

using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System;
using System.Text;

using com.fentetro.nevo.render;

using FENTETRO.Nevo;
using FENTETRO.Nevo.Abstract.View.Wizard;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using static FENTETRO.Nevo.Controls.NevoTheme;
using FENTETRO.Nevo.Flow;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow;
using FENTETRO.Nevo.Views.Interfaces;

using FENTETRO.NevoCommon.Actions;
using Diagnostic = FENTETRO.NevoCommon.Diagnostic;

using FENTETRO.Services.EPG.Model;

#endregion

namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
    /// <summary>
    /// The answer handlers share position state: _indexBehavior selects the candidate in
    /// _standardBehaviors and _indexTestChannel the sample in _channelsToTest. Each handler that
    /// moves either index then calls SetCurrentChannel or ends the test.
    /// </summary>
    public class TuningBehaviorWizardStepLandscapeView : WizardStepViewBase
    {
        #region Constants
        /// <summary>
        /// Key names handed to MasterControl.Translate and stored as a behavior's EnterKeyPick. ENT
        /// and SEL each yield candidates only when the translated key number is valid for the
        /// device's code set.
        /// </summary>
        private const string ChannelEnterOutron = "ENT";
        private const string MenuSelectOutron = "SEL";
        /// <summary>
        /// The formatted channel number is appended after this prefix, and the result is shown as
        /// the current function on the test remote.
        /// </summary>
        private const string ChannelMacroPrefix = "CH ";
        /// <summary>
        /// Stored as each tested behavior's Delimiter only when a scanned channel number contains
        /// '.' or '-'; otherwise Delimiter is set to null.
        /// </summary>
        private const string DelimiterOutron = "DLM";
        private const int DeviceDropdownWidth = 280;
        /// <summary>
        /// Upper bound on sample channels; Reload stops scanning once this many are collected.
        /// </summary>
        private const int TotalChannelsToTest = 3;
        /// <summary>
        /// A device is offered in the dropdown only when the first character of its code set is one
        /// of these letters.
        /// </summary>
        private const string TuningDeviceTypes = "CSNTVY";
        private const int VisibleServiceProviders = 5;
        #endregion

        #region Private Fields
        private Button _btnFinish;
        private Label _instructionTitle;
        private Text _textStatus;
        private Text _textErrorStatus;
        private Device _device;
        private ComboDropDown _devicesDropDown;
        private List<NevoAction> _channelMacro;
        /// <summary>
        /// Held in a field so SetCurrentChannel passes the same delegate to every macro it builds.
        /// </summary>
        private NevoAction.NevoActionCallback _macroResultCallback;
        /// <summary>
        /// Can reach _standardBehaviors.Count after the last candidate fails, which
        /// _btnFinish_Clicked treats as no behavior found.
        /// </summary>
        private int _indexBehavior;
        /// <summary>
        /// Reaching _channelsToTest.Count means every sample channel was confirmed for the current
        /// candidate.
        /// </summary>
        private int _indexTestChannel;
        private List<TuningBehavior> _standardBehaviors;
        private List<TvChannel> _channels;
        private List<TvChannel> _channelsToTest;
        private string _currentTestName;
        /// <summary>
        /// Set by Reload when a scanned channel number has '.' or '-', and applied to the behavior
        /// in SetCurrentChannel.
        /// </summary>
        private bool _hasDelimiter;
        /// <summary>
        /// Holds the skip checkbox; pressing it enables Finish so the user can go on without a
        /// confirmed behavior.
        /// </summary>
        private Panel _panelSkip;
        #endregion

        #region Protected Fields
        protected Button _btDoesNotWork;
        protected Button _btWorks;
        protected Label _lblDoesNotWork;
        protected Label _lblWorks;
        protected CodeTestRemoteView _testRemote;
        #endregion

        #region Constructor
        /// <summary>
        /// The base constructor receives themes before this null check, so the check guards
        /// CreateBody, which reads _themes throughout.
        /// </summary>
        public TuningBehaviorWizardStepLandscapeView(int width, int height, ProgramGuideSetupContext context, ThemeManager themes) :
            base(width, height, context, themes)
        {
            if (themes == null) { throw new ArgumentNullException("themes"); }

            CreateBody();

            _macroResultCallback = NevoActionCallback;
        }

        /// <summary>
        /// Base spacing unit: layout uses three times it (15) between rows and twice it (10)
        /// between the test remote and the answer buttons.
        /// </summary>
        protected int RowsVerticalMargin
        {
            get { return 5; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                // The test remote's visibility is set together with this view's.
                base.Visible = value;
                _testRemote.Visible = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds and places every control from top to bottom, and each placement reads the Bottom
        /// or Y of a control added before it, so the order of Add calls matters. Any exception is
        /// only logged, leaving the view partly built.
        /// </summary>
        private void CreateBody()
        {
            Title = NevoResourceManager.GetString("TuningBehaviorTitle");

            try
            {
                int margin = RowsVerticalMargin * 3;

                _instructionTitle = new Label(NevoResourceManager.GetString("TuningBehaviorHint"),
                    _themes.AppTheme.GetFont(14), Width, 30, Alignment.MiddleCenter);
                Add(CenterX - _instructionTitle.CenterX, 50, _instructionTitle);

                // Must run before the dropdown is positioned, because it creates _devicesDropDown
                // on first use.
                GetDevices();

                Add(CenterX - _devicesDropDown.CenterX, _instructionTitle.Bottom + margin, _devicesDropDown);

                _testRemote = new CodeTestRemoteView(_themes);
                _testRemote.EnableTestStatus = false;
                _testRemote.StatusLabel.Value = String.Empty;
                _testRemote.WorkedButtonPressed += OnTestRemoteWorkedButtonPressed;
                _testRemote.WorkedButtonReleased += OnTestRemoteWorkedButtonReleased;

                _btWorks = _themes.AppTheme.CreateWizardWorksButton();
                _btDoesNotWork = _themes.AppTheme.CreateWizardNotWorkButton();
                _lblWorks = new Label(new Text(_themes.AppTheme.GetFont(12),
                    NevoResourceManager.GetString("BtnTestWorkedLabel")), 150, 20);
                _lblDoesNotWork = new Label(new Text(_themes.AppTheme.GetFont(12),
                    NevoResourceManager.GetString("BtnTestNotWorkLabel")), 150, 20);

                _testRemote.TestIrButton.Pressed += OnTestIrPressed;
                _testRemote.TestIrButton.Released += OnTestIrReleased;
                _btWorks.Clicked += OnWorksClicked;
                _btDoesNotWork.Clicked += OnDoesNotWorkClicked;

                Add(CenterX - _testRemote.CenterX, _devicesDropDown.Bottom + margin, _testRemote);
                // The two answer buttons sit either side of the test remote, 10 apart from it,
                // centred vertically on its test IR button, whose Y is relative to the remote.
                Add(_testRemote.X - _btDoesNotWork.Width - (RowsVerticalMargin * 2),
                    _testRemote.Y + _testRemote.TestIrButton.Y + _testRemote.TestIrButton.CenterY - _btDoesNotWork.CenterY, _btDoesNotWork);
                Add(_testRemote.Right + (RowsVerticalMargin * 2), _btDoesNotWork.Y, _btWorks);

                Add(_btWorks.X + _btWorks.CenterX - _lblWorks.CenterX, _btWorks.Bottom + 5, _lblWorks);
                Add(_btDoesNotWork.X + _btDoesNotWork.CenterX - _lblDoesNotWork.CenterX, _btDoesNotWork.Bottom + 5, _lblDoesNotWork);

                _btnFinish = _themes.AppTheme.CreatePopupButton(NevoTheme.ImageResource.pop_okup_lt,
                    NevoTheme.ImageResource.pop_okdown_lt, 200, NevoResourceManager.GetString("BtnFinish"));

                _btnFinish.Clicked += _btnFinish_Clicked;
                Add(CenterX - _btnFinish.CenterX, Height - _btnFinish.Height - 100, _btnFinish);

                _textStatus = new Text(_themes.AppTheme.GetFont(16), NevoResourceManager.GetString("TuningBehaviorStatus"));
                _textStatus.Justification = Alignment.MiddleCenter;
                _textStatus.Truncate = false;
                _textStatus.Tint = Color.Green;
                Add(CenterX - _textStatus.CenterX, _btnFinish.Y - 25 - _textStatus.Height, _textStatus);

                _textErrorStatus = new Text(_themes.AppTheme.GetFont(16), NevoResourceManager.GetString("TuningBehaviorErrorStatus"));
                _textErrorStatus.Justification = Alignment.MiddleCenter;
                _textErrorStatus.Truncate = false;
                _textErrorStatus.Tint = Color.Red;
                // The red error text is placed at the same spot as the green status text above
                // Finish and starts hidden.
                Add(CenterX - _textErrorStatus.CenterX, _btnFinish.Y - 25 - _textErrorStatus.Height, _textErrorStatus);
                _textErrorStatus.Visible = false;

                // Finish starts disabled with the green status hidden; EnableFinishButton always
                // switches the two together.
                EnableFinishButton(false);

                _panelSkip = new Panel(400, 60);

                var checkboxText = new Text(_themes.AppTheme.GetFont(14), NevoResourceManager.GetString("ChanTuningWizard_Skip"));
                var img = new CompositeDrawable(
                    _themes.AppTheme[NevoTheme.Setup.switch_bg_lt],
                    _themes.AppTheme[NevoTheme.Setup.switch_bg_tile],
                    _themes.AppTheme[NevoTheme.Setup.switch_bg_rt]
                );
                img.Width = _panelSkip.Width;
                img.Height = _themes.AppTheme[NevoTheme.Setup.switch_bg_lt].Height;
                _panelSkip.Add(0, img.CenterY - _panelSkip.CenterY, img);
                Toggle checkbox;
                _panelSkip.Add(15, 6, checkbox = _themes.AppTheme.CreateCheckboxToggle(null));
                checkbox.IsPressed = false;
                _panelSkip.Add(checkbox.Right + 10, 9, checkboxText);
                checkbox.StateChanged += new ButtonDelegate(checkBox_StateChanged);

                // Starts hidden; OnDoesNotWorkClicked, OnTestIrReleased and SetCurrentChannel show
                // it.
                Add(CenterX - _panelSkip.CenterX, _textErrorStatus.Y - _panelSkip.Height - 10, _panelSkip);
                _panelSkip.CanHandleEvents = true;
                _panelSkip.Visible = false;
            }
            catch (Exception ex)
            {
                Diagnostic.Debug.WriteLine("TuningDeviceSelectionWizardStepLandscapeView: " + ex);
            }
        }

        /// <summary>
        /// Enables Finish straight from the checkbox state, without showing the green status text
        /// that EnableFinishButton would.
        /// </summary>
        private void checkBox_StateChanged(Button sender)
        {
            var checkbox = sender as Toggle;
            if (checkbox != null)
                _btnFinish.Enabled = checkbox.IsPressed;
        }

        /// <summary>
        /// Builds candidates in the order they are tried: two-digit format with ENT, with SEL, and
        /// with no enter key, then the same three with the three-digit format. ENT and SEL entries
        /// are left out when their key is invalid, so the list holds two to six entries; for
        /// example, with only ENT valid it is Double/ENT, Double, Triple/ENT, Triple. With no
        /// device the previous list is kept.
        /// </summary>
        private void CreateTestBehaviors()
        {
            if (_device != null)
            {
                // Both key numbers are looked up with the first character of the code set, while
                // validity is checked against the whole code set.
                int enter = MasterControl.Instance.Translate(NevoSmart.Instance.BlasterVariant, _device.CodeSet[0], ChannelEnterOutron);
                int select = MasterControl.Instance.Translate(NevoSmart.Instance.BlasterVariant, _device.CodeSet[0], MenuSelectOutron);

                BlasterVariant variant = NevoSmart.Instance.BlasterVariant;

                bool enterValid = MasterControl.Instance.IsKeyNumberValid(variant, _device.CodeSet, enter);
                bool selectValid = MasterControl.Instance.IsKeyNumberValid(variant, _device.CodeSet, select);

                _standardBehaviors = new List<TuningBehavior>();
                if (enterValid)
                {
                    _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Double, EnterKeyPick = ChannelEnterOutron });
                }

                if (selectValid)
                {
                    _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Double, EnterKeyPick = MenuSelectOutron });
                }

                _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Double });

                if (enterValid)
                {
                    _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Triple, EnterKeyPick = ChannelEnterOutron });
                }

                if (selectValid)
                {
                    _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Triple, EnterKeyPick = MenuSelectOutron });
                }

                _standardBehaviors.Add(new TuningBehavior { DigitFormat = TuningBehavior.ChannelDigitFormat.Triple });
            }
        }

        private void EnableFinishButton(bool state)
        {
            _btnFinish.Enabled = state;
            _textStatus.Visible = state;
        }

        private void EnableYesNoButtons(bool state)
        {
            _btWorks.Enabled = _btDoesNotWork.Enabled = state;
            _lblWorks.Enabled = _lblDoesNotWork.Enabled = state;
        }

        /// <summary>
        /// Rebuilds the dropdown from the default room's devices. A device equal to the context's
        /// TuningDevice is selected; otherwise the first whose code set starts with 'N', then 'S',
        /// then 'C', then 'T' is chosen, so devices starting with 'V' or 'Y' are listed but never
        /// picked by default.
        /// </summary>
        private void GetDevices()
        {
            List<Drawable> items = new List<Drawable>();

            Room room = Context.Config.DefaultLocation.DefaultRoom;

            int selectedIndex = -1;

            bool isNewDropDown = false;

            if (_devicesDropDown == null)
            {
                _devicesDropDown = new ComboDropDown(_themes.AppTheme, DeviceDropdownWidth);
                _devicesDropDown.DropDownButton.AllowSorting = false;
                _devicesDropDown.DropDownButton.VisibleItems = items.Count;
                _devicesDropDown.IndexSelected += _devicesDropDown_IndexSelected;

                isNewDropDown = true;
            }
            else
            {
                _devicesDropDown.Clear();
            }

            if (room != null && room.Devices != null)
            {
                ProgramGuideSetupContext context = Context as ProgramGuideSetupContext;

                int width = _devicesDropDown.Width - 10;
                int height = _devicesDropDown.Height - 6;

                foreach (var item in room.Devices)
                {
                    // Null or empty code sets are skipped before CodeSet[0] is read.
                    if (item.CodeSet != null && !string.IsNullOrEmpty(item.CodeSet) && TuningDeviceTypes.IndexOf(item.CodeSet[0]) >= 0)
                    {
                        Image icon = new Image(_themes.AppTheme.GetDeviceIcon(item.DeviceType).Texture);
                        icon.Width = height - 3;
                        icon.Height = height - 3;

                        Text label = new Text(_themes.AppTheme.GetFont(14), item.Label);

                        Shape normal = new Shape(width, height, ShapeType.Rectangle, Color.Transparent);
                        Shape over = new Shape(width, height, ShapeType.Rectangle, NevoTheme.ItemSelectedBackgroundColor);

                        Button service = new Button(normal, over, icon, label);
                        service.HorizontalAlignment = Alignment.LeftCenter;

                        service.Tag = item;

                        items.Add(service);
                        // Only this match sets _device here; the fallback picks below set only the
                        // index, and _devicesDropDown_IndexSelected sets _device from it when that
                        // handler runs.
                        if (context.TuningDevice != null && context.TuningDevice == item)
                        {
                            selectedIndex = items.Count - 1;
                            _device = item;
                        }
                    }
                }

                // If no device qualifies, items is empty and selectedIndex stays -1, which the
                // selection handler treats as no device.
                if (selectedIndex == -1)
                {
                    var item = items.Where(d => ((Device)d.Tag).CodeSet[0] == 'N').FirstOrDefault();
                    if (item != null)
                    {
                        selectedIndex = items.FindIndex(d => d == item);
                    }
                    else
                    {
                        item = items.Where(d => ((Device)d.Tag).CodeSet[0] == 'S').FirstOrDefault();
                        if (item != null)
                        {
                            selectedIndex = items.FindIndex(d => d == item);
                        }
                        else
                        {
                            item = items.Where(d => ((Device)d.Tag).CodeSet[0] == 'C').FirstOrDefault();
                            if (item != null)
                            {
                                selectedIndex = items.FindIndex(d => d == item);
                            }
                            else
                            {
                                item = items.Where(d => ((Device)d.Tag).CodeSet[0] == 'T').FirstOrDefault();
                                if (item != null)
                                {
                                    selectedIndex = items.FindIndex(d => d == item);
                                }
                            }
                        }
                    }
                }
            }

            _devicesDropDown.SetList(items);

            // On the first call, made from CreateBody, the selection handler is not run, so only a
            // device matching the context is in _device when candidates are built. Later calls,
            // such as from Reload, apply the selected index and run the handler, which rebuilds
            // the candidates and restarts the test.
            if (!isNewDropDown)
            {
                _devicesDropDown.SelectedIndex = selectedIndex;
                _devicesDropDown_IndexSelected(selectedIndex);
            }
            else
            {
                CreateTestBehaviors();
            }
        }

        /// <summary>
        /// Re-enables the test button that OnTestIrReleased disabled. Enables the answer buttons
        /// only when the sender is this view, the object SetCurrentChannel hands to the macro
        /// builder.
        /// </summary>
        private void NevoActionCallback(object sender)
        {
            try
            {
                if (_testRemote.TestIrButton != null)
                {
                    _testRemote.TestIrButton.Enabled = true;
                }

                if (sender == this)
                {
                    EnableYesNoButtons(true);
                }
            }
            catch (Exception ex)
            {
                Diagnostic.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Moves to the next candidate and restarts at the first sample channel. After the last
        /// candidate, for example when _indexBehavior becomes 6 with six candidates, it shows the
        /// error text and skip panel instead of testing.
        /// </summary>
        private void OnDoesNotWorkClicked(Button sender)
        {
            Diagnostic.Debug.DebugWriteLine("======= Does Not Work clicked");

            _indexTestChannel = 0;
            _indexBehavior++;

            if (_indexBehavior >= _standardBehaviors.Count)
            {
                _textErrorStatus.Visible = true;
                _panelSkip.Visible = true;
            }
            else
            {
                SetCurrentChannel(_standardBehaviors[_indexBehavior], _channelsToTest[_indexTestChannel]);
            }


            // The answer buttons stay disabled until the next macro's callback enables them.
            EnableYesNoButtons(false);
        }

        /// <summary>
        /// Blocks Finish and the answer buttons while a test is being sent, so no answer is given
        /// before the macro reports back.
        /// </summary>
        private void OnTestIrPressed(Button sender)
        {
            EnableFinishButton(false);
            EnableYesNoButtons(false);
        }

        /// <summary>
        /// The test button stays disabled while the macro is queued, and NevoActionCallback enables
        /// it again. With no macro built, the skip panel is offered instead.
        /// </summary>
        private void OnTestIrReleased(Button sender)
        {
            if (_channelMacro != null && _channelMacro.Count > 0)
            {
                _testRemote.TestIrButton.Enabled = false;
                NevoActionManager.Singleton.AddActions(_channelMacro);
            }
            else
            {
                _panelSkip.Visible = true;
            }
        }

        private void OnTestRemoteWorkedButtonPressed(int i)
        {
        }

        private void OnTestRemoteWorkedButtonReleased()
        {
            // Queues the same macro as the test button does.
            NevoActionManager.Singleton.AddActions(_channelMacro);
        }

        private void OnWorksClicked(Button sender)
        {
            Diagnostic.Debug.DebugWriteLine("======= Works clicked");

            // Finish is enabled once every sample channel has been confirmed. Until then the next
            // sample channel is set up for testing.
            _indexTestChannel++;
            // With three samples, for example, the third Works click makes the index 3 and Finish
            // is enabled, with _indexBehavior kept for _btnFinish_Clicked.
            if (_indexTestChannel >= _channelsToTest.Count)
            {
                EnableFinishButton(true);
            }
            else
            {
                SetCurrentChannel(_standardBehaviors[_indexBehavior], _channelsToTest[_indexTestChannel]);
            }

            EnableYesNoButtons(false);
        }

        /// <summary>
        /// Sets up one test: formats the channel number for the behavior's digit format, names the
        /// test, and builds the macro for _device. The delimiter is written into the behavior
        /// object held in _standardBehaviors, so it also reaches the context when Finish stores
        /// that behavior.
        /// </summary>
        private void SetCurrentChannel(TuningBehavior behavior, TvChannel channel)
        {
            EnableYesNoButtons(false);

            bool isLikelyToBeIgnored;
            string channelNumber = ChannelFavoriteHelper.FormatChannelNumber(channel.DisplayChannel, behavior.DigitFormat, out isLikelyToBeIgnored);

            behavior.Delimiter = _hasDelimiter ? DelimiterOutron : null;

            _currentTestName = ChannelMacroPrefix + channelNumber;
            _testRemote.SetCurrentFunction(_indexTestChannel, _currentTestName);

            // SetCurrentFunction above builds a new test button, so the handlers are added to it here.
            _testRemote.TestIrButton.Pressed += OnTestIrPressed;
            _testRemote.TestIrButton.Released += OnTestIrReleased;

            _channelMacro = ChannelFavoriteHelper.CreateChannelFavoriteMacro(_device, behavior, channel.DisplayChannel,
                this, _macroResultCallback);

            // The skip panel is shown unless the formatter reports the number as likely to be
            // ignored.
            _panelSkip.Visible = !isLikelyToBeIgnored;

        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Stores the device and the current candidate in the context before Next. When the index
        /// is out of range, as after every candidate failed and the skip box was used, a new
        /// default TuningBehavior is stored instead.
        /// </summary>
        private void _btnFinish_Clicked(Button sender)
        {
            ProgramGuideSetupContext setupContext = Context as ProgramGuideSetupContext;
            setupContext.TuningDevice = _device;

            if (_standardBehaviors != null && _indexBehavior < _standardBehaviors.Count && _indexBehavior >= 0)
            {
                setupContext.TuningDeviceBehavior = _standardBehaviors[_indexBehavior];
            }
            else
            {
                setupContext.TuningDeviceBehavior = new TuningBehavior(); // keep legacy behavior
            }

            Next();
        }

        /// <summary>
        /// Handles both user picks and the selection reapplied by GetDevices. A valid index resets
        /// both indices and tests the first candidate on the first sample, provided samples exist;
        /// -1 shows the no-device message and disables testing. Finish is disabled in both cases.
        /// </summary>
        private void _devicesDropDown_IndexSelected(int i)
        {
            if (i >= 0)
            {
                _instructionTitle.Value = NevoResourceManager.GetString("TuningBehaviorHint");
                _device = _devicesDropDown[i].Tag as Device;

                _testRemote.Enabled = true;

                CreateTestBehaviors();

                if (_channelsToTest != null)
                {
                    _indexBehavior = _indexTestChannel = 0;
                    SetCurrentChannel(_standardBehaviors[_indexBehavior], _channelsToTest[_indexTestChannel]);
                }
            }
            else
            {
                _instructionTitle.Value = NevoResourceManager.GetString("TuningNoDeviceError");
                if (_testRemote != null)
                {
                    _testRemote.Enabled = false;
                }

                EnableYesNoButtons(false);
            }

            EnableFinishButton(false);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// GetDevices runs first and may start a test on the previous samples; the test is set up
        /// again below once the new samples are gathered.
        /// </summary>
        public override void Reload()
        {
            base.Reload();

            GetDevices();

            ProgramGuideSetupContext setupContext = Context as ProgramGuideSetupContext;

            if (setupContext.TuningDeviceBehavior == null)
            {
                setupContext.TuningDeviceBehavior = new TuningBehavior(); // keep legacy behavior
            }

            _textErrorStatus.Visible = false;
            _textStatus.Visible = false;

            _channels = setupContext.Channels;

            _hasDelimiter = false;

            _indexBehavior = 0;
            _indexTestChannel = 0;
            _channelsToTest = new List<TvChannel>();

            if (_channels != null && _channels.Count > 0)
            {
                // Samples are chosen with growing display lengths, starting at the first channel's
                // length: "2", "5", "12", "7", "105" gives "2", "12", "105", since after each pick
                // the wanted length rises by one.
                int digits = _channels[0].DisplayChannel.Length;

                foreach (TvChannel channel in _channels)
                {
                    // The delimiter check only covers channels scanned before the loop breaks at
                    // the third sample.
                    if (channel.DisplayChannel.Contains(".") || channel.DisplayChannel.Contains("-"))
                    {
                        _hasDelimiter = true;
                    }

                    if (channel.DisplayChannel.Length == digits)
                    {
                        _channelsToTest.Add(channel);
                        digits++;
                        if (_channelsToTest.Count >= TotalChannelsToTest)
                        {
                            break;
                        }
                    }
                }

                // This runs only when GetDevices above has built _standardBehaviors for a device.
                // _channelsToTest always holds at least _channels[0], because the first channel's
                // length matches its own starting value.
                if (_standardBehaviors != null)
                {
                    SetCurrentChannel(_standardBehaviors[_indexBehavior], _channelsToTest[_indexTestChannel]);
                }
            }

            // Finish is enabled up front only when the parent wizard is editing.
            EnableFinishButton((WizardParent as IProgramGuideWizardView).IsEditing);
        }
        #endregion
    }
}
