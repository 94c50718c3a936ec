/*
 * Defines a mimic enemy that runs the same string-keyed combat state machine as the goblin but has
 * no walking. Update has no MOVING branch and draw has no moving case, so a MOVED state changes
 * tiles only when nextTile was assigned. It has 4 of 4 life and is drawn without mirroring or a
 * shadow. damage routes hits to Life and plays the death sequence, and attackPlayer deals its
 * blows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Mimic : Enemy
    {
        /// <summary>
        /// Starts in WAITING on its tile with 4 of 4 life and a miss threshold of 25. dir is not
        /// assigned here, so the dodge shift in draw uses whatever value dir already holds.
        /// </summary>
        public Mimic(Tile t, Game1 game)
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
            life = new Life(4, 4, game, false, false);
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));

            pos = currentTile.getPos();

            hold = false;
        }

        public override void update(float elapsed)
        {
            // A positive waiting freezes the state machine, and hold also stops the countdown
            // itself.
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
                    // Counted down at the end of each processed tick, attack reads 1 four ticks
                    // after this one, and the critical then resolves as HIT_CRIT.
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
                            // The roll runs from 0 to 100 and must exceed missChance. With 25,
                            // rolls 26 through 100 hit, which is 75 of the 101 outcomes.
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
                    // The result states last one processed tick before returning to WAITING.
                    pos = currentTile.getPos();
                    attack = 0;
                    state = "WAITING";
                }
                else if (state == "WAITING")
                {
                    pos = currentTile.getPos();
                }

                // No branch above produces MOVED, so this block is reached only after move().
                // Without a nextTile, the state simply stays MOVED.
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

            // These timers advance even while waiting is positive.
            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (damageFlash > 0)
                damageFlash--;

            if (attackCooldown > 0)
                attackCooldown--;
        }

        /// <summary>
        /// Positions the frame relative to the tile point, adding combat offsets while attacking
        /// and an 8-pixel sideways shift while dodging.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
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

            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            // The flash rectangle's Y of 288 is 6 frame heights of 48, matching the 6 passed to
            // DrawFrame. Neither path passes a flip, so the mimic is never mirrored.
            if (damageFlash == 0)
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 6);
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 288, 48, 48), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, depth);
        }

        public override bool damage(int damage, bool critical, Player pl = null)
        {
            // A critical skips the dodge roll. Otherwise only a roll of 0 fails to exceed a
            // dodgeChance of 0, so 1 in 101 non-critical hits is dodged.
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical == true)
            {
                damageFlash = 5;
                if (critical)
                    game.utils.snd.playSnd("critical_hit");
                else
                    game.utils.snd.playSnd("mimic_hit", 1, 0, 0, "REPLACE");

                if (critical)
                    game.utils.screenshake = 10;
                else
                    game.utils.screenshake = 2;

                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y + 4), currentTile.getRowDepth() - 0.001f);
                // Life reports whether this hit was lethal. On death, extra effects play, then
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
                // Drives the 8-pixel dodge shift in draw for the next five processed ticks.
                dodge = 5;
                return false;
            }
        }

        /// <summary>
        /// Sets MOVED without touching nextTile, so update changes tiles only if nextTile was
        /// assigned elsewhere.
        /// </summary>
        public override void move()
        {
            state = "MOVED";
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            // A critical deals 2 damage and a normal hit deals 1.
            if (critical)
                pl.damage(2, critical);
            else
                pl.damage(1, critical);
        }
    }
}
