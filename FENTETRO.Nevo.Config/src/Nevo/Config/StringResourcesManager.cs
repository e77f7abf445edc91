namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Static access to localized strings through an injected IStringResources.
    /// </summary>
    public class StringResourcesManager
    {
        private static IStringResources _stringManager;

        /// <summary>
        /// Gets an array of strings to use in a list. If no string resource object has been initialized, returns null.
        /// </summary>
        /// <param name="id">A parent key to get all the strings under.</param>
        public static string[] GetResourceArrayStrings(string id)
        {
            string[] temp = null;
            if (_stringManager != null)
                temp = _stringManager.GetResourceArray(id);
            return temp;
        }

        /// <summary>
        /// Pass a string resource id to retrieve a localized string.
        /// </summary>
        /// <param name="id">The id of the string resource to retrieve.</param>
        public static string GetResourceString(string id)
        {
            string temp = string.Empty;
            if (_stringManager != null)
                temp = _stringManager.GetResourceString(id);
            return temp;
        }

        /// <summary>
        /// Must be called before lookups; until then strings are empty and arrays null.
        /// </summary>
        public static void InitStringManager(IStringResources strMgr)
        {
            _stringManager = strMgr;
        }
    }
}
