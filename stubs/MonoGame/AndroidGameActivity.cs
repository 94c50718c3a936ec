// Stand-in for MonoGame's Android activity: like MonoGame's own, OnCreate makes this activity
// the game's Game.Activity.
using Android.App;
using Android.OS;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Game.Activity = this;
        }
    }
}
