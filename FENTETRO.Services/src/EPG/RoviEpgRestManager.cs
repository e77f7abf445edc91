/*
 * Turns each guide query into a URL for the JSON listings service and hands it to a JSON handler
 * that fetches and parses the reply. Every public method runs its fetch inside Request, so callers
 * get null instead of an exception. Each URL is assembled by BuildUrl, which reads the static
 * BaseUrl and ApiKey on every call, so changing them affects the next request. One shared instance
 * comes from Instance, and GetServices alone reshapes its reply by grouping services by type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.EPG.Json;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG
{
    /// <summary>
    /// Reads the listings from the REST/JSON listings service. Every request is
    /// BaseUrl + "/" + path + "?" + query, with the current locale and country, format=json and
    /// the apikey. Failed requests are logged and give null (GetServices an empty list); a
    /// failure to reach the server at all also raises InternetIsOut.
    /// </summary>
    public class RoviEpgRestManager : RoviManagerBase
    {
        /// <summary>
        /// Guards the lazy creation in Instance so that concurrent first calls still produce a
        /// single manager.
        /// </summary>
        private static readonly object _instanceLock = new object();
        private static RoviEpgRestManager _instance;

        /// <summary>
        /// Address of the listings service up to the request paths, e.g.
        /// "http://host:port/TVlistings/v9/listings". The app sets it from its settings before
        /// the guide is used; the default is this machine.
        /// </summary>
        private static string _baseUrl = "http://127.0.0.1:8080/TVlistings/v9/listings";

        /// <summary>
        /// Key sent as the apikey of every request; the app sets it from its settings.
        /// </summary>
        private static string _apiKey = string.Empty;

        /// <summary>
        /// One handler serves every request. Each of its methods takes a complete URL and returns
        /// results through out parameters, including a DateTime that every caller here discards.
        /// </summary>
        private readonly RoviJsonHandlerBase _jsonHandler = new JsonNetJsonHandler();

        /// <summary>
        /// Raised synchronously on the thread that made the failed request, once per failure whose
        /// WebException status is anything other than ProtocolError.
        /// </summary>
        public event Action InternetIsOut;

        private RoviEpgRestManager()
        {
        }

        public static RoviEpgRestManager Instance
        {
            get
            {
                // The lock is taken on every get, not only the first, and the same manager is
                // returned for the life of the process.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new RoviEpgRestManager();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// A trailing slash is trimmed in BuildUrl. A null value gives a relative URL that starts
        /// with "/path".
        /// </summary>
        public static string BaseUrl
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        /// <summary>
        /// Escape maps null to an empty string, so a null key still produces an "apikey=" pair.
        /// </summary>
        public static string ApiKey
        {
            get { return _apiKey; }
            set { _apiKey = value; }
        }

        /// <summary>
        /// Unlike the other queries, this one takes the country code from its argument rather than
        /// from CountryCode. On any failure it returns an empty dictionary, never null.
        /// </summary>
        public override IDictionary<string, List<Service>> GetServices(string countryCode, string postalCode)
        {
            var services = new Dictionary<string, List<Service>>();
            var result = Request("GetServices", () =>
            {
                Service[] list;
                DateTime rdt;
                _jsonHandler.GetServices(
                    BuildUrl(string.Format("services/postalcode/{0}/info", Escape(postalCode)), countryCode), out list, out rdt);
                return list;
            });

            if (result != null)
            {
                // Grouped by the service's type, in the order the reply lists them.
                foreach (var service in result)
                {
                    // A service with a null Type is filed under the "" key, so grouping never hits
                    // a null dictionary key.
                    string type = service.Type ?? string.Empty;
                    List<Service> group;
                    if (!services.TryGetValue(type, out group))
                    {
                        group = new List<Service>();
                        services[type] = group;
                    }
                    group.Add(service);
                }
            }

            return services;
        }

        public override List<TvChannel> GetServiceDetails(int serviceId, bool includeChannelImages)
        {
            return Request("GetServiceDetails", () =>
            {
                List<TvChannel> channels;
                DateTime rdt;
                _jsonHandler.GetServiceDetails(
                    BuildUrl(string.Format("servicedetails/serviceid/{0}/info", serviceId), CountryCode,
                        "includechannelimages", FormatBool(includeChannelImages)), out channels, out rdt);
                return channels;
            });
        }

        /// <summary>
        /// Null or empty sourceIds drop the sourceid pair entirely. skipIds are never sent to the
        /// server; they go only to the handler, together with serviceId.
        /// </summary>
        public override TvSchedule GetLinearSchedule(int serviceId, DateTime startTime, int duration, bool inProgress,
            int[] sourceIds, int[] skipIds)
        {
            return Request("GetLinearSchedule", () =>
            {
                TvSchedule schedule;
                DateTime rdt;
                _jsonHandler.GetLinearSchedule(
                    BuildUrl(string.Format("linearschedule/{0}/info", serviceId), CountryCode,
                        "startdate", FormatDate(startTime),
                        "duration", duration.ToString(CultureInfo.InvariantCulture),
                        "inprogress", FormatBool(inProgress),
                        "sourceid", FormatIds(sourceIds)), serviceId, skipIds, out schedule, out rdt);
                return schedule;
            });
        }

        public override TvSchedule GetGridSchedule(int serviceId, DateTime startTime, int duration, int[] sourceIds,
            int[] skipIds)
        {
            return Request("GetGridSchedule", () =>
            {
                TvAiringEx[] airings;
                DateTime rdt;
                _jsonHandler.GetGridSchedule(
                    BuildUrl(string.Format("gridschedule/{0}/info", serviceId), CountryCode,
                        "startdate", FormatDate(startTime),
                        "duration", duration.ToString(CultureInfo.InvariantCulture),
                        "sourceid", FormatIds(sourceIds)), skipIds, out airings, out rdt);
                // The TvSchedule is built here from the airings, and a null airings array is still
                // wrapped.
                return new TvSchedule(serviceId, airings);
            });
        }

        public override List<ChannelImages> GetGridChannelImages(int serviceId, DateTime startTime, int duration)
        {
            return Request("GetGridChannelImages", () =>
            {
                List<ChannelImages> images;
                DateTime rdt;
                // Uses the same gridschedule path as GetGridSchedule, but always asks for channel
                // images and never sends a sourceid filter.
                _jsonHandler.GetGridChannelImages(
                    BuildUrl(string.Format("gridschedule/{0}/info", serviceId), CountryCode,
                        "startdate", FormatDate(startTime),
                        "duration", duration.ToString(CultureInfo.InvariantCulture),
                        "includechannelimages", FormatBool(true)), out images, out rdt);
                return images;
            });
        }

        public override TvProgramDetails GetProgramDetails(int serviceId, string programId, DateTime airingTime)
        {
            return Request("GetProgramDetails", () =>
            {
                TvProgramDetails program;
                DateTime rdt;
                // This method and GetProgramDetailImage share one URL and differ only in which
                // handler method parses the reply.
                _jsonHandler.GetProgramDetails(ProgramDetailsUrl(serviceId, programId, airingTime), programId,
                    out program, out rdt);
                return program;
            });
        }

        public override TvProgramDetails GetProgramDetailImage(int serviceId, string programId, DateTime airingTime)
        {
            return Request("GetProgramDetailImage", () =>
            {
                TvProgramDetails program;
                DateTime rdt;
                _jsonHandler.GetProgramDetailsImage(ProgramDetailsUrl(serviceId, programId, airingTime), programId,
                    out program, out rdt);
                return program;
            });
        }

        public override CelebrityInfo GetCelebrityDetails(string celebrityId)
        {
            return Request("GetCelebrityDetails", () =>
            {
                CelebrityInfo celebrity;
                DateTime rdt;
                // A null celebrityId drops the nameid pair, because BuildUrl skips null values. An
                // empty id is sent as "nameid=".
                _jsonHandler.GetCelebrityInfo(BuildUrl("celebritydetails/info", CountryCode, "nameid", celebrityId),
                    out celebrity, out rdt);
                return celebrity;
            });
        }

        private string ProgramDetailsUrl(int serviceId, string programId, DateTime airingTime)
        {
            // programId is escaped into the path, so a null id becomes an empty segment:
            // "programdetails//info".
            return BuildUrl(string.Format("programdetails/{0}/info", Escape(programId)), CountryCode,
                "serviceid", serviceId.ToString(CultureInfo.InvariantCulture),
                "airingtime", FormatDate(airingTime));
        }

        /// <summary>
        /// Query pairs are given as name, value, name, value...; a null value leaves its pair out.
        /// </summary>
        private string BuildUrl(string path, string countryCode, params string[] query)
        {
            var url = new StringBuilder((BaseUrl ?? string.Empty).TrimEnd('/'));
            url.Append('/').Append(path);
            url.Append("?locale=").Append(Escape(Locale));
            url.Append("&countrycode=").Append(Escape(countryCode));
            // The i + 1 bound means a trailing name without a value is ignored. Names are appended
            // unescaped and only values pass through Escape.
            for (int i = 0; i + 1 < query.Length; i += 2)
            {
                if (query[i + 1] != null)
                {
                    url.Append('&').Append(query[i]).Append('=').Append(Escape(query[i + 1]));
                }
            }
            url.Append("&format=json&apikey=").Append(Escape(ApiKey));
            return url.ToString();
        }

        /// <summary>
        /// The class constraint lets null be returned for any result type. WebException is caught
        /// first so its Status can be inspected; any other exception, such as a parse failure in
        /// the handler, is only logged.
        /// </summary>
        private T Request<T>(string name, Func<T> request) where T : class
        {
            try
            {
                return request();
            }
            catch (WebException ex)
            {
                Debug.WriteLine(string.Format("RoviEpgRestManager.{0}: {1}", name, ex.Message));
                // ProtocolError means the server answered with an error status. Other statuses,
                // such as a timeout or a failed connection, count as no reply, and only those
                // raise InternetIsOut.
                if (ex.Status != WebExceptionStatus.ProtocolError)
                {
                    // No reply from the server at all, as opposed to an error reply.
                    var handler = InternetIsOut;
                    if (handler != null)
                    {
                        handler();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("RoviEpgRestManager.{0}: {1}", name, ex));
            }

            return null;
        }

        private static string Escape(string value)
        {
            // EscapeDataString percent-encodes reserved characters such as '/', '&' and '=', so a
            // value cannot split the path or add query pairs.
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private static string FormatBool(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// UTC in ISO 8601, e.g. 2014-01-09T18:00:00Z.
        /// </summary>
        private static string FormatDate(DateTime time)
        {
            // ToUniversalTime treats a DateTime of Unspecified kind as local, and leaves a Utc one
            // unchanged. So 19:00 local in a UTC+1 zone is sent as T18:00:00Z.
            return time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Comma-separated ids, or null (no filter) for none.
        /// </summary>
        private static string FormatIds(int[] ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return null;
            }
            // For example, {3, 17} gives "3,17". The invariant culture keeps digits and the minus
            // sign the same whatever the current culture.
            return string.Join(",", ids.Select(t => t.ToString(CultureInfo.InvariantCulture)).ToArray());
        }
    }
}
