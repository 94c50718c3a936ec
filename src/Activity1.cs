/*
 * Hosts the game on Android: it creates Game1, takes the View the game registers in its services,
 * shows that view with fixed system-UI flags and starts the game loop. Resume re-applies the flags
 * and the view, and destruction ends the process.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using Android.Gms.Ads.Interstitial;
using Xamarin.Essentials;

namespace EverCrawl
{
    /// <summary>
    /// Because these configuration changes are listed, Android passes them to the running activity
    /// instead of recreating it.
    /// </summary>
    [Activity(
        Label = "@string/app_name",
        MainLauncher = true,
        Icon = "@drawable/icon",
        AlwaysRetainTaskState = true,
        LaunchMode = Android.Content.PM.LaunchMode.SingleInstance,
        Theme = "@android:style/Theme.NoTitleBar",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard 
        | Android.Content.PM.ConfigChanges.KeyboardHidden 
        | Android.Content.PM.ConfigChanges.Orientation
        | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
    {
        private Game1 _game;
        private View _view;

        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            _game = new Game1();
            // If the game has registered no View service, a plain View is used, so SetContentView
            // always gets a view.
            _view = _game.Services.GetService(typeof(View)) as View ?? new View(this);
            Xamarin.Essentials.Platform.Init(this, bundle);

            // LayoutInDisplayCutoutMode exists from API level 28, which is why the version check
            // is needed; ShortEdges lets the view extend into the cutout area.
            if ((int)Build.VERSION.SdkInt >= 28)
            {
                Window.Attributes.LayoutInDisplayCutoutMode = Android.Views.LayoutInDisplayCutoutMode.ShortEdges;
            }

            
            
            _view.SystemUiVisibility = (StatusBarVisibility)5894;
            SetContentView(_view);
            _game.Run();
        }
        protected override void OnResume()
        {
            base.OnResume();
            _view.SystemUiVisibility = (StatusBarVisibility)5894;
            SetContentView(_view);
        }
        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            
            // Killing this app's own process after teardown means static state, such as
            // AdManager's fields, does not carry over into a later launch.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
