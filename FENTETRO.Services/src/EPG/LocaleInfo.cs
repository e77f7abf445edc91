namespace FENTETRO.Services.EPG
{
    /// <summary>
    /// One language the listings can be asked in for a country: Locale is the code sent with the
    /// requests (e.g. "fr-CA"), Name the text shown for it.
    /// </summary>
    public class LocaleInfo
    {
        public LocaleInfo(string locale, string name)
        {
            Locale = locale;
            Name = name;
        }

        public string Locale { get; private set; }

        public string Name { get; private set; }
    }
}
