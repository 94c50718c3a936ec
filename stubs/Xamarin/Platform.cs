// Stand-in for Xamarin.Essentials.Platform.Init, which wires the library to the activity on
// Android; the package's desktop build has no Platform class, and nothing else of it is used.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
    }
}
