/*
 * Defines a plant enemy that fights in melee like the goblin and also acts as an EventTrigger that
 * fires a four-wave spike attack along its row. ready arms the event: at row level 1 it marks the
 * tiles in its facing direction as hazards and returns false, and at row level 0 it returns true.
 * Each doEvent call sets shooting, which makes update animate and draw render the wave sprites.
 * Whenever the awaited wave sprite reaches frame 3, doEvent damages the next tile outward and
 * advances waveTarget. After the last wave sprite finishes, done reports true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Plant : Enemy, EventTrigger
    {
        /// <summary>
        /// Set only by doEvent once the fourth wave sprite reports done; done() returns it.
        /// </summary>
        private bool eventDone;
        /// <summary>
        /// One spike sprite per wave, all cut from the PLANT_ATTACK texture. Each is drawn one step
        /// of 32 pixels further from the plant.
        /// </summary>
        private AniSprite atk1;
        private AniSprite atk2;
        private AniSprite atk3;
        private AniSprite atk4;
        /// <summary>
        /// Set by the first doEvent call and never cleared here. It gates wave animation in update
        /// and wave drawing in draw.
        /// </summary>
        private bool shooting;
        /// <summary>
        /// The wave currently awaited, starting at 1. Wave sprite k animates and draws only once
        /// waveTarget is at least k, so the waves appear one after another. After the fourth hit it
        /// reads 5.
        /// </summary>
        private int waveTarget;
        /// <summary>
        /// Limits the spike sound to one play per wave. It is cleared only when waves 1 to 3 land.
        /// </summary>
        private bool waveSnd;

        /// <summary>
        /// Uses the goblin's melee stats with 2 of 2 life, and also creates four fresh wave sprites
        /// and sets waveTarget to 1.
        /// </summary>
        public Plant(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 0.4f;
            moveSpeedX = 0;
            moveSpeedY = 0;
            missChance = 25;
            criticalChance = 0;
            dodgeChance = 0;
            life = new Life(2, 2, game, false, false);
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));

            Texture2D attackTexture = game.utils.spriteManager.getTexture("PLANT_ATTACK");
            atk1 = new AniSprite(Vector2.Zero, attackTexture);
            atk2 = new AniSprite(Vector2.Zero, attackTexture);
            atk3 = new AniSprite(Vector2.Zero, attackTexture);
            atk4 = new AniSprite(Vector2.Zero, attackTexture);

            pos = currentTile.getPos();
            shooting = false;
            waveTarget = 1;
            waveSnd = false;

            // A plant at tile position 4 faces dir 1, is flipped, and shoots toward getTileAt
            // indices 3 down to 0. At any other position it faces dir 0 and shoots toward indices
            // 1 up to 4.
            if (currentTile.getPosition() == 4)
                dir = 1;
            else
                dir = 0;

            hold = false;
        }

        /// <summary>
        /// The melee state machine matches the goblin's: a positive waiting freezes it, and hold
        /// stops the countdown.
        /// </summary>
        public override void update(float elapsed)
        {
            if (waiting > 0)
            {
                if (!hold)
                    waiting--;
            }
            else
            {
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    if (attackCooldown == 0)
                    {
                        atk();
                    }
                }
                else if (state == "CRITICAL_FLASH")
                {
                    game.utils.effectManager.addEffect("CRITICAL", new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    state = "ATTACKING_CRITICAL";
                    // Decremented at the end of each processed tick, attack reads 1 four ticks
                    // later, when the critical resolves as HIT_CRIT.
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    if (attack == 1)
                    {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            state = "HIT_CRIT";
                        }
                        else
                        {
                            // A 0 to 100 roll must exceed missChance. With 25, that is 75 of 101
                            // outcomes.
                            if (game.utils.rand.Next(0, 101) > missChance)
                            {

                                state = "HIT";

                            }
                            else
                            {
                                game.utils.effectManager.addTextEffect("miss", new Vector2(pos.X + 5, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                                game.utils.snd.playSnd("miss");
                                state = "MISS";
                            }
                        }
                    }
                }
                else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                {
                    // The result states last one processed tick, then return to WAITING.
                    pos = currentTile.getPos();
                    attack = 0;
                    state = "WAITING";
                }
                else if (state == "WAITING")
                {
                    pos = currentTile.getPos();
                }
                else if (state == "MOVING")
                {
                    // The step grows by 0.4 each tick. nextTile must be set before MOVING because
                    // it is read every tick, and arrival is detected by passing its X.
                    moveSpeedX += speed;
                    if (dir == 0)
                    {
                        pos.X += moveSpeedX;
                        if (pos.X >= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                    else
                    {
                        pos.X -= moveSpeedX;
                        if (pos.X <= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                }

                // Runs in the tick that MOVING finishes, or after move(). The plant leaves the old
                // tile's entity list and joins the new one's, and pos snaps to the new tile.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }

                if (attack > 0)
                    attack--;

                if (dodge > 0)
                    dodge--;
            }

            // Runs even while waiting. Wave sprite k only starts advancing once waveTarget reaches
            // k, so wave 2 starts when wave 1's hit raises waveTarget to 2.
            if (shooting)
            {
                if (waveTarget > 0)
                    atk1.UpdateFrame(elapsed, false, 10, 15);
                if (waveTarget > 1)
                    atk2.UpdateFrame(elapsed, false, 10, 15);
                if (waveTarget > 2)
                    atk3.UpdateFrame(elapsed, false, 10, 15);
                if (waveTarget > 3)
                    atk4.UpdateFrame(elapsed, false, 10, 15);
            }

            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (damageFlash > 0)
                damageFlash--;

            if (attackCooldown > 0)
                attackCooldown--;
        }

        /// <summary>
        /// Chooses drawPos like the goblin: the interpolated pos while moving, combat offsets while
        /// attacking, an 8-pixel shift while dodging, and otherwise the tile point.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            if (state == "MOVING")
            {
                drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            }
            else if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
            {
                drawPos = new Vector2(currentTile.getPos().X - 8 + combatOffsetX, currentTile.getPos().Y - 24 + combatOffsetY);
            }
            else if (dodge > 0 && waiting == 0)
            {
                if (dir == 1)
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24);
                }
                else
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24);
                }
            }
            else
            {
                drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 24);
            }

            // zoffset moves the body during a jump, and the shadow subtracts it again.
            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }
            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            // Wave sprites sit 32, 64, 96 and 128 pixels from the plant's tile point in the facing
            // direction, at depth 0. Each stops being drawn once its animation reports done, while
            // later waves continue.
            if (shooting)
            {
                if (dir == 0)
                {
                    if (waveTarget > 0 && !atk1.getDone())
                        atk1.DrawFrame(batch, new Vector2(currentTile.getPos().X + 32, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 1 && !atk2.getDone())
                        atk2.DrawFrame(batch, new Vector2(currentTile.getPos().X + 64, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 2 && !atk3.getDone())
                        atk3.DrawFrame(batch, new Vector2(currentTile.getPos().X + 96, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 3 && !atk4.getDone())
                        atk4.DrawFrame(batch, new Vector2(currentTile.getPos().X + 128, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                }
                else
                {
                    if (waveTarget > 0 && !atk1.getDone())
                        atk1.DrawFrame(batch, new Vector2(currentTile.getPos().X - 32, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 1 && !atk2.getDone())
                        atk2.DrawFrame(batch, new Vector2(currentTile.getPos().X - 64, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 2 && !atk3.getDone())
                        atk3.DrawFrame(batch, new Vector2(currentTile.getPos().X - 96, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                    if (waveTarget > 3 && !atk4.getDone()) 
                        atk4.DrawFrame(batch, new Vector2(currentTile.getPos().X - 128, currentTile.getPos().Y), 0, Game1.tileSize, Game1.tileSize);
                }
            }

            SpriteEffects effects = SpriteEffects.None;
            if (dir == 1)
                effects = SpriteEffects.FlipHorizontally;

            // The flash rectangle's Y of 240 is 5 frame heights of 48, matching the 5 passed to
            // DrawFrame.
            if (damageFlash == 0)
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 5, 0, Vector2.Zero, Color.White, effects);
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 240, 48, 48), Color.White, 0, new Vector2(0, 0), 1, effects, depth);
            
            // The shadow is drawn at a fixed depth of 0.9, with zoffset removed.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41), new Rectangle?(game.utils.actorShadow), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0.9f);
        }

        public override bool damage(int damage, bool critical, Player pl = null)
        {
            // A critical skips the dodge roll. Otherwise only a roll of 0 fails against a
            // dodgeChance of 0.
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical == true)
            {
                damageFlash = 5;
                if (critical)
                    game.utils.snd.playSnd("critical_hit");
                else
                    game.utils.snd.playSnd("plant_hit", 1, 0, 0, "REPLACE");

                if (critical)
                    game.utils.screenshake = 10;
                else
                    game.utils.screenshake = 2;

                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                // Life reports whether the hit was lethal. On death, extra effects play, then
                // drop, trash and the utils.enemies increment follow.
                bool died = life.damage(damage, critical);
                if (died)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    drop(pl);
                    trash();

                    game.utils.enemies++;
                }

                return died;
            }
            else
            {
                game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                // Drives the 8-pixel dodge shift in draw for five processed ticks.
                dodge = 5;
                return false;
            }
        }

        public override void move()
        {
            // Sets MOVED without touching nextTile, so update changes tiles only if nextTile is
            // already assigned.
            state = "MOVED";
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            // A critical deals 2 damage to the player and a normal hit deals 1.
            if (critical)
                pl.damage(2, critical);
            else
                pl.damage(1, critical);
        }

        /// <summary>
        /// Returns true only at row level 0. At row level 1 it marks every tile in the facing
        /// direction as a hazard and returns false. It skips the tile at position 4 when facing
        /// west and the one at position 0 when facing east. Any other row level returns false with
        /// no effect.
        /// </summary>
        public bool ready()
        {
            if (currentTile.getRowLevel() == 0)
            {
                return true;
            }
            else if (currentTile.getRowLevel() == 1)
            {
                if (dir == 1)
                {
                    foreach(Tile t in currentTile.getTilesInDirection("W"))
                    {
                        if (t.getPosition() != 4)
                            t.setHazard();
                    }
                }
                else
                {
                    foreach (Tile t in currentTile.getTilesInDirection("E"))
                    {
                        if (t.getPosition() != 0)
                            t.setHazard();
                    }
                }
            }

            return false;
        }

        public bool done()
        {
            return eventDone;
        }

        /// <summary>
        /// Each call checks whether the awaited wave's sprite has reached frame 3. If it has, it
        /// deals 2 non-critical damage to every entity on that wave's tile, sets a screen shake of
        /// 5, and moves on to the next wave.
        /// </summary>
        public void doEvent()
        {
            shooting = true;
            // The event keeps running until the fourth wave sprite reports done, and the next call
            // after that sets eventDone.
            if (!atk4.getDone())
            {
                // The sound plays at most once per wave, because waveSnd is cleared only when a
                // wave lands.
                if (waveTarget > 0 && !waveSnd)
                {
                    game.utils.snd.playSnd("plant_spike", "REPLACE");
                    waveSnd = true;
                }

                // Wave 1 targets getTileAt(1) when facing east and getTileAt(3) when facing west.
                // The four waves walk outward as 1, 2, 3, 4 or 3, 2, 1, 0, so the second wave hits
                // index 2 in both directions.
                if (waveTarget == 1 && atk1.getFrame() == 3)
                {
                    Tile target;
                    if (dir == 0)
                        target = currentTile.getTileAt(1);
                    else
                        target = currentTile.getTileAt(3);

                    // Every entity listed on the target tile is damaged, whatever its type.
                    foreach (Entity e in target.getEntities())
                    {
                        e.damage(2, false);
                    }

                    game.utils.screenshake = 5;
                    waveTarget++;
                    waveSnd = false;
                }
                else if (waveTarget == 2 && atk2.getFrame() == 3)
                {
                    Tile target;
                    if (dir == 0)
                        target = currentTile.getTileAt(2);
                    else
                        target = currentTile.getTileAt(2);

                    foreach (Entity e in target.getEntities())
                    {
                        e.damage(2, false);
                    }

                    game.utils.screenshake = 5;
                    waveTarget++;
                    waveSnd = false;
                }
                else if (waveTarget == 3 && atk3.getFrame() == 3)
                {
                    Tile target;
                    if (dir == 0)
                        target = currentTile.getTileAt(3);
                    else
                        target = currentTile.getTileAt(1);

                    foreach (Entity e in target.getEntities())
                    {
                        e.damage(2, false);
                    }

                    game.utils.screenshake = 5;
                    waveTarget++;
                    waveSnd = false;
                }
                else if (waveTarget == 4 && atk4.getFrame() == 3)
                {
                    Tile target;
                    if (dir == 0)
                        target = currentTile.getTileAt(4);
                    else
                        target = currentTile.getTileAt(0);

                    foreach (Entity e in target.getEntities())
                    {
                        e.damage(2, false);
                    }

                    // The fourth wave leaves waveSnd set and waveTarget at 5. No branch matches
                    // again, so later calls only wait for atk4 to finish.
                    game.utils.screenshake = 5;
                    waveTarget++;
                }
            }
            else
            {
                eventDone = true;
            }
        }

        /// <summary>
        /// Leaves eventDone, waveTarget, shooting and the wave sprites unchanged.
        /// </summary>
        public void reset()
        {
        }

    }
}
