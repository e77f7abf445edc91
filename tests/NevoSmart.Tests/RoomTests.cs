/*
 * Room tests run the app through AppSession scripts of taps, drags, waits and "screen" dumps. They
 * then read the dumps with regular expressions, along with the configuration file the app saved.
 * Script joins the shared step arrays into one run, and Screens cuts the run's output into one
 * piece per dump. The last three tests bypass the UI: they call the add, edit and delete room
 * controllers on a default configuration. They check the result in memory and again after a save
 * and load through a MemoryStream.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Implementation.RoomFlow.Add;
using FENTETRO.Nevo.Flow.Implementation.RoomFlow.Delete;
using FENTETRO.Nevo.Flow.Implementation.RoomFlow.Edit;
using Xunit;

namespace NevoSmart.Tests
{
    // Rooms: select, add, edit, delete and reorder, from the start as a user does them (the room tab's
    // drop-down at 150,30: rows at y 96, 129, ...; a row held then slid onto its Edit (x 280) or
    // Delete (x 560) bubble), and the rules they rest on through the flow controllers.
    public class RoomTests
    {
        // First start: welcome Start, Skip tour; the main view in "Living Room".
        static readonly string[] FirstStart = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000" };

        // Room list, "Add room", the name typed over the default, OK (raised by the keyboard, then in place).
        static readonly string[] AddKitchen = { "tap 150 30", "wait 1000", "tap 140 129", "wait 1500", "tap 640 476", "wait 500",
            "del 11", "text Kitchen", "wait 500", "tap 770 489", "wait 1000", "tap 770 550", "wait 2000" };

        // The IR-accessory wizard that follows an added room, closed.
        static readonly string[] CloseWizard = { "tap 1246 30", "wait 1000" };

        /// <summary>
        /// Flattens the parts in order and appends one "wait 1500" so the last step settles before
        /// the run ends; FirstStart (5 steps) with CloseWizard (2) gives 8 commands.
        /// </summary>
        static string[] Script(params string[][] parts)
        {
            return parts.SelectMany(p => p).Concat(new[] { "wait 1500" }).ToArray();
        }

        static string[] Screens(string output)
        {
            // The text before the first "> screen" marker is output from the steps before any
            // dump, so Skip(1) drops it. Three "screen" steps give three pieces, each holding its
            // dump and whatever the run printed until the next marker.
            return output.Split(new[] { "> screen" }, System.StringSplitOptions.None).Skip(1).ToArray();
        }

        // The room label under the device list: the current room.
        static string CurrentRoom(string screen)
        {
            // Needs a Label 30 high whose next line is its Text node, and captures the quoted text
            // of the first such pair. A screen without one yields an empty name, which then fails
            // the equality asserts.
            return Regex.Match(screen, @"Label \[\d+,\d+ \d+x30\]\r?\n\s+Text \[[^\]]*\] ""([^""]*)""").Groups[1].Value;
        }

        static Configuration SavedConfiguration(AppSession app)
        {
            // The app writes its configuration under its data directory in
            // files/Config/NevoConfig.xml; the stream is closed once Load returns.
            using (var file = File.OpenRead(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml")))
                return Configuration.Load(file);
        }

        static Configuration SaveAndLoad(Configuration config)
        {
            // Save must report success. The position is then reset to 0 because writing leaves it
            // at the end, and Load would otherwise read nothing.
            var stream = new MemoryStream();
            Assert.True(config.Save(stream));
            stream.Position = 0;
            return Configuration.Load(stream);
        }

        [Fact]
        public void SelectingARoomInTheListMakesItCurrent()
        {
            using var app = new AppSession();
            // Three dumps: right after adding Kitchen, after picking the first row (y 96), and
            // after picking the second row (y 129).
            string[] screens = Screens(app.Run(Script(FirstStart, AddKitchen, CloseWizard,
                new[] { "screen", "tap 150 30", "wait 1000", "tap 140 96", "wait 2000", "screen", "tap 150 30", "wait 1000", "tap 140 129", "wait 2000", "screen", "home" })));

            // Adding a room makes it current, so the first dump already shows Kitchen.
            Assert.Equal(new[] { "Kitchen", "Living Room", "Kitchen" }, screens.Select(CurrentRoom).ToArray());
            // The room chosen last is the one the next start opens on.
            Assert.Equal("Kitchen", CurrentRoom(Screens(app.Run("wait 6000", "screen")).Single()));
        }

        [Fact]
        public void AddedRoomIsSavedAndTheIRAccessoryWizardOpens()
        {
            using var app = new AppSession();
            // CloseWizard is left out, so the wizard is still on screen when the only dump is
            // taken.
            string screen = Screens(app.Run(Script(FirstStart, AddKitchen, new[] { "screen" }))).Single();

            Assert.Equal("Kitchen", CurrentRoom(screen));
            Assert.Contains("\"Select your IR accessory\"", screen);
            Room kitchen = Assert.Single(SavedConfiguration(app).AllRooms, r => r.Label == "Kitchen");
            // Kitchen is the second room and follows Living Room in order.
            Assert.Equal(1, kitchen.Order);
            // The script never chooses an icon, so this is the icon an added room gets by default.
            Assert.Equal("living", kitchen.Icon);
        }

        [Fact]
        public void EditedRoomLabelAndIconAreSaved()
        {
            using var app = new AppSession();
            // The Kitchen row is slid onto its Edit bubble (x 280). The two taps after the first
            // dump change the icon that the last assert expects. "del 7" erases the seven letters
            // of "Kitchen" before "Den" is typed. Last() takes the final dump.
            string screen = Screens(app.Run(Script(FirstStart, AddKitchen, CloseWizard, new[] { "tap 150 30", "wait 1000",
                "drag 140 129 280 133 1000", "wait 1500", "screen", "tap 426 400", "wait 1000", "tap 486 494", "wait 1000",
                "tap 640 476", "wait 500", "del 7", "text Den", "wait 500", "tap 770 489", "wait 1000", "tap 770 550", "wait 2000", "screen" }))).Last();

            Assert.Equal("Den", CurrentRoom(screen));
            // Exactly one room other than Living Room remains, so the edit renamed Kitchen rather
            // than adding a room.
            Room den = Assert.Single(SavedConfiguration(app).AllRooms, r => r.Label != "Living Room");
            Assert.Equal("Den", den.Label);
            Assert.Equal("dining", den.Icon);
        }

        [Fact]
        public void DeletedRoomIsGoneAndTheFirstRoomIsCurrent()
        {
            using var app = new AppSession();
            // Sliding onto the Delete bubble (x 560) brings up a confirmation, which the first
            // dump shows; tap 798 505 confirms it.
            string[] screens = Screens(app.Run(Script(FirstStart, AddKitchen, CloseWizard, new[] { "tap 150 30", "wait 1000",
                "drag 140 129 560 133 1000", "wait 1500", "screen", "tap 798 505", "wait 2000", "screen" })));

            Assert.Contains("\"Delete the room Kitchen and all its devices?\"", screens[0]);
            Assert.Equal("Living Room", CurrentRoom(screens[1]));
            Assert.Equal("Living Room", Assert.Single(SavedConfiguration(app).AllRooms).Label);
        }

        [Fact]
        public void DraggedRoomsAndDevicesKeepTheirNewOrder()
        {
            using var app = new AppSession();
            // Dropping the Kitchen row at y 90 puts it above the Living Room row at y 96. After
            // "back", the horizontal drag at y 169 moves a device in the device list. The single
            // dump is taken while the room list is still open.
            string screen = Screens(app.Run(Script(FirstStart, AddKitchen, CloseWizard, new[] { "tap 150 30", "wait 1000",
                "drag 140 129 140 90 1000", "wait 1500", "screen", "back", "wait 500", "drag 340 169 940 169 1000", "wait 2000" }))).Single();

            // Only the text after "ListPopup" is searched, so only the popup's 32-high row buttons
            // at x 70 are read, top to bottom.
            var rows = Regex.Matches(screen.Substring(screen.IndexOf("ListPopup")), @"Button \[70,\d+ \d+x32\] ""([^""]*)""");
            Assert.Equal(new[] { "Kitchen", "Living Room", "Add room" }, rows.Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            Location location = SavedConfiguration(app).AllLocations[0];
            Assert.Equal(new[] { "Kitchen", "Living Room" }, location.Rooms.Select(r => r.Label).ToArray());
            // Devices are compared after sorting by Order, because Order is the value the app
            // saves for a drag.
            Assert.Equal(new[] { "Set-top box", "Player", "Audio", "TV" },
                location.Rooms[0].Devices.OrderBy(d => d.Order).Select(d => d.Label).ToArray());
        }

        [Fact]
        public void RoomAddedThroughAddRoomControllerIsInTheConfiguration_AnEmptyNameAddsNone()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            // Only the location, the first user and the configuration are given; the other
            // constructor arguments are null.
            var add = new AddRoomController(null, null, null, config.AllLocations[0], config.AllUsers[0], null, config);
            add.Context.Name = add.Context.Label = "Kitchen";
            add.Context.Icon = "dining";
            add.ProcessRequest();

            Room kitchen = Assert.Single(config.AllRooms, r => r.Label == "Kitchen");
            // Adding makes the new room the location's default room, the same room the UI shows as
            // current after an add.
            Assert.Same(kitchen, config.DefaultLocation.DefaultRoom);
            // The new room takes the highest Order of all rooms, so it sorts last.
            Assert.Equal(config.AllRooms.Max(r => r.Order), kitchen.Order);
            Assert.NotEmpty(kitchen.Devices);
            Room loaded = Assert.Single(SaveAndLoad(config).AllRooms, r => r.Label == "Kitchen");
            Assert.Equal("dining", loaded.Icon);

            // A second controller with an empty name: the room count stays at 2 (Living Room and
            // Kitchen).
            var empty = new AddRoomController(null, null, null, config.AllLocations[0], config.AllUsers[0], null, config);
            empty.Context.Name = empty.Context.Label = "";
            empty.ProcessRequest();
            Assert.Equal(2, config.AllRooms.Length);
        }

        [Fact]
        public void EditAndDeleteRoomControllers_TheDeletedRoomLeavesNoDefaultsBehind()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Location location = config.AllLocations[0];
            Room living = config.AllRooms[0];
            var add = new AddRoomController(null, null, null, location, config.AllUsers[0], null, config);
            add.Context.Name = add.Context.Label = "Kitchen";
            add.ProcessRequest();
            Room kitchen = config.AllRooms.Single(r => r.Label == "Kitchen");

            var edit = new EditRoomController(null, null, null, location, config.AllUsers[0], kitchen, config);
            edit.Context.Name = edit.Context.Label = "Den";
            edit.Context.Icon = "dining";
            edit.ProcessRequest();
            Assert.Equal(new[] { "Den", "Den", "dining" }, new[] { kitchen.Label, kitchen.Name, kitchen.Icon });

            // The app's settings keep the current room and its default device (as NevoSmart and the view do).
            string settings = Path.Combine(Path.GetTempPath(), "nevo-rooms-" + System.Guid.NewGuid().ToString("N") + ".xml");
            AppSettings.InitAppSettings(settings);
            AppSettings.Instance.SetDefaultRoom(kitchen);
            AppSettings.Instance.SetDefaultDevice(kitchen.RegistrationNumber, kitchen.Devices[0]);
            // The handler has to be attached before the delete runs, or the settings would keep
            // the deleted room's entries.
            location.RoomChanged += (change, room) => { if (change == Configuration.ChangeType.Remove) AppSettings.Instance.RemoveRoom(room.RegistrationNumber); };
            // The device array is kept before the delete so each device can be looked up
            // afterwards.
            var devices = kitchen.Devices;

            new DeleteRoomController(null, null, null, location, config.AllUsers[0], kitchen, config).ProcessRequest();

            Assert.Equal(new[] { living }, location.Rooms);
            // Deleting the room also removes every one of its devices from the configuration.
            Assert.All(devices, d => Assert.Null(config.FindDevice(d.RegistrationNumber)));
            Assert.Null(AppSettings.Instance.GetDefaultDevice(config, kitchen.RegistrationNumber));
            // The saved default room is gone, so the room list falls back to its first room.
            Assert.Null(AppSettings.Instance.GetDefaultRoom(config));
            File.Delete(settings);
        }

        [Fact]
        public void RoomAndDeviceOrderIsKeptAcrossSaveAndLoad()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            var add = new AddRoomController(null, null, null, config.AllLocations[0], config.AllUsers[0], null, config);
            add.Context.Name = add.Context.Label = "Kitchen";
            add.ProcessRequest();
            // Rooms are in Order, so rooms[1] is the added Kitchen; swapping the two Order values
            // puts Kitchen first.
            Room[] rooms = config.AllLocations[0].Rooms;
            rooms[0].Order = 1;
            rooms[1].Order = 0;
            Device[] devices = rooms[1].Devices.OrderBy(d => d.Order).ToArray();
            // Reverses the device order. With 4 devices, i = 0 gets Order 3 and i = 3 gets Order
            // 0.
            for (int i = 0; i < devices.Length; i++)
                devices[i].Order = devices.Length - 1 - i;

            Location loaded = SaveAndLoad(config).AllLocations[0];

            // The loaded location lists its rooms by the saved Order, so Kitchen now comes first.
            Assert.Equal(new[] { "Kitchen", "Living Room" }, loaded.Rooms.Select(r => r.Label).ToArray());
            Assert.Equal(devices.Reverse().Select(d => d.Label).ToArray(), loaded.Rooms[0].Devices.OrderBy(d => d.Order).Select(d => d.Label).ToArray());
        }
    }
}
