/*
 * Owns the game's short-lived sprite animations and floating text, kept in two lists: world
 * effects and HUD effects. Callers request an effect by string ID through addEffect, addTextEffect
 * or addEffectHUD. Each ID maps to a sheet, frame count, frame rate, frame size and row; an
 * unknown ID adds nothing. update advances both lists and then removes the effects that flagged
 * themselves finished. draw and drawHUD render the two lists separately, and scroll shifts only
 * world effects. load must run before any effect is added, because each Effect receives its sheet
 * when it is created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EverCrawl
{
    public class EffectManager
    {
        private Texture2D effects;
        private Texture2D effectsOther;
        private Texture2D effectsText;
        private Texture2D effectsHUD;
        private Texture2D criticalFlash;
        private Texture2D ballSplash;
        private Texture2D rockFall;
        private Texture2D knightSkill;

        /// <summary>
        /// World effects, which draw renders and scroll moves, and HUD effects, which drawHUD
        /// renders and scroll never touches.
        /// </summary>
        private List<Effect> activeEffects, hudEffects;
        /// <summary>
        /// Effects that finished during update. Removal is deferred because effects flag themselves
        /// while the lists are being enumerated, and changing a List during foreach throws.
        /// </summary>
        private List<Effect> toRemove;
        /// <summary>
        /// A single text renderer shared by every text effect; each draw sets its text just before
        /// drawing.
        /// </summary>
        private Font f;

        protected Game1 game;

        public EffectManager(Game1 game)
        {
            activeEffects = new List<Effect>();
            hudEffects = new List<Effect>();
            toRemove = new List<Effect>();
            f = new Font();
            this.game = game;
        }

        public void load(ContentManager Content)
        {
            effects = Content.Load<Texture2D>("Graphics/Effects/effects_32");
            effectsOther = Content.Load<Texture2D>("Graphics/Effects/effects_other");
            effectsText = Content.Load<Texture2D>("Graphics/Effects/effects_text");
            criticalFlash = Content.Load<Texture2D>("Graphics/Effects/critical_flash");
            ballSplash = Content.Load<Texture2D>("Graphics/Effects/ball_splash");
            rockFall = Content.Load<Texture2D>("Graphics/Effects/rockfall");
            effectsHUD = Content.Load<Texture2D>("Graphics/Effects/effects_hud");
            knightSkill = Content.Load<Texture2D>("Graphics/Effects/knight_skill");
        }

        public void update(float elapsed)
        {
            foreach(Effect e in activeEffects)
            {
                e.update(elapsed);
            }

            foreach (Effect e in hudEffects)
            {
                e.update(elapsed);
            }

            // Both lists are checked because removeEffect does not record which list an effect
            // came from.
            foreach (Effect e in toRemove)
            {
                if (activeEffects.Contains(e))
                {
                    activeEffects.Remove(e);
                }

                if (hudEffects.Contains(e))
                {
                    hudEffects.Remove(e);
                }
            }

            // Cleared so that finished effects are not looked up again on the next frame.
            toRemove.Clear();
        }

        public void draw(SpriteBatch batch)
        {
            foreach (Effect e in activeEffects)
            {
                e.draw(batch, f, game.utils.blackFont);
            }
        }

        public void drawHUD(SpriteBatch batch)
        {
            foreach (Effect e in hudEffects)
            {
                e.draw(batch, f, game.utils.blackFont);
            }
        }

        /// <summary>
        /// The arguments after pos are frame count, frames per second, depth, frame width and
        /// height, sheet row, and sheet. For example, SLASH plays 3 frames at 12 fps from 55x56
        /// cells of effectsOther. PLAYER_DUST_LEFT and PLAYER_DUST_RIGHT share row 1 and differ
        /// only by the flip that Effect applies.
        /// </summary>
        public void addEffect(String ID, Vector2 pos, float depth)
        {
            if(ID == "PLAYER_DUST_UP")
            {
                activeEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 32, 32, 0, effects));
            }
            else if(ID == "PLAYER_DUST_LEFT" || ID == "PLAYER_DUST_RIGHT")
            {
                activeEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 32, 32, 1, effects));
            }
            else if (ID == "ITEM_AUTOPICK")
            {
                activeEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 32, 32, 2, effects));
            }
            else if (ID == "SLASH")
            {
                activeEffects.Add(new Effect(this, ID, pos, 3, 12, depth, 55, 56, 0, effectsOther));
            }
            else if (ID == "BIGSLASH")
            {
                activeEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 67, 56, 6, effectsOther));
            }
            else if (ID == "ENEMY_DEAD")
            {
                activeEffects.Add(new Effect(this, ID, pos, 8, 12, depth, 55, 56, 3, effectsOther));
            }
            else if (ID == "SPLASH")
            {
                activeEffects.Add(new Effect(this, ID, pos, 8, 12, depth, 24, 56, 5, effectsOther));
            }
            else if (ID == "MISS")
            {
                // MISS is a text effect: hold 20 and the text "miss" make it rise and linger
                // rather than animate.
                activeEffects.Add(new Effect(this, ID, pos, 1, 1, depth, 23, 8, 0, effectsText, 20, "miss"));
            }
            else if (ID == "CRITICAL")
            {
                activeEffects.Add(new Effect(this, ID, pos, 7, 16, depth, 67, 67, 0, criticalFlash));
            }
            else if (ID == "BALL_SPLASH")
            {
                activeEffects.Add(new Effect(this, ID, pos, 6, 16, depth, 69, 63, 0, ballSplash));
            }
            else if (ID == "POISON_DUST")
            {
                // Poison dust is raised 22 px above the given position.
                activeEffects.Add(new Effect(this, ID, new Vector2(pos.X, pos.Y - 22), 7, 8, depth, 32, 32, 3, effects));
            }
            else if (ID == "INK")
            {
                activeEffects.Add(new Effect(this, ID, new Vector2(pos.X, pos.Y), 5, 12, depth, 32, 32, 4, effects));
            }
            else if (ID == "FALL")
            {
                activeEffects.Add(new Effect(this, ID, new Vector2(pos.X, pos.Y), 8, 14, depth, 32, 32, 5, effects));
            }
            else if (ID == "ROCK_FALL")
            {
                activeEffects.Add(new Effect(this, ID, pos, 6, 16, depth, 41, 34, 0, rockFall));
            }
            else if (ID == "KNIGHT_SKILL")
            {
                activeEffects.Add(new Effect(this, ID, pos, 14, 16, depth, 41, 23, 0, knightSkill));
            }
        }

        public void addTextEffect(String text, Vector2 pos, float depth)
        {
            // Floating text with the same rise-and-hold timing as MISS.
            activeEffects.Add(new Effect(this, "TEXT", pos, 1, 1, depth, 23, 8, 0, effectsText, 20, text));
        }

        /// <summary>
        /// HUD effects use 13x13 cells at 5 frames, except ITEM_GAIN, which uses 22x22 cells at 7
        /// frames.
        /// </summary>
        public void addEffectHUD(String ID, Vector2 pos, float depth)
        {
            if(ID == "HP_GAIN")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 0, effectsHUD));
            }
            else if(ID == "HP_GAIN_LEFT")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 74, effectsHUD));
            }
            else if (ID == "HP_GAIN_RIGHT")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 87, effectsHUD));
            }
            else if (ID == "HP_LOSS")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 13, effectsHUD));
            }
            else if (ID == "HP_LOSS_LEFT")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 100, effectsHUD));
            }
            else if (ID == "HP_LOSS_RIGHT")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 113, effectsHUD));
            }
            else if (ID == "ARMOR_GAIN")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 26, effectsHUD));
            }
            else if (ID == "ARMOR_LOSS")
            {
                hudEffects.Add(new Effect(this, ID, pos, 5, 12, depth, 13, 13, 39, effectsHUD));
            }
            else if (ID == "ITEM_GAIN")
            {
                hudEffects.Add(new Effect(this, ID, pos, 7, 14, depth, 22, 22, 52, effectsHUD));
            }
        }

        /// <summary>
        /// Called by Effect itself when it is done; this only queues the effect, and update
        /// performs the removal.
        /// </summary>
        protected void removeEffect(Effect effect)
        {
            toRemove.Add(effect);
        }

        /// <summary>
        /// Effect.scroll moves both pos and targetY, so rising text keeps the rest of its rise
        /// distance.
        /// </summary>
        public void scroll(float speed)
        {
            foreach(Effect e in activeEffects)
            {
                e.scroll(speed);
            }
        }

        /// <summary>
        /// One running effect. It is either a sheet animation that ends after its last frame or,
        /// when hold is non-zero, text that rises and then waits hold updates before ending.
        /// </summary>
        protected class Effect
        {
            private String ID;
            private AniSprite spr;
            private Vector2 pos;
            private SpriteEffects flip;
            private float depth;
            private int width, height, row, hold;
            private float targetY, moveSpeed;
            private String text;
            private EffectManager manager;

            public Effect(EffectManager manager, String ID, Vector2 pos, int frameCount, int fps, float depth, int width,
                int height, int row, Texture2D spriteSheet, int hold = 0, String text = null)
            {
                this.manager = manager;

                this.ID = ID;
                this.pos = pos;
                spr = new AniSprite(Vector2.Zero, spriteSheet);
                spr.setFrameCount(frameCount);
                spr.setFPS(fps); 
                this.depth = depth;
                this.width = width;
                this.height = height;
                this.row = row;

                // A hold of 0 means an animation, so text and targetY stay unset; text effects aim
                // 6 px above their start.
                if(hold != 0)
                {
                    this.hold = hold;
                    this.text = text;
                    targetY = pos.Y - 6f;
                    moveSpeed = 1f;
                }

                // This list covers every ID that addEffectHUD can create.
                if(ID == "HP_GAIN" || ID == "HP_LOSS" || ID == "ARMOR_GAIN" || ID == "ARMOR_LOSS" || ID == "ITEM_GAIN" ||
                    ID == "HP_GAIN_LEFT" || ID == "HP_GAIN_RIGHT" || ID == "HP_LOSS_LEFT" || ID == "HP_LOSS_RIGHT")
                {
                    spr.setSameHeight(false);
                }

                if(ID == "PLAYER_DUST_RIGHT")
                {
                    flip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    flip = SpriteEffects.None;
                }

                // SLASH is flipped on about half of its spawns, chosen by Next(0, 2).
                if(ID == "SLASH")
                {
                    if(manager.game.utils.rand.Next(0, 2) == 0)
                    {
                        flip = SpriteEffects.FlipHorizontally;
                    }
                }
            }

            public void update(float elapsed)
            {
                if(hold == 0)
                {
                    spr.UpdateFrame(elapsed, false);
                    if (spr.getDone())
                    {
                        manager.removeEffect(this);
                    }
                }
                else
                {
                    // The rise starts at 1 px and slows by 0.05 each update: 1 + 0.95 + ... + 0.7
                    // = 5.95 px after 7 updates, so the 8th step of 0.65 passes targetY. hold then
                    // counts down for 20 more updates. This timing is per call and ignores
                    // elapsed.
                    if(pos.Y > targetY)
                    {
                        pos.Y -= moveSpeed;
                        moveSpeed -= 0.05f;

                        // The floor keeps the text moving if the remaining distance outlasts the
                        // deceleration.
                        if(moveSpeed <= 0f)
                        {
                            moveSpeed = 0.05f;
                        }
                    }
                    else
                    {
                        hold--;
                        if(hold <= 0)
                        {
                            manager.removeEffect(this);
                        }
                    }
                }
            }

            public void draw(SpriteBatch batch, Font f, SpriteFont font)
            {
                // Text effects skip the sprite sheet and draw through the shared Font with the
                // given SpriteFont.
                if (text == null)
                {
                    spr.DrawFrame(batch, pos, depth, width, height, 255, row, 0f, Vector2.Zero, Color.White, flip);
                }
                else
                {
                    f.setTxt(text);
                    f.Draw(batch, pos, font, depth);
                }
            }

            public void scroll(float speed)
            {
                pos.Y += speed;
                targetY += speed;
            }
        }
    }
}
