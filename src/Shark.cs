/*
 * Drives a shark enemy through a string-keyed state machine that update advances once per frame;
 * draw renders it and damage resolves hits on it. While waiting is above zero, only the animation,
 * jump and timers tick. Otherwise the state picks the step: IDLE starts an attack once the
 * cooldown is zero, the attack states count attack down to a hit or a miss, and MOVING slides pos
 * toward nextTile in one of eight directions set by spawnMove. When the slide finishes, the
 * shark's entry moves from currentTile to nextTile. damage rolls a dodge and passes the rest to
 * Life; on death it spawns effects and calls drop and trash.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Shark : Enemy
    {
        /// <summary>
        /// Direction code set by spawnMove. Traced through update: 8 moves up, 2 down, 4 left, 6
        /// right, 7 up-left, 9 up-right, 1 down-left and 3 down-right. Any other value leaves the
        /// shark in MOVING without moving.
        /// </summary>
        int moveDirection;
        public Shark (Tile t, Game1 game) : base()
        {
            this.game = game;
            // nextTile starts null, so no move is pending and the tile commit in update stays
            // inactive.
            currentTile = t;
            nextTile = null;
            // speed is added to the move speed every MOVING frame, so the slide accelerates. After
            // 10 frames one axis has covered 0.04 × (1+2+…+10) = 2.2 pixels.
            this.speed = 0.04f;
            this.moveSpeedX = 0;
            this.moveSpeedY = 0;
            // Chances are compared with rolls of Next(0, 101), which yields 0 to 100, and a roll
            // at or below the chance fails. So missChance 10 misses on 11 of 101 outcomes, and
            // dodgeChance 2 dodges on 3 of 101.
            this.missChance = 10;
            this.criticalChance = 5;
            this.dodgeChance = 2;
            this.life = new Life(3, 3, game, false, false);

            // One in three sharks starts with a random armoured point.
            if (game.utils.rand.Next(0, 3) == 0) { this.life.setRandomArmored(); }

            // update never leaves WAITING on its own; it only re-pins pos, so another state has to
            // be assigned before the shark acts.
            this.state = "WAITING";
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            this.pos = currentTile.getPos();
            // dir is 0 or 1 with equal odds; 1 flips the sprite horizontally and sets the side of
            // the dodge shift.
            dir = game.utils.rand.Next(0, 2);
            hold = false;
        }

        /// <summary>
        /// The state machine runs only when waiting is zero. Animation, jumpUpdate, the damage
        /// flash and attackCooldown tick every frame, so a waiting shark still animates and its
        /// cooldown keeps running.
        /// </summary>
        public override void update(float elapsed)
        {
            if (waiting > 0)
            {
                // hold freezes the wait counter, so the shark stays paused as long as hold is set.
                if (!hold)
                {
                    waiting--;
                }
            } else
            {

                if (state == "IDLE")
                {
                    pos = currentTile.getPos();

                    // atk starts only once attackCooldown, which drops by one at the end of every
                    // frame, has reached zero.
                    if (attackCooldown == 0)
                    {
                        atk();
                    }

                } else if (state == "CRITICAL_FLASH") {
                    
                    // Switches to CRITICAL before calling wait(30), so the first state step after
                    // the wait arms the critical attack.
                    game.utils.effectManager.addEffect("CRITICAL",
                        new Vector2(pos.X - 16, pos.Y - 26),
                        currentTile.getRowDepth() + 0.01f);
                    this.state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    this.wait(30);
                } else if (state == "CRITICAL") {
                    this.state = "ATTACKING_CRITICAL";
                    // attack = 5 gives a short wind-up. This frame's end-of-update decrement
                    // leaves 4, the next frames see 4, 3 and 2, and the outcome is resolved on the
                    // frame that sees 1.
                    this.attack = 5;
                } else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    // The outcome is decided when attack is 1, just before the end-of-frame
                    // decrement clears it. A critical attack skips the miss roll.
                    if (attack == 1) {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            this.state = "HIT_CRIT";
                        } else {
                            // With missChance 10, rolls 0 to 10 take the miss branch and rolls 11
                            // to 100 hit.
                            int roll = game.utils.rand.Next(0, 101);
                            if (roll > missChance) {
                                this.state = "HIT";
                            } else {
                                game.utils.effectManager.addTextEffect("miss",
                                    new Vector2(pos.X + 5, pos.Y - 22),
                                    currentTile.getRowDepth() - 0.01f);
                                game.utils.snd.playSnd("miss");
                                this.state = "MISS";
                            }
                        }
                    }


                } else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                {
                    // HIT, MISS and HIT_CRIT each last one frame: the next update zeroes attack
                    // and returns to WAITING.
                    pos = currentTile.getPos();
                    attack = 0;
                    state = "WAITING";
                } else if (this.state == "WAITING")
                {
                    pos = currentTile.getPos();
                } else if (this.state == "MOVING")
                {

                    // Straight moves accelerate one axis and finish once pos reaches or passes the
                    // target coordinate. Any overshoot is removed when the tile commit snaps pos
                    // to the new tile.
                    if (moveDirection == 8)
                    {
                        moveSpeedY += speed;
                        pos.Y -= moveSpeedY;
                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    else if (moveDirection == 7)
                    { // Backwards

                        // Diagonal moves accelerate both axes equally and clamp each axis as it
                        // arrives, so a shorter axis holds at its target while the other catches
                        // up. MOVED is set only when both coordinates match, which the clamps make
                        // reachable.
                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X -= moveSpeedX;
                        pos.Y -= moveSpeedY;

                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X <= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }

                    }
                    else if (moveDirection == 9)
                    { // Backwards

                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X += moveSpeedX;
                        pos.Y -= moveSpeedY;

                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X >= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }

                    }
                    else if (moveDirection == 4)
                    {
                        moveSpeedX += speed;
                        pos.X -= moveSpeedX;
                        if (pos.X <= nextTile.getPos().X)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    else if (moveDirection == 6)
                    {
                        moveSpeedX += speed;
                        pos.X += moveSpeedX;
                        if (pos.X >= nextTile.getPos().X)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    else if (moveDirection == 1)
                    {  // Forwards

                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X -= moveSpeedX;
                        pos.Y += moveSpeedY;

                        if (pos.Y >= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X <= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    else if (moveDirection == 3)
                    {  // Forwards

                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X += moveSpeedX;
                        pos.Y += moveSpeedY;

                        if (pos.Y >= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X >= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }
                    // This is a separate if rather than part of the else-if chain, but it runs
                    // only when moveDirection is 2, a value none of the branches above take.
                    if (moveDirection == 2)
                    {

                        moveSpeedY += speed;
                        pos.Y += moveSpeedY;

                        if (pos.Y >= nextTile.getPos().Y)
                        {
                            this.moveSpeedX = 0;
                            this.moveSpeedY = 0;
                            this.state = "MOVED";
                        }
                    }



                }

                // Commits a finished slide: the shark leaves currentTile's entities and joins
                // nextTile's. Clearing nextTile makes this run once, and pos snaps to the new
                // tile. move() sets MOVED without a nextTile, so it changes no tile.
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
        /// Picks drawPos by priority: the sliding pos while MOVING, the tile plus combat offsets
        /// while an attack runs, the tile shifted 8 pixels during a dodge, and otherwise the tile
        /// itself. Each case applies the same -8, -24 frame offset.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {

            if (this.state == "MOVING")
            {
                this.drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            } else if ((this.attack > 0 && this.waiting == 0) || (this.state == "ATTACKWAIT")) {
                this.drawPos = new Vector2(currentTile.getPos().X - 8 + this.combatOffsetX, currentTile.getPos().Y - 24 + this.combatOffsetY);
            } else if (this.dodge > 0 && this.waiting == 0) {
                // The dodge shift goes +8 when dir is 1 (the flipped facing) and -8 otherwise.
                if (dir == 1)
                {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24);
                } else {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24);
                }
            } else {
                this.drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 24);
            }

            // zoffset moves the sprite and life bar vertically. The shadow below subtracts it
            // again, so the shadow stays at ground level.
            if (zoffset != 0) {
                drawPos.Y += zoffset;
            }

            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                
                // The life bar is shown only while inCombat, placed 24 pixels right of the frame's
                // corner at the sprite's depth.
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            SpriteEffects flip = new SpriteEffects();
            if (dir == 1) { flip = SpriteEffects.FlipHorizontally; }

            // While damageFlash counts down from 5, a fixed frame from the flash texture replaces
            // the animated one, so each landed hit flashes for five frames.
            if (damageFlash == 0)
            {
                this.spr.DrawFrame(batch, this.drawPos, depth, 48, 48, 255, 8, 0, Vector2.Zero, Color.White, flip);
            } else {
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), this.drawPos, new Rectangle(0, 384, 48, 48), Color.White, 0, Vector2.Zero, 1, flip, (float)depth);
            }

            // The shadow uses fixed depth 0.9 rather than the row depth. Its Y works out to tile Y
            // - 24 + 41, that is 17 below the tile position.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41),
                game.utils.actorShadow,
                Color.White, 0, Vector2.Zero, 1, 0, 0.9f);

        }

        /// <summary>
        /// Returns true only when this hit kills the shark. Critical hits always land, and other
        /// hits land on a roll above dodgeChance. The non-short-circuit | still draws the roll for
        /// criticals.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            int roll = game.utils.rand.Next(0, 101);
            if (roll > this.dodgeChance | critical == true)
            {

                this.damageFlash = 5;

                if (critical == true) { game.utils.snd.playSnd("critical_hit"); } else { game.utils.snd.playSnd("shark_hit", 1, 0, 0, "REPLACE", false); }
                if (critical == true) { game.utils.screenshake = 10; } else { game.utils.screenshake = 2; }

                game.utils.effectManager.addEffect("SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y),
                        currentTile.getRowDepth() - 0.001f);

                // Life decides death. On death the shark adds effects, calls drop with the
                // attacking player (null by default), trashes itself and increments the game's
                // enemy counter.
                bool dead = this.life.damage(damage, critical);
                if (dead)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.effectManager.addEffect("ENEMY_DEAD",
                        new Vector2(drawPos.X - 4, drawPos.Y),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    this.drop(pl);

                    this.trash();

                    game.utils.enemies += 1;
                }

                return dead;
                
            } else {
                game.utils.effectManager.addTextEffect("dodge",
                        new Vector2(pos.X, pos.Y - 22),
                        currentTile.getRowDepth() - 0.01f);

                game.utils.snd.playSnd("dodge");
                // dodge = 5 drives the draw shift for the following frames, with update counting
                // it down.
                this.dodge = 5;

                return false;
            }
            
        }

        /// <summary>
        /// Marks the move finished by state alone; the tile commit in update acts only when
        /// spawnMove has set a nextTile.
        /// </summary>
        public override void move()
        {
            state = "MOVED";
        }

        /// <summary>
        /// Starts an animated slide. nextTile must be non-null, because every MOVING branch reads
        /// its position. dir sets the facing used for flipping.
        /// </summary>
        public void spawnMove(int moveDirection, Tile nextTile, int dir)
        {
            state = "MOVING";
            this.moveDirection = moveDirection;
            this.nextTile = nextTile;
            this.dir = dir;
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            // A critical hit deals 2 damage to the player, any other hit 1.
            if (critical) { pl.damage(2, critical); } else { pl.damage(1, critical); }
        }
    }



}
