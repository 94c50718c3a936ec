// Stand-in for Android.Views: the game's view and the window attributes the activity sets.
// Nothing on this backend reads them; the window itself is MonoGame's.
using Android.Content;

namespace Android.Views
{
    public enum StatusBarVisibility { }

    public enum LayoutInDisplayCutoutMode { ShortEdges = 1 }

    public class View
    {
        public View(Context context) { }

        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class WindowManagerLayoutParams
    {
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
    }
}
