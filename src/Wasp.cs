/*
 * Defines a wasp enemy that stays on its tile and may spend one turn charging before a special
 * attack. Its update() shares the combat state machine of the other enemies, with one extra step.
 * A wasp with charging 1 spends its next ready attack turn showing a charging text and ending in
 * MISS, which sets charging to 2. attackPlayer() then branches on that value: normal 1 damage at
 * charging 0, a different damage call at charging 2, then back to normal.
 */
namespace EverCrawl
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// An enemy whose only special rule is the charging field, checked in update() and
    /// attackPlayer().
    /// </summary>
    class Wasp : Enemy
    {
        /// <summary>
        /// 0 for normal attacks, 1 if the next attack turn is spent charging, 2 once charged; set
        /// to 0 or 1 at random on creation.
        /// </summary>
        private int charging;

        /// <summary>
        /// Creates a wasp with 4 life points, a miss chance of 15 and no dodge or critical chance;
        /// dir and charging are each 0 or 1 at random.
        /// </summary>
        public Wasp(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 0.4f;
            moveSpeedX = 0f;
            moveSpeedY = 0f;
            missChance = 15;
            criticalChance = 0;
            dodgeChance = 0;
            life = new Life(4, 4, game, false, false);
            
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            charging = game.utils.rand.Next(0, 2);
            hold = false;
        }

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
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    if (attackCooldown == 0)
                    {
                        // A charging wasp skips atk() on this turn.
                        if(charging == 1) {
                            charging = 2;
                            //Effects
                            game.utils.effectManager.addTextEffect(
                                "charging",
                                new Vector2(pos.X - 4, pos.Y - 22),
                                currentTile.getRowDepth() - 0.01f);
                            // MISS lasts one update before WAITING, so no attack happens now; the
                            // next IDLE turn with cooldown 0 finds charging at 2 and calls atk().
                            state = "MISS";
                        }
                        else {
                            atk();
                        }
                    }
                }
                else
                {
                    //Attacking
                    if (state == "CRITICAL_FLASH")
                    {
                        //Effects
                        game.utils.effectManager.addEffect(
                            "CRITICAL",
                            new Vector2(pos.X - 16, pos.Y - 26),
                            currentTile.getRowDepth() + 0.01f);
                        state = "CRITICAL";

                        game.utils.snd.playSnd("critical_flash");

                        wait(30);
                    }
                    else if (state == "CRITICAL")
                    {
                        state = "ATTACKING_CRITICAL";
                        // attack = 5 loses one at the end of this update, so the hit resolves when
                        // the ATTACKING branch sees 1, four updates later.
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
                            else if (game.utils.rand.Next(0, 101) > missChance)
                            {
                                // Rolls of 16 to 100 hit, 85 of 101, about 84 percent.
                                state = "HIT";
                            }
                            else
                            {
                                //Effects
                                game.utils.effectManager.addTextEffect(
                                    "miss",
                                    new Vector2(pos.X + 5, pos.Y - 22),
                                    currentTile.getRowDepth() - 0.01f);

                                game.utils.snd.playSnd("miss");

                                state = "MISS";
                            }
                        }
                    }
                    else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                    {
                        pos = currentTile.getPos();
                        //exit combat mode
                        attack = 0;
                        state = "WAITING";
                    }
                    else if (state == "WAITING")
                    {
                        //no action
                        pos = currentTile.getPos();
                    }
                    else if (state == "MOVING")
                    {
                        // With speed 0.4 the offsets grow as 0.4, 1.2, 2.4, 4.0; the wasp's own
                        // move() only ever sets MOVED, not MOVING.
                        moveSpeedX += speed;
                        if (dir == 0)
                        {
                            pos.X += moveSpeedX;
                            if (pos.X >= nextTile.getPos().X)
                            {
                                moveSpeedX = 0f;
                                moveSpeedY = 0f;
                                state = "MOVED";
                            }
                        }
                        else
                        {
                            pos.X -= moveSpeedX;
                            if (pos.X <= nextTile.getPos().X)
                            {
                                moveSpeedX = 0f;
                                moveSpeedY = 0f;
                                state = "MOVED";
                            }
                        }
                    }
                }

                // Skipped after move(), which leaves nextTile null; it runs only if a walk set
                // nextTile.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }

                if (attack > 0)
                {
                    attack--;
                }

                if (dodge > 0)
                {
                    dodge--;
                }
            }

            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (damageFlash > 0)
            {
                damageFlash--;
            }

            if (attackCooldown > 0)
            {
                attackCooldown--;
            }
        }

        /// <summary>
        /// Same layout as the other enemies: the body uses the value 10 in DrawFrame, and the flash
        /// cell sits at y = 10 * 48 = 480.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            //get draw pos
            if (state == "MOVING")
            {
                drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            }
            else if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
            {
                drawPos = new Vector2(
                    currentTile.getPos().X - 8 + combatOffsetX,
                    currentTile.getPos().Y - 24 + combatOffsetY);
            }
            else if (dodge > 0 && waiting == 0)
            {
                // A dodge shifts the sprite 8 pixels, to the right when dir is 1 and to the left
                // otherwise.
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

            float rowDepth = currentTile.getRowDepth();

            //draw hp if players in combat
            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), rowDepth);
            }

            SpriteEffects se = SpriteEffects.None;

            if (dir == 1)
            {
                se = SpriteEffects.FlipHorizontally;
            }

            if (damageFlash == 0)
            {
                spr.DrawFrame(
                    batch,
                    drawPos,
                    rowDepth,
                    48,
                    48,
                    255,
                    10,
                    0f,
                    Vector2.Zero,
                    Color.White,
                    se);
            }
            else
            {
                batch.Draw(
                    game.utils.spriteManager.getTexture("ENEMIES_FLASH"),
                    drawPos,
                    new Rectangle(0, (10) * 48, 48, 48),
                    Color.White,
                    0f,
                    Vector2.Zero,
                    1f,
                    se,
                    rowDepth);
            }
            //Draw shadow
            batch.Draw(
                game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41),
                game.utils.actorShadow,
                Color.White,
                0f,
                Vector2.Zero,
                1f,
                SpriteEffects.None,
                0.9f);
        }

        /// <summary>
        /// With dodgeChance 0, only a roll of 0 dodges a normal hit, and a critical is never
        /// dodged. A kill plays the death effects, drops loot, trashes the wasp and raises the kill
        /// count.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical)
            {
                //play sound, flash
                damageFlash = 5;

                if (critical)
                {
                    game.utils.snd.playSnd("critical_hit");
                }
                else
                {
                    game.utils.snd.playSnd("fly_hit", 1f, 0f, 0f, "REPLACE", false);
                }

                if (critical)
                {
                    game.utils.screenshake = 10;
                }
                else
                {
                    game.utils.screenshake = 2;
                }

                game.utils.effectManager.addEffect(
                    "SLASH",
                    new Vector2(drawPos.X - 4, drawPos.Y + 4),
                    currentTile.getRowDepth() - 0.001f);

                // A true result from life.damage is treated as the kill.
                bool hp = life.damage(damage, critical);
                if (hp)
                {
                    game.utils.screenshake = 10;

                    game.utils.effectManager.addEffect(
                        "SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.effectManager.addEffect(
                        "ENEMY_DEAD",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.snd.playSnd("enemy_death", "REPLACE");

                    drop(pl);
                    trash();
                    game.utils.enemies++;
                }

                return hp;
            }
            else
            {
                //Effects
                game.utils.effectManager.addTextEffect(
                    "dodge",
                    new Vector2(pos.X, pos.Y - 22),
                    currentTile.getRowDepth() - 0.01f);

                game.utils.snd.playSnd("dodge");

                dodge = 5;

                return false;
            }
        }

        /// <summary>
        /// Never walks; it reports MOVED so its turn ends where it stands.
        /// </summary>
        public override void move()
        {
            state = "MOVED";
        }

        /// <summary>
        /// A critical deals 2 whatever the charging value. Otherwise charging 0 deals 1, charging 2
        /// makes the four-argument damage call, and charging 1 makes no damage call at all.
        /// </summary>
        public override void attackPlayer(Player pl, bool critical)
        {
            if (critical)
            {
                pl.damage(2, critical);
            } else {
                if(charging == 0) {
                    pl.damage(1, critical);
                }
                else if(charging == 2) {
                    // Resetting charging to 0 after this call makes the charged attack a one-off;
                    // later normal hits deal 1.
                    pl.damage(0, critical, 0, 2);
                    charging = 0;
                }
            }
        }
    }
}
