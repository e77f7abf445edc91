// The TV guide as a user meets it. The guide tabs show only for the Xtreme blaster variants
// (NevoTabControl.UpdateTabStates) and a tuning device with a code set: each job starts from the
// configuration of the first start (welcome, tour), into which that blaster and a set-top box with code
// set C0476 are written, as a tablet with such a blaster and such a box holds them. Jobs after the
// wizard also start with the guide set up as the wizard saves it (service, line-up, tuning device).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NevoSmart.Tests
{
    /// <summary>
    /// Every test shares one FirstStart fixture, so the welcome and tour run only once per class.
    /// Each job then copies those files into a fresh AppSession, so stars, filters or wizard
    /// choices from one test never reach another.
    /// </summary>
    public class GuideTests : IClassFixture<GuideTests.FirstStart>
    {
        /// <summary>
        /// Each string is one command of an AppSession script: "wait" takes milliseconds and "tap"
        /// takes x and y screen coordinates. Start gives the app time to open, GuideTab taps the
        /// tab, and Shown waits for the grid to fill.
        /// </summary>
        const string Start = "wait 6000", GuideTab = "tap 350 30", Shown = "wait 4000";
        const string MovieMaxCell = "tap 600 471", KnvoStar = "tap 42 171";
        /// <summary>
        /// Entries have the form number-name-field with no dash inside a name, so Seed's
        /// Split('-')[0] yields the channel number. The HD filter test expects 7, 202, 206 and 501,
        /// which are exactly the entries whose last field is 1.
        /// </summary>
        static readonly string[] LineUp = { "7-KNVO-1", "4-KSMT-0", "202-News 24-1", "206-Sports Central-1", "250-Family Fun-0", "501-Movie Max-1", "850-Jazz Lounge-4", "999-Events PPV-2" };

        /// <summary>
        /// This fixture is shared across the class; tests only read from it through CopyTo.
        /// </summary>
        readonly FirstStart _firstStart;

        public GuideTests(FirstStart firstStart)
        {
            _firstStart = firstStart;
        }

        [Fact]
        public void TheSetupWizardSavesProviderLineUpAndTuning()
        {
            // With false, the guide is left unset, so tapping the guide tab leads into the setup
            // wizard rather than the grid.
            using var app = Session(false);
            // The script has five "screen" commands, so Screens returns five dumps that are
            // indexed in script order below.
            string output = app.Run(Start, GuideTab, "wait 1000", "tap 640 200", "wait 2000", "tap 645 243", "text 90210", "enter", "wait 3000", "screen",
                "tap 640 356", "wait 4000", "tap 36 30", "wait 3000", "screen", "tap 640 356", "wait 4000", "screen",
                "tap 1199 142", "wait 1000", "tap 785 265", "tap 490 330", "tap 490 460", "tap 780 525", "wait 1000",
                "tap 221 352", "wait 1000", "tap 140 728", "wait 3000", "screen", "tap 640 294", "wait 3000", "tap 850 294", "wait 1000", "tap 640 294", "wait 3000",
                "tap 850 294", "wait 1000", "tap 640 730", "wait 6000", "screen");

            string[] screens = Screens(output);
            Assert.Contains("InitialEPGView [", screens[0]);
            Assert.Contains("\"Metro Cable - Beverly Hills\"", screens[0]);
            // Back from the line-up lists the providers again, each once.
            Assert.Equal(Regex.Matches(screens[0], "Toggle .* \"Metro Cable").Count, Regex.Matches(screens[1], "Toggle .* \"Metro Cable").Count);
            Assert.Contains("\"My channels\"", screens[2]);   // the line-up's filter switches, labelled
            Assert.Contains("\"Favorites\"", screens[2]);
            Assert.Contains("\"CH 17\"", screens[3]);   // KNVO's number changed to 17 in the line-up
            Assert.Equal(new[] { 10, 16, 19, 11, 9, 11, 19 }, Keys(app));  // the test key: 1 7 ENT, then the three-digit sample: 2 0 2 ENT
            // The renumbered KNVO still heads the grid, now showing its new number.
            Assert.Equal("17", Channels(screens[4]).First());

            // Config reloads the XML from disk on every call, so it reflects what the app saved
            // rather than what Seed wrote.
            XElement room = Config(app).Root.Element("Rooms").Element("Room"), guide = room.Element("Guide");
            Assert.Equal("889053", guide.Element("ServiceId").Value);
            Assert.Equal("US", guide.Element("CountryCode").Value);
            // The wizard must save the same channels, in the same order, that Seed writes for
            // sessions started with the guide already set up.
            Assert.Equal(LineUp, guide.Element("Channels").Elements().Select(e => e.Value));
            // Only the number list changes; the channel entry above keeps its original number 7.
            Assert.Equal("17", guide.Element("ChannelNumbers").Elements().First().Value);
            XElement box = SetTopBox(Config(app));
            // The room's tuning device is recorded as the set-top box's registration number.
            Assert.Equal(box.Element("RN").Value, room.Element("DTRN").Value);
            Assert.Equal("TwoDigits", box.Element("TuningBehavior").Element("DigitFormat").Value);
        }

        [Fact]
        public void TheGuideTabShowsTheLineUpWithTheAiringsOfNow()
        {
            using var app = Session(true);
            string screen = Screens(app.Run(Start, GuideTab, "wait 5000", "screen"))[0];

            Assert.Contains("\"TV guide: All channels\"", screen);
            // The grid lists the channels in line-up order, not sorted by number.
            Assert.Equal(new[] { "7", "4", "202", "206", "250", "501", "850", "999" }, Channels(screen));
            // The time header starts at now rounded down to the half hour, so 14:47 shows "14:30".
            Assert.Contains("\"" + DateTime.Now.RoundDownTo(30).ToString("HH:mm") + "\"", screen);
            // Every channel shows its airings; the pay-per-view channel has no listings.
            Assert.Single(Regex.Matches(screen, "\"Loading...\""));
        }

        [Fact]
        public void AChannelButtonTunesTheSetTopBoxInItsDigitFormat()
        {
            using var app = Session(true);
            app.Run(Start, GuideTab, Shown, "tap 112 171", "wait 3000");

            Assert.Equal(new[] { 9, 16, 19 }, Keys(app));   // "7" in two digits: 0 7, then ENT
        }

        [Fact]
        public void AnAiringShowsItsDetailsCastCelebrityAndPhotosAndWatchTunesIt()
        {
            using var app = Session(true);
            // There are four "screen" commands, giving the airing's details, cast, celebrity and
            // photos in that order; the final tap is Watch, which is checked through the IR log.
            string[] screens = Screens(app.Run(Start, GuideTab, Shown, MovieMaxCell, "wait 4000", "screen", "tap 330 465", "wait 3000", "screen",
                "tap 592 290", "wait 3000", "screen", "tap 330 505", "wait 3000", "screen", "tap 380 365", "wait 3000"));

            Assert.Contains("\"Up next on Movie Max\"", screens[0]);
            Assert.NotEmpty(Regex.Matches(screens[1], "CelebrityItem \\["));   // the film of the hour: each has an actor, some only one
            Assert.Contains("\"Born: ", screens[2]);
            Assert.Contains("PictureItem [", screens[3]);
            Assert.Equal(new[] { 14, 9, 10, 19 }, Keys(app));   // Watch: 5 0 1 ENT
        }

        [Fact]
        public void StarredChannelsAreSavedAsTheRoomsFavourites()
        {
            using var app = Session(true);
            // KNVO is starred from the grid, and Movie Max from its airing's details after opening
            // its cell.
            app.Run(Start, GuideTab, Shown, KnvoStar, "wait 1000", MovieMaxCell, "wait 3000", "tap 456 275", "wait 2000");

            // Favourites are stored in the order they were starred: KNVO first, then Movie Max.
            Assert.Equal(new[] { "7-KNVO-1", "501-Movie Max-1" },
                Config(app).Root.Element("Rooms").Element("Room").Element("Guide").Element("Favorites").Elements().Select(e => e.Value));
        }

        [Fact]
        public void TheGuideMenuFiltersTheChannels()
        {
            using var app = Session(true);
            // The three screens are the open guide menu, the HD filter, and the favourites filter.
            string[] screens = Screens(app.Run(Start, GuideTab, Shown, KnvoStar, "wait 1000", GuideTab, "wait 1500", "screen", "tap 420 153", "wait 3000", "screen",
                GuideTab, "wait 1500", "tap 420 202", "wait 3000", "screen"));

            Assert.Contains("\"Favorite channels\"", screens[0]);
            Assert.Contains("\"TV guide: HD channels\"", screens[1]);
            Assert.Equal(new[] { "7", "202", "206", "501" }, Channels(screens[1]));
            Assert.Contains("\"TV guide: Favorite channels\"", screens[2]);
            // Only KNVO appears because this session started from a fresh copy and starred only
            // that channel.
            Assert.Equal(new[] { "7" }, Channels(screens[2]));

            // The guide tab and its filter are kept: after a restart the guide opens on them.
            string restarted = Screens(app.Run(Start, "wait 3000", "screen"))[0];
            // The second Run uses the same data directory, so it sees what the first run saved.
            Assert.Contains("\"TV guide: Favorite channels\"", restarted);
            Assert.Equal(new[] { "7" }, Channels(restarted));
        }

        [Fact]
        public void ThePickerMovesTheGuideToTheTimeChosen()
        {
            using var app = Session(true);
            string screen = Screens(app.Run(Start, GuideTab, Shown, "tap 95 119", "wait 1500", "tap 150 217", "wait 1000", "tap 320 334", "wait 5000", "screen"))[0];

            // Tomorrow 02:00 here; the Movie Max film of that time in the line-up (Pacific, UTC-8).
            DateTime picked = DateTime.Today.AddDays(1).AddHours(2);
            // The offset is a fixed minus eight hours, with no daylight saving. For example, with
            // local time at UTC, 02:00 becomes 18:00 of the day before, and only TimeOfDay 18:00
            // is kept.
            TimeSpan pacific = picked.ToUniversalTime().AddHours(-8).TimeOfDay;
            var lineup = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "lineup.json")));
            // This takes the last schedule entry of source 10006 that starts at or before that
            // time. With entries at 16:00, 18:00 and 20:00 and a time of 18:00, it picks 18:00.
            // Last throws if no entry starts that early.
            string programId = (string)lineup["Sources"].First(s => (int)s["SourceId"] == 10006)["Schedule"].Last(s => TimeSpan.Parse((string)s["Start"]) <= pacific)["ProgramId"];
            string film = (string)lineup["Programs"].First(p => (string)p["ProgramId"] == programId)["Title"];

            Assert.Contains("Text [209,109 38x16] \"02:00\"", screen);
            // The search starts at the "501" button so the title must appear in Movie Max's row.
            // If "501" is absent, IndexOf returns -1 and Substring throws.
            Assert.Contains("\"" + film + "\"", screen.Substring(screen.IndexOf("\"501\"")));
        }

        // The rules the jobs rest on, in-process.

        [Fact]
        public void ChannelNumbersArePaddedToTheTuningDigitFormat()
        {
            bool padded;
            // A one-digit number gains one leading zero for the two-digit format, and padded
            // reports that a change was made.
            Assert.Equal("07", ChannelFavoriteHelper.FormatChannelNumber("7", TuningBehavior.ChannelDigitFormat.Double, out padded));
            Assert.True(padded);
            Assert.Equal("007", ChannelFavoriteHelper.FormatChannelNumber("7", TuningBehavior.ChannelDigitFormat.Triple, out padded));
            Assert.Equal("0202", ChannelFavoriteHelper.FormatChannelNumber("202", TuningBehavior.ChannelDigitFormat.FourDigits, out padded));
            // A number already longer than the format asks for is returned unchanged.
            Assert.Equal("202", ChannelFavoriteHelper.FormatChannelNumber("202", TuningBehavior.ChannelDigitFormat.Double, out padded));
            // A sub-channel is sent as it is written.
            Assert.Equal("7.1", ChannelFavoriteHelper.FormatChannelNumber("7.1", TuningBehavior.ChannelDigitFormat.Double, out padded));
            // padded always holds the result of the latest call, which here is the sub-channel
            // case.
            Assert.False(padded);
        }

        [Fact]
        public void TheGuideWindowIsTwoHoursFromTheHalfHourPicked()
        {
            DateTime now = DateTime.Now;
            using var timeline = new Timeline(now);
            // Index 0 of the timeline is the start of the visible window, rounded down to the half
            // hour.
            Assert.Equal(now.RoundDownTo(30), timeline[0]);
            Assert.Equal(120, Timeline.DefaultVisibleWindowMinutes);

            // This is 20:47 two days ahead, a time that is not on a half-hour boundary.
            DateTime picked = new DateTime(now.Year, now.Month, now.Day, 20, 47, 0).AddDays(2);
            timeline.SlideToWindow(picked);
            // 20:47 rounds down to 20:30, and the window runs 120 minutes, so the slot at index
            // DefaultVisibleWindow is 22:30.
            Assert.Equal(picked.Date.AddHours(20).AddMinutes(30), timeline[0]);
            Assert.Equal(picked.Date.AddHours(22).AddMinutes(30), timeline[Timeline.DefaultVisibleWindow]);
            // The argument to RoundDownTo is in minutes: 60 rounds 20:47 down to 20:00, not 20:30.
            Assert.Equal(picked.Date.AddHours(20), picked.RoundDownTo(60));
        }

        /// <summary>
        /// Files must be copied before Seed runs, since Seed loads the copied NevoConfig.xml. The
        /// caller owns and disposes the returned session.
        /// </summary>
        AppSession Session(bool guideSetUp)
        {
            var app = new AppSession();
            _firstStart.CopyTo(app.DataDirectory);
            Seed(app.DataDirectory, guideSetUp);
            return app;
        }

        static string ConfigFile(string dataDirectory) => Path.Combine(dataDirectory, "files", "Config", "NevoConfig.xml");

        static XDocument Config(AppSession app) => XDocument.Load(ConfigFile(app.DataDirectory));

        /// <summary>
        /// First throws if no device is labelled "Set-top box".
        /// </summary>
        static XElement SetTopBox(XDocument config) => config.Root.Element("Devices").Elements("Device").First(d => (string)d.Element("Label") == "Set-top box");

        // The room's blaster made an Xtreme, the set-top box given its code set and tied to that blaster;
        // with guideSetUp, the guide settings the wizard saves for the SkyDish line-up.
        static void Seed(string dataDirectory, bool guideSetUp)
        {
            XDocument config = XDocument.Load(ConfigFile(dataDirectory));
            XElement room = config.Root.Element("Rooms").Element("Room"), box = SetTopBox(config);
            var blasters = config.Root.Element("Blasters").Elements("Blaster").ToList();
            // This prefers the blaster already linked to the room and otherwise falls back to the
            // first one; it throws if there are no blasters.
            XElement blaster = blasters.FirstOrDefault(b => Linked(b, room)) ?? blasters[0];
            // The inner Blaster element of every blaster is set to Xtreme, because the guide tabs
            // show only for those variants.
            blasters.ForEach(b => b.Element("Blaster").Value = "Xtreme");
            // Links are made in both directions; Link skips a link that already exists, so repeats
            // add nothing.
            Link(room, blaster); Link(blaster, room); Link(box, blaster); Link(blaster, box);
            box.Element("IsGhostedDevice").Value = "false";
            // C0476 is the code set that the Keys regex filters on, so only this box's sends are
            // counted.
            box.Element("Label").AddAfterSelf(new XElement("CodeSet", "C0476"));
            if (guideSetUp)
            {
                XElement guide = room.Element("Guide");
                // Existing lists are removed first so the Add calls below do not produce a second
                // Channels or ChannelNumbers element.
                guide.Elements().Where(e => e.Name == "Channels" || e.Name == "ChannelNumbers").Remove();
                guide.Element("CountryCode").Value = "US";
                guide.Element("ServiceId").Value = "889053";
                guide.Add(new XElement("Channels", LineUp.Select(c => new XElement("string", c))));
                // "202-News 24-1" becomes "202", so the number list starts 7, 4, 202.
                guide.Add(new XElement("ChannelNumbers", LineUp.Select(c => new XElement("string", c.Split('-')[0]))));
                room.Element("DTRN").Value = box.Element("RN").Value;
                // Two digits with an ENT pick makes channel 7 go out as 0, 7, ENT, as the channel
                // button test expects.
                box.Add(new XElement("TuningBehavior", new XElement("DigitFormat", "TwoDigits"), new XElement("EnterKeyPick", "ENT")));
            }
            // The file is saved before returning because the app reads it when the session runs.
            config.Save(ConfigFile(dataDirectory));
        }

        /// <summary>
        /// A link counts only if an association's children hold exactly the one target RN. An
        /// ArrayOfInt containing two numbers, one of them the target, does not count.
        /// </summary>
        static bool Linked(XElement from, XElement to) =>
            from.Element("Associations") != null && from.Element("Associations").Elements().Any(a => a.Elements().Select(i => i.Value).SequenceEqual(new[] { to.Element("RN").Value }));

        static void Link(XElement from, XElement to)
        {
            // AddFirst makes Associations the first child of the element.
            if (from.Element("Associations") == null)
                from.AddFirst(new XElement("Associations"));
            if (!Linked(from, to))
                from.Element("Associations").Add(new XElement("ArrayOfInt", new XElement("int", to.Element("RN").Value)));
        }

        /// <summary>
        /// Skip(1) drops the output before the first "&gt; screen". Each remaining piece runs to
        /// the next marker, so the last piece also holds any output after it.
        /// </summary>
        static string[] Screens(string output) => output.Split(new[] { "> screen" }, StringSplitOptions.None).Skip(1).ToArray();

        // The channel buttons of the guide grid, top to bottom.
        static string[] Channels(string screen) => Regex.Matches(screen, "Button \\[59,\\d+ 106x54\\] \"([0-9.]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        // The keys sent with the set-top box's code set, as the companion's IR log has them.
        static int[] Keys(AppSession app) => Regex.Matches(app.IrLog, "\tSendIRMacro\tblaster=[^\t]*\tcodeset=C0476\tkey=(\\d+)\tduration=\\d+\tresult=0").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        // The configuration of the first start (welcome screen, Start, Skip tour), made once.
        public sealed class FirstStart
        {
            /// <summary>
            /// A new GUID per fixture keeps parallel or repeated runs out of each other's temp
            /// folders.
            /// </summary>
            readonly string _files = Path.Combine(Path.GetTempPath(), "nevo-guide-" + Guid.NewGuid().ToString("N"));

            public FirstStart()
            {
                using var app = new AppSession();
                // This taps through welcome, Start and Skip tour, then waits for the saved state.
                app.Run("wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000");
                // The files folder is moved out before the session is disposed when the
                // constructor ends.
                Directory.Move(Path.Combine(app.DataDirectory, "files"), _files);
            }

            public void CopyTo(string dataDirectory)
            {
                // Copying walks every file under the saved folder, including those in subfolders.
                foreach (string file in Directory.GetFiles(_files, "*", SearchOption.AllDirectories))
                {
                    // Stripping the root plus one separator leaves the relative path, so a saved
                    // Config/NevoConfig.xml lands at files/Config/NevoConfig.xml.
                    string target = Path.Combine(dataDirectory, "files", file.Substring(_files.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // File.Copy does not overwrite, so the target data directory must not already
                    // contain these files.
                    File.Copy(file, target);
                }
            }
        }
    }
}
