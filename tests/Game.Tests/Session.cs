using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Reflection;
using Android.App;
using EverCrawl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Game.Tests
{
    /// <summary>
    /// A real Game1, initialised and loaded as MonoGame does it, then stepped one fixed 1/60 s
    /// frame at a time (update and draw). Touches reach it through MonoGame's TouchPanel, as the
    /// phone's touch screen feeds it; positions are given in the game's 180x320 coordinates.
    /// </summary>
    public sealed class Session : IDisposable
    {
        static readonly MethodInfo doUpdate = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo doDraw = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        static readonly List<Game1> retired = new List<Game1>();

        public readonly Game1 game;
        TimeSpan total;

        public Session(bool freshSave = true)
        {
            if (freshSave)
                deleteSave();
            gameThread();
            game = new Game1();
            // A fixed seed makes every test's dungeon the same on every run.
            game.utils.rand = new Random(0);
            game.RunOneFrame();
        }

        /// <summary>
        /// Makes this thread MonoGame's game thread, as MonoGame's Android view does when its game
        /// thread starts (Threading.ResetThread, which the desktop build lacks): each test's game
        /// lives on the thread that runs the test.
        /// </summary>
        public static void gameThread()
        {
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Environment.CurrentManagedThreadId);
        }

        public static void deleteSave()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            if (store.FileExists("save.xml"))
                store.DeleteFile("save.xml");
        }

        public Utils utils => game.utils;

        public void tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                total += step;
                var time = new GameTime(total, step);
                doUpdate.Invoke(game, new object[] { time });
                doDraw.Invoke(game, new object[] { time });
            }
        }

        /// <summary>Steps until the condition holds; false if it still doesn't after max frames.</summary>
        public bool until(Func<bool> condition, int max = 1200)
        {
            for (int i = 0; i < max && !condition(); i++)
                tick();
            return condition();
        }

        public void touch(TouchLocationState state, float x, float y)
        {
            TouchScreen.Touch(state, new Vector2(x * utils.scale + utils.gameDrawOffsetX, y * utils.scale + utils.gameDrawOffsetY));
        }

        /// <summary>A finger down for one frame, then lifted.</summary>
        public void tap(float x, float y)
        {
            touch(TouchLocationState.Pressed, x, y);
            tick();
            touch(TouchLocationState.Released, x, y);
            tick();
        }

        /// <summary>A finger held still for the given frames, then lifted.</summary>
        public void hold(float x, float y, int frames)
        {
            touch(TouchLocationState.Pressed, x, y);
            tick(frames);
            touch(TouchLocationState.Released, x, y);
            tick();
        }

        // Centres of the on-screen buttons, in game coordinates (InputManager.createTouchButtons).
        public void navUp() => tap(45, 252);
        public void navDown() => tap(45, 293);
        public void navOk() => tap(128, 274);
        public void navBack() => tap(18, 213);
        public void moveUp() => tap(90, 289);
        public void pause() => tap(162, 15);
        public void classUnlock() => tap(90, 57);

        /// <summary>From the splash through the title screen to the main menu.</summary>
        public void toMainMenu()
        {
            until(() => utils.gamestate == "MAIN");
            tap(90, 160);
            until(() => utils.gamestate == "MAIN_MENU" && utils.toState == null);
        }

        /// <summary>Moves the main menu's cursor from the top to the entry and chooses it.</summary>
        public void choose(int entry)
        {
            for (int i = 0; i < entry; i++)
                navDown();
            navOk();
        }

        /// <summary>Main menu, start, normal, the chosen class: a run until the fade-in ends.</summary>
        public void startRun()
        {
            toMainMenu();
            choose(0);
            navOk();
            navOk();
            until(() => utils.gamestate == "GAME" && utils.toState == null);
        }

        public void Dispose()
        {
            keep(game);
        }

        /// <summary>
        /// Games are never disposed or finalised here, but kept until the process ends: disposing
        /// one quits SDL, after which a later game's window can crash inside GLX, and finalising
        /// one destroys its window from the finaliser's thread.
        /// </summary>
        public static void keep(Game1 game)
        {
            retired.Add(game);
        }
    }
}
