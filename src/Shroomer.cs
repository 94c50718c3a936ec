/*
 * Drives a melee enemy that paces east or west along its row, one tile per move, and turns around
 * at an edge or an unwalkable tile. Each update counts down timers and advances a string-keyed
 * state machine. That machine slides the body between tiles and resolves an attack into HIT,
 * HIT_CRIT or MISS, and draw picks a screen offset from the same state. When damage empties its
 * Life, it rolls a drop onto its tile, calls trash and counts the kill. The base Enemy supplies
 * shared fields such as waiting, attack and the combat offsets, plus the helpers atk, wait,
 * jumpUpdate and trash.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Shroomer : Enemy
    {

        /// <summary>
        /// Gives two life points plus two armor and a random starting direction. dir 0 walks east;
        /// dir 1 walks west and also flips the sprite horizontally. The tile must not be null,
        /// because its position seeds pos.
        /// </summary>
        public Shroomer(Tile t, Game1 game) : base()
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 1;
            moveSpeedX = 0;
            moveSpeedY = 0;
            missChance = 10;
            criticalChance = 4;
            dodgeChance = 0;
            life = new Life(2, 2, game);
            life.addArmor(2);
            state = "WAITING";

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            

            pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            hold = false;
        }

        /// <summary>
        /// Runs once per frame. While waiting is positive the state machine is frozen, and hold
        /// also freezes that countdown. The sprite animation, jump, damage flash and attack
        /// cooldown at the bottom still tick on every frame.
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
                    // A critical attack is telegraphed first: the effect and sound play, then
                    // wait(30) delays the CRITICAL step that arms the strike.
                    game.utils.effectManager.addEffect("CRITICAL",
                            new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    state = "ATTACKING_CRITICAL";
                    // attack drops by one at the end of every update that is not waiting. A value
                    // of 5 set here is already 4 after this frame and reaches the resolution check
                    // at 1 four updates later.
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    // The outcome is decided only on the frame where attack equals 1. A critical
                    // always lands. Otherwise Next(0, 101) yields 0 to 100, and anything above
                    // missChance 10 hits, so 11 of the 101 rolls (0 to 10) miss.
                    if (attack == 1)
                    {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            state = "HIT_CRIT";
                        }
                        
                        else if (game.utils.rand.Next(0, 101) > missChance)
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
                else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                {
                    // Result states last for a single processed update; after it, attack is
                    // cleared and the enemy returns to WAITING.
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
                    // moveSpeedX grows by speed every frame, so the step accelerates. With speed 1
                    // the body moves 1, 2, then 3 pixels on successive frames, 6 in total after
                    // three. The dungeon's moveSpeed is also added to Y.
                    moveSpeedX += speed;
                    if (dir == 0)
                    {
                        pos.X += moveSpeedX;
                        pos.Y += game.dungeon.moveSpeed;
                        // Arrival is judged on X alone and may overshoot; the MOVED block below
                        // snaps pos back onto the tile.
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
                        pos.Y += game.dungeon.moveSpeed;
                        if (pos.X <= nextTile.getPos().X)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                }
                // Only a real move leaves nextTile set. When move() only turns around, nextTile is
                // null, so the enemy stays registered on its current tile. The removeEntity and
                // addEntity pair keeps the tiles' entity lists in step with currentTile.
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
        /// Takes the live pos while moving. Otherwise it uses the tile position, adding the combat
        /// offsets during an attack or ATTACKWAIT, or shifting 8 pixels while dodging. The -8 and
        /// -24 shift positions the 48-pixel frame relative to the tile.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            if (state == "MOVING")
            {
                drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            }
            else
            {
                if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8 + combatOffsetX, currentTile.getPos().Y - 24 + combatOffsetY);
                }
                else
                {
                    if (dodge > 0 && waiting == 0)
                    {
                        if (this.dir == 1)
                        {
                            // dir 1 walks west, so a dodge shifts the sprite 8 pixels east, away
                            // from its heading; dir 0 shifts it west.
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
                }
            }

            // zoffset moves the body vertically, and the shadow subtracts it again so the shadow
            // stays at ground level.
            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            SpriteEffects dir = SpriteEffects.None;

            if (this.dir == 1)
            {
                dir = SpriteEffects.FlipHorizontally;
            }

            // Normal frames come from row 4 of the ENEMIES sheet. During a damage flash a fixed
            // frame is read from ENEMIES_FLASH at y 192, which is 4 × 48.
            if (damageFlash == 0)
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 4, 0f, Vector2.Zero, Color.White, dir);
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 192, 48, 48), Color.White, 0f, Vector2.Zero, 1f, dir, depth);

            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y-zoffset + 41), new Rectangle(game.utils.actorShadow.X, game.utils.actorShadow.Y, game.utils.actorShadow.Width, game.utils.actorShadow.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
        }


        /// <summary>
        /// A critical skips the dodge roll. Otherwise Next(0, 101) must exceed dodgeChance, so with
        /// dodgeChance 0 only a roll of 0 dodges, 1 in 101. Effects are placed from drawPos, that
        /// is, where the latest draw put the sprite. Returns whether this hit killed the enemy.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical)
            {
                damageFlash = 5;
                if (critical)
                {
                    game.utils.snd.playSnd("critical_hit");
                }
                else
                {
                    game.utils.snd.playSnd("shroomer_hit", 1f, 0f, 0f, "REPLACE", false);
                }
                if (critical)
                {
                    // Screenshake is 10 on a critical and 2 otherwise, and a death sets it to 10
                    // again.
                    game.utils.screenshake = 10;
                }
                else
                {
                    game.utils.screenshake = 2;
                }

                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);

                bool dead = life.damage(damage, critical);

                if (dead)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);
                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    drop(pl);
                    trash();
                    game.utils.enemies++;

                }
                return dead;
            }
            else
            {
                game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                // A dodge returns false and sets dodge to 5. draw uses that value to shift the
                // sprite until update counts it down.
                dodge = 5;
                return false;
            }
        }


        /// <summary>
        /// Looks at the neighbour in the facing direction, E for dir 0 and W for dir 1. A walkable
        /// neighbour starts MOVING. A missing or unwalkable one flips dir and ends the turn as
        /// MOVED with nextTile null, so no tile change follows.
        /// </summary>
        public override void move()
        {
            pos = currentTile.getPos();

            if (dir == 0)
            {
                nextTile = currentTile.getNextTile("E");
                if (nextTile != null)
                {
                    if (nextTile.checkWalkable(false))
                    {
                        state = "MOVING";
                        game.utils.snd.playSnd("enemy_step");
                    }
                    else
                    {
                        nextTile = null;
                        dir = 1;
                        state = "MOVED";
                    }
                }
                else
                {
                    dir = 1;
                    state = "MOVED";
                }
            }
            else
            {
                nextTile = currentTile.getNextTile("W");
                if (nextTile != null)
                {
                    if (nextTile.checkWalkable(false))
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
                else
                {
                    dir = 0;
                    state = "MOVED";
                }
            }
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            if (critical)
            {
                pl.damage(2, critical);
            }
            else
            {
                pl.damage(1, critical);
            }
        }


        /// <summary>
        /// Next(0, 10) picks 0 to 9. A 0 drops Health and a 1 drops Armor (10% each), 2 to 5 drop a
        /// ShroomHead (40%), and 6 to 9 drop a Coin worth 5 (40%). Health, Armor and coins jump and
        /// are auto-picked when a player is given; the ShroomHead is only placed on the tile.
        /// </summary>
        public void drop(Player pl) {
            int item = game.utils.rand.Next(0, 10);
            if (item == 0)
            {
                Health i = new Health(currentTile, game);
                currentTile.addEntity(i);
                i.jump();
                if (pl != null)
                    i.autoPick(pl);
            }
            else if (item == 1)
            {
                Armor a = new Armor(currentTile, game);
                currentTile.addEntity(a);
                a.jump();
                if (pl != null)
                    a.autoPick(pl);
            }
            else if (item > 1 && item < 6)
            {
                currentTile.addEntity(new ShroomHead(currentTile, game));
            }
            else {

                Coin c = new Coin(currentTile, 5, game);
                currentTile.addEntity(c);
                c.jump();
                if (pl != null)
                    c.autoPick(pl);
            }
        }

    }
}
