/*
 * Runs the game's main loop on the Microsoft.Xna.Framework Game class. The constructor creates the
 * shared Utils, Dungeon and Transition objects. Initialize and LoadContent prepare palettes,
 * classes, storage, assets and ads. Update drives a string-keyed state machine: a request in
 * utils.toState plays a two-phase transition, and otherwise the current utils.gamestate handles
 * its own input. Draw renders the scene and UI into the integer-scaled gamespace target,
 * optionally masks it with a blindness effect, then copies it to the screen through the palette
 * shader with any screen-shake offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace EverCrawl
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Game
    {
        public const int tileSize = 32;

        private GraphicsDeviceManager _graphics;
        private SpriteBatch _spriteBatch;

        //---- SPRITES ----//
        private Texture2D tex; //---- TEST SPRITE
        /// <summary>
        /// Full-screen image drawn only in the MAIN state, at layer depth 0.9 behind everything
        /// else in its batch.
        /// </summary>
        private Texture2D splash; //---- SPLASH SCREEN
        /// <summary>
        /// Full-screen image shown in both the RWTW_START and RWTW states.
        /// </summary>
        private Texture2D galvivik; //---- GALVIVIK SCREEN
        /// <summary>
        /// Four-frame animation drawn into BlindView; the resulting image becomes the "mask"
        /// parameter of blindEffect.
        /// </summary>
        private AniSprite blindCircle;
        /// <summary>
        /// Drawn through blindEffect at (0,30) while the player has ailment 1, covering the dungeon
        /// but not the UI.
        /// </summary>
        private Texture2D blindCanvas;
        //-----------------//

        public Dungeon dungeon;
        public Utils utils;

        //---- SHADERS ----//
        private Effect colorizer;
        private Effect blindEffect;
        //-----------------//

        //---- RENDER TARGETS ----//
        private RenderTarget2D gamespace;
        /// <summary>
        /// Created the first frame the blind pass runs, at a fixed unscaled 180×196, then reused
        /// for the rest of the run without being resized.
        /// </summary>
        private RenderTarget2D BlindView;
        //------------------------//

        //---- Screen Effect VALUES ----//
        private int shakeOffsetX;
        /// <summary>
        /// Added to the final gamespace draw position. updateScreenShake sets at most one of the
        /// two offsets at a time, to ±10 or ±20.
        /// </summary>
        private int shakeOffsetY;
        //------------------------------//

        //---- Transition VALUES ----//
        private Transition transition;
        //---------------------------//

        //---- GAME VALUES ----//
        public int profileGold;
        //---------------------//

        private bool rwtwsnd;

        /// <summary>
        /// Set at the end of Initialize so OnActivated repeats the purchase check and ad loading
        /// only after the first round has run.
        /// </summary>
        private bool isInitialized;

        public Game1()
        {
            // Fullscreen is requested on this manager before Initialize, so the graphics device is
            // created with it.
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            // utils is built before dungeon; both receive this game instance.
            utils = new Utils(this);
            dungeon = new Dungeon(this);
            transition = new Transition();
            profileGold = 0;
            shakeOffsetX = 0;
            shakeOffsetY = 0;

            _graphics.IsFullScreen = true;

            // Makes the "rwtw" sound play only once, on the first RWTW_START update.
            rwtwsnd = false;

            isInitialized = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // These run before base.Initialize, which calls LoadContent. As a result, the
            // playerClasses and itemClasses load calls there always follow their init calls here.
            utils.paletteManager.init();
            utils.playerClasses.init();
            utils.itemClasses.init();
            utils.storage.load();
            base.Initialize();

            // AdCheck is async void and is not awaited, so the ad loads below can start before the
            // purchase result sets AdManager.activeAd.
            AdCheck();

            AdManager.loadInterstitialAd();
            AdManager.loadRewardedAd();

            isInitialized = true;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            _spriteBatch = new SpriteBatch(GraphicsDevice);

            //---- SPRITE TESTER ----//
            tex = Content.Load<Texture2D>("Graphics/test_asset");
            splash = Content.Load<Texture2D>("Graphics/keyart");
            galvivik = Content.Load<Texture2D>("Graphics/galvivik_final");
            //-----------------------//

            colorizer = Content.Load<Effect>("Shaders/Palette");
            blindEffect = Content.Load<Effect>("Shaders/Blind");
            // The frame count of 4 matches the frame count that Update passes to UpdateFrame.
            blindCircle = new AniSprite( Vector2.Zero, Content.Load<Texture2D>("Graphics/Interface/blind_circle") );
            blindCircle.setFrameCount(4);
            blindCanvas = Content.Load<Texture2D>("Graphics/Interface/blind_canvas");

            //---- FONTS ----//
            utils.spriteManager.load(Content);
            utils.effectManager.load(Content);
            utils.standardFont = Content.Load<SpriteFont>("Graphics/Interface/Font_sm");
            utils.standardFont_off = Content.Load<SpriteFont>("Graphics/Interface/Font_sm_off");
            utils.largeFont = Content.Load<SpriteFont>("Graphics/Interface/Font_lg");
            utils.largeFont_off = Content.Load<SpriteFont>("Graphics/Interface/Font_lg_off");
            utils.blackFont = Content.Load<SpriteFont>("Graphics/Interface/Font_black");
            // A negative spacing pulls each glyph of this font one pixel closer to the previous
            // one.
            utils.blackFont.Spacing = -1f;
            utils.snd.load(Content);
            //---------------//
            utils.ui.load(Content);
            // Class data loads after the sprite, sound and UI managers have loaded their content.
            utils.playerClasses.load();
            utils.itemClasses.load();
            transition.load(Content);

            dungeon.load(Content);
        }

        /// <summary>
        /// Each time the window regains focus, the purchase is checked again and both ad types are
        /// reloaded.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);

            if (isInitialized)
            {
                AdCheck();

                AdManager.loadInterstitialAd();
                AdManager.loadRewardedAd();
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Elapsed seconds since the last update; every per-frame update below receives this
            // value.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Input state is refreshed first, and releaseButtons runs after all other updates, so
            // every state handler reads the same input snapshot this frame.
            utils.input.updateState();
            utils.snd.updateVolumes();

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                Exit();
            }

            //---- SCALE CHECK/UPDATE ----//
            if (((utils.deviceDimensions.X != GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                || (utils.deviceDimensions.Y != GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
            )
            {
                // Runs whenever the stored device size differs from the current display mode,
                // including the first frame. gamespace is rebuilt at game size times scale; for
                // example, a 180-wide game at scale 4 gets a 720-pixel-wide target.
                utils.setGameScale();
                gamespace?.Dispose();
                gamespace = new RenderTarget2D(GraphicsDevice, utils.gameWidth * utils.scale, utils.gameHeight * utils.scale);
            }

            //---- STATE CHANGING ----//
            if (utils.toState != null)
            {
                //---- IF CHANGING STATE STOP MUSIC ----//
                if (utils.snd.isBGM())
                {
                    // Background music stops and the music bank is cleared every frame that a
                    // state change is pending and music is playing.
                    utils.snd.stopBGM();
                    utils.snd.clearMusicBank();
                }

                if (!transition.isActive())
                {
                    // The first pending frame only starts the transition. Updating begins on the
                    // next frame.
                    transition.toggle();
                }
                else
                {
                    // The transition runs in two phases. When the first phase finishes with getOn
                    // true, the state switches and toggle starts the second phase. When the second
                    // phase finishes, the request is completed.
                    transition.update(dt);

                    //---- IF TRANSITION OUT DONE, SWITCH STATE ----//
                    if (transition.getDone())
                    {
                        //---- IF TRANSITION OUT IS OFF, TURN IT BACK ON ----//
                        if (transition.getOn())
                        {
                            //---- CHANGING TO A DUNGEON ----//
                            if (utils.toState == "GAME")
                            {
                                // utils.gamestate still holds the old state at this point, so the
                                // ad check below tests where the player came from. A dungeon
                                // entered from MAIN_MENU, or in tutorial mode, shows no
                                // interstitial.
                                utils.resetDungeon();
                                dungeon.reset();
                                if (utils.gamestate != "MAIN_MENU" && utils.gamemode != "TUTORIAL")
                                {
                                    AdManager.showInterstitialAd();
                                }
                                
                            }
                            //---- CHANGING *FROM* DUNGEON ----//
                            else if (utils.toState == "MAIN" && utils.gamemode != "TUTORIAL")
                            {
                                AdManager.showInterstitialAd();
                            }
                            // The state switch happens while the first phase has just completed,
                            // before the second phase begins.
                            utils.gamestate = utils.toState;
                            transition.toggle();
                        }
                        //---- STOPPING TRANSITION ----//
                        else
                        {
                            //---- DUNGEON MUSIC ----//
                            if (utils.toState == "GAME")
                            {
                                // Dungeon music starts only after the second phase ends. The track
                                // is picked by the dungeon's current biome, which dungeon.reset
                                // set in the first phase.
                                utils.snd.triggerBGM(utils.snd.getTrack(dungeon.biome), true);
                                if (utils.gamemode == "TUTORIAL")
                                {
                                    utils.ui.openTutorial("evercrawl", "welcome to evercrawl\nthis tutorial will teach you \nthe very basics of the game\nto help get you started.\n\n use the arrow buttons to\nwalk forward to the next\ntutorial tile.\n\n\ntap and hold to continue", "ANYWHERE" );
                                }
                            }

                            //---- BACK TO GENERAL MUSIC ----//
                            if (utils.toState == "MAIN" || utils.toState == "MAIN_MENU")
                            {
                                // Any return to MAIN or MAIN_MENU forces the mode back to
                                // STANDARD.
                                utils.gamemode = "STANDARD"; //---- LEAVING GALVIVIK IF AP TRIGGERED
                                utils.snd.triggerBGM("EverCrawl", true);
                            }
                            // Clearing the request ends transition handling; later frames take the
                            // state-persistence branch.
                            utils.toState = null;
                        }
                    }
                }
            }
            //---- STATE PERSISTANCE ----//
            else
            {
                //---- MAIN INTRO SCREEN ----//
                if (utils.gamestate == "MAIN")
                {
                    // Any tap on the splash moves straight to MAIN_MENU without a transition,
                    // after discarding current buttons and resetting the MAIN menu.
                    if( utils.input.checkInput( "ANYWHERE" ) )
                    {
                        utils.input.trashButtons();
                        utils.ui.resetMenu("MAIN");
                        utils.gamestate = "MAIN_MENU";
                    }
                }
                //---- START OF GALVIVIK ----//
                else if (utils.gamestate == "RWTW_START")
                {
                    if (!rwtwsnd)
                    {
                        rwtwsnd = true;
                        utils.snd.playSnd("rwtw");
                    }
                    // TotalGameTime counts from the start of the game, not from entering this
                    // state. The state therefore moves to MAIN once the game has run two seconds
                    // in total, and it keeps moving there on every frame after that.
                    if (gameTime.TotalGameTime.TotalSeconds >= 2)
                    {
                        utils.gamestate = "MAIN";
                        utils.snd.triggerBGM("EverCrawl", true);
                    }
                }
                //---- GALVIVIK GAME-MODE ----//
                else if (utils.gamestate == "RWTW")
                {
                    if (utils.input.checkInput("ANYWHERE"))
                    {
                        utils.snd.playSnd("transition", "REPLACE");
                        // Setting toState rather than gamestate sends this exit through the
                        // transition, unlike the splash screen's direct switch.
                        utils.toState = "MAIN_MENU";
                        utils.input.trashButtons();
                        utils.ui.resetMenu("MAIN");
                    }
                }
                //---- DUNGEON ----//
                else if (utils.gamestate == "GAME" || utils.gamestate == "PAUSED")
                {
                    //---- PAUSE GAME ----//
                    if( utils.input.checkInput( "PAUSE" ) && !utils.ui.isOpenTutorial() )
                    {
                        // PAUSE toggles between GAME and PAUSED, pausing or resuming the music to
                        // match. It is ignored while a tutorial is open.
                        if (utils.gamestate == "GAME")
                        {
                            utils.snd.playSnd("pause");
                            utils.ui.resetMenu("PAUSE");
                            utils.gamestate = "PAUSED";
                            utils.snd.pauseBGM();
                        }
                        else
                        {
                            utils.gamestate = "GAME";
                            utils.snd.resumeBGM();
                        }
                    }

                    // The blind circle keeps animating in both GAME and PAUSED.
                    blindCircle.UpdateFrame(dt, true, 4, 10);
                }

                //---- UPDATE UI ----//
                utils.ui.Update(dt);

                //---- UPDATE DUNGEON ----//
                if (utils.gamestate == "GAME")
                {
                    // Only the GAME state advances the dungeon, so PAUSED freezes it while the UI
                    // above still updates.
                    dungeon.update(dt);
                }
            }

            //---- Update Effect Manager ----//
            utils.effectManager.update(dt);
            // Effects, sprites and screen shake update every frame, including frames spent in a
            // transition.
            utils.spriteManager.update(dt);
            updateScreenShake();

            base.Update(gameTime);
            utils.input.releaseButtons();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            //---- COLORIZER UPDATE ----//
            Color[] pal = utils.paletteManager.activePalette;
            // Each of the four palette colors is passed as three 0–1 floats; for example, a red
            // byte of 128 becomes about 0.502. activePalette must hold at least four colors.
            colorizer.Parameters["colorA_r"].SetValue(pal[0].R / 255f);
            colorizer.Parameters["colorA_g"].SetValue(pal[0].G / 255f);
            colorizer.Parameters["colorA_b"].SetValue(pal[0].B / 255f);
            colorizer.Parameters["colorB_r"].SetValue(pal[1].R / 255f);
            colorizer.Parameters["colorB_g"].SetValue(pal[1].G / 255f);
            colorizer.Parameters["colorB_b"].SetValue(pal[1].B / 255f);
            colorizer.Parameters["colorC_r"].SetValue(pal[2].R / 255f);
            colorizer.Parameters["colorC_g"].SetValue(pal[2].G / 255f);
            colorizer.Parameters["colorC_b"].SetValue(pal[2].B / 255f);
            colorizer.Parameters["colorD_r"].SetValue(pal[3].R / 255f);
            colorizer.Parameters["colorD_g"].SetValue(pal[3].G / 255f);
            colorizer.Parameters["colorD_b"].SetValue(pal[3].B / 255f);

            // Every clear in this method uses the first palette color.
            GraphicsDevice.Clear(pal[0]);

            //---- BLINDNESS EFFECT ----//
            if (utils.gamestate == "GAME")
            {
                // Ailment 1 triggers the blind pass. The mask is drawn unscaled into BlindView,
                // with the circle placed at the player's draw position offset by (−12, −38).
                if (dungeon.getPlayer().getLife().hasAilment(1))
                {
                    if (BlindView == null)
                    {
                        BlindView = new RenderTarget2D(GraphicsDevice, 180, 196);
                    }
                    GraphicsDevice.SetRenderTarget(BlindView);
                    GraphicsDevice.Clear(Color.Transparent);
                    _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                        SamplerState.PointClamp, null, null, null, null);

                    blindCircle.DrawFrame(_spriteBatch, new Vector2(dungeon.getPlayer().getDrawPos().X - 12, dungeon.getPlayer().getDrawPos().Y - 38), 0);

                    _spriteBatch.End();
                    // The mask texture is read by blindEffect when blindCanvas is drawn later in
                    // this frame.
                    blindEffect.Parameters["mask"].SetValue(BlindView);
                }
            }

            //---- DRAW TO GAMESPACE ----//
            GraphicsDevice.SetRenderTarget(gamespace);
            // Everything up to the final pass is drawn into gamespace, scaled by getTransform.
            GraphicsDevice.Clear(pal[0]);

            _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                SamplerState.PointClamp, null, null, null, getTransform());

            //---- DRAW SPLASH ----//
            if (utils.gamestate == "MAIN")
            {
                _spriteBatch.Draw(splash, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
            }
            //---- GALVIVIK ----//
            else if (utils.gamestate == "RWTW_START" || utils.gamestate == "RWTW")
            {
                _spriteBatch.Draw(galvivik, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
            }
            else if (utils.gamestate != "MAIN" && utils.gamestate != "MAIN_MENU")
            {
                dungeon.draw(_spriteBatch);
                //----- SORT ANIMATED SPRITES BY COOR -----//
                utils.effectManager.draw(_spriteBatch);
            }

            _spriteBatch.End();

            //---- DRAW BLIND EFFECT BEHIND UI ----//
            if (utils.gamestate == "GAME")
            {
                // This separate batch runs after the scene batch ends and before the UI batch
                // starts, which places the blind overlay between the two.
                if (dungeon.getPlayer().getLife().hasAilment(1))
                {
                    _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                    SamplerState.PointClamp, null, null, blindEffect, getTransform());
                    _spriteBatch.Draw(blindCanvas, new Vector2(0, 30), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    _spriteBatch.End();
                }
            }
            //---- DRAW OVER GAMESPACE ----//
            _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                SamplerState.PointClamp, null, null, null, getTransform());

            //----- UI -----//
            utils.ui.draw(_spriteBatch);
            //----- DRAW TRANSITION -----//
            transition.draw(_spriteBatch);
            //---- HUD EFFECTS ----//
            utils.effectManager.drawHUD(_spriteBatch);

            // UI, transition and HUD effects share one batch, ordered by each call's layer depth
            // under BackToFront sorting.
            _spriteBatch.End();

            //---- DRAW TO BACK BUFFER ----//
            GraphicsDevice.SetRenderTarget(null);
            // Final pass: gamespace is drawn to the back buffer.
            GraphicsDevice.Clear(pal[0]);

            // The colorizer is applied only here, so the scene, blind overlay and UI are all
            // recolored together from the palette values set above.
            _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend,
                SamplerState.PointClamp, null, null, colorizer, null);
            // gamespace is already at full scale, so it is drawn unscaled at the game offset plus
            // the shake offset.
            _spriteBatch.Draw(gamespace, new Vector2(utils.gameDrawOffsetX + shakeOffsetX, utils.gameDrawOffsetY + shakeOffsetY), Color.White);
            _spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Scales game pixels by the integer scale only; the translation and rotation terms are
        /// identity.
        /// </summary>
        public Matrix getTransform()
        {
            // Every batch that draws into gamespace uses this matrix. The z scale of 1 leaves
            // layer depth untouched.
            return
            Matrix.Identity *
            Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateRotationZ(0) * Matrix.CreateScale(new Vector3(utils.scale, utils.scale, 1)) * 
            Matrix.CreateTranslation(new Vector3(0, 0, 0));
        }

        /// <summary>
        /// Each shake step takes two frames. A frame with both offsets at zero picks a random
        /// direction and uses one count of utils.screenshake; the next frame returns both offsets
        /// to zero. For example, a count of 8 gives two steps at 20 (counts 8 and 7), then six at
        /// 10, over 16 frames. While utils.shake is false, the offsets are left as they are.
        /// </summary>
        private void updateScreenShake()
        {
            if (utils.shake)
            {
                if (utils.screenshake > 0)
                {
                    if (shakeOffsetX == 0 && shakeOffsetY == 0)
                    {
                        // Next(0, 4) returns 0–3, so exactly one of the four branches below sets
                        // an offset.
                        int dir = utils.rand.Next(0, 4);
                        if (utils.screenshake > 6)
                        {
                            if (dir == 0)
                            {
                                shakeOffsetX = 20;
                            }
                            else if (dir == 1)
                            {
                                shakeOffsetX = -20;
                            }
                            else if (dir == 2)
                            {
                                shakeOffsetY = 20;
                            }
                            else if (dir == 3)
                            {
                                shakeOffsetY = -20;
                            }
                        }
                        else
                        {
                            if (dir == 0)
                            {
                                shakeOffsetX = 10;
                            }
                            else if (dir == 1)
                            {
                                shakeOffsetX = -10;
                            }
                            else if (dir == 2)
                            {
                                shakeOffsetY = 10;
                            }
                            else if (dir == 3)
                            {
                                shakeOffsetY = -10;
                            }
                        }
                        utils.screenshake--;
                    }
                    else
                    {
                        shakeOffsetX = 0;
                        shakeOffsetY = 0;
                    }
                }
                else
                {
                    shakeOffsetX = 0;
                    shakeOffsetY = 0;
                }
            }
        }

        /// <summary>
        /// The result is awaited on the purchase helper. 1 turns ads off and −1 turns them on, each
        /// followed by a storage save. Any other value leaves AdManager.activeAd unchanged and
        /// skips the save.
        /// </summary>
        public async void AdCheck()
        {
            //PURCHASE SYSTEM
            int check = await IAPManager.checkPurchase("ec_remove_ads");
            //-1 = NO PURCHASE
            //1 = PURCHASED
            if( check == 1 )
            {
                AdManager.activeAd = false;
                utils.storage.save();
            }
            else if( check == -1 )
            {
                AdManager.activeAd = true;
                utils.storage.save();
            }
        }
    }
}
