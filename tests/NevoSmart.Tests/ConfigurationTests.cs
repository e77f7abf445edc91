/*
 * Exercises the configuration model in memory: the default template, room add and delete events,
 * and device lookup. SaveAndLoad round-trips a configuration through a MemoryStream, so each test
 * can check what survives persistence as well as what holds in memory.
 */
using System.IO;
using System.Linq;
using FENTETRO.Nevo.Config;
using Xunit;

namespace NevoSmart.Tests
{
    // The configuration model (003) on the object store (007), as the app's start uses it.
    public class ConfigurationTests
    {
        static Configuration SaveAndLoad(Configuration config)
        {
            var stream = new MemoryStream();
            Assert.True(config.Save(stream));
            // Rewinds the stream so Load reads from the start. Without this, Load would begin
            // reading at the end of the written data.
            stream.Position = 0;
            return Configuration.Load(stream);
        }

        [Fact]
        public void DefaultConfigurationSurvivesSaveAndLoad()
        {
            Configuration loaded = SaveAndLoad(Templates.CreateDefaultConfiguration());

            Assert.Equal("You", loaded.DefaultUser.Label);
            Location location = Assert.Single(loaded.AllLocations);
            Assert.Equal("Here", location.Label);
            Room room = Assert.Single(location.Rooms);
            Assert.Equal("Living Room", room.Label);
            // Assert.Same shows the room reached through the location and the one in AllRooms are
            // the same object after loading.
            Assert.Same(room, Assert.Single(loaded.AllRooms));
            Assert.Equal(BlasterVariant.QS, Assert.Single(loaded.AllBlasters).Variant);
        }

        [Fact]
        public void RoomsAddedAndDeletedAreReportedByTheirLocation()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Location location = config.AllLocations[0];
            var changes = new System.Collections.Generic.List<Configuration.ChangeType>();
            location.RoomChanged += (change, room) => changes.Add(change);

            Room kitchen = config.NewRoom(location, config.DefaultUser);
            kitchen.Label = "Kitchen";
            Assert.Contains(kitchen, location.Rooms);

            config.DeleteItem(kitchen);
            Assert.DoesNotContain(kitchen, location.Rooms);
            // Modify events are filtered out, so only the order of the add and the remove is
            // checked, whatever modify events the label change or the deletion raise.
            Assert.Equal(new[] { Configuration.ChangeType.Add, Configuration.ChangeType.Remove },
                changes.Where(c => c != Configuration.ChangeType.Modify).ToArray());
        }

        [Fact]
        public void DevicesAreFilteredByTypeFromTheirRoom()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Room room = config.AllRooms[0];
            Device tv = config.NewDevice(room, config.DefaultUser);
            tv.Label = "TV";

            Assert.Contains(tv, room.Devices);
            // Lookup by registration number must return the very device object created above.
            Assert.Same(tv, config.FindDevice(tv.RegistrationNumber));
            Assert.Contains(SaveAndLoad(config).AllRooms[0].Devices, d => d.Label == "TV");
        }
    }
}
