// Tests of the TV guide's data as the app uses it, against the LocalServers listings server,
// started in-process on a free port with the line-up of stubs/LocalServers/Data/lineup.json:
// RoviDataManager (services, line-ups, logos, celebrities), and the guide's ChannelGuide and ProgramManager
// fed with a window of listings as RoviDataManager's loader feeds them. Program details go through the
// listings client RoviEpgRestManager: RoviDataManager asks them for the service the running app selected
// (GuideTests shows them in the app). The line-up's times are Pacific (UTC-8) for the Los Angeles services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Controls.EPG.TitleData;
using FENTETRO.Nevo.EPG;
using FENTETRO.Services;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using LocalServers;
using Xunit;

namespace NevoSmart.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit start one Server for all tests of this class and dispose it after
    /// the last one. The managers below are process-wide singletons, so their state also carries
    /// from test to test.
    /// </summary>
    public class EpgTests : IClassFixture<EpgTests.Server>
    {
        /// <summary>
        /// The service id of the satellite line-up and the source ids of its channels, as the stub
        /// data holds them.
        /// </summary>
        private const int Satellite = 889053;
        private const int Knvo = 10001, News24 = 10003, MovieMax = 10006, Jazz = 10007, Ppv = 10008;

        private readonly RoviEpgRestManager _rovi = RoviEpgRestManager.Instance;
        private readonly RoviDataManager _data = RoviDataManager.Instance;

        public EpgTests(Server server)
        {
            // BaseUrl is static and set in every constructor, so the client of each test calls the
            // one fixture server.
            RoviEpgRestManager.BaseUrl = server.Listings.Address;
            _data.SetCountryLocale("US");
        }

        // Wednesday 6 March 2024, 18:00 in Los Angeles.
        private static readonly DateTime WednesdayEvening = new DateTime(2024, 3, 7, 2, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void ServicesOfAPostalCodeComeGroupedByType()
        {
            var services = _data.GetServices("US", "90210");

            // Keys are sorted before comparing, so the dictionary's own order does not matter.
            Assert.Equal(new[] {"Broadcast", "Cable", "Satellite"}, services.Keys.OrderBy(k => k));
            Assert.Equal(Satellite, Assert.Single(services["Satellite"]).ServiceId);
            Assert.Equal("Metro Cable - Beverly Hills", Assert.Single(services["Cable"]).Name);

            var toronto = _data.GetServices("CA", "M5V 3L9");
            Assert.Equal(500100, Assert.Single(Assert.Single(toronto).Value).ServiceId);

            // An unknown postal code, and a US code asked for another country, both give an empty
            // result rather than null.
            Assert.Empty(_data.GetServices("US", "10001"));
            Assert.Empty(_data.GetServices("CA", "90210"));
        }

        [Fact]
        public void TheLineUpOfAServiceHasItsChannelsAndLogos()
        {
            List<TvChannel> channels = _data.GetChannels(Satellite);

            // Channels come in line-up order, not sorted by number.
            Assert.Equal(new[] {"7", "4", "202", "206", "250", "501", "850", "999"}, channels.Select(c => c.Channel));
            TvChannel knvo = channels[0];
            Assert.Equal(Knvo, knvo.SourceId);
            Assert.Equal("KNVO", knvo.DisplayName);
            Assert.True(knvo.IsHDChannel);
            Assert.True(channels.Single(c => c.SourceId == Jazz).IsMusicChannel);
            Assert.True(channels.Single(c => c.SourceId == Ppv).IsPPVChannel);
            Assert.True(channels.Single(c => c.SourceId == MovieMax).CheckFilter(ChannelFilterTypes.Premium));

            Assert.True(knvo.HasImages);
            // The logo URL points at the local server, and the bytes it serves must begin with the
            // PNG signature.
            byte[] logo = new WebClient().DownloadData(knvo.ImageUrl);
            Assert.Equal(new byte[] {0x89, (byte)'P', (byte)'N', (byte)'G'}, logo.Take(4));

            // Thirty minutes from the fixed evening: one image entry for each of the eight
            // channels, each served from the loopback server.
            List<ChannelImages> images = _data.GetGridChannelImages(Satellite, WednesdayEvening, 30);
            Assert.Equal(8, images.Count);
            Assert.All(images, i => Assert.StartsWith("http://127.0.0.1:", i.ImageUrls[0]));
        }

        [Fact]
        public void AGuideWindowHasEachChannelsAiringsInTimeOrderAndNoneForAChannelWithoutListings()
        {
            // The line-up and the programmes of the service, as RoviDataManager sets them up.
            List<TvChannel> channels = _data.GetChannels(Satellite);
            // Init sizes ChannelManager for the line-up, then the loop fills it by index, as the
            // data manager's loader does.
            ChannelManager.Instance.Init(Satellite, channels.Count);
            for (int i = 0; i < channels.Count; i++)
            {
                ChannelManager.Instance[i] = channels[i];
            }
            // Init loads the programmes in the background. SpinUntil polls Lists for up to 10
            // seconds, and the test fails if nothing arrives.
            ProgramManager.Instance.Init(Satellite, DateTime.Now, channels.Count);
            Assert.True(SpinWait.SpinUntil(Lists, 10000));

            // The guide opened now and moved to next Wednesday, 18:00 in Los Angeles; the window loaded there.
            DateTime evening = DateTime.Today.AddDays(1);
            while (evening.DayOfWeek != DayOfWeek.Thursday) evening = evening.AddDays(1);
            // Starting from tomorrow, the loop lands on the next Thursday, never on today. 02:00
            // UTC on that date is Wednesday 18:00 at UTC-8, turned into local time because the
            // guide works in local times.
            evening = DateTime.SpecifyKind(evening.Date.AddHours(2), DateTimeKind.Utc).ToLocalTime();
            using (var guide = new ChannelGuide(DateTime.Now, channels.Count))
            {
                guide.SlideToWindow(evening);
                // After sliding, the window's first slot is exactly that evening.
                Assert.Equal(evening, guide[0]);
                // The guide's start goes to the server in UTC, for the default visible window.
                TvSchedule schedule = _rovi.GetGridSchedule(Satellite, guide[0].ToUniversalTime(), Timeline.DefaultVisibleWindowMinutes, null, null);
                // Airings go in last first; the asserts below check that the guide still orders
                // and links them by time.
                foreach (TvAiringEx airing in Enumerable.Reverse(schedule.Airings))
                {
                    // Programmes are registered by id so titles and categories can be read back
                    // from the rows' airings.
                    ProgramManager.Instance[airing.ProgramId] = airing.Program;
                    guide.Add(airing);
                }

                var rows = guide.GetCurrentWindow(ChannelFilter.All);
                // Every channel gets a row, in line-up order, even one without airings.
                Assert.Equal(channels.Select(c => c.Channel), rows.Select(r => r.Channel.Channel));
                IList<TvAiring> knvo = rows[0].Airings;
                Assert.Equal(new[] {"Channel 7 News at Five", "World Tonight", "Spin to Win", "Apartment 4B"}, knvo.Select(a => ProgramManager.Instance[a.ProgramId].Title));
                // An airing already under way at the window's start is kept, with its real start
                // an hour earlier.
                Assert.Equal(evening.AddMinutes(-60), knvo[0].AiringTime);   // on since 17:00
                // Each airing's Next is the following one, and it starts when the previous one
                // ends, with no gap or overlap.
                for (int i = 1; i < knvo.Count; i++)
                {
                    Assert.Same(knvo[i], knvo[i - 1].Next);
                    Assert.Equal(knvo[i - 1].AiringEndTime, knvo[i].AiringTime);
                }
                Assert.Equal(ProgramCategory.News, ProgramManager.Instance[knvo[0].ProgramId].ProgramCategory);
                Assert.Empty(rows.Single(r => r.Channel.SourceId == Ppv).Airings);

                // The kinds of channel the guide filters by.
                Assert.Equal(new[] {"7", "202", "206", "501"}, guide.GetCurrentWindow(ChannelFilter.HD).Select(r => r.Channel.Channel));
                Assert.Equal(new[] {"850"}, guide.GetCurrentWindow(ChannelFilter.Music).Select(r => r.Channel.Channel));
                Assert.Equal(new[] {"999"}, guide.GetCurrentWindow(ChannelFilter.PPV).Select(r => r.Channel.Channel));
            }
        }

        private static bool Lists()
        {
            // AiringsByTime throws KeyNotFoundException until the load has stored it, and that
            // counts as not ready.
            try { return ProgramManager.Instance.AiringsByTime != null; } catch (KeyNotFoundException) { return false; }
        }

        [Fact]
        public void AnyDateHasListingsWithTheWeekendSchedule()
        {
            // Saturday 12 July 2031, noon in Los Angeles: the weekend schedule's film.
            var saturdayNoon = new DateTime(2031, 7, 12, 20, 0, 0, DateTimeKind.Utc);
            // 20:00 UTC is noon at UTC-8; the schedule covers 30 minutes of one source.
            TvSchedule schedule = _rovi.GetLinearSchedule(Satellite, saturdayNoon, 30, false, new[] {Knvo}, null);
            TvAiringEx film = Assert.Single(schedule.Airings);
            Assert.Equal("The Silent Harbor", film.Program.Title);
            Assert.Equal(ColorType.BlackandWhite, film.Program.Color);

            // The Friday before has the weekday schedule at noon.
            TvSchedule friday = _rovi.GetLinearSchedule(Satellite, saturdayNoon.AddDays(-1), 30, false, new[] {Knvo}, null);
            // A day earlier, the same hour gives the weekday programme.
            Assert.Equal("Harbor Lights", Assert.Single(friday.Airings).Program.Title);
        }

        [Fact]
        public void ProgramDetailsComeWithTheirCredits()
        {
            TvProgramDetails details = _rovi.GetProgramDetails(Satellite, "7100009", WednesdayEvening.AddHours(2));

            Assert.Equal("7100009", details.Id);
            Assert.Equal("Harbor Precinct", details.MasterTitle);
            Assert.Equal("Low Tide", details.EpisodeTitle);
            Assert.Equal("5", details.Season);
            Assert.Equal("11", details.EpisodeNumber);
            Assert.Equal("TV-14", details.TvRating);
            Assert.Single(details.ImageUrls);
            // Credits keep the order the server lists them in, actors before the director.
            Assert.Equal(new[] {"Priya Natarajan/Actor", "Tom Whitaker/Actor", "Grace Holloway/Director"},
                details.Credits.Select(c => c.Name + "/" + c.CreditType));
            TvProgramCredit lead = details.Credits[0];
            Assert.True(lead.HasImages);
            Assert.StartsWith("http://", lead.ImageURL);

            // A credit's CreditId leads to the person's details through the data manager.
            CelebrityInfo celebrity = _data.GetCelebrityDetails(lead.CreditId);
            Assert.Equal("Priya Natarajan", celebrity.CreditName);
            Assert.Equal("1985-02-17", celebrity.DateOfBirth);
            Assert.Equal("Aquarius", celebrity.Zodiac);
            Assert.StartsWith("http://", Assert.Single(celebrity.ImageUrls));

            // A film without a series and with its release year.
            TvProgramDetails film = _rovi.GetProgramDetails(Satellite, "7200003", WednesdayEvening);
            // A film has no series id but carries its release year.
            Assert.Null(film.SeriesId);
            Assert.Equal(1954, film.ReleaseYear);
            Assert.Equal("Movie", film.ProgramType);
        }

        [Fact]
        public void WhatTheServerDoesNotKnowGivesNothing()
        {
            // Unknown ids give null from every call, not an exception.
            Assert.Null(_rovi.GetServiceDetails(1, true));
            Assert.Null(_rovi.GetLinearSchedule(1, WednesdayEvening, 60, true, null, null));
            Assert.Null(_rovi.GetProgramDetails(Satellite, "0", WednesdayEvening));
            Assert.Null(_rovi.GetCelebrityDetails("0"));
        }

        public class Server : IDisposable
        {
            public Server()
            {
                // RoviDataManager reads the app's settings (demo mode off).
                AppSettings.InitAppSettings(Path.Combine(Path.GetTempPath(), "nevo-epg-" + Guid.NewGuid().ToString("N") + ".xml"));
                // Port 0 lets the server take a free port, and its Address then carries that port
                // to the client.
                Listings = new ListingsServer(0);
                Listings.Start();
            }

            public ListingsServer Listings { get; private set; }

            public void Dispose()
            {
                Listings.Dispose();
            }
        }
    }
}
