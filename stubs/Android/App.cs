// Stand-in for Android's app classes (Android.App): an Activity with the lifecycle, window and
// content view that the game calls, the attribute that marks the launcher activity, and the
// application context. On a phone these come from Android itself.
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        bool shown;

        /// <summary>
        /// The game's view goes on screen here, and with it the touch screen: on this backend the
        /// left mouse button, fed to MonoGame's TouchPanel. From then on the activity resumes
        /// (OnResume) each time the game's window is activated, as Android resumes it each time
        /// it comes to the front.
        /// </summary>
        public void SetContentView(View view)
        {
            if (shown)
                return;
            shown = true;
            TouchScreen.Attach().Activated += (sender, args) => OnResume();
        }

        internal void Create(Bundle bundle) { OnCreate(bundle); }
        internal void Stop() { OnStop(); }
        internal void Destroy() { OnDestroy(); }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public static class GameActivityExtension
    {
        static Activity activity;

        extension(Game)
        {
            /// <summary>The activity that hosts the game, set by AndroidGameActivity.OnCreate.</summary>
            public static Activity Activity { get => activity; set => activity = value; }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
    }
}

namespace Android.Content.Res
{
    /// <summary>The APK's assets: here the files in the app's output directory.</summary>
    public class AssetManager
    {
        public string[] List(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, path);
            if (!Directory.Exists(folder))
                return new string[0];
            return Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleInstance = 3 }

    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
}
