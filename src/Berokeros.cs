/*
 * Runs a multi-round boss enemy as a string-driven state machine: move() picks the turn's action
 * from where the player stands, update() advances the chosen state once per call, and damage()
 * reacts to hits and moves the boss between phases. The `phase` field ("START", "SHIELDS",
 * "COMBAT", "DEAD") sets which rules move() and damage() apply, while `state` drives update() and
 * draw(). A screen-flash sequence keyed on the `flash` counter joins every phase change: it swaps
 * the dungeon biome and music, then rebuilds the orbiting shields for the current `level`. Shields
 * are held in a nested class whose positions update() resets and draw() rotates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EverCrawl
{
    /// <summary>
    /// Boss enemy that is fought over four rounds (levels 0 through 3). Each round opens with
    /// shields that must be removed before ordinary damage applies, and the final death ends the
    /// encounter.
    /// </summary>
    class Berokeros : Enemy
    {
        /// <summary>
        /// Top-level fight stage. "START" until the intro flash, "SHIELDS" while orbs remain,
        /// "COMBAT" once they are gone, "DEATH" while dying, and "DEAD" after the final flash
        /// begins.
        /// </summary>
        private string phase;
        private Texture2D bossShadow;

        /// <summary>
        /// Full-screen fade animation. Row 0 is played for the fade-out and row 1 for the fade-in.
        /// </summary>
        private AniSprite screenFlash;
        /// <summary>
        /// Orbiting shield orbs. One is removed per player hit in the SHIELDS phase, and the phase
        /// switches to COMBAT when the list is empty.
        /// </summary>
        private List<BeroShield> shields;
        /// <summary>
        /// Set wherever the layout must change. It is consumed at the start of the next update call
        /// that is not waiting, which clears the list and rebuilds it from shieldCount.
        /// </summary>
        private bool shieldResetFlag;
        /// <summary>
        /// Number of orbs the next rebuild should create. addShields only lays out 1 to 4, so any
        /// other value leaves the list empty.
        /// </summary>
        private int shieldCount;
        private Vector2 shieldAnchor;
        /// <summary>
        /// Rotation in radians shared by all orbs. update adds 0.05 per call, and draw rotates each
        /// orb by this total around shieldAnchor.
        /// </summary>
        private float shieldAngle;

        /// <summary>
        /// Completed rounds, from 0 to 3. It picks the shield count and bonus life after each
        /// flash, and a death at level 3 is final.
        /// </summary>
        private int level;
        /// <summary>
        /// Flash sequence step. -1 waits for the wait countdown to clear, 1 plays the fade-out, 2
        /// and 3 pause and swap biome, 4 plays the fade-in, and 0 means no flash. Any positive
        /// value makes the screen flash draw.
        /// </summary>
        public int flash;
        /// <summary>
        /// Intro script step. It stays at 2 after the intro hands off to FLASHING, so the end of
        /// the fade-in can tell that this flash followed an intro and start the boss music.
        /// </summary>
        private int introstep;
        /// <summary>
        /// Counts the small death bursts. After 20 of them the final explosion plays.
        /// </summary>
        private int deadstep;

        /// <summary>
        /// Starts the boss idle on tile t in the START phase with no shields. Its stats set a 25
        /// miss roll, no critical chance and no dodge chance.
        /// </summary>
        public Berokeros(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;

            speed = 0.4f;
            moveSpeedX = 0f;
            moveSpeedY = 0f;
            introstep = 0;

            missChance = 25;
            criticalChance = 0;
            dodgeChance = 0;

            life = new Life(6, 3, game, false);
            state = "WAITING";

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("BOSS"));
            screenFlash = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SCREEN_FLASH"));
            bossShadow = game.utils.spriteManager.getTexture("BOSS_SHADOW");
            pos = currentTile.getPos();
            // The orbs circle a point 16 pixels right of the tile position. update keeps this
            // anchor in step with pos.
            shieldAnchor = new Vector2(pos.X + 16, pos.Y);
            shieldAngle = 0;
            level = 0;
            deadstep = 0;

            shields = new List<BeroShield>();
            shieldCount = 0;
            shieldResetFlag = false;
            //randomize the direction
            dir = game.utils.rand.Next(0, 2);

            // dir was just picked at random as 0 or 1. The movement code later reads 0 as moving
            // toward larger X and 1 as moving toward smaller X.
            phase = "START";
            flash = 0;
        }

        /// <summary>
        /// Advances the boss by one tick. While the waiting counter is positive, only the tile
        /// position is held and the counter drops by one. Otherwise the branch for the current
        /// state runs. A separate MOVED check then runs in the same call, so a state that just
        /// became MOVED settles on its tile at once. Animation, shield orbit, jump, damage flash
        /// and cooldown are updated on every call, including waiting ones.
        /// </summary>
        public override void update(float elapsed)
        {
            //update location and status
            if (waiting > 0)
            {
                // While paused, the boss stays snapped to its tile so scrolling cannot leave it
                // behind.
                pos = currentTile.getPos();
                waiting--;
            }
            else
            {
                // Shields are rebuilt here, before the state logic, so a layout requested on the
                // previous call appears on the first call after any pause.
                if (shieldResetFlag)
                {
                    shieldResetFlag = false;
                    shields.Clear();
                    addShields(shieldCount);
                }
                if (state == "INTRO")
                {
                    //do intro
                    if (introstep == 0)
                    {
                        // Each intro step calls wait before advancing introstep, so the next step
                        // only runs on a later update call.
                        game.utils.snd.playSnd("boss_intro");

                        wait(200);
                        introstep++;
                    }
                    else if (introstep == 1)
                    {
                        game.utils.snd.playSnd("boss_laugh");
                        wait(120);
                        introstep++;
                    }
                    else if (introstep == 2)//start combat
                    {
                        // The intro ends by starting the flash sequence. introstep is left at 2 so
                        // the fade-in branch can start the boss music.
                        state = "FLASHING";
                        flash = -1;
                    }
                }
                else if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    // IDLE attacks as soon as the cooldown, counted down at the end of update,
                    // reaches 0.
                    if (attackCooldown == 0)
                    {
                        atk();
                    }
                }
                else if (state == "CRITICAL_FLASH")
                {
                    // A critical telegraph takes three calls. The effect and sound play here, then
                    // CRITICAL sets a 5-tick attack windup, and the attack resolves as HIT_CRIT
                    // with no miss roll.
                    game.utils.effectManager.addEffect("CRITICAL", new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    // The attack counter counts down at the end of update. After 5 calls it
                    // reaches 0 and the ATTACKING branch resolves the hit.
                    state = "ATTACKING_CRITICAL";
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    if (attack == 0)
                    {
                        if (state == "ATTACKING_CRITICAL") { state = "HIT_CRIT"; }
                        else
                        {
                            // rand.Next(0, 101) returns 0 to 100. With missChance 25, rolls 0 to
                            // 25 miss, which is 26 out of 101, and rolls 26 to 100 hit.
                            if (game.utils.rand.Next(0, 101) > missChance) { state = "HIT"; }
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
                    // Hit and miss results last one call, so whatever reads HIT, MISS or HIT_CRIT
                    // must do so before this call turns it into WAITING.
                    pos = currentTile.getPos();
                    state = "WAITING";
                }
                else if (state == "WAITING")
                {
                    float vertOffset = pos.Y - currentTile.getPos().Y;
                    foreach (BeroShield x in shields)
                    {
                        x.adjustVertOffsets(vertOffset);
                    }
                    pos = currentTile.getPos();
                }
                else if (state == "PHASE")
                {
                    // In PHASE the sprite is driven by this call instead of the generic one at the
                    // end of update, which is skipped for this state. The sound is tied to frame 0
                    // of the animation.
                    spr.UpdateFrame(elapsed, false, 12, 10);
                    if (spr.getFrame() == 0)
                    {
                        game.utils.snd.playSnd("boss_tele", "PASSIVE");
                    }
                    // A finished teleport lays path traps and frees the player. It then rebuilds
                    // the shields at their current count, so with 3 orbs and one removed, the 2
                    // left are redrawn in the top and bottom layout.
                    if (spr.getDone())
                    {
                        //perform action
                        game.dungeon.createPathTraps();
                        game.utils.snd.playSnd("boss_trap");
                        state = "MOVED";
                        spr.Reset();
                        // The phase only moves to COMBAT once the last orb has been removed. The
                        // punish path leaves the count unchanged and stays in SHIELDS.
                        if (shields.Count <= 0) { phase = "COMBAT"; }
                        game.dungeon.getPlayer().clearQueue();
                        game.dungeon.getPlayer().hold = false;
                        // shieldCount must be copied before the rebuild flag is read on the next
                        // call, because the rebuild clears the list first.
                        shieldCount = shields.Count();
                        shieldResetFlag = true;
                    }
                }
                else if (state == "DYING")
                {
                    pos = currentTile.getPos();
                    //do a quick flashing animation
                    if (deadstep < 20)
                    {
                        // Picks one of five burst spots around the sprite. drawPos comes from the
                        // last draw call.
                        int spot = game.utils.rand.Next(0, 5);
                        if (spot == 0)
                        {
                            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 10, drawPos.Y - 10),
                            currentTile.getRowDepth() - 0.001f);
                        }
                        else if (spot == 1)
                        {
                            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 30, drawPos.Y - 10),
                            currentTile.getRowDepth() - 0.001f);
                        }
                        else if (spot == 2)
                        {
                            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 10, drawPos.Y + 10),
                            currentTile.getRowDepth() - 0.001f);
                        }
                        else if (spot == 3)
                        {
                            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 10, drawPos.Y + 30),
                            currentTile.getRowDepth() - 0.001f);
                        }
                        else if (spot == 4)
                        {
                            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 30, drawPos.Y + 30),
                            currentTile.getRowDepth() - 0.001f);
                        }
                        // Each of the 20 bursts flashes the sprite, shakes the screen and pauses
                        // 20 ticks before the next one.
                        game.utils.snd.playSnd("enemy_death", "REPLACE");
                        deadstep++;
                        damageFlash = 5;
                        wait(20);
                        game.utils.screenshake = 5;
                    }
                    else
                    {
                        // After the 20th burst, all five spots explode at once. The flash sequence
                        // then starts with phase DEAD, which hides the sprite in draw and takes
                        // the end-of-fight branch when the flash finishes.
                        game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 10, drawPos.Y - 10), currentTile.getRowDepth() - 0.001f);
                        game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 30, drawPos.Y - 10), currentTile.getRowDepth() - 0.001f);
                        game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 10, drawPos.Y + 10), currentTile.getRowDepth() - 0.001f);
                        game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 10, drawPos.Y + 30), currentTile.getRowDepth() - 0.001f);
                        game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X + 30, drawPos.Y + 30), currentTile.getRowDepth() - 0.001f);
                        game.utils.snd.playSnd("boss_death", "REPLACE");
                        game.utils.screenshake = 40;
                        flash = -1;
                        wait(100);
                        //setup for flash
                        state = "FLASHING";
                        phase = "DEAD";
                    }


                }
                else if (state == "PUNISH")
                {
                    pos = currentTile.getPos();
                    // Punishment waits for the 5-tick windup, then deals 1 damage and holds the
                    // player. It then plays the teleport, which lays new path traps.
                    if (attack == 0)
                    {
                        game.dungeon.getPlayer().damage(1);
                        game.dungeon.getPlayer().wait(1);
                        game.dungeon.getPlayer().hold = true;
                        spr.Reset();
                        state = "PHASE";
                        wait(20);
                    }

                }
                else if (state == "FLASHING")
                {
                    // The -1 step is handled last in this chain. It waits for the death or intro
                    // pause to run out before the fade-out starts.
                    if (flash == 1)
                    {
                        // The fade-out animation advances once per call, and step 2 begins once it
                        // reports done.
                        game.utils.snd.playSnd("boss_fade", "PASSIVE");
                        screenFlash.UpdateFrame(elapsed, false, 4, 10);
                        if (screenFlash.getDone()) { flash++; }
                    }
                    else if (flash == 2)
                    {
                        // Step 2 only adds a 10-tick pause at full flash before the biome swap.
                        flash++;
                        wait(10);
                    }
                    else if (flash == 3)
                    {
                        flash++;

                        screenFlash.Reset();
                        // Row 1 is selected so step 4 plays the fade-in. Step 4 restores row 0
                        // when it finishes.
                        screenFlash.setRow(1);

                        // The biome swap happens while the screen is fully covered. Only the first
                        // flash, from START, calls bossStart and enters SHIELDS. Later rounds
                        // re-darken the biome, and the final flash restores biome 0 with new
                        // music.
                        if (phase == "START")
                        {
                            phase = "SHIELDS";
                            //set the dark biome up before move.
                            game.dungeon.bossStart(this);

                            game.dungeon.switchBiome(-1);
                            game.dungeon.quickBiome(10, true);


                        }
                        else if (phase == "DEAD")
                        {
                            //call function that will change dungeon music
                            game.dungeon.switchBiome(0);
                            game.utils.snd.triggerBGM("homestretch", true);
                        }
                        else
                        {
                            game.dungeon.switchBiome(-1);
                            game.dungeon.quickBiome(10, true);
                        }

                        //start fade back in
                    }
                    else if (flash == 4)
                    {
                        //do fade in
                        screenFlash.UpdateFrame(elapsed, false, 4, 10);
                        if (screenFlash.getDone())
                        {
                            // Fade-in finished. The flash counter goes back to 0, which stops the
                            // flash from drawing.
                            flash = 0;
                            screenFlash.setRow(0);
                            screenFlash.Reset();
                            //if here then the  intro fade ONLY occurs at beginning of intro. Start music.
                            if (introstep == 2)
                            {
                                // The boss music only starts here for flashes that followed the
                                // intro, and introstep is then reset to 0.
                                game.utils.snd.triggerBGM("boss", true);
                                introstep = 0;
                            }
                            //return control to player and start combat or kill everything
                            if (phase == "DEAD")
                            {
                                // End of fight. The player is released and the boss hands control
                                // to the dungeon's event loop, then removes itself.
                                game.dungeon.getPlayer().hold = false;
                                game.dungeon.getPlayer().wait(20);
                                game.utils.enemies++;
                                game.dungeon.bossDeath();
                                game.dungeon.setLoopstage("EVENTS");

                                trash();
                            }
                            else
                            {
                                //start combat phase
                                //check for level and do things
                                if (level == 0)
                                {
                                    // Each new round sets its orb count and adds life on top of
                                    // whatever Life holds. Levels 1, 2 and 3 add 4, 5 and 6 and
                                    // use 3, 4 and 4 orbs, and level 0 uses 2 orbs with no bonus.
                                    shieldCount = 2;
                                }
                                else if (level == 1)
                                {
                                    shieldCount = 3;
                                    life.addLife(4);
                                }
                                else if (level == 2)
                                {
                                    shieldCount = 4;
                                    life.addLife(5);
                                }
                                else if (level == 3)
                                {
                                    shieldCount = 4;
                                    life.addLife(6);
                                }
                                // The orbs appear on the next update call through the rebuild at
                                // its top. The player is freed in the same call the boss returns
                                // to WAITING.
                                shieldResetFlag = true;
                                game.dungeon.getPlayer().clearQueue();
                                game.dungeon.getPlayer().hold = false;
                                state = "WAITING";
                            }

                        }
                    }
                    else if (flash == -1 && waiting == 0)
                    {
                        // Moves to the fade-out only once no pause remains.
                        flash = 1;
                    }
                }
                else if (state == "MOVING")
                {
                    // Movement speeds up each call by speed. With 0.4 the steps are 0.4, 0.8, 1.2
                    // pixels and so on. Y follows the dungeon scroll so the boss stays aligned
                    // while crossing.
                    moveSpeedX += speed;
                    pos.Y += game.dungeon.moveSpeed;
                    //check movement
                    if (dir == 0)//movespeed is positive in x direction
                    {
                        pos.X += moveSpeedX;
                        // Arrival is detected when X passes the target tile. The boss then moves
                        // its entity registration from the old tile to the new one and snaps to
                        // the new tile's position.
                        if (pos.X >= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            currentTile.removeEntity(this);
                            currentTile = nextTile;
                            currentTile.addEntity(this);
                            nextTile = null;
                            pos = currentTile.getPos();
                            //do the actions after move to maintain timing.
                            if (phase == "SHIELDS")
                            {
                                //do punishment.
                                state = "PUNISH";
                                // In SHIELDS a move always ends in punishment, with a 5-tick
                                // windup. The leftward branch below uses a 20-tick pause instead
                                // of 10.
                                attack = 5;
                                wait(10);
                            }
                            else { state = "MOVED"; }
                        }
                    }
                    else
                    {
                        pos.X -= moveSpeedX;
                        if (pos.X <= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            currentTile.removeEntity(this);
                            currentTile = nextTile;
                            currentTile.addEntity(this);
                            nextTile = null;
                            pos = currentTile.getPos();
                            //do the actions after move to maintain timing.
                            if (phase == "SHIELDS")
                            {
                                //do punishment.
                                state = "PUNISH";
                                attack = 5;
                                wait(20);
                            }
                            else { state = "MOVED"; }
                        }
                    }
                }
                // This is a separate check rather than part of the chain, so MOVED set by MOVING,
                // PHASE or move() settles on the same call. It also snaps pos to the tile,
                // dropping any leftover scroll offset.
                if (state == "MOVED")
                {
                    if (nextTile != null)
                    {
                        currentTile.removeEntity(this);
                        currentTile = nextTile;
                        currentTile.addEntity(this);
                        nextTile = null;
                    }
                    float vertOffset = pos.Y - currentTile.getPos().Y;
                    foreach (BeroShield x in shields)
                    {
                        x.adjustVertOffsets(vertOffset);
                    }
                    pos = currentTile.getPos();
                }


                // Attack and dodge counters only count down in ticks that are not waiting, so a
                // wait also stretches the windup and recoil.
                if (attack > 0) { attack--; }
                if (dodge > 0) { dodge--; }
            }
            // PHASE animates its sprite inside its own branch, so the generic frame step is
            // skipped here to avoid advancing it twice.
            if (state != "PHASE")
            {
                spr.UpdateFrame(elapsed);
            }
            // The anchor follows pos on every call, including waiting ones, so the orbs stay
            // centered while the boss moves or pauses.
            shieldAnchor.X = pos.X + 16;
            shieldAnchor.Y = pos.Y;
            // Resetting each orb to anchor plus base offset before it is rotated keeps the angle
            // absolute. Each draw call applies the full shieldAngle to a fresh position instead of
            // adding it to the last result.
            shieldAngle += 0.05f;
            foreach (BeroShield x in shields)
            {
                x.update(shieldAnchor);
            }

            jumpUpdate();
            if (damageFlash > 0) { damageFlash--; }
            if (attackCooldown > 0) { attackCooldown--; }
        }

        public override void draw(SpriteBatch batch)
        {
            // The sprite is drawn 17 pixels left and 56 pixels above its position. While moving it
            // follows pos, and otherwise it sits on the tile, shifted by the combat offsets during
            // an attack windup or 8 pixels against dir during a dodge recoil.
            if (state == "MOVING") { drawPos = new Vector2(pos.X - 17, pos.Y - 56); }
            else if (attack > 0 && waiting == 0)
            {
                drawPos = new Vector2(currentTile.getPos().X - 17 + combatOffsetX, currentTile.getPos().Y - 56 + combatOffsetY);
            }
            else if (dodge > 0 && waiting == 0)
            {
                //recoil animation
                if (dir == 1) { drawPos = new Vector2(currentTile.getPos().X - 17 + 8, currentTile.getPos().Y - 56); }
                else { drawPos = new Vector2(currentTile.getPos().X - 17 - 8, currentTile.getPos().Y - 56); }
            }
            else { drawPos = new Vector2(currentTile.getPos().X - 17, currentTile.getPos().Y - 56); }
            // The full-screen flash is drawn whenever the flash counter is positive. drawFlash
            // draws the same thing on its own.
            if (flash > 0) { screenFlash.DrawFrameTiles(batch, new Vector2(0, 4 * 8), 0f, 30, 32, 6, 6); }
            if (zoffset != 0)
            {
                drawPos.Y = drawPos.Y + zoffset;
            }
            float depth = currentTile.getRowDepth();
            if (inCombat)
            {
                // The life bar only shows while the base class marks the boss as in combat. damage
                // clears that mark on each death.
                life.draw(batch, new Vector2(drawPos.X + 8 * 4, drawPos.Y - 3 * 2), depth);
            }

            // After the final flash starts, neither the boss nor its orbs are drawn.
            if (phase != "DEAD")
            {
                if (damageFlash == 0)
                {
                    if (state == "PHASE")
                    {
                        // The teleport animation uses a wider 69-pixel frame on row 1, shifted 2
                        // pixels left. Its shadow disappears from frame 6 onward, when the boss
                        // leaves the ground.
                        spr.DrawFrame(batch, new Vector2(drawPos.X - 1 * 2, drawPos.Y), depth, 69, 80, 255, 1);
                        if (spr.getFrame() < 6)
                        {
                            batch.Draw(bossShadow, new Vector2(drawPos.X + 3 * 2, drawPos.Y - zoffset + 35 * 2), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9f);
                        }
                    }
                    else
                    {
                        // The shadow is drawn at a fixed depth of 0.9 and placed without zoffset,
                        // so it stays on the ground while the sprite jumps.
                        spr.DrawFrame(batch, new Vector2(drawPos.X, drawPos.Y), depth, 65, 80, 255, 0);
                        batch.Draw(bossShadow, new Vector2(drawPos.X + 3 * 2, drawPos.Y - zoffset + 35 * 2), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9f);
                    }


                }
                else
                {
                    // While damageFlash counts down, a solid flash texture replaces the current
                    // animation frame.
                    batch.Draw(game.utils.spriteManager.getTexture("BOSS_FLASH"), drawPos, new Rectangle(0, 0, 65, 80), Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, depth);
                    batch.Draw(bossShadow, new Vector2(drawPos.X + 3 * 2, drawPos.Y - zoffset + 35 * 2), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9f);
                }


                // Each orb is rotated around the anchor, then drawn at the boss's row depth. Its
                // behind flag shifts the depth by 0.001 either way.
                foreach (BeroShield x in shields)
                {
                    x.rotate(shieldAnchor, shieldAngle);
                    x.draw(batch, drawPos, depth);
                }
            }
        }

        /// <summary>
        /// Draws only the full-screen flash, using the same condition and call as in draw.
        /// </summary>
        public void drawFlash(SpriteBatch batch)
        {
            if (flash > 0) { screenFlash.DrawFrameTiles(batch, new Vector2(0, 4 * 8), 0f, 30, 32, 6, 6); }
        }

        /// <summary>
        /// Returns true only when this hit empties the current life. In START every hit is dodged.
        /// In SHIELDS a hit with a player removes the newest orb and starts the teleport, while a
        /// hit without one is blocked, and neither deals damage. In other phases the hit lands
        /// unless the dodge roll succeeds and the hit is not critical.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            //check if really doing anything first
            if (phase == "START")
            {
                game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                dodge = 5;
                return false;
            }

            if (phase == "SHIELDS")
            {
                // A null player is treated as a blocked source, and only a hit that passes a
                // player breaks an orb.
                if (pl == null)
                {
                    game.utils.effectManager.addTextEffect("blocked", new Vector2(pos.X - 10, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                    game.utils.snd.playSnd("boss_block");
                    return false;
                }
                else
                {
                    damageFlash = 5;
                    game.utils.screenshake = 10;
                    game.utils.snd.playSnd("boss_hurt");
                    // The last orb is removed, and the teleport that follows rebuilds the layout
                    // for the count left. The player is held until it finishes.
                    shields.RemoveAt(shields.Count - 1);
                    spr.Reset();
                    game.dungeon.getPlayer().wait(1);
                    game.dungeon.getPlayer().hold = true;
                    state = "PHASE";
                    return false;
                }
            }


            // With dodgeChance 0, only a roll of 0 out of 0 to 100 dodges, and critical hits
            // always land.
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical)
            {
                damageFlash = 5;
                if (critical) { game.utils.snd.playSnd("critical_hit"); }
                else { game.utils.snd.playSnd("boss_hurt", 1, 0, 0, "REPLACE", false); }
                if (critical) { game.utils.screenshake = 10; }
                else { game.utils.screenshake = 2; }
                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X + 8, drawPos.Y + 8), currentTile.getRowDepth() - 0.001f);
                // Life decides whether this hit kills. On a kill the traps are cleared and the
                // player is held.
                bool death = life.damage(damage, critical);
                if (death)
                {
                    game.dungeon.clearPathTraps();
                    if (pl == null) { pl = game.dungeon.getPlayer(); }
                    pl.wait(1);
                    pl.hold = true;
                    inCombat = false;
                    // Levels 0 to 2 restart the intro from its laugh step and go straight back
                    // into SHIELDS with the next level's orbs. Only a death at level 3 plays the
                    // dying sequence.
                    if (level < 3)
                    {
                        level++;
                        introstep = 1;
                        state = "INTRO";
                        phase = "SHIELDS";
                        wait(40);
                        return death;
                    }
                    else
                    {
                        // The music stops for the death. The DYING branch of update then runs the
                        // bursts and the final flash.
                        game.utils.snd.stopBGM();
                        phase = "DEATH";
                        state = "DYING";
                    }


                }
                return death;
            }
            else
            {
                game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                dodge = 5;
                return false;
            }
        }

        /// <summary>
        /// Picks the boss's action for this turn from the player's tile. It only sets state,
        /// nextTile and offsets, and update carries out the action. Nothing changes while a
        /// teleport is running, and in START nothing happens until the boss's row reaches index 4.
        /// </summary>
        public override void move()
        {
            //check if state is already phase, if it's targeting mode then don't let it move
            if (phase == "START" && currentTile.parent.getRowIndex() == 4)
            {
                //freeze the player here for a sec
                game.dungeon.getPlayer().wait(1);
                // The player is held in place while the intro runs, and the end of the flash
                // sequence frees them.
                game.dungeon.getPlayer().hold = true;
                state = "INTRO";
                return;
            }
            else
            {
                if (state != "PHASE")
                {
                    // The positions read here are 0 to 4 across the row. In SHIELDS the boss steps
                    // toward a player at 0 or 4 and punishes in place at 1 or 3. At position 2 it
                    // does nothing this turn, and if the player is in another row it only settles.
                    if (phase == "SHIELDS")
                    {
                        //do shield run approach
                        if (game.dungeon.getPlayer().getCurrentTile().parent == currentTile.parent)
                        {
                            // Tiles share a parent when they are in the same row, and pt is the
                            // player's tile in that row.
                            Tile pt = game.dungeon.getPlayer().getCurrentTile();
                            if (pt.getPosition() == 0)
                            {
                                //move to next tile if position is left side of map (0)
                                combatOffsetX = -6;
                                combatOffsetY = 0;
                                nextTile = currentTile.getNextTile("W");
                                dir = 1;
                                state = "MOVING";

                                return;
                            }
                            else if (pt.getPosition() == 1)
                            {
                                //pre-attack here
                                combatOffsetX = -6;
                                combatOffsetY = 0;
                                // Punishing in place uses a 5-tick windup and a 20-tick pause.
                                // combatOffsetX leans the sprite 6 pixels toward the player's
                                // side.
                                attack = 5;
                                state = "PUNISH";
                                wait(20);
                                return;
                            }
                            else if (pt.getPosition() == 3)
                            {
                                //pre-attack here
                                combatOffsetX = 6;
                                combatOffsetY = 0;
                                attack = 5;
                                state = "PUNISH";
                                wait(20);
                                return;
                            }
                            else if (pt.getPosition() == 4)
                            {
                                //move to next tile if position is right side of map (4)
                                combatOffsetX = 6;
                                combatOffsetY = 0;
                                nextTile = currentTile.getNextTile("E");
                                dir = 0;
                                state = "MOVING";

                                return;
                            }
                        }
                        else
                        {
                            // With the player in another row, MOVED just snaps the boss to its
                            // tile for the scroll.
                            state = "MOVED";
                            return;
                        }
                    }
                    else if (phase == "COMBAT")
                    {
                        //do fast approach, don't pre-attack
                        if (game.dungeon.getPlayer().getCurrentTile().parent == currentTile.parent)
                        {
                            // In COMBAT the boss only steps toward a player at the edge positions
                            // 0 or 4. Other positions leave the state as it is.
                            Tile pt = game.dungeon.getPlayer().getCurrentTile();
                            if (pt.getPosition() == 0)
                            {
                                //move to next tile if position is left side of map (0)
                                combatOffsetX = -6;
                                combatOffsetY = 0;
                                nextTile = currentTile.getNextTile("W");
                                dir = 1;
                                state = "MOVING";

                                return;
                            }
                            else if (pt.getPosition() == 4)
                            {
                                //move to next tile if position is right side of map (4)
                                combatOffsetX = 6;
                                combatOffsetY = 0;
                                nextTile = currentTile.getNextTile("E");
                                dir = 0;
                                state = "MOVING";

                                return;
                            }
                        }
                        else
                        {
                            state = "MOVED";
                            return;
                        }
                    }
                    else
                    {
                        // Any other phase, such as DEATH or DEAD, only settles the boss on its
                        // tile.
                        state = "MOVED";
                    }
                }
            }

        }

        /// <summary>
        /// A critical hit on the player deals 2 damage and a normal hit deals 1.
        /// </summary>
        public override void attackPlayer(Player pl, bool critical)
        {
            if (critical) { pl.damage(2, critical); }
            else { pl.damage(1, critical); }
        }

        /// <summary>
        /// Gives the current phase string so other code can read how far the fight has gone.
        /// </summary>
        public string getPhase()
        {
            return phase;
        }
        /// <summary>
        /// Appends orbs at fixed offsets from the anchor: 1 below, 2 above and below, 3 in a
        /// triangle, or 4 in a cross 24 pixels out. It does not clear the list, so callers clear it
        /// first, and counts outside 1 to 4 add nothing.
        /// </summary>
        public void addShields(int count)
        {
            //add shields orbs based off of count
            if (count == 1)
            {
                //add 1 shield
                shields.Add(new BeroShield(new Vector2(0, 24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
            }
            else if (count == 2)
            {
                //add 2 shield
                shields.Add(new BeroShield(new Vector2(0, 24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(0, -24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
            }
            else if (count == 3)
            {
                //add 3 shield
                shields.Add(new BeroShield(new Vector2(0, -24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(18, 14), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(-18, 14), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
            }
            else if (count == 4)
            {
                //add 4 shield
                shields.Add(new BeroShield(new Vector2(0, 24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(0, -24), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(24, 0), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
                shields.Add(new BeroShield(new Vector2(-24, 0), game.utils.spriteManager.getTexture("BOSS_SHIELD")));
            }

        }

        /// <summary>
        /// Registers the boss on t without touching pos. The next state branch that snaps to the
        /// tile moves it there.
        /// </summary>
        public void setTile(Tile t)
        {
            currentTile = t;
            t.addEntity(this);
        }

        /// <summary>
        /// One orbiting orb. update resets it to the anchor plus its base offset, rotate turns it
        /// around the anchor, and draw places it just above or below the boss's depth.
        /// </summary>
        public class BeroShield
        {
            /// <summary>
            /// Current screen position, rebuilt by update and changed by rotate on each draw.
            /// </summary>
            private Vector2 shieldPos;
            /// <summary>
            /// Fixed base offset from the anchor, set at creation.
            /// </summary>
            private Vector2 offsets;
            private Texture2D shield;
            /// <summary>
            /// Set by rotate from which side of the anchor the orb lies on, and read by draw to
            /// pick the depth.
            /// </summary>
            private bool behind;

            /// <summary>
            /// The orb starts at its bare offset, and its screen position is only correct after the
            /// first update.
            /// </summary>
            public BeroShield(Vector2 offsets, Texture2D sprite)
            {
                this.shield = sprite;
                this.offsets = offsets;
                shieldPos = offsets;
                behind = false;
            }

            public void adjustVertOffsets(float vertOffset)
            {
            }


            /// <summary>
            /// Resets the position to the unrotated spot so the next rotate starts from the base
            /// offset.
            /// </summary>
            public void update(Vector2 anchor)
            {
                shieldPos.X = anchor.X + offsets.X;
                shieldPos.Y = anchor.Y + offsets.Y;
            }

            /// <summary>
            /// Rotates the position around root by angle with the standard 2D rotation. For
            /// example, offset (0, 24) at angle π/2 gives ox 0 and oy 24, so x = root.X − 24 and y
            /// = root.Y. Since that y is not above root, behind becomes true.
            /// </summary>
            public void rotate(Vector2 root, float angle)
            {
                //shift by root
                float ox = shieldPos.X - root.X;
                float oy = shieldPos.Y - root.Y;

                //rotate by angle
                float x = (float)(Math.Cos(angle) * ox - Math.Sin(angle) * oy + root.X);
                float y = (float)(Math.Sin(angle) * ox + Math.Cos(angle) * oy + root.Y);

                shieldPos = new Vector2(x, y);

                //detemine behind or in front now based off of y position
                if (shieldPos.Y < root.Y) { behind = false; }
                else { behind = true; }
            }
            public void draw(SpriteBatch batch, Vector2 root, float depth)
            {
                //draw
                //check the position of the shield and draw behind the player, or over the player based on depth. 
                if (behind)
                {
                    // The origin (8, 10) centers the texture on shieldPos. The 0.001 depth shift
                    // puts the orb on one side of the boss sprite or the other, depending on the
                    // behind flag.
                    batch.Draw(shield, new Vector2(shieldPos.X, shieldPos.Y), null, Color.White, 0f, new Vector2(8, 10), 1f,
                              SpriteEffects.None, depth - 0.001f);
                }
                else
                {
                    batch.Draw(shield, new Vector2(shieldPos.X, shieldPos.Y), null, Color.White, 0f, new Vector2(8, 10), 1f,
                              SpriteEffects.None, depth + 0.001f);
                }

            }
        }
    }
}
