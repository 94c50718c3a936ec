/*
 * Holds shared game-wide state. The constructor builds every manager from one Game1 instance and
 * sets the starting states, shadow rectangles and display defaults. setGameScale reads the current
 * display mode and picks the largest whole-number scale that fits the 180 by 320 game area both
 * ways. It then centers that area with offsets and rebuilds the touch buttons, so it needs the
 * input manager the constructor creates. resetDungeon clears the per-run counters and the UI, and
 * Shuffle reorders a list in place with the shared Random.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace EverCrawl
{
    public class Utils
    {
        public System.Random rand;

        public InputManager input;
        public SoundPlayer snd;
        public StorageHandler storage;
        public EffectManager effectManager;
        public PaletteManager paletteManager;
        public SpriteManager spriteManager;
        public ProgressManager progressManager;
        public PlayerClasses playerClasses;
        public ItemClasses itemClasses;
        public UI ui;

        public String gamestate;
        public String toState;
        public String gamemode;

        public SpriteFont standardFont;
        public SpriteFont standardFont_off;
        public SpriteFont largeFont;
        public SpriteFont largeFont_off;
        public SpriteFont blackFont;

        /// <summary>
        /// itemShadow starts at y 11, directly beneath the 11-pixel-tall actorShadow region.
        /// </summary>
        public Rectangle actorShadow;
        public Rectangle itemShadow;

        public int screenshake;

        public int scale;

        public int gameWidth;
        public int gameHeight;

        public int gameDrawOffsetX;
        public int gameDrawOffsetY;

        public Vector2 deviceDimensions;

        public bool gameBeat;

        public int rows;
        public int enemies;
        public int coins;
        public int playerClass;

        public bool shake;
        public bool immortal;
        public bool cooldown;

        public int start;

        Game1 game;

        public Utils(Game1 game)
        {
            this.game = game;

            rand = new System.Random();

            ui = new UI(game);
            input = new InputManager(game);
            snd = new SoundPlayer(game);
            storage = new StorageHandler(game);
            effectManager = new EffectManager(game);
            paletteManager = new PaletteManager(game);
            spriteManager = new SpriteManager(game);
            progressManager = new ProgressManager(game);
            playerClasses = new PlayerClasses(game);
            itemClasses = new ItemClasses(game);

            scale = 1;

            gamestate = "RWTW_START";
            toState = null;

            gamemode = "STANDARD";

            playerClass = 0;

            actorShadow = new Rectangle(0, 0, 26, 11);
            itemShadow = new Rectangle(0, 11, 16, 7);

            screenshake = 0;
            // Overrides the 1 set above, so scale stays 0 until setGameScale runs.
            scale = 0;

            gameWidth = 180;
            gameHeight = 320;

            gameDrawOffsetX = 0;
            gameDrawOffsetY = 0;

            deviceDimensions = Vector2.Zero;

            gameBeat = false;

            shake = true;
            immortal = false;
            cooldown = true;

            start = 0;
        }

        public void setGameScale()
        {
            deviceDimensions.X = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            deviceDimensions.Y = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            int deviceWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            int deviceHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            // Integer division floors each ratio; on a 1080 by 2400 display this gives 6 and 7.
            int scaleX = deviceWidth / gameWidth;
            int scaleY = deviceHeight / gameHeight;

            // Keeps the smaller ratio so the scaled area fits both ways, giving 6 in that example.
            scale = scaleX;
            if (scaleX > scaleY)
            {
                scale = scaleY;
            }

            // Splits the leftover space evenly; for 1080 by 2400 at scale 6 the offsets are 0 and
            // 240.
            gameDrawOffsetX = (deviceWidth - gameWidth * scale) / 2;
            gameDrawOffsetY = (deviceHeight - gameHeight * scale) / 2;

            //Adjust touch button positions according to scale
            input.createTouchButtons();
        }

        /// <summary>
        /// Clears only the per-dungeon counters and the UI; game state, mode and scale are left
        /// unchanged.
        /// </summary>
        public void resetDungeon()
        {
            rows = 0;
            enemies = 0;
            coins = 0;
            ui.reset();
        }

        /// <summary>
        /// Swaps from the back in Fisher-Yates style, altering the caller's list and returning that
        /// same list; lists of zero or one element are untouched.
        /// </summary>
        public List<T> Shuffle<T>(List<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                // Next(0, n) already yields 0 to n-1, so the modulo leaves k as drawn.
                int k = rand.Next(0, n) % n;
                n--;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            return list;
        }
    }
}
