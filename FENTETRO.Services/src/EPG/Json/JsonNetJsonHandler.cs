/*
 * Fetches guide data as JSON over HTTP and maps it into EPG model objects such as services,
 * channels, programmes, airings and celebrities. Each public method gets the whole response text
 * through the base class's GetWebResponse, parses it with GetDynamicJObject (or GetJObject for
 * services), walks a fixed chain of property names to its payload, and builds models with JToken
 * casts or DeserializeAs. All of these share one JsonSerializer. Every method sets rdt to
 * DateTime.Now once the response has been parsed. Only GetServices catches exceptions; in the
 * others a failed request, a missing path or a failed cast reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG.Json
{
    /// <summary>
    /// JSON parsing class, which uses Newtonsoft library
    /// </summary>
    public class JsonNetJsonHandler : RoviJsonHandlerBase
    {
        /// <summary>
        /// Default-settings serializer shared by DeserializeAs and GetJObject for every token this
        /// handler converts.
        /// </summary>
        private readonly JsonSerializer _serializer = new JsonSerializer();

        public override void GetServices(string url, out Service[] result, out DateTime rdt)
        {
            try
            {
                var jsonItems = "ServicesResult.Services.Service";
                // GetJObject parses the response, selects this dotted path with SelectToken and
                // deserializes the token it finds as a Service array.
                result = GetJObject<Service[]>(url, jsonItems);

                // Names are unescaped in place on the returned objects. A null or empty array
                // skips the loop.
                if (result != null && result.Length > 0)
                {
                    foreach (Service r in result)
                    {
                        r.Name = StringUtils.Unescape(r.Name);
                    }
                }

                // rdt records when parsing finished, not when the request was sent.
                rdt = DateTime.Now;
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into a null result with a current rdt, so
                // callers test for null rather than catching.
                Logger.DebugWriteLine(e.ToString());
                result = null;
                rdt = DateTime.Now;
            }
        }

        public override void GetServiceDetails(string url, out List<TvChannel> result, out DateTime rdt)
        {
            // JObject indexers return null for a missing key, so a response without
            // ServiceDetailsResult fails on the second indexer rather than giving an empty list.
            var lineupJson = GetDynamicJObject(url)["ServiceDetailsResult"]["ChannelLineup"];
            rdt = DateTime.Now;
            // The string casts yield null for absent keys, but the (int) cast and DeserializeAs
            // need SourceId and the three typed fields to be present on every channel.
            result = lineupJson["Channels"].Select(t => new TvChannel(new ListingsChannel
              {
                  SourceId = (int)t["SourceId"],
                  Channel = (string)t["Channel"],
                  VirtualChannelNumber = (string)t["VirtualChannelNumber"],
                  DisplayName = (string)t["DisplayName"],
                  SourceType = DeserializeAs<Rovi.SourceType>(t["SourceType"]),
                  FullName = (string)t["FullName"],
                  ServiceType = (string)t["ServiceType"],
                  SourceAttributeTypes = DeserializeAs<SourceAttributeType[]>(t["SourceAttributeTypes"]),
                  ChannelImages = DeserializeAs<Rovi.Image[]>(t["ChannelImages"])
              })).ToList();
        }

        public override void GetProgramDetails(string url, string programId, out TvProgramDetails program, out DateTime rdt)
        {
            var programObject = GetDynamicJObject(url)["ProgramDetailsResult"]["Program"];
            rdt = DateTime.Now;
            // A response with no Program object leaves program null instead of throwing.
            program = null;
            if (programObject != null)
            {
                program = DeserialiseProgram(programId, programObject);
                if (programObject["ProgramImages"] != null)
                {
                    // ImageUrls is assigned only when ProgramImages exists. An entry without
                    // ImageUrl contributes a null string.
                    program.ImageUrls = programObject["ProgramImages"].Select(t => (string)t["ImageUrl"]).ToArray();
                }
            }
        }

        /// <summary>
        /// Same mapping as GetProgramDetails; it differs only in writing a debug line when a
        /// programme is found.
        /// </summary>
        public override void GetProgramDetailsImage(string url, string programId, out TvProgramDetails program, out DateTime rdt)
        {
            var programObject = GetDynamicJObject(url)["ProgramDetailsResult"]["Program"];
            rdt = DateTime.Now;
            program = null;

            if (programObject != null)
            {
                program = DeserialiseProgram(programId, programObject);
                if (programObject["ProgramImages"] != null)
                {
                    program.ImageUrls = programObject["ProgramImages"].Select(t => (string) t["ImageUrl"]).ToArray();
                }
                Logger.DebugWriteLine("---------------- Got program response ....");
            }
        }

        public override void GetGridChannelImages(string url, out List<ChannelImages> imageInfo, out DateTime rdt)
        {
            var jsonData = GetDynamicJObject(url);

            rdt = DateTime.Now;
            // Builds one ChannelImages per grid channel, pairing the Channel string with its
            // ChannelImages array deserialized as ImageGrid.
            imageInfo = jsonData["GridScheduleResult"]["GridChannels"].Select(t => new ChannelImages((string)t["Channel"], DeserializeAs<ImageGrid[]>(t["ChannelImages"]))).ToList();
        }

        public override void GetLinearSchedule(string url, int serviceId, int[] skipIds, out TvSchedule result, out DateTime rdt)
        {
            var lineup = GetDynamicJObject(url)["LinearScheduleResult"]["Schedule"];

            rdt = DateTime.Now;
            // Lazy sequence. Nothing is mapped until ToArray below, so the skip filter and the casts all
            // run there.
            IEnumerable<TvAiringEx> airings = lineup["Airings"]
                .Select(t => new TvAiringEx(
                    (string)t["ProgramId"],
                    DeserializeAs<DateTime>(t["AiringTime"]),
                    (int)t["Duration"],
                    (string)t["Channel"],
                    (int)t["SourceId"],
                    new TvProgram(DeserializeAs<ListingsAiring>(t), RoviManagerBase.GetProgramCategory((string)t["Category"], (string)t["Subcategory"]))
                    ));

            if (skipIds != null)
            {
                // Drops every airing whose SourceId is in skipIds, wherever it appears in the
                // sequence.
                airings = airings.Where(t => !skipIds.Contains(t.SourceId));
            }

            // The mapping and skip filter run here, so a bad cast in any airing throws at this
            // point and no schedule is built.
            result = new TvSchedule(serviceId, airings.ToArray());
        }

        public override void GetGridSchedule(string url, int[] skipIds, out TvAiringEx[] airingsList, out DateTime rdt)
        {
            var scheduleJson = GetDynamicJObject(url);
            rdt = DateTime.Now;

            // Channel and SourceId come from the parent channel c, the rest from each airing a.
            // Two channels with 3 and 2 airings give 5 entries, in channel order then airing
            // order.
            IEnumerable<TvAiringEx> airings = scheduleJson["GridScheduleResult"]["GridChannels"]
                .SelectMany(c =>
                            c["Airings"].Select(a =>
                                                new TvAiringEx(
                                                    (string)a["ProgramId"],
                                                    DeserializeAs<DateTime>(a["AiringTime"]),
                                                    (int)a["Duration"],
                                                    (string)c["Channel"],
                                                    (int)c["SourceId"],
                                                    new TvProgram(
                                                        DeserializeAs<GridAiring>(a),
                                                        RoviManagerBase.GetProgramCategory((string)a["Category"], (string)a["Subcategory"]))
                                                )));

            if (skipIds != null)
            {
                // Same skip as in GetLinearSchedule, applied across the flattened list.
                airings = airings.Where(t => !skipIds.Contains(t.SourceId));
            }

            // Materialises the flattened, filtered sequence; mapping errors surface here.
            airingsList = airings.ToArray();
        }

        public override void GetCelebrityInfo(string url, out CelebrityInfo celebrity, out DateTime rdt)
        {
            var celebObject = GetDynamicJObject(url)["CelebrityDetailsResult"]["Celebrity"];
            rdt = DateTime.Now;
            // Null when the response has no Celebrity object.
            celebrity = null;
            if (celebObject != null)
            {
                celebrity = DeserializeCelebrityInfo(celebObject);
                Logger.DebugWriteLine("---------------- Got Celebrity response ....");
            }
        }

        /// <summary>
        /// Id is the caller's programId, not a JSON value. The int and bool casts throw when their
        /// key is missing or null, while the string casts give null.
        /// </summary>
        private TvProgramDetails DeserialiseProgram(string programId, JToken o)
        {
            return new TvProgramDetails
            {
                Id = programId,
                ProviderId = (int)o["ProgramHandle"]["ProviderId"],
                SeriesId = (string)o["SeriesId"],
                MasterTitle = (string)o["MasterTitle"],
                EpisodeTitle = (string)o["EpisodeTitle"],
                CopyText = (string)o["CopyText"],
                Runtime = (int)o["Runtime"],
                ProgramType = (string)o["ProgramType"],
                Category = (string)o["Category"],
                Subcategory = (string)o["Subcategory"],
                ReleaseYear = (int)o["ReleaseYear"],
                Season = (string)o["Season"],
                EpisodeNumber = (string)o["EpisodeNumber"],
                PartNumber = (int)o["PartNumber"],
                PartTotal = (int)o["PartTotal"],
                StarRating = (int)o["StarRating"],
                TvRating = (string)o["TVRating"],
                MovieRating = (string)o["MovieRating"],
                Subtitled = (bool)o["Subtitled"],
                Letterbox = (bool)o["Letterbox"],
                Cc = (bool)o["CC"],
                Color = (string)o["Color"],
                Credits = DeserializeCredits(o),
                Keywords = DeserializeAs<string[]>(o["Keywords"]),
                ProgramLanguage = (string)o["ProgramLanguage"],
                CopyTextLanguage = (string)o["CopyTextLanguage"],
                SubtitleLanguage = (string)o["SubtitleLanguage"],
                SecondaryTitleField = (string)o["SecondaryTitle"],   
            };
        }

        private TvProgramCredit[] DeserializeCredits(JToken o)
        {
            // A programme with no Credits array gives no credits.
            return (o["Credits"] ?? new JArray()).Select(t => new TvProgramCredit(DeserializeAs<ProgramCredit>(t))).ToArray();
        }

        /// <summary>
        /// Arguments are positional and must follow the CelebrityInfo constructor order. A missing
        /// Images array becomes an empty one, and only image URLs starting with "http" are kept: of
        /// three images with one null URL and one relative path, one URL remains.
        /// </summary>
        private CelebrityInfo DeserializeCelebrityInfo(JToken o)
        {
            var celeb = new CelebrityInfo(
                       (string)o["CreditHandle"]["Id"],
                       (string)o["HighSchool"],
                       (string)o["Gender"],
                       (string)o["FirstName"],
                       (string)o["Description"],
                       (string)o["DateOfDeath"],
                       (string)o["DateOfBirth"],
                       (string)o["CreditName"],
                       (string)o["College"],
                       (string)o["BirthPlace"],
                       (string)o["BirthName"],
                       (string)o["Zodiac"],
                       (string)o["Profession"],
                       (string)o["LastName"],
                       DeserializeAs<bool>(o["IsCelebrity"]),
                       DeserializeAs<Rovi.Image[]>(o["Images"] ?? new JArray()).Where(t=> t.ImageUrl != null && t.ImageUrl.StartsWith("http")).Select(t => t.ImageUrl).ToArray()
                       );

            return celeb;
        }

        /// <summary>
        /// Reads the token through a JTokenReader and converts it to T with the shared serializer.
        /// The reader needs a non-null token, which is why callers substitute an empty JArray for
        /// optional arrays.
        /// </summary>
        protected T DeserializeAs<T>(JToken token)
        {
            JsonReader reader = new JTokenReader(token);
            var result = (T)_serializer.Deserialize(reader, typeof(T));
            return result;
        }

        /// <summary>
        /// Used where one typed object sits at a known path. Both timing lines measure from
        /// startTime, so the second reports fetch plus parse.
        /// </summary>
        protected T GetJObject<T>(string url, string jsonPath)
        {
            Debug.DebugWriteLine(string.Format("GetJsonObject: {0}", url));
            var startTime = DateTime.Now;

            var response = GetWebResponse(url);

            Debug.DebugWriteLine(string.Format("GetJsonObject: received response, seconds: {0}", TimeUtils.Elapsed(startTime)));

            JToken reader = JObject.Parse(response).SelectToken(jsonPath); // JObject is the loaded stream from back stage response
            var result = (T)_serializer.Deserialize(new JTokenReader(reader), typeof(T));
            Debug.DebugWriteLine(string.Format("GetJsonObject: parsed response, seconds: {0}", TimeUtils.Elapsed(startTime)));

            return result;
        }

        /// <summary>
        /// Returns the whole parsed root so callers can index into it. Parse time is logged apart
        /// from the total that includes the request.
        /// </summary>
        protected JObject GetDynamicJObject(string url)
        {
            Debug.DebugWriteLine(string.Format("GetJsonObject: {0}", url));
            var startTime = DateTime.Now;

            var response = GetWebResponse(url);

            Debug.DebugWriteLine(string.Format("GetJsonObject: received response, seconds: {0}", TimeUtils.Elapsed(startTime)));

            var parsingTime = DateTime.Now;
            var result = JObject.Parse(response); // JObject is the loaded stream from back stage response

            Debug.DebugWriteLine(string.Format("GetJsonObject: parsed response, parsing: {0}, total: {1}", TimeUtils.Elapsed(parsingTime), TimeUtils.Elapsed(startTime)));
            return result;
        }
    }
}
