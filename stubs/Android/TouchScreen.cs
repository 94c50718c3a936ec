// Stand-in for the phone's touch screen. DesktopGL feeds MonoGame's TouchPanel nothing, so
// this component turns the left mouse button into one finger each frame: Pressed when it goes
// down, Moved while it is held and moving, Released when it comes up. TouchPanel.AddEvent is
// internal (MonoGame's Android code calls it), so it is reached by reflection.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.App
{
    public class TouchScreen : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        bool down;
        Vector2 last;

        TouchScreen(Game game) : base(game) { }

        /// <summary>Adds the touch screen to the running game and returns the game.</summary>
        internal static Game Attach()
        {
            var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            game.Components.Add(new TouchScreen(game));
            return game;
        }

        /// <summary>Hands one touch event to the TouchPanel, as the phone's system does.</summary>
        public static void Touch(TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { 0, state, position });
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            var position = new Vector2(mouse.X, mouse.Y);
            bool pressed = mouse.LeftButton == ButtonState.Pressed;
            if (pressed && !down)
                Touch(TouchLocationState.Pressed, position);
            else if (pressed && position != last)
                Touch(TouchLocationState.Moved, position);
            else if (!pressed && down)
                Touch(TouchLocationState.Released, position);
            down = pressed;
            last = position;
        }
    }
}
