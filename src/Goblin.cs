/*
 * Defines a goblin enemy whose update runs a per-tick state machine keyed by strings. Draw picks
 * the on-screen position from that state and from the attack, dodge and flash countdowns that
 * update decrements. In combat, IDLE calls atk() once the cooldown is clear. The critical path
 * runs through CRITICAL_FLASH and CRITICAL, and both attack states resolve to HIT, MISS or
 * HIT_CRIT when the attack countdown reads 1, then settle back to WAITING. Movement stays in
 * MOVING until the sprite reaches nextTile, and MOVED then transfers the goblin between tiles.
 * damage takes hits through Life, and attackPlayer deals the goblin's own blows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace EverCrawl
{
    class Goblin : Enemy
    {
        /// <summary>
        /// Starts in WAITING on the given tile with 2 of 2 life, a miss threshold of 25 against a 0
        /// to 100 roll, and no dodge or critical chance.
        /// </summary>
        public Goblin(Tile t, Game1 game)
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

            pos = currentTile.getPos();

            // Next(0, 2) excludes its upper bound, so dir is 0 or 1: 0 walks toward larger X and 1
            // walks toward smaller X with the sprite flipped.
            dir = game.utils.rand.Next(0, 2);
            // In the tutorial mode the goblin always faces dir 0, and a missChance of 0 makes
            // every normal attack roll hit.
            if (game.utils.gamemode == "TUTORIAL")
            {
                dir = 0;
                missChance = 0;
            }

            hold = false;
        }

        /// <summary>
        /// Runs once per tick. While waiting is positive, the state machine is frozen and only
        /// counts down, and with hold set even that countdown stops.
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
                    // A critical attack opens with a flash effect and sound, then calls wait(30)
                    // before the CRITICAL step runs.
                    game.utils.effectManager.addEffect("CRITICAL", new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    state = "ATTACKING_CRITICAL";
                    // attack is decremented at the end of this same update, so it reads 4 on the
                    // next processed tick and reaches 1 on the fourth tick after this one, when
                    // the critical resolves.
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    // The outcome is decided once per attack, on the update where the countdown
                    // reads 1. A critical always lands, and a normal swing rolls against
                    // missChance.
                    if (attack == 1)
                    {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            state = "HIT_CRIT";
                        }
                        else
                        {
                            // A roll of 0 to 100 hits when it is not below missChance. With 25,
                            // that is 76 of the 101 outcomes, and with 0 every roll hits.
                            if (game.utils.rand.Next(0, 101) >= missChance)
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
                    // HIT, MISS and HIT_CRIT last a single processed tick, then return to WAITING
                    // with no attack countdown left.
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
                    // The step grows by speed every tick, so the goblin accelerates. Over a
                    // 32-pixel gap it has moved 31.2 after 12 ticks and 36.4 after 13, so it
                    // arrives on the 13th. nextTile must be set before entering MOVING, because it
                    // is read every tick.
                    moveSpeedX += speed;
                    if (dir == 0)
                    {
                        pos.X += moveSpeedX;
                        // Arrival is detected by passing the target X, and any overshoot is
                        // dropped when the MOVED block below snaps pos to the new tile.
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

                // Runs in the same tick that MOVING finishes. The goblin leaves the old tile's
                // entity list and joins the new one's. A MOVED set by move() with no nextTile
                // skips this block, and since no branch handles MOVED, the state stays MOVED.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }

                // attack and dodge count down only on ticks when waiting is zero, so a wait pauses
                // an attack lunge or dodge shift mid-way.
                if (attack > 0)
                    attack--;

                if (dodge > 0)
                    dodge--;
            }

            // These run even while waiting, so animation, jump, hit flash and attack cooldown keep
            // advancing during a pause.
            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (damageFlash > 0)
                damageFlash--;

            if (attackCooldown > 0)
                attackCooldown--;
        }

        /// <summary>
        /// Chooses drawPos by priority: the interpolated pos while moving, combat offsets during an
        /// attack or ATTACKWAIT, a sideways shift during a dodge, and otherwise the tile point
        /// moved by -8 and -24 for the 48-pixel frame.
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
                // A dodge shifts the frame 8 pixels away from the facing. With dir 1 the X offset
                // from the tile point is 0, and otherwise it is -16.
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

            // zoffset moves the sprite vertically during a jump. The shadow below subtracts it
            // again, so the shadow stays at ground level.
            if(zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            SpriteEffects effects = SpriteEffects.None;
            if (dir == 1)
                effects = SpriteEffects.FlipHorizontally;

            // While damageFlash is positive, a 48 by 48 cell of ENEMIES_FLASH replaces the frame.
            // Its Y of 48 is 1 frame height, matching the 1 passed to DrawFrame.
            if (damageFlash == 0)
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 1, 0, Vector2.Zero, Color.White, effects);
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 48, 48, 48), Color.White, 0, new Vector2(0, 0), 1, effects, depth);
            
            // The shadow is drawn at a fixed depth of 0.9 rather than the row depth.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41), new Rectangle?(game.utils.actorShadow), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0.9f);
        }

        /// <summary>
        /// Returns true only when this hit kills. A critical skips the dodge roll. Otherwise the
        /// roll must be at least dodgeChance, which with the constructor's 0 is true for every
        /// roll.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            if (game.utils.rand.Next(0, 101) >= dodgeChance || critical == true)
            {
                damageFlash = 5;
                if (critical)
                    game.utils.snd.playSnd("critical_hit");
                else
                    game.utils.snd.playSnd("goblin_damage", 1, 0, 0, "REPLACE");

                if (critical)
                    game.utils.screenshake = 10;
                else
                    game.utils.screenshake = 2;

                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                // Life decides whether the hit is lethal. The hit flash, sound and slash above
                // play even on the killing blow, which then adds a second slash, a death effect
                // and a shake of 10.
                bool died = life.damage(damage, critical);
                if (died)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    // Passes the attacker to drop; pl is null when the caller gave none. Then
                    // trash() is called and utils.enemies is incremented.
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
                // Makes draw show the 8-pixel sidestep for the next five processed ticks.
                dodge = 5;
                return false;
            }
        }

        public override void move()
        {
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
    }
}
