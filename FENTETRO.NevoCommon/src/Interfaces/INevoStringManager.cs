/*
 * Gives access to the Android context and to string resources looked up by id.
 */
namespace FENTETRO.NevoCommon.Interfaces
{
    public interface INevoStringManager
    {
        Android.Content.Context ApplicationContext { get; }
        string[] GetResourceArray(string id);
        string GetResourceString(string id);
    }
}
