/*
 * Runs a skeleton enemy that paces east and west along its own row and fights through a
 * string-valued state machine, advanced once per update. move() picks the neighbouring tile and
 * sets MOVING. update() then slides the position toward that tile and, on arrival, hands the enemy
 * from one tile's entity list to the other's. Combat runs on the attack counter: once the state is
 * ATTACKING or ATTACKING_CRITICAL, a hit or miss is decided when the counter reaches 1, and the
 * next update returns to WAITING. damage() resolves blows against it, and draw() turns the state
 * into a screen offset.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace EverCrawl
{
    class Skelly : Enemy
    {
        /// <summary>
        /// missChance and dodgeChance are percentages, each rolled against Random.Next(0, 101)
        /// later in the class. dir 0 walks east and dir 1 walks west, as move() shows.
        /// </summary>
        public Skelly(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = .35f;
            moveSpeedX = 0;
            moveSpeedY = 0;
            missChance = 15;
            criticalChance = 0;
            dodgeChance = 2;
            life = new Life(2, 2, game);
            // Next(0, 3) returns 0, 1 or 2, so outside the tutorial one skeleton in three calls
            // setRandomArmored.
            if (game.utils.rand.Next(0, 3) == 0 && game.utils.gamemode != "TUTORIAL")
            {
                life.setRandomArmored();
            }
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            // The tutorial fixes the starting direction to east. With missChance 0, the miss roll
            // (>= 0) always passes, so every attack lands. With dodgeChance 0, damage() still
            // dodges on a roll of exactly 0.
            if (game.utils.gamemode == "TUTORIAL") { dir = 0; missChance = 0; dodgeChance = 0; }
            hold = false;
        }
        public override void update(float elapsed)
        {
            // While waiting is positive the state machine is frozen and only counts down, and not
            // even that while hold is set. The animation, jump, damage flash and attack cooldown
            // at the end still tick on every update.
            if (waiting > 0)
            {
                if (!hold) { waiting--; }
            }
            else
            {
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    // atk() is called only once attackCooldown, which drops by one at the end of
                    // each update, has reached 0.
                    if (attackCooldown == 0) { atk(); }
                }
                else if (state == "CRITICAL_FLASH")
                {
                    // The warning effect is placed above the sprite, just past the row depth. The
                    // state then becomes CRITICAL, and wait(30) is called before that state is
                    // handled.
                    game.utils.effectManager.addEffect("CRITICAL", new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + .01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    // Trace with waiting at 0: this update sets attack to 5 and the decrement
                    // below makes it 4. The next three updates bring it to 1, the following one
                    // resolves HIT_CRIT, and the one after resets to WAITING.
                    state = "ATTACKING_CRITICAL";
                    attack = 5;
                }
                else if (state == "ATTACKING" | state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    if (attack == 1)
                    {
                        // A critical never misses. Otherwise Next(0, 101) gives 0–100, and with
                        // missChance 15 the values 15–100 hit (86 of 101) while 0–14 miss.
                        if (state == "ATTACKING_CRITICAL") { state = "HIT_CRIT"; }
                        else if (game.utils.rand.Next(0, 101) >= missChance) { state = "HIT"; }
                        else
                        {
                            game.utils.effectManager.addTextEffect("miss", new Vector2(pos.X + 5, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                            game.utils.snd.playSnd("miss");
                            state = "MISS";
                        }
                    }
                }
                else if (state == "HIT" | state == "MISS" | state == "HIT_CRIT")
                {
                    pos = currentTile.getPos();
                    // Clearing attack here also stops draw() from applying the combat offset.
                    attack = 0;
                    state = "WAITING";
                }
                else if (state == "WAITING")
                {
                    pos = currentTile.getPos();
                }
                else if (state == "MOVING")
                {
                    // moveSpeedX grows by speed on every update, so the step accelerates: 0.35,
                    // 0.70, 1.05 and so on. After n updates the distance is 0.35·n(n+1)/2, which
                    // is 31.85 at n = 13 and 36.75 at n = 14. A 32-pixel tile is therefore crossed
                    // on the 14th update, and the overshoot is removed when the position snaps to
                    // the new tile.
                    moveSpeedX += speed;
                    if (dir == 0)
                    {
                        pos.X += (moveSpeedX);
                        if (pos.X >= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                    else
                    {
                        pos.X -= (moveSpeedX);
                        if (pos.X <= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                }
                // A blocked move() sets MOVED with nextTile null, so only a real step reaches this
                // handoff. removeEntity and addEntity only queue the change, and each tile applies
                // it on its own next update. The state stays MOVED, and move() ignores calls while
                // it does.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }
                // Both counters tick only while not waiting. draw() uses attack for the combat
                // offset and dodge for the sidestep.
                if (attack > 0) { attack--; }
                if (dodge > 0) { dodge--; }
            }
            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();
            if (damageFlash > 0) { damageFlash--; }
            if (attackCooldown > 0) { attackCooldown--; }
        }
        public override void draw(SpriteBatch batch)
        {
            // The 48×48 frame is shifted 8 left and 24 up from the tile position. While moving, X
            // follows the sliding pos, and Y comes from nextTile, which move() always takes from
            // the same row.
            if (state == "MOVING") { drawPos = new Vector2(pos.X - 8, nextTile.getPos().Y - 24); }
            else if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT") { drawPos = new Vector2(currentTile.getPos().X - 8 + combatOffsetX, currentTile.getPos().Y - 24 + combatOffsetY); }
            else if (dodge > 0 && waiting == 0)
            {
                // A dodge shifts the sprite 8 pixels opposite its walking direction: east when dir
                // is 1, west when dir is 0. It lasts for the 5 updates set in damage().
                if (dir == 1) { drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24); }
                else { drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24); }
            }
            else { drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 24); }
            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }
            // The row depth is the sprite's layer depth. Effects elsewhere add or subtract small
            // amounts from it to sit just in front of or behind the skeleton.
            float buffer = currentTile.getRowDepth();
            if (inCombat) { life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), buffer); }
            SpriteEffects flip = SpriteEffects.None;
            if (dir == 1) { flip = SpriteEffects.FlipHorizontally; }

            if (damageFlash == 0)
            {
                spr.DrawFrame(batch, drawPos, buffer, 48, 48, 255, 0, 0, Vector2.Zero, Color.White, flip);
            }
            else
            {
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 0, 48, 48), Color.White, 0, Vector2.Zero, 1, flip, buffer);
            }
            // zoffset is subtracted again here, so the shadow stays on the ground while the body
            // is lifted. Its depth is a fixed 0.9 rather than the row depth.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41), game.utils.actorShadow, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
        }
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            // A critical always lands. Otherwise, with dodgeChance 2, the rolls 0, 1 and 2 fail
            // the > test, so 3 rolls of 101 dodge. The non-short-circuit | draws a random number
            // even on a critical.
            if (game.utils.rand.Next(0, 101) > dodgeChance | critical)
            {
                damageFlash = 5;
                if (critical) { game.utils.snd.playSnd("critical_hit"); } else { game.utils.snd.playSnd("skelly_damage", 1, 0, 0, "REPLACE", false); }
                if (critical) { game.utils.screenshake = 10; } else { game.utils.screenshake = 2; }
                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - .001f);
                // Only when life.damage returns true does the death sequence run. That sequence
                // plays the extra effects, calls drop(pl) with the possibly null attacker, calls
                // trash(), and increments the shared enemy counter. The same flag is returned to
                // the caller.
                bool result = life.damage(damage, critical);
                if (result)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - .001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - .001f);
                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    drop(pl);
                    trash();
                    game.utils.enemies++;
                }
                return result;
            }
            // The text is positioned from pos, but the slash effects above use drawPos from the
            // last draw.
            game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
            game.utils.snd.playSnd("dodge");
            dodge = 5;
            return false;
        }
        public override void move()
        {
            // Each call moves at most one tile, and a skeleton already marked MOVED is not moved
            // again.
            if (state == "MOVED") { return; }
            pos = currentTile.getPos();
            if (dir == 0)
            {
                nextTile = currentTile.getNextTile("E");
                // checkWalkable rejects any tile holding an Enemy, so skeletons never step onto
                // another enemy.
                if (nextTile != null && nextTile.checkWalkable())
                {
                    state = "MOVING";
                    game.utils.snd.playSnd("enemy_step");
                }
                else
                {
                    // A wall or row edge costs a turn: the skeleton only reverses, and the next
                    // move() tries the other side.
                    nextTile = null;
                    dir = 1;
                    state = "MOVED";
                }
            }
            else
            {
                nextTile = currentTile.getNextTile("W");
                if (nextTile != null && nextTile.checkWalkable())
                {
                    state = "MOVING";
                    game.utils.snd.playSnd("enemy_step");
                }
                else
                {
                    nextTile = null;
                    dir = 0;
                    state = "MOVED";
                }
            }
        }
        public override void attackPlayer(Player pl, bool critical)
        {
            // A critical deals 2 damage and a normal hit deals 1.
            if(critical) { pl.damage(2, critical); }
            else { pl.damage(1, critical); }
        }
    }
}
