// Replacement of the TV listings service (REST/JSON, "TVlistings/v9/listings") that the guide's
// RoviEpgRestManager (002 EPG) reaches, on 127.0.0.1:8080. It answers the requests the app sends, in the
// reply shapes JsonNetJsonHandler reads, from the line-up data file Data/lineup.json:
//   services/postalcode/{postal}/info           the services of a country (countrycode) serving a postal code
//   servicedetails/serviceid/{id}/info          a service's channel line-up (includechannelimages)
//   linearschedule/{id}/info                    airings in time order for a window (startdate, duration,
//                                               inprogress, sourceid)
//   gridschedule/{id}/info                      airings per channel for a window (startdate, duration,
//                                               sourceid, includechannelimages)
//   programdetails/{programId}/info             a programme with its credits (serviceid, airingtime)
//   celebritydetails/info?nameid=               a cast or crew member
//   images/{source|program|celebrity}/{id}.png  the channel logos, programme and celebrity pictures it
//                                               names in its replies: small PNGs it draws itself
// Airings are worked out for any window from each source's daily slots, so every date has listings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class ListingsServer : HttpServer
    {
        public const string PathPrefix = "/TVlistings/v9/listings/";
        /// <summary>Longest window a schedule request may ask for, in minutes (14 days).</summary>
        public const int MaxDuration = 14 * 24 * 60;
        private const int DefaultDuration = 60;
        private const int ProviderId = 2;
        private const int LogoWidth = 92, LogoHeight = 36;
        private const int ProgramImageWidth = 160, ProgramImageHeight = 120;
        private const int CelebrityImageWidth = 96, CelebrityImageHeight = 128;
        // DataAvailabilityFlags bit a credit sets when the celebrity has a picture.
        private const int CreditHasImages = 4;

        private readonly Lineup _lineup;

        /// <summary>
        /// Serves the listings of the line-up file (default Data/lineup.json beside the program) on
        /// 127.0.0.1:port under /TVlistings/v9/listings; port 0 takes a free port.
        /// </summary>
        public ListingsServer(int port = 8080, string dataFile = null)
            : base("Listings", port)
        {
            _lineup = Lineup.Load(dataFile ?? DefaultDataFile);
        }

        public static string DefaultDataFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "lineup.json"); }
        }

        /// <summary>The listings service's base address, as the app's RoviEpgRestManager.BaseUrl takes it.</summary>
        public override string Address { get { return base.Address + PathPrefix.TrimEnd('/'); } }

        protected override void Handle(HttpListenerContext context)
        {
            Answer answer = Handle(context.Request);
            Reply(context.Response, answer.Status, answer.ContentType, answer.Body);
        }

        /// <summary>
        /// Answers one request; the path is taken relative to the prefix.
        /// </summary>
        public Answer Handle(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod != "GET" || !path.StartsWith(PathPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Error(404, "No such resource.");
            }
            string[] parts = path.Substring(PathPrefix.Length).Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            // Query values other than those named below are never read, so an API key or signature
            // in the query is ignored and any GET under the prefix is answered. The public
            // listings service instead refuses a request that lacks a valid key.
            var query = request.QueryString;
            string baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + PathPrefix.TrimEnd('/');

            if (parts.Length == 3 && parts[0] == "images")
            {
                return Image(parts[1], parts[2]);
            }

            string format = query["format"];
            if (!string.IsNullOrEmpty(format) && !string.Equals(format, "json", StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Error(400, "Only format=json is served.");
            }

            try
            {
                if (parts.Length == 4 && parts[0] == "services" && parts[1] == "postalcode" && parts[3] == "info")
                {
                    return Services(query["countrycode"], parts[2]);
                }
                if (parts.Length == 4 && parts[0] == "servicedetails" && parts[1] == "serviceid" && parts[3] == "info")
                {
                    return ServiceDetails(ParseInt(parts[2], "serviceid"), ParseBool(query["includechannelimages"]), baseUrl);
                }
                if (parts.Length == 3 && parts[0] == "linearschedule" && parts[2] == "info")
                {
                    return LinearSchedule(ParseInt(parts[1], "serviceid"), ParseStart(query["startdate"]),
                        ParseDuration(query["duration"]), ParseBool(query["inprogress"]), ParseIds(query["sourceid"]), baseUrl);
                }
                if (parts.Length == 3 && parts[0] == "gridschedule" && parts[2] == "info")
                {
                    return GridSchedule(ParseInt(parts[1], "serviceid"), ParseStart(query["startdate"]),
                        ParseDuration(query["duration"]), ParseIds(query["sourceid"]), ParseBool(query["includechannelimages"]), baseUrl);
                }
                if (parts.Length == 3 && parts[0] == "programdetails" && parts[2] == "info")
                {
                    string serviceId = query["serviceid"];
                    return ProgramDetails(parts[1], string.IsNullOrEmpty(serviceId) ? (int?)null : ParseInt(serviceId, "serviceid"), baseUrl);
                }
                if (parts.Length == 2 && parts[0] == "celebritydetails" && parts[1] == "info")
                {
                    return CelebrityDetails(query["nameid"], baseUrl);
                }
            }
            catch (FormatException ex)
            {
                return Answer.Error(400, ex.Message);
            }

            return Answer.Error(404, "No such resource.");
        }

        #region Requests

        private Answer Services(string countryCode, string postalCode)
        {
            string postal = NormalizePostalCode(postalCode);
            var services = _lineup.Services
                .Where(s => string.IsNullOrEmpty(countryCode) || string.Equals(s.Country, countryCode, StringComparison.OrdinalIgnoreCase))
                .Where(s => postal.Length > 0 && s.PostalCodes.Any(p => postal.StartsWith(NormalizePostalCode(p))))
                .Select(s => new JObject
                {
                    ["ServiceId"] = s.ServiceId,
                    ["Name"] = s.Name,
                    ["Type"] = s.Type,
                    ["ServiceClass"] = s.ServiceClass,
                    ["City"] = s.City,
                    ["MSO"] = s.MSO,
                    ["MSOID"] = s.MSOID,
                    ["SystemName"] = s.SystemName,
                    ["TimeZones"] = new JArray(new JObject {["Name"] = s.TimeZone, ["UtcOffset"] = s.UtcOffset})
                });

            return Answer.Json(new JObject
            {
                ["ServicesResult"] = new JObject {["Services"] = new JObject {["Service"] = new JArray(services)}}
            });
        }

        private Answer ServiceDetails(int serviceId, bool includeImages, string baseUrl)
        {
            Lineup.Service service = _lineup.FindService(serviceId);
            if (service == null)
            {
                return Answer.Error(404, string.Format("Unknown service {0}.", serviceId));
            }

            var channels = service.Channels.Select(c =>
            {
                Lineup.Source source = _lineup.FindSource(c.SourceId);
                return new JObject
                {
                    ["SourceId"] = source.SourceId,
                    ["Channel"] = c.Channel,
                    ["VirtualChannelNumber"] = c.Channel,
                    ["CallLetters"] = source.CallLetters,
                    ["DisplayName"] = source.DisplayName,
                    ["SourceType"] = source.SourceType,
                    ["FullName"] = source.FullName,
                    ["ServiceType"] = service.Type,
                    ["SourceAttributeTypes"] = new JArray(source.Attributes),
                    ["ChannelImages"] = includeImages ? new JArray(ChannelImage(source, baseUrl, false)) : new JArray()
                };
            });

            return Answer.Json(new JObject
            {
                ["ServiceDetailsResult"] = new JObject
                {
                    ["ChannelLineup"] = new JObject
                    {
                        ["ServiceId"] = service.ServiceId,
                        ["Name"] = service.Name,
                        ["Channels"] = new JArray(channels)
                    }
                }
            });
        }

        private Answer LinearSchedule(int serviceId, DateTime start, int duration, bool inProgress, int[] sourceIds, string baseUrl)
        {
            Lineup.Service service = _lineup.FindService(serviceId);
            if (service == null)
            {
                return Answer.Error(404, string.Format("Unknown service {0}.", serviceId));
            }

            DateTime end = start.AddMinutes(duration);
            var airings = new List<KeyValuePair<int, Lineup.Airing>>();
            for (int i = 0; i < service.Channels.Count; i++)
            {
                var channel = service.Channels[i];
                if (sourceIds == null || sourceIds.Contains(channel.SourceId))
                {
                    airings.AddRange(_lineup.Airings(service, channel.SourceId, start, end, inProgress)
                        .Select(a => new KeyValuePair<int, Lineup.Airing>(i, a)));
                }
            }

            // In time order; airings at the same time in line-up order.
            var items = airings.OrderBy(a => a.Value.Start).ThenBy(a => a.Key).Select(a =>
            {
                var channel = service.Channels[a.Key];
                Lineup.Source source = _lineup.FindSource(channel.SourceId);
                Lineup.Program program = _lineup.FindProgram(a.Value.ProgramId);
                JObject item = AiringJson(a.Value, program, source);
                item["Copy"] = program.Copy;
                item["ShowingType"] = "Unknown";
                item["SourceId"] = source.SourceId;
                item["Channel"] = channel.Channel;
                item["CallLetters"] = source.CallLetters;
                item["SourceDisplayName"] = source.DisplayName;
                item["SourceLongName"] = source.FullName;
                item["ServiceId"] = service.ServiceId;
                item["IconAvailable"] = true;
                item["ProgramImage"] = new JObject
                {
                    ["ImageUrl"] = ImageUrl(baseUrl, "program", program.ProgramId),
                    ["ImageFormatId"] = 1
                };
                return item;
            });

            return Answer.Json(new JObject
            {
                ["LinearScheduleResult"] = new JObject
                {
                    ["Schedule"] = new JObject
                    {
                        ["ServiceId"] = service.ServiceId,
                        ["StartDate"] = FormatTime(start),
                        ["Duration"] = duration,
                        ["Airings"] = new JArray(items)
                    }
                }
            });
        }

        private Answer GridSchedule(int serviceId, DateTime start, int duration, int[] sourceIds, bool includeImages, string baseUrl)
        {
            Lineup.Service service = _lineup.FindService(serviceId);
            if (service == null)
            {
                return Answer.Error(404, string.Format("Unknown service {0}.", serviceId));
            }

            DateTime end = start.AddMinutes(duration);
            var channels = service.Channels
                .Where(c => sourceIds == null || sourceIds.Contains(c.SourceId))
                .Select(c =>
                {
                    Lineup.Source source = _lineup.FindSource(c.SourceId);
                    var airings = _lineup.Airings(service, c.SourceId, start, end, true)
                        .Select(a => AiringJson(a, _lineup.FindProgram(a.ProgramId), source));
                    return new JObject
                    {
                        ["SourceId"] = source.SourceId,
                        ["Channel"] = c.Channel,
                        ["CallLetters"] = source.CallLetters,
                        ["DisplayName"] = source.DisplayName,
                        ["SourceLongName"] = source.FullName,
                        ["SourceType"] = source.SourceType,
                        ["SourceAttributeTypes"] = new JArray(source.Attributes),
                        ["ChannelImages"] = includeImages ? new JArray(ChannelImage(source, baseUrl, true)) : new JArray(),
                        ["Airings"] = new JArray(airings)
                    };
                });

            return Answer.Json(new JObject
            {
                ["GridScheduleResult"] = new JObject
                {
                    ["ServiceId"] = service.ServiceId,
                    ["StartDate"] = FormatTime(start),
                    ["Duration"] = duration,
                    ["GridChannels"] = new JArray(channels)
                }
            });
        }

        private Answer ProgramDetails(string programId, int? serviceId, string baseUrl)
        {
            Lineup.Program program = _lineup.FindProgram(programId);
            if (program == null)
            {
                return Answer.Error(404, string.Format("Unknown program {0}.", programId));
            }
            if (serviceId.HasValue && _lineup.FindService(serviceId.Value) == null)
            {
                return Answer.Error(404, string.Format("Unknown service {0}.", serviceId));
            }

            var credits = program.Credits.Select(c =>
            {
                Lineup.Celebrity celebrity = _lineup.FindCelebrity(c.Id);
                var credit = new JObject
                {
                    ["CreditHandle"] = new JObject {["Id"] = c.Id, ["ProviderId"] = ProviderId},
                    ["ProgramHandle"] = new JObject {["Id"] = program.ProgramId, ["ProviderId"] = ProviderId},
                    ["CreditName"] = celebrity != null ? celebrity.CreditName : c.Name,
                    ["CreditType"] = c.Type,
                    ["DataAvailabilityFlags"] = celebrity != null ? CreditHasImages : 0
                };
                if (celebrity != null)
                {
                    credit["Image"] = new JObject
                    {
                        ["ImageUrl"] = ImageUrl(baseUrl, "celebrity", c.Id),
                        ["ImageFormat"] = "PNG",
                        ["ImageHorizontalResolution"] = CelebrityImageWidth,
                        ["ImageVerticalResolution"] = CelebrityImageHeight,
                        ["ObjectType"] = "Credit",
                        ["ObjectId"] = c.Id
                    };
                }
                return credit;
            });

            var details = new JObject
            {
                ["ProgramHandle"] = new JObject {["Id"] = program.ProgramId, ["ProviderId"] = ProviderId},
                ["SeriesId"] = program.SeriesId,
                ["MasterTitle"] = program.Title,
                ["EpisodeTitle"] = program.EpisodeTitle,
                ["SecondaryTitle"] = null,
                ["CopyText"] = program.Copy,
                ["Runtime"] = program.Runtime,
                ["ProgramType"] = program.ProgramType,
                ["Category"] = program.Category,
                ["Subcategory"] = program.Subcategory,
                ["ReleaseYear"] = program.ReleaseYear,
                ["Season"] = program.Season,
                ["EpisodeNumber"] = program.EpisodeNumber,
                ["PartNumber"] = 0,
                ["PartTotal"] = 0,
                ["StarRating"] = program.StarRating,
                ["TVRating"] = program.TVRating,
                ["MovieRating"] = program.MovieRating,
                ["Subtitled"] = false,
                ["Letterbox"] = program.ProgramType == "Movie",
                ["CC"] = true,
                ["Color"] = program.Color,
                ["Credits"] = new JArray(credits),
                ["Keywords"] = new JArray(program.Keywords),
                ["ProgramLanguage"] = "en",
                ["CopyTextLanguage"] = "en",
                ["SubtitleLanguage"] = null,
                ["ProgramImages"] = new JArray(new JObject
                {
                    ["ImageUrl"] = ImageUrl(baseUrl, "program", program.ProgramId),
                    ["ImageFormat"] = "PNG",
                    ["ImageHorizontalResolution"] = ProgramImageWidth,
                    ["ImageVerticalResolution"] = ProgramImageHeight,
                    ["ObjectType"] = "Program",
                    ["ObjectId"] = program.ProgramId,
                    ["ProgramTitle"] = program.Title
                })
            };

            return Answer.Json(new JObject {["ProgramDetailsResult"] = new JObject {["Program"] = details}});
        }

        private Answer CelebrityDetails(string nameId, string baseUrl)
        {
            Lineup.Celebrity celebrity = _lineup.FindCelebrity(nameId);
            if (celebrity == null)
            {
                return Answer.Error(404, string.Format("Unknown celebrity {0}.", nameId));
            }

            var details = new JObject
            {
                ["CreditHandle"] = new JObject {["Id"] = celebrity.Id, ["ProviderId"] = ProviderId},
                ["CreditName"] = celebrity.CreditName,
                ["FirstName"] = celebrity.FirstName,
                ["LastName"] = celebrity.LastName,
                ["BirthName"] = celebrity.BirthName ?? celebrity.CreditName,
                ["Gender"] = celebrity.Gender,
                ["DateOfBirth"] = celebrity.DateOfBirth,
                ["DateOfDeath"] = celebrity.DateOfDeath,
                ["BirthPlace"] = celebrity.BirthPlace,
                ["HighSchool"] = celebrity.HighSchool,
                ["College"] = celebrity.College,
                ["Zodiac"] = Zodiac(celebrity.DateOfBirth),
                ["Profession"] = celebrity.Profession,
                ["Description"] = celebrity.Description,
                ["IsCelebrity"] = true,
                ["Images"] = new JArray(new JObject
                {
                    ["ImageUrl"] = ImageUrl(baseUrl, "celebrity", celebrity.Id),
                    ["ImageFormat"] = "PNG",
                    ["ImageHorizontalResolution"] = CelebrityImageWidth,
                    ["ImageVerticalResolution"] = CelebrityImageHeight,
                    ["ObjectType"] = "Credit",
                    ["ObjectId"] = celebrity.Id,
                    ["ObjectName"] = celebrity.CreditName
                })
            };

            return Answer.Json(new JObject {["CelebrityDetailsResult"] = new JObject {["Celebrity"] = details}});
        }

        private Answer Image(string kind, string file)
        {
            if (!file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Error(404, "Only PNG images are served.");
            }
            string id = file.Substring(0, file.Length - 4);
            switch (kind)
            {
                case "source":
                    int sourceId;
                    Lineup.Source source = int.TryParse(id, out sourceId) ? _lineup.FindSource(sourceId) : null;
                    if (source == null)
                    {
                        break;
                    }
                    return Answer.Png(Png.Banner(LogoWidth, LogoHeight, Png.ParseColor(source.LogoColor, source.SourceId)));
                case "program":
                    Lineup.Program program = _lineup.FindProgram(id);
                    if (program == null)
                    {
                        break;
                    }
                    return Answer.Png(Png.Banner(ProgramImageWidth, ProgramImageHeight, Png.ParseColor(null, program.ProgramId.GetHashCode())));
                case "celebrity":
                    if (_lineup.FindCelebrity(id) == null)
                    {
                        break;
                    }
                    return Answer.Png(Png.Banner(CelebrityImageWidth, CelebrityImageHeight, Png.ParseColor(null, id.GetHashCode())));
            }
            return Answer.Error(404, string.Format("No image {0}/{1}.", kind, file));
        }

        #endregion

        #region Reply parts

        /// <summary>
        /// The fields a grid airing and a linear airing share.
        /// </summary>
        private static JObject AiringJson(Lineup.Airing airing, Lineup.Program program, Lineup.Source source)
        {
            bool hd = source.Attributes.Contains("HD");
            return new JObject
            {
                ["ProgramId"] = program.ProgramId,
                ["SeriesId"] = program.SeriesId,
                ["Title"] = program.Title,
                ["EpisodeTitle"] = program.EpisodeTitle,
                ["AiringTime"] = FormatTime(airing.Start),
                ["Duration"] = airing.Duration,
                ["Color"] = program.Color,
                ["AiringType"] = program.AiringType,
                ["CC"] = true,
                ["LetterBox"] = program.ProgramType == "Movie",
                ["Stereo"] = true,
                ["HD"] = hd,
                ["SAP"] = false,
                ["TVRating"] = program.TVRating,
                ["MovieRating"] = program.MovieRating,
                ["Dolby"] = false,
                ["DSS"] = false,
                ["HDLevel"] = hd ? "Item1080i" : "HDLevelUnknown",
                ["DVS"] = false,
                ["Category"] = program.Category,
                ["Subcategory"] = program.Subcategory,
                ["Sports"] = program.Category == "Sports"
            };
        }

        private static JObject ChannelImage(Lineup.Source source, string baseUrl, bool grid)
        {
            var image = new JObject
            {
                ["ImageUrl"] = ImageUrl(baseUrl, "source", source.SourceId.ToString(CultureInfo.InvariantCulture)),
                ["ImageId"] = source.SourceId,
                ["ImageFormat"] = "PNG",
                ["ImageFormatId"] = 1,
                ["ImageHorizontalResolution"] = LogoWidth,
                ["ImageVerticalResolution"] = LogoHeight,
                ["ObjectType"] = "Source",
                ["ObjectId"] = source.SourceId.ToString(CultureInfo.InvariantCulture),
                ["ObjectName"] = source.DisplayName
            };
            if (!grid)
            {
                image["ImageUseType"] = "Logo";
            }
            return image;
        }

        private static string ImageUrl(string baseUrl, string kind, string id)
        {
            return string.Format("{0}/images/{1}/{2}.png", baseUrl, kind, Uri.EscapeDataString(id));
        }

        private static string FormatTime(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        private static readonly string[] Signs =
        {
            "Capricorn", "Aquarius", "Pisces", "Aries", "Taurus", "Gemini", "Cancer", "Leo", "Virgo", "Libra",
            "Scorpio", "Sagittarius", "Capricorn"
        };

        // Day of the month each sign after the one at the month's start begins (January: Aquarius on the 20th).
        private static readonly int[] SignStartDay = {20, 19, 21, 20, 21, 21, 23, 23, 23, 23, 22, 22};

        /// <summary>
        /// The western zodiac sign of a birth date given as yyyy-MM-dd; null without a date.
        /// </summary>
        private static string Zodiac(string dateOfBirth)
        {
            DateTime date;
            if (!DateTime.TryParseExact(dateOfBirth, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return null;
            }
            int month = date.Month - 1;
            return date.Day >= SignStartDay[month] ? Signs[month + 1] : Signs[month];
        }

        #endregion

        #region Request values

        private static string NormalizePostalCode(string code)
        {
            return (code ?? string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).ToUpperInvariant();
        }

        private static int ParseInt(string value, string name)
        {
            int result;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                throw new FormatException(string.Format("{0} must be a number.", name));
            }
            return result;
        }

        private static bool ParseBool(string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || value == "1";
        }

        /// <summary>
        /// ISO 8601 (2014-01-09T18:00:00Z); a time without zone is taken as UTC. None means now.
        /// </summary>
        private static DateTime ParseStart(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DateTime.UtcNow;
            }
            DateTime result;
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
            {
                throw new FormatException("startdate must be a date and time, e.g. 2014-01-09T18:00:00Z.");
            }
            return result;
        }

        private static int ParseDuration(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DefaultDuration;
            }
            int duration = ParseInt(value, "duration");
            if (duration <= 0 || duration > MaxDuration)
            {
                throw new FormatException(string.Format("duration must be 1 to {0} minutes.", MaxDuration));
            }
            return duration;
        }

        /// <summary>
        /// Comma-separated source ids; none means every channel.
        /// </summary>
        private static int[] ParseIds(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return value.Split(',').Where(t => t.Trim().Length > 0).Select(t => ParseInt(t.Trim(), "sourceid")).ToArray();
        }

        #endregion

        /// <summary>
        /// Status, content type and body of one reply.
        /// </summary>
        public class Answer
        {
            public int Status;
            public string ContentType;
            public byte[] Body;

            public static Answer Json(JToken json)
            {
                return new Answer
                {
                    Status = 200,
                    ContentType = "application/json; charset=utf-8",
                    Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None))
                };
            }

            public static Answer Error(int status, string message)
            {
                var answer = Json(new JObject {["Error"] = new JObject {["Code"] = status, ["Message"] = message}});
                answer.Status = status;
                return answer;
            }

            public static Answer Png(byte[] png)
            {
                return new Answer {Status = 200, ContentType = "image/png", Body = png};
            }
        }
    }

    /// <summary>
    /// The line-up data file: services with their channel numbers, sources with their daily slots,
    /// programmes and celebrities.
    /// </summary>
    public class Lineup
    {
        public List<Service> Services = new List<Service>();
        public List<Source> Sources = new List<Source>();
        public List<Program> Programs = new List<Program>();
        public List<Celebrity> Celebrities = new List<Celebrity>();

        public static Lineup Load(string file)
        {
            var lineup = JsonConvert.DeserializeObject<Lineup>(File.ReadAllText(file));
            lineup.Check();
            return lineup;
        }

        public Service FindService(int serviceId)
        {
            return Services.FirstOrDefault(s => s.ServiceId == serviceId);
        }

        public Source FindSource(int sourceId)
        {
            return Sources.FirstOrDefault(s => s.SourceId == sourceId);
        }

        public Program FindProgram(string programId)
        {
            return Programs.FirstOrDefault(p => p.ProgramId == programId);
        }

        public Celebrity FindCelebrity(string id)
        {
            return Celebrities.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// The airings of a source between startUtc and endUtc, in time order, in the service's
        /// local time: those running at startUtc only when inProgress is set.
        /// </summary>
        public IEnumerable<Airing> Airings(Service service, int sourceId, DateTime startUtc, DateTime endUtc, bool inProgress)
        {
            Source source = FindSource(sourceId);
            if (source == null || source.Schedule.Count == 0)
            {
                yield break;
            }

            TimeSpan offset = service.Offset;
            DateTime localStart = startUtc + offset;
            DateTime localEnd = endUtc + offset;

            // Slot starts from the day before the window (its last slot may run into the window)
            // to the day after it (the window's last slot ends at that day's first slot).
            var starts = new List<KeyValuePair<DateTime, string>>();
            for (DateTime day = localStart.Date.AddDays(-1); day <= localEnd.Date.AddDays(1); day = day.AddDays(1))
            {
                bool weekend = day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday;
                List<Slot> slots = weekend && source.Weekend != null && source.Weekend.Count > 0 ? source.Weekend : source.Schedule;
                starts.AddRange(slots.Select(s => new KeyValuePair<DateTime, string>(day + s.Time, s.ProgramId)));
            }

            for (int i = 0; i + 1 < starts.Count; i++)
            {
                DateTime start = starts[i].Key;
                DateTime end = starts[i + 1].Key;
                bool inWindow = inProgress ? end > localStart : start >= localStart;
                if (inWindow && start < localEnd)
                {
                    yield return new Airing
                    {
                        ProgramId = starts[i].Value,
                        Start = DateTime.SpecifyKind(start - offset, DateTimeKind.Utc),
                        Duration = (int)(end - start).TotalMinutes
                    };
                }
            }
        }

        /// <summary>
        /// Every reference in the file must resolve and every slot list run in time order.
        /// </summary>
        private void Check()
        {
            foreach (var service in Services)
            {
                var offset = service.Offset;
                foreach (var channel in service.Channels)
                {
                    if (FindSource(channel.SourceId) == null)
                    {
                        throw new InvalidDataException(string.Format("Service {0}: unknown source {1}.", service.ServiceId, channel.SourceId));
                    }
                }
            }
            foreach (var source in Sources)
            {
                foreach (var slots in new[] {source.Schedule, source.Weekend})
                {
                    if (slots == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < slots.Count; i++)
                    {
                        if (FindProgram(slots[i].ProgramId) == null)
                        {
                            throw new InvalidDataException(string.Format("Source {0}: unknown program {1}.", source.SourceId, slots[i].ProgramId));
                        }
                        if (i > 0 && slots[i].Time <= slots[i - 1].Time)
                        {
                            throw new InvalidDataException(string.Format("Source {0}: slot {1} is not after the one before.", source.SourceId, slots[i].Start));
                        }
                    }
                }
            }
            foreach (var program in Programs)
            {
                foreach (var credit in program.Credits)
                {
                    if (FindCelebrity(credit.Id) == null && string.IsNullOrEmpty(credit.Name))
                    {
                        throw new InvalidDataException(string.Format("Program {0}: unknown celebrity {1}.", program.ProgramId, credit.Id));
                    }
                }
            }
        }

        public class Service
        {
            public int ServiceId;
            public string Name, Type, ServiceClass, City, MSO, MSOID, SystemName, Country, TimeZone;
            public string UtcOffset = "+00:00";
            public List<string> PostalCodes = new List<string>();
            public List<LineupChannel> Channels = new List<LineupChannel>();

            [JsonIgnore]
            public TimeSpan Offset
            {
                get
                {
                    string text = UtcOffset.TrimStart('+');
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
            }
        }

        public class LineupChannel
        {
            public int SourceId;
            public string Channel;
        }

        public class Source
        {
            public int SourceId;
            public string CallLetters, DisplayName, FullName, SourceType, LogoColor;
            public List<string> Attributes = new List<string>();
            public List<Slot> Schedule = new List<Slot>();
            public List<Slot> Weekend;
        }

        public class Slot
        {
            public string Start;
            public string ProgramId;

            [JsonIgnore]
            public TimeSpan Time
            {
                get { return TimeSpan.ParseExact(Start, @"hh\:mm", CultureInfo.InvariantCulture); }
            }
        }

        public class Program
        {
            public string ProgramId, SeriesId, Title, EpisodeTitle, Copy, Category, Subcategory, ProgramType;
            public string TVRating, MovieRating, Season, EpisodeNumber;
            public string Color = "Color";
            public string AiringType = "Unknown";
            public int Runtime, ReleaseYear, StarRating;
            public List<string> Keywords = new List<string>();
            public List<Credit> Credits = new List<Credit>();
        }

        public class Credit
        {
            public string Id, Type, Name;
        }

        public class Celebrity
        {
            public string Id, FirstName, LastName, BirthName, Gender, DateOfBirth, DateOfDeath, BirthPlace;
            public string HighSchool, College, Profession, Description;

            [JsonIgnore]
            public string CreditName
            {
                get { return string.Join(" ", new[] {FirstName, LastName}.Where(t => !string.IsNullOrEmpty(t))); }
            }
        }

        public class Airing
        {
            public string ProgramId;
            public DateTime Start;
            public int Duration;
        }
    }

    /// <summary>
    /// Writes the small pictures the listings name: an RGB PNG of one colour with a darker frame
    /// and a lighter band.
    /// </summary>
    internal static class Png
    {
        private static readonly uint[] CrcTable = MakeCrcTable();

        public static int[] ParseColor(string hex, int seed)
        {
            if (!string.IsNullOrEmpty(hex) && hex.StartsWith("#") && hex.Length == 7)
            {
                int rgb = int.Parse(hex.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return new[] {(rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF};
            }
            // A colour of middle brightness from the seed.
            var random = new Random(seed);
            return new[] {64 + random.Next(160), 64 + random.Next(160), 64 + random.Next(160)};
        }

        public static byte[] Banner(int width, int height, int[] color)
        {
            var raw = new byte[height * (width * 3 + 1)];
            int band = height / 3;
            for (int y = 0; y < height; y++)
            {
                int row = y * (width * 3 + 1);
                raw[row] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    bool frame = x < 2 || y < 2 || x >= width - 2 || y >= height - 2;
                    bool light = y >= band && y < 2 * band;
                    for (int c = 0; c < 3; c++)
                    {
                        int v = frame ? color[c] / 2 : light ? (color[c] + 255) / 2 : color[c];
                        raw[row + 1 + x * 3 + c] = (byte)v;
                    }
                }
            }

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] {0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A}, 0, 8);
                var header = new byte[13];
                WriteUInt32(header, 0, (uint)width);
                WriteUInt32(header, 4, (uint)height);
                header[8] = 8; // bits per sample
                header[9] = 2; // RGB
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", Zlib(raw));
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte[] Zlib(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                uint a = 1, b = 0;
                foreach (byte d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }
                var adler = new byte[4];
                WriteUInt32(adler, 0, (b << 16) | a);
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteUInt32(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte t in typeBytes.Concat(data))
            {
                crc = CrcTable[(crc ^ t) & 0xFF] ^ (crc >> 8);
            }
            var crcBytes = new byte[4];
            WriteUInt32(crcBytes, 0, crc ^ 0xFFFFFFFF);
            stream.Write(crcBytes, 0, 4);
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
