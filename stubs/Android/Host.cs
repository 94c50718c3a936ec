// Stand-in for Android starting the app: it creates the activity that the manifest marks as
// the launcher ([Activity(MainLauncher = true)]) and calls its lifecycle. On this backend
// Game.Run() blocks inside OnCreate until the game exits; meanwhile the activity resumes each
// time the game's window is activated (see Activity.SetContentView). Then the activity is
// stopped and destroyed, as Android does when the app is closed.
using System;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    public static class Host
    {
        public static void Main()
        {
            Activity activity = Launch();
            activity.Stop();
            activity.Destroy();
        }

        /// <summary>Creates the launcher activity and calls OnCreate(null).</summary>
        public static Activity Launch()
        {
            Type launcher = typeof(Host).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.Create(null);
            return activity;
        }
    }
}
