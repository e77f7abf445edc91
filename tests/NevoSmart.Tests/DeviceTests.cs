/*
 * Two test classes check the device flows at two levels. DeviceTests drives the whole app through
 * AppSession. Each test builds a script of tap, wait, text, drag and screen commands from the
 * shared step arrays, runs it, then reads the last screen dump, the saved configuration file and
 * the blaster's IR log. DeviceCodeSearchTests skips the screens. It puts a DeviceContext into one
 * add-flow state, answers each key test by setting the worked and failed flags and handling the
 * current state again, and reads the events the context raised from a list. Its in-memory Tablet
 * serves as code database, blaster and device manager at once, so downloads, removals and added
 * devices can be checked directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Interfaces;
using Xunit;

namespace NevoSmart.Tests
{
    // The device jobs as a user does them from the start: add (with the room's device limit), the
    // "no code worked" and missing-brand mails, replace codes, edit label and look, delete, select.
    public class DeviceTests
    {
        // First start: welcome screen Start, then "Skip tour".
        static readonly string[] FirstStart = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000" };
        // Main menu "Add device", type TV.
        static readonly string[] AddTv = { "tap 1165 30", "wait 1000", "tap 1000 104", "wait 2500", "tap 630 213", "wait 3000" };
        // Brand Samsung (smart test with its setup map): Power and Menu work, then Finish.
        static readonly string[] AddSamsungTv = AddTv.Concat(new[] { "tap 630 297", "wait 4000" })
            .Concat(Answer(true, 2)).Concat(new[] { "tap 640 458", "wait 3000" }).ToArray();

        // Tap the tested key, then Yes or No, n times.
        static string[] Answer(bool works, int n)
        {
            // Enumerable.Repeat yields the same four-command array n times and SelectMany flattens
            // it. Answer(true, 2) therefore gives eight commands: tap, wait, Yes, wait, twice.
            // Each block answers one tested key, so n is the number of keys given the same reply.
            // Static fields are initialised in text order, and AddSamsungTv reads AddTv, so AddTv
            // must stay declared above it.
            return Enumerable.Repeat(new[] { "tap 640 306", "wait 1000", works ? "tap 860 306" : "tap 420 306", "wait 2500" }, n).SelectMany(s => s).ToArray();
        }

        // The model number dialog: the model typed, OK (the first tap closes the keyboard), then the search.
        static string[] ModelSearch(string model)
        {
            // The model string is appended to a single text command as it stands, so a model with
            // spaces still goes in as one entry.
            return new[] { "tap 540 404", "wait 500", "text " + model, "wait 500", "tap 752 458", "wait 500", "tap 752 458", "wait 5000" };
        }

        // Long press on the new device (fifth in the list), then slide onto a bubble of its menu.
        static string[] DeviceMenu(int x, int y)
        {
            // The drag starts at the device's place in the list and ends at (x, y) after 1500 ms,
            // so the press is held before the slide. The tests pass 1000,69 for Replace, 750,69
            // for Edit and 1190,49 for Delete.
            return new[] { "drag 1040 149 " + x + " " + y + " 1500", "wait 2000" };
        }

        static string[] Script(params string[][] parts)
        {
            // Joins the step arrays, in the order given, into one script; an empty part adds
            // nothing.
            return parts.SelectMany(p => p).ToArray();
        }

        static string Config(AppSession app)
        {
            // Reads the file again on every call, so a call made after a Run sees what that run
            // saved.
            return File.ReadAllText(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));
        }

        static string LastScreen(string output)
        {
            // Cuts the output at the last screen dump, so the asserts see the screen after the
            // final step and not an earlier one. With no "> screen" in the output, LastIndexOf
            // gives -1 and Substring throws, which fails the test.
            return output.Substring(output.LastIndexOf("> screen"));
        }

        [Fact]
        public void AddedDeviceIsInTheConfigurationAndOnTheBlasterUpToTheRoomLimit()
        {
            using var app = new AppSession();
            // The quoted label and a ControlPanelButton in the final dump show that the new
            // device's remote is on screen.
            string screen = LastScreen(app.Run(Script(FirstStart, AddSamsungTv, new[] { "screen" })));
            Assert.Contains("\"Samsung TV\"", screen);
            Assert.Contains("ControlPanelButton", screen);
            Assert.Contains("<Label>Samsung TV</Label>", Config(app));
            Assert.Contains("<CodeSet>T0054</CodeSet>", Config(app));
            // Each IR log line holds tab-separated fields of one blaster call: the saved codeset
            // is first downloaded to LOCALIR, then sent with key 1.
            Assert.Contains("Download\tblaster=LOCALIR\tcodeset=T0054\tkey=0\tduration=0\tresult=0", app.IrLog);
            Assert.Contains("SendIR\tblaster=LOCALIR\tcodeset=T0054\tkey=1", app.IrLog);

            // A room full up to ConfigConstants.MaxRoomDeviceCount: "Add device" only warns.
            string file = Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml");
            // Edits the saved file directly: load it, add devices until the first room holds 16,
            // and save it back. The next Run then starts from a full room.
            Configuration config;
            using (var stream = File.OpenRead(file))
                config = Configuration.Load(stream);
            Room room = config.AllRooms[0];
            // The loop ends only because NewDevice grows room.Devices. The 16 matches the limit
            // the warning text names below.
            while (room.Devices.Length < 16)
                config.NewDevice(room, config.DefaultUser).Label = "Spare " + room.Devices.Length;
            // File.Create truncates the file before Save writes, so no bytes of the old XML
            // remain; Save must report true.
            using (var stream = File.Create(file))
                Assert.True(config.Save(stream));

            // A fresh start wait, then the main menu's Add device taps from AddTv without the type
            // choice.
            string full = LastScreen(app.Run("wait 6000", "tap 1165 30", "wait 1000", "tap 1000 104", "wait 2000", "screen"));
            Assert.Contains("A room can hold up to 16 devices.", full);
            // The dump writes " hidden" after a hidden view's bounds, so this line shows that the
            // setup wizard never opened.
            Assert.Contains("SetupWizardHorizontalView [0,0 1280x800] hidden", full);
        }

        [Fact]
        public void NoCodeWorkedAndMissingBrandSendTheirMails()
        {
            using var app = new AppSession();
            // LG: both codes fail, the model search finds the same two, they fail too: "None of the codes worked", OK.
            string[] noCode = Script(new[] { "tap 630 193", "wait 4000" }, Answer(false, 2),
                ModelSearch("55LA6200"),
                Answer(false, 2), new[] { "tap 753 434", "wait 3000" });
            // Other brands, search "Hisense": "My brand is not listed" (the first time back to the type list, TV again).
            string[] notListed = { "tap 630 557", "wait 3000", "tap 640 184", "wait 300", "text Hisense", "wait 500", "tap 270 251", "wait 500", "tap 270 251", "wait 2500" };
            // A mail is expected only from the no-code run and from the second brand search, which
            // is why exactly two are counted below.
            string output = app.Run(Script(FirstStart, AddTv, noCode, AddTv, notListed, new[] { "tap 630 213", "wait 3000" }, notListed));

            // Splitting on "[intent]" and skipping the first piece leaves one piece per mail sent.
            // Each piece runs to the next marker or to the end of the output.
            string[] mails = output.Split(new[] { "[intent]" }, System.StringSplitOptions.None).Skip(1).ToArray();
            Assert.Equal(2, mails.Length);
            Assert.Contains("android.intent.action.SEND", mails[0]);
            // Brand and model sit on separate lines of the body, joined by a bare \n.
            Assert.Contains("Brand: LG\nModel: 55LA6200", mails[0]);
            Assert.Contains("Brand: Hisense", mails[1]);
            Assert.Contains("My brand is not listed: Hisense", mails[1]);
            // The search box tapped again after its text was cleared: no cursor past the end of its line.
            Assert.DoesNotContain("ArgumentOutOfRangeException", File.ReadAllText(Path.Combine(app.DataDirectory, "host-log.txt")));
        }

        [Fact]
        public void ModelSearchForAModelOnlyQuickSetOnlineKnowsTestsAndSavesItsOnlineCodeset()
        {
            using var app = new AppSession();
            // Samsung, "Search by model" UN65KS8000 (only the online database holds it: T2051, T0812), four keys work, Finish.
            app.Run(Script(FirstStart, AddTv, new[] { "tap 630 297", "wait 4000", "tap 640 634", "wait 1500" }, ModelSearch("UN65KS8000"),
                Answer(true, 4), new[] { "tap 640 458", "wait 3000" }));
            // The codeset downloaded, sent and saved comes from the model search, not from the
            // brand's own code list.
            Assert.Contains("Download\tblaster=LOCALIR\tcodeset=T2051\tkey=0\tduration=0\tresult=0", app.IrLog);
            Assert.Contains("SendIR\tblaster=LOCALIR\tcodeset=T2051\tkey=33", app.IrLog);
            Assert.Contains("<CodeSet>T2051</CodeSet>", Config(app));
        }

        [Fact]
        public void ReplacedCodesAreInTheConfigurationAndOnTheBlaster()
        {
            using var app = new AppSession();
            // "Replace", TV, LG (no setup map: the basic test), four keys work.
            app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(1000, 69), new[] { "tap 630 213", "wait 3000", "tap 630 193", "wait 4000" },
                Answer(true, 4), new[] { "tap 640 458", "wait 3000" }));
            // Replacing keeps the label but rewrites brand and codeset, so the asserts check both
            // sides.
            string config = Config(app);
            Assert.Contains("<Label>Samsung TV</Label>", config);
            Assert.Contains("<Brand>LG</Brand>", config);
            Assert.Contains("<CodeSet>T0178</CodeSet>", config);
            // The replacement codeset goes to the blaster the same way a newly added one does.
            Assert.Contains("Download\tblaster=LOCALIR\tcodeset=T0178\tkey=0\tduration=0\tresult=0", app.IrLog);
            Assert.Contains("SendIR\tblaster=LOCALIR\tcodeset=T0178\tkey=33", app.IrLog);
        }

        [Fact]
        public void EditedLabelIconAndLookAreSaved()
        {
            using var app = new AppSession();
            // "Edit": the second icon, label "Den TV", the look drawer: light remote, light keys, fourth shape.
            string output = app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(750, 69), new[] {
                "tap 640 240", "wait 1000", "tap 705 350", "wait 800", "tap 640 364", "wait 300", "del 12", "text Den TV", "wait 300", "tap 1000 700", "wait 300",
                "tap 49 105", "wait 1500", "tap 334 160", "wait 300", "tap 74 160", "wait 300", "tap 273 380", "wait 500", "tap 625 99", "wait 1000",
                "tap 640 458", "wait 2000", "screen" }));
            // The new label shows on the final screen.
            Assert.Contains("\"Den TV\"", LastScreen(output));
            string config = Config(app);
            // Cutting the file at the new label keeps the elements of devices written before it
            // out of the checks below.
            string device = config.Substring(config.IndexOf("<Label>Den TV</Label>"));
            Assert.Contains("<Icon>tv2black</Icon>", device);
            Assert.Contains("<ButtonThemeID>White</ButtonThemeID>", device);
            Assert.Contains("<RemoteShapeID>RectangularSharpEdges</RemoteShapeID>", device);
            Assert.Contains("<RemoteThemeID>White</RemoteThemeID>", device);
        }

        [Fact]
        public void DeletedDeviceIsGoneAndItsCodesetRemovedFromTheBlaster()
        {
            using var app = new AppSession();
            // "Delete", then OK in "Delete the device Samsung TV?" (DeleteItemDialog, DeleteDeviceController).
            string output = app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(1190, 49), new[] { "screen", "tap 798 505", "wait 3000", "screen", "home", "wait 1000" }));
            // The dialog text is searched in the whole output, because the last dump is taken
            // after OK.
            Assert.Contains("\"Delete the device Samsung TV?\"", output);
            Assert.DoesNotContain("Samsung TV", LastScreen(output));
            Assert.DoesNotContain("Samsung TV", Config(app));
            // A second Run, after a start wait, shows that the device stays gone once the app
            // reads its configuration again.
            Assert.DoesNotContain("Samsung TV", app.Run("wait 6000", "screen"));
            // Deleting the device takes its codeset off the blaster, and the log records this as a
            // RemoveCodeset call.
            Assert.Contains("RemoveCodeset\tblaster=LOCALIR\tcodeset=T0054\tkey=0\tduration=0\tresult=0", app.IrLog);
        }

        [Fact]
        public void SelectedDeviceShowsItsRemote()
        {
            using var app = new AppSession();
            // The ghosted set-top box (no codes: its set-up button), then the Samsung TV (its remote and drawer).
            string output = app.Run(Script(FirstStart, AddSamsungTv, new[] { "tap 440 149", "wait 2000", "screen", "tap 1040 149", "wait 2000", "screen" }));
            // With two screen commands, the span from the first "> screen" to the last one is the
            // first dump, taken while the ghosted device was selected.
            string ghosted = output.Substring(output.IndexOf("> screen"), output.LastIndexOf("> screen") - output.IndexOf("> screen"));
            Assert.Contains("\"Tap a key to control your Set-top box\"", ghosted);
            // A device without codes shows its set-up prompt, and no remote keys.
            Assert.DoesNotContain("ControlPanelButton", ghosted);
            string samsung = LastScreen(output);
            // The button may sit anywhere, but it must be 192x60 and read Menu.
            Assert.Matches(@"ControlPanelButton \[\d+,\d+ 192x60\] ""Menu""", samsung);
            // The \n right after the bounds means the line carries no " hidden" mark, so the
            // drawer is shown. The overlay must not appear in that unmarked form.
            Assert.Contains("DeviceDrawerView [0,172 157x456]\n", samsung);
            Assert.DoesNotContain("SetupDeviceWizardOverlay [0,239 1280x588]\n", samsung);
        }
    }
    // The code-search rules the add flow rests on, through its states on a DeviceContext, with a
    // tablet whose code database and blaster are kept in memory.
    public class DeviceCodeSearchTests
    {
        // Two TV brands of the companion's code database: LG (no setup map) and Samsung.
        class Tablet : ISetup, IControl, IDeviceManager
        {
            /// <summary>
            /// A brand's codes are tried first to last, as the events of the basic test show: T0178
            /// before T1423.
            /// </summary>
            public readonly Dictionary<string, string[]> Brands = new Dictionary<string, string[]> { { "LG", new[] { "T0178", "T1423" } }, { "Samsung", new[] { "T0054", "T0812" } } };
            /// <summary>
            /// Codesets downloaded, in order. Download appends and RemoveCodeset takes out, and
            /// HasCodeset and GetKeyMap answer from this list.
            /// </summary>
            public readonly List<string> Blaster = new List<string>();
            /// <summary>
            /// Every RemoveCodeset call is kept here, even when the codeset was not on Blaster.
            /// </summary>
            public readonly List<string> Removed = new List<string>();
            /// <summary>
            /// GetConfiguration hands out this same list, so added and removed devices show there
            /// at once.
            /// </summary>
            public readonly List<Device> Added = new List<Device>();
            /// <summary>
            /// When set, Download of that codeset returns ERROR and leaves Blaster unchanged.
            /// </summary>
            public string FailDownload;
            /// <summary>
            /// A codeset counts as known if any brand lists it, whatever brand is being added.
            /// </summary>
            bool Known(string c) { return Brands.Values.Any(b => b.Contains(c)); }

            public RegionCode DatabaseRegionCode { get; set; }
            public string Language { get; set; }
            public string OEMId { get; set; }
            public string[] GetBrands(string deviceTypes) { return Brands.Keys.ToArray(); }
            /// <summary>
            /// A codeset in no list, such as T9999, gets null.
            /// </summary>
            public BlasterBinary GetCodesetData(string codeset) { return Known(codeset) ? new BlasterBinary { Codeset = codeset, Binary = new byte[] { 1, 2, 3 } } : null; }
            public string[] GetCodesetsByBrand(string deviceTypes, string brand) { return Brands.TryGetValue(brand, out var c) ? c : null; }
            public string GetOSMPrimaryMnemonic(string deviceType) { return "POWER"; }
            public bool GetCodesetTestFunctions(string codeset, out List<int> primaryTestKeys, out List<int> backupTestKeys)
            {
                // Every codeset gets the same four primary keys, in the order the basic test tries
                // them (1, 8, 22, 33 in its events), plus three backup keys.
                primaryTestKeys = new List<int> { 1, 8, 22, 33 };
                backupTestKeys = new List<int> { 6, 46, 4 };
                return true;
            }
            public string[] GetDetailedTopBrands(string deviceType) { return GetBrands(deviceType); }
            public List<NevoDeviceType> GetDeviceCategories() { return null; }
            public string GetDeviceTypeGroup(string deviceType) { return deviceType; }
            public List<NevoDeviceType> GetDeviceTypes() { return null; }
            public string[] GetTopBrands(string deviceTypes) { return GetBrands(deviceTypes); }
            public bool GetUserConfigurationOnline(string email, string label, out byte[] data) { data = null; return false; }
            public List<ModelSearchResult> GetModels(string deviceTypes, string brand, string searchModelString, int fuzzyThreshold) { return null; }
            public string[] GetOnlineBrands(string deviceTypes) { return null; }
            public BlasterBinary GetOnlineCodesetData(string codeset) { return null; }
            public string[] GetOnlineCodesetsByBrand(string deviceTypes, string brand) { return null; }
            public List<ModelSearchResult> GetOnlineModels(string deviceTypes, string brand, string searchModelString, int fuzzyThreshold) { return null; }
            public List<PrimaryDeviceGroup> GetSubDeviceTypes() { return new List<PrimaryDeviceGroup>(); }
            public bool StoreUserConfigurationOnline(string email, byte[] data, string label) { return false; }
            public bool SubmitReportOnline(string reportType, int reportVersion, string reportId, string blasterId, byte[] data) { return false; }

            public string CurrentBlasterVersion { get { return "25"; } }
            public bool HasLocalIRBlaster { get { return true; } }
            public ServiceResult Download(string codeset, byte[] codesetData) { if (codeset == FailDownload) return ServiceResult.ERROR; Blaster.Add(codeset); return ServiceResult.Success; }
            public ServiceResult DownloadCodeset(string codeset) { return Download(codeset, null); }
            public string[] GetAllFunctionLabels(int[] functionIds) { return functionIds.Select(f => "Key " + f).ToArray(); }
            public string GetBlasterVersion(string name) { return "25"; }
            /// <summary>
            /// A key map of 1 to 60 is given only for codesets on Blaster; any other codeset gets
            /// null.
            /// </summary>
            public int[] GetKeyMap(string codeset) { return Blaster.Contains(codeset) ? Enumerable.Range(1, 60).ToArray() : null; }
            public bool HasCodeset(string codeset) { return Blaster.Contains(codeset); }
            public bool IsLocked() { return false; }
            /// <summary>
            /// Returns ERROR when the codeset was not on Blaster, but records the call either way.
            /// </summary>
            public ServiceResult RemoveCodeset(string codeset) { Removed.Add(codeset); return Blaster.Remove(codeset) ? ServiceResult.Success : ServiceResult.ERROR; }
            public ServiceResult RemoveUnusedCodes(List<string> codesets) { return ServiceResult.Success; }
            public ServiceResult SendIR(string codeset, int keyId, int duration) { return ServiceResult.Success; }
            public ServiceResult SendIRMacro(string codeset, int keyId) { return ServiceResult.Success; }
            public ServiceResult StopIR() { return ServiceResult.Success; }
            /// <summary>
            /// Handlers are dropped, so this event never fires.
            /// </summary>
            public event HostNotAvailable HostNotAvailableEvent { add { } remove { } }

            public ServiceResult AddDevice(Device device, string blaster) { Added.Add(device); return ServiceResult.Success; }
            public List<Device> GetConfiguration(string blaster) { return Added; }
            public ServiceResult RemoveDevice(Device device, string blaster) { Added.Remove(device); return ServiceResult.Success; }
            public ServiceResult SyncConfiguration(List<Device> devices, string blaster) { return ServiceResult.Success; }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty Tablet and
        /// an empty event list. Several Start calls within one test share both.
        /// </summary>
        readonly Tablet _tablet = new Tablet();
        readonly List<string> _events = new List<string>();

        // A TV of the brand on the default room, at the given state, handled once.
        DeviceContext Start(string brand, FENTETRO.Nevo.Flow.Abstract.IState state, string codeSearch = null, byte[] setupMap = null)
        {
            // A fresh default configuration on each call, so each context adds to its own first
            // room.
            Configuration config = Templates.CreateDefaultConfiguration();
            // The one Tablet fills all three service arguments.
            var ctx = new DeviceContext(_tablet, _tablet, _tablet, null, config.AllLocations[0], config.DefaultUser, config.AllRooms[0], config);
            ctx.Init();
            // TypeLetter is the prefix a four-digit code search gets: "0054" becomes T0054.
            ctx.TypeLetter = "T";
            ctx.TypeName = "TV";
            ctx.Brand = brand;
            ctx.CodeSearch = codeSearch;
            ctx.SetupMap = setupMap;
            ctx.SetupMapMaxWorkedFunctions = 3;   // as the app's integers
            ctx.SetupMapMaxTotalFunctions = 8;
            // Each handler records the context's codeset and key at the moment it fires, so the
            // list traces the order of the tests.
            ctx.IrFunctionAvailable += reset => _events.Add("test " + ctx.Codeset + " key " + ctx.FunctionId);
            ctx.CodeSetupComplete += () => _events.Add("complete " + ctx.Codeset);
            ctx.NoCodesWorked += () => _events.Add("no code worked");
            ctx.NoCodesFound += () => _events.Add("no code found");
            ctx.SetState(state);
            // One Handle runs the state's first step now. For CodeTestState that is the first key
            // of the first code, so that is the first event.
            state.Handle(ctx);
            return ctx;
        }

        static void Answer(DeviceContext ctx, bool works)
        {
            // Both flags are set, opposite to each other. The answer is then handled by
            // CurrentState, not by the state first given, so it follows the transitions earlier
            // answers made.
            ctx.IsIrWorked = works;
            ctx.IsIrFailed = !works;
            ctx.CurrentState.Handle(ctx);
        }

        [Fact]
        public void BasicTestTakesACodeOnItsFourthWorkedKeyAndMovesOnAtAFailedOne()
        {
            DeviceContext ctx = Start("LG", new CodeTestState());
            // Trace: T0178 fails on key 1, so T1423 is tested from its first key, and its four
            // worked keys 1, 8, 22 and 33 complete it. Only the failed code is removed from the
            // blaster.
            Answer(ctx, false);          // T0178 Power fails: the next code
            for (int i = 0; i < 4; i++)
                Answer(ctx, true);       // T1423: Power, Mute, Input, Menu work
            Assert.Equal(new[] { "test T0178 key 1", "test T1423 key 1", "test T1423 key 8", "test T1423 key 22", "test T1423 key 33", "complete T1423" }, _events);
            Assert.IsType<CodeTestCompleteState>(ctx.CurrentState);
            Assert.Equal("T1423", ctx.CurrentDevice.CodeSet);
            Assert.Contains(ctx.CurrentDevice, ctx.Room.Devices);
            Assert.Equal(new[] { "T0178" }, _tablet.Removed);
        }

        [Fact]
        public void BasicTestWithoutAWorkingCodeGoesToTheModelSearch()
        {
            DeviceContext ctx = Start("LG", new CodeTestState());
            // Two failed codes use up the brand's list. The context moves on to the model search,
            // counts one failed round and creates no device.
            Answer(ctx, false);
            Answer(ctx, false);
            Assert.Equal("no code worked", _events.Last());
            Assert.IsType<ModelNumberSearchState>(ctx.CurrentState);
            Assert.Equal(1, ctx.CodeTestFailedCount);
            Assert.Null(ctx.CurrentDevice);
        }

        [Fact]
        public void BasicTestStopsWhenTheBlasterCannotTakeTheNextCode()
        {
            DeviceContext ctx = Start("LG", new CodeTestState());
            ctx.NoConnection += noConnection => _events.Add("no connection");
            // T0178 fails, T1423 cannot be downloaded, and the flow reports no connection without
            // counting a failed round.
            _tablet.FailDownload = "T1423";
            Answer(ctx, false);
            Assert.Equal("no connection", _events.Last());
            Assert.Equal(0, ctx.CodeTestFailedCount);
        }

        [Fact]
        public void CodeSearchTakesFourDigitsOfTheTypeAndNothingElse()
        {
            // The brand is the one without T0054, yet "0054" finds it, because Tablet serves any
            // listed codeset whatever the brand.
            DeviceContext found = Start("LG", new CodeSearchState(), "0054");
            Assert.Equal("complete T0054", _events.Last());
            Assert.Equal("T0054", found.CurrentDevice.CodeSet);
            Assert.Contains("T0054", _tablet.Blaster);

            // "54" and "00540" are not four digits; "9999" is, but T9999 is in no list.
            foreach (string code in new[] { "54", "00540", "9999" })
            {
                DeviceContext missing = Start("LG", new CodeSearchState(), code);
                Assert.Equal("no code found", _events.Last());
                Assert.Null(missing.CurrentDevice);
            }
        }

        [Fact]
        public void SmartTestFollowsTheBrandsSetupMapToAMatch()
        {
            string app = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds the app project. TrimEnd drops
            // the trailing '/', which would otherwise be all GetDirectoryName removes. If no
            // folder up to the root holds the project, the walk ends in null and Path.Combine
            // throws.
            while (!Directory.Exists(Path.Combine(app, "FENTETRO.Nevo")))
                app = Path.GetDirectoryName(app.TrimEnd('/'));
            // The brand's setup map file from the app's assets, read as bytes.
            DeviceContext ctx = Start("Samsung", new CodeTestStateSmart(), null,
                File.ReadAllBytes(Path.Combine(app, "FENTETRO.Nevo", "Assets", "SetupMap", "Samsung_T.bin")));
            // At most 8 answers, the SetupMapMaxTotalFunctions set in Start, all of them Yes. The
            // loop stops as soon as a device exists.
            for (int i = 0; i < 8 && ctx.CurrentDevice == null; i++)
                Answer(ctx, true);
            Assert.StartsWith("complete T", _events.Last());
            Assert.IsType<CodeTestCompleteState>(ctx.CurrentState);
            // Whichever codeset the map leads to, it must be one of the brand's two.
            Assert.Contains(ctx.CurrentDevice.CodeSet, _tablet.Brands["Samsung"]);
        }
    }
}
