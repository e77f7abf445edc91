// Tests of the TV guide's listings client (002 EPG: RoviEpgRestManager, JsonNetJsonHandler and the guide
// model) against the LocalServers listings server, started in-process on a free port with the line-up of
// stubs/LocalServers/Data/lineup.json. The guide's own classes (006 EPG: RoviDataManager, ProgramManager,
// ChannelGuide) are not in the build yet, so the tests go through the client they call.
// The line-up's times are Pacific (UTC-8) for the Los Angeles services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using FENTETRO.Services;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using LocalServers;
using Xunit;

namespace NevoSmart.Tests
{
    public class EpgTests : IClassFixture<EpgTests.Server>
    {
        private const int Satellite = 889053;
        private const int Knvo = 10001, News24 = 10003, MovieMax = 10006, Jazz = 10007, Ppv = 10008;

        private readonly RoviEpgRestManager _rovi;

        public EpgTests(Server server)
        {
            RoviEpgRestManager.BaseUrl = server.Listings.Address;
            _rovi = RoviEpgRestManager.Instance;
            _rovi.SetCountryLocale("US");
        }

        // Wednesday 6 March 2024, 18:00 in Los Angeles.
        private static readonly DateTime WednesdayEvening = new DateTime(2024, 3, 7, 2, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void ServicesOfAPostalCodeComeGroupedByType()
        {
            var services = _rovi.GetServices("US", "90210");

            Assert.Equal(new[] {"Broadcast", "Cable", "Satellite"}, services.Keys.OrderBy(k => k));
            Assert.Equal(Satellite, Assert.Single(services["Satellite"]).ServiceId);
            Assert.Equal("Metro Cable - Beverly Hills", Assert.Single(services["Cable"]).Name);

            var toronto = _rovi.GetServices("CA", "M5V 3L9");
            Assert.Equal(500100, Assert.Single(Assert.Single(toronto).Value).ServiceId);

            Assert.Empty(_rovi.GetServices("US", "10001"));
            Assert.Empty(_rovi.GetServices("CA", "90210"));
        }

        [Fact]
        public void TheLineUpOfAServiceHasItsChannelsAndLogos()
        {
            List<TvChannel> channels = _rovi.GetServiceDetails(Satellite, true);

            Assert.Equal(new[] {"7", "4", "202", "206", "250", "501", "850", "999"}, channels.Select(c => c.Channel));
            TvChannel knvo = channels[0];
            Assert.Equal(Knvo, knvo.SourceId);
            Assert.Equal("KNVO", knvo.DisplayName);
            Assert.True(knvo.IsHDChannel);
            Assert.True(channels.Single(c => c.SourceId == Jazz).IsMusicChannel);
            Assert.True(channels.Single(c => c.SourceId == Ppv).IsPPVChannel);
            Assert.True(channels.Single(c => c.SourceId == MovieMax).CheckFilter(ChannelFilterTypes.Premium));

            Assert.True(knvo.HasImages);
            byte[] logo = new WebClient().DownloadData(knvo.ImageUrl);
            Assert.Equal(new byte[] {0x89, (byte)'P', (byte)'N', (byte)'G'}, logo.Take(4));

            // Without images the channels come without them.
            Assert.All(_rovi.GetServiceDetails(Satellite, false), c => Assert.False(c.HasImages));
        }

        [Fact]
        public void AScheduleWindowGivesTheAiringsOfAChannelInTimeOrder()
        {
            TvSchedule schedule = _rovi.GetLinearSchedule(Satellite, WednesdayEvening, 180, true, null, null);
            Assert.Equal(Satellite, schedule.ServiceId);

            // As the guide keeps them: all channels' airings in one list, sorted by time and channel.
            var all = new TvAirings();
            foreach (TvAiringEx airing in schedule.Airings)
            {
                Assert.True(all.Add(airing));
            }
            List<TvAiring> sorted = all.Sorted();
            Assert.Equal(schedule.Airings.Length, sorted.Count);

            var knvo = sorted.Where(a => a.SourceId == Knvo).Cast<TvAiringEx>().ToList();
            Assert.Equal(new[] {"Channel 7 News at Five", "World Tonight", "Spin to Win", "Apartment 4B", "Harbor Precinct"},
                knvo.Select(a => a.Program.Title));
            // The news started at 17:00 and is still on at the window's start.
            Assert.Equal(WednesdayEvening.AddHours(-1), knvo[0].AiringTime.ToUniversalTime());
            Assert.Equal(90, knvo[0].Duration);
            for (int i = 1; i < knvo.Count; i++)
            {
                Assert.Equal(knvo[i - 1].AiringEndTime, knvo[i].AiringTime);
            }
            Assert.Equal("7", knvo[0].Channel);
            Assert.Equal("10001-7", knvo[0].ChannelKey);
            Assert.Equal(ProgramCategory.News, knvo[0].Program.ProgramCategory);
            Assert.Equal("Low Tide", knvo[4].Program.EpisodeTitle);
            Assert.Equal(WednesdayEvening.AddHours(2), knvo[4].AiringTime.ToUniversalTime());

            // Without airings in progress the window starts with the first airing that begins in it.
            TvSchedule fromStart = _rovi.GetLinearSchedule(Satellite, WednesdayEvening, 180, false, new[] {Knvo}, null);
            Assert.Equal("7100007", fromStart.Airings[0].ProgramId);
        }

        [Fact]
        public void AGridWindowHasOnlyTheChannelsAsked()
        {
            TvSchedule grid = _rovi.GetGridSchedule(Satellite, WednesdayEvening, 60, new[] {News24, MovieMax}, null);

            Assert.Equal(new[] {News24, MovieMax}, grid.Airings.Select(a => a.SourceId).Distinct());
            Assert.Equal("202", grid.Airings.First(a => a.SourceId == News24).Channel);
            TvAiringEx movie = grid.Airings.Single(a => a.SourceId == MovieMax);
            Assert.Equal("Orbit Seven", movie.Program.Title);
            Assert.Equal(ProgramCategory.Movies, movie.Program.ProgramCategory);
            Assert.True(movie.Program.HD);

            List<ChannelImages> images = _rovi.GetGridChannelImages(Satellite, WednesdayEvening, 30);
            Assert.Equal(8, images.Count);
            Assert.All(images, i => Assert.StartsWith("http://127.0.0.1:", i.ImageUrls[0]));
        }

        [Fact]
        public void AnyDateHasListingsWithTheWeekendSchedule()
        {
            // Saturday 12 July 2031, noon in Los Angeles: the weekend schedule's film.
            var saturdayNoon = new DateTime(2031, 7, 12, 20, 0, 0, DateTimeKind.Utc);
            TvSchedule schedule = _rovi.GetLinearSchedule(Satellite, saturdayNoon, 30, false, new[] {Knvo}, null);
            TvAiringEx film = Assert.Single(schedule.Airings);
            Assert.Equal("The Silent Harbor", film.Program.Title);
            Assert.Equal(ColorType.BlackandWhite, film.Program.Color);

            // The Friday before has the weekday schedule at noon.
            TvSchedule friday = _rovi.GetLinearSchedule(Satellite, saturdayNoon.AddDays(-1), 30, false, new[] {Knvo}, null);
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
            Assert.Equal(new[] {"Priya Natarajan/Actor", "Tom Whitaker/Actor", "Grace Holloway/Director"},
                details.Credits.Select(c => c.Name + "/" + c.CreditType));
            TvProgramCredit lead = details.Credits[0];
            Assert.True(lead.HasImages);
            Assert.StartsWith("http://", lead.ImageURL);

            CelebrityInfo celebrity = _rovi.GetCelebrityDetails(lead.CreditId);
            Assert.Equal("Priya Natarajan", celebrity.CreditName);
            Assert.Equal("1985-02-17", celebrity.DateOfBirth);
            Assert.Equal("Aquarius", celebrity.Zodiac);
            Assert.StartsWith("http://", Assert.Single(celebrity.ImageUrls));

            // A film without a series and with its release year.
            TvProgramDetails film = _rovi.GetProgramDetails(Satellite, "7200003", WednesdayEvening);
            Assert.Null(film.SeriesId);
            Assert.Equal(1954, film.ReleaseYear);
            Assert.Equal("Movie", film.ProgramType);
        }

        [Fact]
        public void AWindowWithNoAiringsGivesAnEmptyGuide()
        {
            // The pay-per-view channel has no listings.
            TvSchedule linear = _rovi.GetLinearSchedule(Satellite, WednesdayEvening, 120, true, new[] {Ppv}, null);
            Assert.NotNull(linear);
            Assert.Empty(linear.Airings);

            TvSchedule grid = _rovi.GetGridSchedule(Satellite, WednesdayEvening, 120, new[] {Ppv}, null);
            Assert.NotNull(grid);
            Assert.Empty(grid.Airings);
        }

        [Fact]
        public void WhatTheServerDoesNotKnowGivesNothing()
        {
            Assert.Null(_rovi.GetServiceDetails(1, true));
            Assert.Null(_rovi.GetLinearSchedule(1, WednesdayEvening, 60, true, null, null));
            Assert.Null(_rovi.GetProgramDetails(Satellite, "0", WednesdayEvening));
            Assert.Null(_rovi.GetCelebrityDetails("0"));
        }

        public class Server : IDisposable
        {
            public Server()
            {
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
