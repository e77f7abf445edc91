/*
 * Fetches EPG responses by URL, parses them into ServiceStack JsonObject trees, and maps the nodes
 * into services, channels, program details, schedules and celebrity records returned through out
 * parameters. Every public method takes the same path: GetDynamicJsonObject downloads and parses,
 * the method walks a fixed chain of result keys, stamps rdt with the local time once the response
 * has been parsed, and converts each node. Scalars are read as strings by key and passed through
 * Convert. Nested objects are turned back into JSON text and handed to DeserializeAs
 * (ServiceStack) or DeserializeFromJson (Json.NET). Only GetServices catches errors; in the other
 * methods parse and conversion exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Services.Rovi;
using FENTETRO.Services.EPG.Model;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;

using ServiceStack;
using ServiceStack.Text;

using ArrayOperations = ServiceStack.Text.JsonArrayObjects;

using Newtonsoft.Json;

namespace FENTETRO.Services.EPG.Json
{
    public class ServiceStackJsonHandler : RoviJsonHandlerBase
    {
        /// <summary>
        /// Set by the first RegisterAllTypes call; later calls return at once.
        /// </summary>
        private bool _registered;

        public void RegisterAllTypes()
        {
            if (_registered)
                return;

            _registered = true;
        }

        /// <summary>
        /// Reads ServicesResult.Services.Service, serializes that array back to JSON and
        /// deserializes it into Rovi.Service objects in one call, then unescapes each name. Any
        /// failure is logged and gives a null result with rdt still set, so callers check result
        /// for null instead of catching.
        /// </summary>
        public override void GetServices(string url, out Rovi.Service[] result, out DateTime rdt)
        {
            try
            {
                JsonObject json = GetDynamicJsonObject(url);
                // Taken after the download and parse, so it marks when the response was ready, not
                // when the request began.
                rdt = DateTime.Now;
                JsonObject servicesResultObject = json.Object("ServicesResult");
                JsonObject servicesObject = servicesResultObject.Object("Services");
                ArrayOperations channelJsonArray = servicesObject.ArrayObjects("Service");
                result = DeserializeAs<Rovi.Service[]>(channelJsonArray.ToJson<JsonArrayObjects>(), false);

                if (result != null && result.Length > 0)
                {
                    foreach (Rovi.Service service in result)
                    {
                        service.Name = StringUtils.Unescape(service.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.DebugWriteLine(ex.ToString());
                result = null;
                rdt = DateTime.Now;
            }
        }

        /// <summary>
        /// Wraps each entry of ServiceDetailsResult.ChannelLineup.Channels in a TvChannel built
        /// from a ListingsChannel. SourceType, SourceAttributeTypes and ChannelImages come from the
        /// raw child JSON. A missing SourceId becomes 0 through Convert.ToInt32, while a
        /// non-numeric one throws.
        /// </summary>
        public override void GetServiceDetails(string url, out List<TvChannel> result, out DateTime rdt)
        {
            RegisterAllTypes();
            JsonObject json = GetDynamicJsonObject(url);
            JsonObject lineupObject = json.Object("ServiceDetailsResult").Object("ChannelLineup");

            rdt = DateTime.Now;
            result = ((List<JsonObject>)lineupObject.ArrayObjects("Channels")).ConvertAll(t => new TvChannel(new Rovi.ListingsChannel
                {
                    SourceId = Convert.ToInt32(t["SourceId"]),
                    Channel = t["Channel"],
                    VirtualChannelNumber = t["VirtualChannelNumber"],
                    DisplayName = t["DisplayName"],
                    SourceType = DeserializeAs<Rovi.SourceType>(t.Child("SourceType"), false),
                    FullName = t["FullName"],
                    ServiceType = t["ServiceType"],
                    SourceAttributeTypes = DeserializeAs<Rovi.SourceAttributeType[]>(t.Child("SourceAttributeTypes"), false),
                    ChannelImages = DeserializeAs<Rovi.Image[]>(t.Child("ChannelImages"), false)
                })).ToList();
        }

        /// <summary>
        /// Builds TvProgramDetails from ProgramDetailsResult.Program, and leaves program null when
        /// that node is absent. When ProgramImages is present, only each image's ImageUrl string is
        /// kept, in response order.
        /// </summary>
        public override void GetProgramDetails(string url, string programId, out TvProgramDetails program, out DateTime rdt)
        {
            RegisterAllTypes();
            JsonObject json = GetDynamicJsonObject(url);
            JsonObject programObject = json.Object("ProgramDetailsResult").Object("Program");

            rdt = DateTime.Now;
            program = null;
            if (programObject != null)
            {
                program = DeserialiseProgram(programId, programObject);

                if (programObject["ProgramImages"] != null)
                {
                    // images converted to url in the program object
                    program.ImageUrls = ((List<JsonObject>)programObject.ArrayObjects("ProgramImages")).ConvertAll(t => t["ImageUrl"]).ToArray();
                }
            }
        }


        /// <summary>
        /// Produces the same result as GetProgramDetails and also writes a debug line once a
        /// program node was found.
        /// </summary>
        public override void GetProgramDetailsImage(string url, string programId, out TvProgramDetails program, out DateTime rdt)
        {
            RegisterAllTypes();
            JsonObject json = GetDynamicJsonObject(url);

            JsonObject programObject = json.Object("ProgramDetailsResult").Object("Program");

            rdt = DateTime.Now;
            program = null;
            if (programObject != null)
            {
                program = DeserialiseProgram(programId, programObject);

                if (programObject["ProgramImages"] != null)
                {
                    // images converted to url in the program object
                    program.ImageUrls = ((List<JsonObject>)programObject.ArrayObjects("ProgramImages")).ConvertAll(t => t["ImageUrl"]).ToArray();
                }
                Logger.DebugWriteLine("---------------- Got program response ....");
            }
        }


        /// <summary>
        /// Pairs each GridChannels entry's Channel string with its images. These are deserialized
        /// with the unescaped flag set to true, so they go straight to TypeSerializer, unlike the
        /// other image reads, which try JSON first.
        /// </summary>
        public override void GetGridChannelImages(string url, out List<ChannelImages> imageInfo, out DateTime rdt)
        {
            RegisterAllTypes();

            JsonObject json = GetDynamicJsonObject(url);
            JsonObject gridObject = json.Object("GridScheduleResult");

            rdt = DateTime.Now;
            imageInfo = ((List<JsonObject>)gridObject.ArrayObjects("GridChannels")).ConvertAll(t => new ChannelImages(t["Channel"],
                DeserializeAs<Rovi.ImageGrid[]>(t.Child("ChannelImages"), true))).ToList();
        }


        /// <summary>
        /// Builds one TvAiringEx per Airings entry. Its program part comes from deserializing the
        /// whole airing node as a ListingsAiring, and its category from Category and Subcategory.
        /// Airings whose SourceId is in skipIds are dropped, and a null skipIds keeps all of them.
        /// For example, skipIds {5} and airings with SourceIds 5, 7, 5 leave only the 7.
        /// </summary>
        public override void GetLinearSchedule(string url, int serviceId, int[] skipIds, out TvSchedule result, out DateTime rdt)
        {
            RegisterAllTypes();

            JsonObject json = GetDynamicJsonObject(url);


            JsonObject scheduleObject = json.Object("LinearScheduleResult").Object("Schedule");
            rdt = DateTime.Now;
            List<TvAiringEx> airingList = ((List<JsonObject>)scheduleObject.ArrayObjects("Airings")).ConvertAll(t => new TvAiringEx(
                t["ProgramId"],
                DeserializeAs<DateTime>(t["AiringTime"], false),
                Convert.ToInt32(t["Duration"]),
                t["Channel"], Convert.ToInt32(t["SourceId"]),
                new TvProgram(DeserializeAs<Rovi.ListingsAiring>(t.ToJson<JsonObject>(), false), RoviManagerBase.GetProgramCategory(t["Category"], t["Subcategory"])))
            ).ToList();

            result = skipIds != null ?
                new TvSchedule(serviceId, airingList.Where(t => !skipIds.Contains(t.SourceId)).ToArray()) :
                new TvSchedule(serviceId, airingList.ToArray());
        }


        /// <summary>
        /// Flattens the airings of every grid channel into one array, in channel order and then
        /// airing order. The channel and SourceId come from the parent grid channel; the time,
        /// duration and program come from the airing. The skipIds filter is applied to each airing
        /// as it is built.
        /// </summary>
        public override void GetGridSchedule(string url, int[] skipIds, out TvAiringEx[] airingsList, out DateTime rdt)
        {
            RegisterAllTypes();
            JsonObject json = GetDynamicJsonObject(url);
            JsonObject gridObject = json.Object("GridScheduleResult");
            rdt = DateTime.Now;

            List<TvAiringEx> airings = new List<TvAiringEx>();
            foreach (var gc in gridObject.ArrayObjects("GridChannels"))
            {
                foreach (var a in gc.ArrayObjects("Airings"))
                {
                    // The airing node goes through a Json.NET round trip into a GridAiring, which
                    // feeds the TvProgram.
                    Rovi.GridAiring grd = DeserializeFromJson<GridAiring>(SerializeToJson(a));

                    // AiringTime is parsed with Convert.ToDateTime under the current culture,
                    // whereas GetLinearSchedule passes it through DeserializeAs.
                    TvAiringEx nair = new TvAiringEx(a["ProgramId"], Convert.ToDateTime(a["AiringTime"]),
                        Convert.ToInt32(a["Duration"]),
                        gc["Channel"], Convert.ToInt32(gc["SourceId"]),
                        new TvProgram(grd, RoviManagerBase.GetProgramCategory(a["Category"], a["Subcategory"])));

                    if (skipIds == null || !skipIds.Contains(nair.SourceId))
                    {
                        airings.Add(nair);
                    }

                }
            }

            airingsList = airings.ToArray();
        }

        /// <summary>
        /// Leaves celebrity null when CelebrityDetailsResult.Celebrity is absent.
        /// </summary>
        public override void GetCelebrityInfo(string url, out CelebrityInfo celebrity, out DateTime rdt)
        {
            RegisterAllTypes();
            JsonObject json = GetDynamicJsonObject(url);
            JsonObject celebrityObject = json.Object("CelebrityDetailsResult").Object("Celebrity");

            celebrity = null;
            rdt = DateTime.Now;
            if (celebrityObject != null)
            {
                celebrity = DeserializeCelebrityInfo(celebrityObject);
                Debug.WriteLine("---------------- Got Celebrity response ....");
            }
        }

        /// <summary>
        /// Copies fields by key and renames a few: TVRating to TvRating, CC to Cc, SecondaryTitle
        /// to SecondaryTitleField. Numeric and boolean fields go through Convert, so a missing key
        /// gives 0 or false while a malformed value throws. ProviderId is read from the nested
        /// ProgramHandle object.
        /// </summary>
        TvProgramDetails DeserialiseProgram(string programId, JsonObject o)
        {

            return new TvProgramDetails
            {
                Id = programId,
                SeriesId = o["SeriesId"],
                MasterTitle = o["MasterTitle"],
                EpisodeTitle = o["EpisodeTitle"],
                CopyText = o["CopyText"],
                Runtime = Convert.ToInt32(o["Runtime"]),
                ProgramType = o["ProgramType"],
                Category = o["Category"],
                Subcategory = o["Subcategory"],
                ReleaseYear = Convert.ToInt32(o["ReleaseYear"]),
                Season = o["Season"],
                EpisodeNumber = o["EpisodeNumber"],
                PartNumber = Convert.ToInt32(o["PartNumber"]),
                PartTotal = Convert.ToInt32(o["PartTotal"]),
                StarRating = Convert.ToInt32(o["StarRating"]),
                TvRating = o["TVRating"],
                MovieRating = o["MovieRating"],
                Subtitled = Convert.ToBoolean(o["Subtitled"]),
                Letterbox = Convert.ToBoolean(o["Letterbox"]),
                Cc = Convert.ToBoolean(o["CC"]),
                Color = o["Color"],
                Keywords = DeserializeAs<string[]>(o["Keywords"], false),
                ProgramLanguage = o["ProgramLanguage"],
                CopyTextLanguage = o["CopyTextLanguage"],
                SubtitleLanguage = o["SubtitleLanguage"],
                SecondaryTitleField = o["SecondaryTitle"],
                ProviderId = Convert.ToInt32(o.Object("ProgramHandle")["ProviderId"]),
                Credits = DeserializeCredits(o),
            };


        }

        /// <summary>
        /// Deserializes each credit entry whole with Json.NET into a ProgramCredit. Each JsonObject
        /// value is a string, so nested objects come through as JSON text. ProgramHandle,
        /// CreditHandle and Image are therefore deserialized again from their raw values and
        /// assigned over the result. A missing Credits array yields an empty array.
        /// </summary>
        TvProgramCredit[] DeserializeCredits(JsonObject o)
        {
            var crList = o.ArrayObjects("Credits");
            List<TvProgramCredit> creditList = new List<TvProgramCredit>();

            foreach (var cr in crList ?? Enumerable.Empty<JsonObject>())
            {
                // Dictionary keys are unique, so SingleOrDefault returns the key itself or null
                // and cannot throw here.
                string programHandleKey = ((Dictionary<string, string>)cr).Keys.SingleOrDefault(f => f == "ProgramHandle");
                string creditHandleKey = ((Dictionary<string, string>)cr).Keys.SingleOrDefault(f => f == "CreditHandle");
                string imageKey = ((Dictionary<string, string>)cr).Keys.SingleOrDefault(f => f == "Image");
                var credit = DeserializeFromJson<Rovi.ProgramCredit>(SerializeToJson(cr));

                if (programHandleKey != null)
                {
                    // Finds the value at the key's position in Keys, which relies on Keys and
                    // Values of the same Dictionary enumerating in matching order.
                    credit.ProgramHandle = DeserializeFromJson<Handle>(cr.Values.ElementAt(cr.Keys.ToList().IndexOf(programHandleKey)));
                }
                if (creditHandleKey != null)
                {
                    credit.CreditHandle = DeserializeFromJson<Handle>(cr.Values.ElementAt(cr.Keys.ToList().IndexOf(creditHandleKey)));
                }
                if (imageKey != null)
                {
                    credit.Image = DeserializeFromJson<Rovi.Image>(cr.Values.ElementAt(cr.Keys.ToList().IndexOf(imageKey)));
                }

                TvProgramCredit nr = new TvProgramCredit(credit);
                creditList.Add(nr);
            }

            return creditList.ToArray();
        }

        /// <summary>
        /// Passes fields to CelebrityInfo in the constructor's positional order. A null image list
        /// is treated as empty, and only image URLs starting with "http" are kept.
        /// </summary>
        CelebrityInfo DeserializeCelebrityInfo(JsonObject o)
        {
            return new CelebrityInfo(o.Object("CreditHandle")["Id"],
                o["HighSchool"],
                o["Gender"],
                o["FirstName"],
                o["Description"],
                o["DateOfDeath"],
                o["DateOfBirth"],
                o["CreditName"],
                o["College"],
                o["BirthPlace"],
                o["BirthName"],
                o["Zodiac"],
                o["Profession"],
                o["LastName"],
                Convert.ToBoolean(o["IsCelebrity"]),
                (DeserializeAs<Rovi.Image[]>(o.Child("Images"), false) ?? new Rovi.Image[0]).Where(t => t.ImageUrl != null && t.ImageUrl.StartsWith("http")).Select(t => t.ImageUrl).ToArray());
        }


        /// <summary>
        /// Logs the URL, then the seconds spent downloading and the seconds spent parsing, so slow
        /// network and slow parsing can be told apart.
        /// </summary>
        protected JsonObject GetDynamicJsonObject(string url)
        {
            Debug.DebugWriteLine(string.Format("GetJsonObject: {0}", url));
            DateTime beginTime = DateTime.Now;
            string response = GetWebResponse(url);
            Debug.DebugWriteLine(string.Format("GetJsonObject: received response, seconds: {0}", TimeUtils.Elapsed(beginTime)));
            DateTime parsingStarted = DateTime.Now;
            JsonObject json = JsonObject.Parse(response);
            Debug.DebugWriteLine(string.Format("GetJsonObject: parsed response, parsing: {0}, total: {1}", TimeUtils.Elapsed(parsingStarted), TimeUtils.Elapsed(beginTime)));
            return json;
        }

        protected void RegisterType<T>()
        {
        }

        /// <summary>
        /// With unescaped true it goes straight to TypeSerializer. Otherwise it tries FromJson
        /// first; on any exception it logs and retries with TypeSerializer, so only the second
        /// attempt's exception propagates.
        /// </summary>
        protected T DeserializeAs<T>(string s, bool unescaped)
        {
            if (unescaped)
            {
                return TypeSerializer.DeserializeFromString<T>(s);
            }
            else
            {
                try
                {
                    return s.FromJson<T>();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
                return TypeSerializer.DeserializeFromString<T>(s);
            }
        }

        /// <summary>
        /// Null values and members missing from the target type are ignored, so extra or empty keys
        /// in a response do not make deserialization fail.
        /// </summary>
        protected T DeserializeFromJson<T>(String str)
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;

            return JsonConvert.DeserializeObject<T>(str, settings);
        }

        /// <summary>
        /// Uses Json.NET's default settings.
        /// </summary>
        protected string SerializeToJson<T>(T obj, bool escape = true)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
