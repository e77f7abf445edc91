// Stand-in of the Rssdp library's Android resource ids: the app's Resource.Designer.cs sets them to its own
// ids at start, as a Xamarin app does for each library with resources.
namespace Rssdp
{
    public partial class Resource
    {
        public partial class String
        {
            public static int ApplicationName;
            public static int Hello;
        }
    }
}
