/*
 * Launches the game through Host.Launch on a thread of its own and drives it with real X11 input
 * through the XTest extension: splash to main menu, loss and return of window focus, then a key
 * press that ends it. Here the game runs its own loop rather than being stepped by Session, so
 * waitFor polls conditions in real time, and gameOf reads an activity's private game by
 * reflection.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Android.App;
using Android.Views;
using EverCrawl;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // The X server's test extension: real pointer and key events, as a person at the screen
        // makes them.
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, ulong delay);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint border, ulong borderColour, ulong background);
        [DllImport("libX11.so.6")] static extern int XMapWindow(IntPtr display, IntPtr window);
        [DllImport("libX11.so.6")] static extern int XDestroyWindow(IntPtr display, IntPtr window);

        /// <summary>
        /// Polls every 20 ms until the condition holds or the seconds pass, then returns one last
        /// check.
        /// </summary>
        static bool waitFor(Func<bool> condition, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(20);
            return condition();
        }

        /// <summary>
        /// Null until the activity has made its game.
        /// </summary>
        static Game1 gameOf(Android.App.Activity activity)
        {
            return (Game1)typeof(Activity1).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(activity);
        }

        /// <summary>
        /// Each change is flushed so the X server gets it at once; 150 ms lies between down and up.
        /// </summary>
        static void press(IntPtr display, Action<bool> input)
        {
            input(true);
            XFlush(display);
            Thread.Sleep(150);
            input(false);
            XFlush(display);
        }

        [Fact]
        public void HostLaunchesTheGameFromSplashToMainMenu()
        {
            // Deleting the save makes the launch start from a new profile.
            Session.deleteSave();
            Android.App.Activity activity = null;
            // The game runs on the host's thread, as on the phone.
            Exception failure = null;
            var host = new Thread(() =>
            {
                try
                {
                    // The host thread becomes MonoGame's game thread before launching, and its
                    // game is kept so it is never disposed.
                    Session.gameThread();
                    activity = Host.Launch();
                    Session.keep(gameOf(activity));
                }
                catch (Exception e)
                {
                    // An exception on this thread would not fail the test, so it is kept and given
                    // as the message of the first assert.
                    failure = e;
                }
            });
            host.Start();
            // Waits until the launch fails or Game.Activity is an Activity1 that has made its
            // game.
            Assert.True(waitFor(() => failure != null || Microsoft.Xna.Framework.Game.Activity is Activity1 launched && gameOf(launched) != null), failure?.ToString());
            Game1 game = gameOf(Microsoft.Xna.Framework.Game.Activity);

            Assert.True(waitFor(() => game.utils.gamestate == "MAIN"));
            // IntPtr.Zero opens the display named by the DISPLAY environment variable.
            IntPtr display = XOpenDisplay(IntPtr.Zero);

            // Another window takes the focus; when it goes, the game's window is activated again
            // and the activity resumes, setting the view's full-screen flags again.
            var view = (View)typeof(Activity1).GetField("_view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Microsoft.Xna.Framework.Game.Activity);
            // The flags are cleared so the check after refocus shows the resume set them again.
            view.SystemUiVisibility = 0;
            IntPtr other = XCreateSimpleWindow(display, XDefaultRootWindow(display), 0, 0, 100, 100, 0, 0, 0);
            XMapWindow(display, other);
            XFlush(display);
            Assert.True(waitFor(() => !game.IsActive));
            // While the other window has the focus the flags stay cleared.
            Assert.Equal((StatusBarVisibility)0, view.SystemUiVisibility);
            XDestroyWindow(display, other);
            XFlush(display);
            Assert.True(waitFor(() => game.IsActive && view.SystemUiVisibility == (StatusBarVisibility)5894));
            // Resuming must leave exactly one TouchScreen among the game's components.
            Assert.Single(game.Components, c => c is TouchScreen);

            // Screen -1 puts the pointer on the current screen, at the middle of the device's
            // dimensions.
            XTestFakeMotionEvent(display, -1, (int)game.utils.deviceDimensions.X / 2, (int)game.utils.deviceDimensions.Y / 2, 0);
            press(display, down => XTestFakeButtonEvent(display, 1, down, 0));
            // A click with button 1 leaves the title screen for MAIN_MENU.
            Assert.True(waitFor(() => game.utils.gamestate == "MAIN_MENU"));

            uint escape = XKeysymToKeycode(display, (IntPtr)0xff1b);
            // After this key the game's loop must end, so the host thread returns from Launch with
            // its activity within 30 s.
            press(display, down => XTestFakeKeyEvent(display, escape, down, 0));
            XCloseDisplay(display);
            Assert.True(host.Join(TimeSpan.FromSeconds(30)));
            Assert.IsType<Activity1>(activity);
        }
    }
}
