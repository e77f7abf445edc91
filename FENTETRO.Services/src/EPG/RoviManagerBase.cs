using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG
{
    /// <summary>
    /// What the guide asks of the listings provider, plus the country and language tables the
    /// setup wizard offers. The country and locale chosen with SetCountryLocale go with every
    /// later request.
    /// </summary>
    public abstract class RoviManagerBase
    {
        public const string DefaultCountryCode = "US";
        public const string DefaultLocale = "en-US";

        /// <summary>
        /// Country names by ISO code, in the order the wizard lists them; the first is the
        /// default selection.
        /// </summary>
        private static readonly Dictionary<string, string> _countryCodes = new Dictionary<string, string>
        {
            {"United States", "US"},
            {"Canada", "CA"},
            {"United Kingdom", "GB"},
            {"Germany", "DE"},
            {"France", "FR"},
            {"Spain", "ES"}
        };

        /// <summary>
        /// Languages the listings can be asked in per country; the first is the country's default.
        /// </summary>
        private static readonly Dictionary<string, LocaleInfo[]> _locales = new Dictionary<string, LocaleInfo[]>
        {
            {"US", new[] {new LocaleInfo("en-US", "English"), new LocaleInfo("es-US", "Spanish")}},
            {"CA", new[] {new LocaleInfo("en-CA", "English"), new LocaleInfo("fr-CA", "French")}},
            {"GB", new[] {new LocaleInfo("en-GB", "English")}},
            {"DE", new[] {new LocaleInfo("de-DE", "German")}},
            {"FR", new[] {new LocaleInfo("fr-FR", "French")}},
            {"ES", new[] {new LocaleInfo("es-ES", "Spanish")}}
        };

        /// <summary>
        /// Words looked for in a listing's category, then its subcategory, in this order; the
        /// first hit decides.
        /// </summary>
        private static readonly KeyValuePair<string, ProgramCategory>[] _categoryWords =
        {
            new KeyValuePair<string, ProgramCategory>("movie", ProgramCategory.Movies),
            new KeyValuePair<string, ProgramCategory>("film", ProgramCategory.Movies),
            new KeyValuePair<string, ProgramCategory>("news", ProgramCategory.News),
            new KeyValuePair<string, ProgramCategory>("sport", ProgramCategory.Sports),
            new KeyValuePair<string, ProgramCategory>("child", ProgramCategory.ChildrenFamily),
            new KeyValuePair<string, ProgramCategory>("kids", ProgramCategory.ChildrenFamily),
            new KeyValuePair<string, ProgramCategory>("family", ProgramCategory.ChildrenFamily),
            new KeyValuePair<string, ProgramCategory>("lifestyle", ProgramCategory.Lifestyle),
            new KeyValuePair<string, ProgramCategory>("music", ProgramCategory.Music),
            new KeyValuePair<string, ProgramCategory>("adult", ProgramCategory.Adult)
        };

        private string _countryCode = DefaultCountryCode;
        private string _locale = DefaultLocale;

        public static Dictionary<string, string> RoviCountryCodes
        {
            get { return _countryCodes; }
        }

        public string CountryCode
        {
            get { return _countryCode; }
        }

        public string Locale
        {
            get { return _locale; }
        }

        /// <summary>
        /// Case-insensitive; null when the code is not one of RoviCountryCodes.
        /// </summary>
        public static string GetCountryNameByCode(string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))
            {
                return null;
            }

            foreach (var pair in _countryCodes)
            {
                if (string.Equals(pair.Value, countryCode, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Sorts a listing into the guide's categories. No category at all gives None, a category
        /// the guide has no filter for gives Other.
        /// </summary>
        public static ProgramCategory GetProgramCategory(string category, string subcategory)
        {
            if (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(subcategory))
            {
                return ProgramCategory.None;
            }

            foreach (var text in new[] {category, subcategory})
            {
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                string lower = text.ToLowerInvariant();
                foreach (var word in _categoryWords)
                {
                    if (lower.Contains(word.Key))
                    {
                        return word.Value;
                    }
                }
            }

            return ProgramCategory.Other;
        }

        /// <summary>
        /// An unknown country gives an empty list.
        /// </summary>
        public LocaleInfo[] GetLanguages(string countryCode)
        {
            LocaleInfo[] locales;
            if (!string.IsNullOrEmpty(countryCode) && _locales.TryGetValue(countryCode.ToUpperInvariant(), out locales))
            {
                return locales.ToArray();
            }

            return new LocaleInfo[0];
        }

        /// <summary>
        /// Selects the country for the following requests and its default language. An empty
        /// code selects the default country.
        /// </summary>
        public void SetCountryLocale(string countryCode)
        {
            string code = string.IsNullOrEmpty(countryCode) ? DefaultCountryCode : countryCode.ToUpperInvariant();
            LocaleInfo[] locales = GetLanguages(code);

            _countryCode = code;
            _locale = locales.Length > 0 ? locales[0].Locale : DefaultLocale;
            Debug.DebugWriteLine(string.Format("RoviManagerBase: country {0}, locale {1}", _countryCode, _locale));
        }

        /// <summary>
        /// The services (providers) serving a postal code, grouped by their type (Cable,
        /// Satellite, ...). Never null.
        /// </summary>
        public abstract IDictionary<string, List<Service>> GetServices(string countryCode, string postalCode);

        public abstract List<TvChannel> GetServiceDetails(int serviceId, bool includeChannelImages);

        public abstract TvSchedule GetLinearSchedule(int serviceId, DateTime startTime, int duration, bool inProgress,
            int[] sourceIds, int[] skipIds);

        public abstract TvSchedule GetGridSchedule(int serviceId, DateTime startTime, int duration, int[] sourceIds,
            int[] skipIds);

        public abstract List<ChannelImages> GetGridChannelImages(int serviceId, DateTime startTime, int duration);

        public abstract TvProgramDetails GetProgramDetails(int serviceId, string programId, DateTime airingTime);

        public abstract TvProgramDetails GetProgramDetailImage(int serviceId, string programId, DateTime airingTime);

        public abstract CelebrityInfo GetCelebrityDetails(string celebrityId);
    }
}
