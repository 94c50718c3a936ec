/*
 * Drives a squid enemy with the same per-frame state machine, horizontal movement, drawing and
 * damage handling as the other melee enemies, plus a charge cycle. A squid created with charging 1
 * spends its first IDLE turn with a ready cooldown announcing a charge instead of attacking, which
 * leaves charging at 2. Its next attack then reaches attackPlayer as a special zero-damage hit and
 * resets charging to 0, so later non-critical attacks deal 1 damage while charging stays 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Squid : Enemy
    {

        // 0: not aiming, 1: moving into the charge position, 2: damaging the tile in front.
        protected int charging;

        public Squid(Tile t, Game1 game) : base()
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            this.speed = 0.4f;
            this.moveSpeedX = 0;
            this.moveSpeedY = 0;
            this.missChance = 25;
            this.criticalChance = 0;
            // Against rolls of 0 to 100, dodgeChance 15 dodges on 16 of 101 outcomes, about 15.8%,
            // and missChance 25 misses on 26 of 101.
            this.dodgeChance = 15;
            this.life = new Life(2, 2, game, false, false);
            this.state = "WAITING";
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            this.pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            // charging starts at 0 or 1 with equal odds, so about half of all squids open with a
            // charge.
            charging = game.utils.rand.Next(0, 2);
            hold = false;

        }

        /// <summary>
        /// Steps the state machine only while waiting is zero; the animation, jump, damage flash
        /// and cooldown tick every frame.
        /// </summary>
        public override void update(float elapsed)
        {
            if (waiting > 0)
            {
                if (!hold)
                {
                    waiting--;
                }
            }
            else
            {

                // V klidu
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();

                    if (attackCooldown == 0)
                    {
                        // With charging 1 the turn goes to the announcement: charging becomes 2
                        // and the state jumps to MISS, which the next frame turns into WAITING
                        // without any attack.
                        if (charging == 1)
                        {
                            charging = 2;
                            game.utils.effectManager.addTextEffect("charging",
                                new Vector2(pos.X - 4, pos.Y - 22),
                                currentTile.getRowDepth() - 0.01f);
                            game.utils.snd.playSnd("enemy_charge");
                            state = "MISS";
                        }
                        else
                        {
                            atk();
                        }
                    }

                }
                else if (state == "CRITICAL_FLASH")
                {

                    // CRITICAL is set before wait(30), so the first step after the wait arms a
                    // five-frame critical wind-up.
                    game.utils.effectManager.addEffect("CRITICAL",
                        new Vector2(pos.X - 16, pos.Y - 26),
                        currentTile.getRowDepth() + 0.01f);
                    this.state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    this.wait(30);
                }
                else if (state == "CRITICAL")
                {
                    this.state = "ATTACKING_CRITICAL";
                    this.attack = 5;
                }
                // Utok
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    // The result is settled on the frame that sees attack at 1. A critical attack
                    // skips the miss roll.
                    if (attack == 1)
                    {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            this.state = "HIT_CRIT";
                        }
                        else
                        {
                            int roll = game.utils.rand.Next(0, 101);
                            if (roll > missChance)
                            {
                                this.state = "HIT";
                            }
                            else
                            {
                                game.utils.effectManager.addTextEffect("miss",
                                    new Vector2(pos.X + 5, pos.Y - 22),
                                    currentTile.getRowDepth() - 0.01f);
                                game.utils.snd.playSnd("miss");
                                this.state = "MISS";
                            }
                        }
                    }


                }
                // Zasahnuto hernim prvkem
                else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                {
                    pos = currentTile.getPos();
                    attack = 0;
                    state = "WAITING";
                }
                else if (this.state == "WAITING")
                {
                    pos = currentTile.getPos();
                }
                else if (state == "MOVING")
                {
                    // Accelerates by 0.4 per frame, right for dir 0 and left otherwise. The tile
                    // commit snaps any overshoot.
                    moveSpeedX += speed;

                    if (dir == 0)
                    {
                        this.pos.X += moveSpeedX;

                        if (this.pos.X >= nextTile.getPos().X)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    else
                    {
                        this.pos.X -= moveSpeedX;

                        if (this.pos.X <= nextTile.getPos().X)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                }

                // Moves the squid's entry to nextTile and clears nextTile so the commit happens
                // once.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    this.currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }

                // Update classes
                if (attack > 0) { attack--; }
                if (dodge > 0) { dodge--; }
            }

            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();
            if (this.damageFlash > 0) { this.damageFlash--; }
            if (this.attackCooldown > 0) { this.attackCooldown--; }
        }

        /// <summary>
        /// Uses the shark's layout but 4 pixels lower (-20 instead of -24). The shadow's +37 keeps
        /// it 17 below the tile, the same as the shark's -24 + 41.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            if (this.state == "MOVING")
            {
                this.drawPos = new Vector2(pos.X - 8, pos.Y - 20);
            }
            else if ((this.attack > 0 && this.waiting == 0) || this.state == "ATTACKWAIT")
            {
                this.drawPos = new Vector2(currentTile.getPos().X - 8 + this.combatOffsetX, currentTile.getPos().Y - 20 + this.combatOffsetY);
            }
            else if (this.dodge > 0 && this.waiting == 0)
            {
                if (dir == 1)
                {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 20);
                }
                else
                {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 20);
                }
            }
            else
            {
                this.drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 20);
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

            SpriteEffects flip = new SpriteEffects();
            if (dir == 1) { flip = SpriteEffects.FlipHorizontally; }

            // A non-zero damageFlash swaps the animated frame for a fixed frame from the flash
            // texture.
            if (damageFlash == 0)
            {
                this.spr.DrawFrame(batch, this.drawPos, depth, 48, 48, 255, 7, 0, Vector2.Zero, Color.White, flip);
            }
            else
            {
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), this.drawPos, new Rectangle(0, 336, 48, 48), Color.White, 0, Vector2.Zero, 1, flip, (float)depth);
            }

            // Shadow
            // 0.9F Depth
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 37),
                game.utils.actorShadow,
                Color.White, 0, Vector2.Zero, 1, 0, 0.9f);

        }

        /// <summary>
        /// Critical hits always land, and other hits land on a roll above 15. A kill adds death
        /// effects, calls drop and trash, and increments the game's enemy counter.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            int roll = game.utils.rand.Next(0, 101);
            if (roll > this.dodgeChance | critical == true)
            {
                this.damageFlash = 5;

                if (critical == true) { game.utils.snd.playSnd("critical_hit"); } else { game.utils.snd.playSnd("squid_hit", 1, 0, 0, "REPLACE", false); }
                if (critical == true) { game.utils.screenshake = 10; } else { game.utils.screenshake = 2; }

                game.utils.effectManager.addEffect("SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                bool dead = this.life.damage(damage, critical);
                if (dead)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.effectManager.addEffect("ENEMY_DEAD",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.snd.playSnd("enemy_death", "REPLACE");

                    this.drop(pl);

                    this.trash();

                    game.utils.enemies += 1;
                }

                return dead;
            }
            else
            {
                game.utils.effectManager.addTextEffect("dodge",
                        new Vector2(pos.X, pos.Y - 22),
                        currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                // dodge = 5 shifts the drawn sprite 8 pixels sideways while update counts it down.
                this.dodge = 5;

                return false;
            }

        }

        public override void move()
        {
            // Sets MOVED; no tile changes unless a nextTile is pending.
            state = "MOVED";
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            // Critical hits deal 2 damage whatever the charging value. Otherwise charging 0 deals
            // 1, and charging 2 calls Player.damage with 0 damage and two extra arguments of 1,
            // then clears charging. With charging still 1 the player takes nothing.
            if (critical) { pl.damage(2, critical); return; }
            if (charging == 0) { pl.damage(1, critical); return; }
            if (charging == 2) { pl.damage(0, critical, 1, 1); charging = 0; }

        }

    }



}
