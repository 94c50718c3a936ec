/*
 * Drives a melee enemy whose only move is one tile south. It takes that step when the player
 * stands exactly two tiles south and the tile in between holds nothing interactable. Updates,
 * attack resolution and drawing follow the same string state machine and timers as the other
 * enemies. Its attacks can also carry poison, decided by a separate roll in attackPlayer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Slime : Enemy
    {
        /// <summary>
        /// Threshold compared against a 0 to 100 roll in attackPlayer.
        /// </summary>
        int poisonChance;

        /// <summary>
        /// missChance is 20 and criticalChance is 0, and Life(2, 2) gets no armor, unlike the
        /// Shroomer.
        /// </summary>
        public Slime(Tile t, Game1 game) : base()
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 1;
            moveSpeedX = 0;
            moveSpeedY = 0;
            missChance = 20;
            criticalChance = 0;
            dodgeChance = 0;
            poisonChance = 15;
            life = new Life(2, 2, game);
            state = "WAITING";

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));

            pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            hold = false;
        }

        /// <summary>
        /// While waiting is positive and hold is false, only the countdown runs. The animation,
        /// jump, flash and cooldown timers at the bottom tick every frame either way.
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
                    game.utils.effectManager.addEffect("CRITICAL",
                            new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    // 5 is decremented to 4 at the end of this same update, so the strike resolves
                    // four updates later.
                    state = "ATTACKING_CRITICAL";
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos =  currentTile.getPos();
                    // Resolves on the frame where attack equals 1. A critical always lands;
                    // otherwise rolls 21 to 100 hit, so 21 of the 101 rolls miss.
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
                    // Moves on Y only and accelerates by speed each frame: 1, 2, 3 pixels, 6 in
                    // total after three frames. Unlike the Shroomer, no dungeon moveSpeed is
                    // added. Any overshoot past the target is corrected when MOVED snaps pos onto
                    // the new tile.
                    moveSpeedY += speed;
                    pos.Y += moveSpeedY;
                    if (pos.Y >= nextTile.getPos().Y)
                    {
                        moveSpeedX = 0;
                        moveSpeedY = 0;
                        state = "MOVED";
                    }
                }
                // Tile registration changes only when move() picked a tile; otherwise the slime
                // stays where it is.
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

        public override void draw(SpriteBatch batch)
        {
            // Uses the live pos while moving and the tile position otherwise, with combat offsets
            // during an attack and an 8-pixel shift while dodging.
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

            // Row 3 of the sheet; the flash rectangle's y of 144 is 3 × 48.
            if (damageFlash == 0)
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 3, 0f, Vector2.Zero, Color.White, dir);
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 144, 48, 48), Color.White, 0f, Vector2.Zero, 1f, dir, depth);

            // The shadow is drawn only while zoffset is non-zero, 36 pixels below the sprite
            // rather than 41.
            if (zoffset != 0)
            {
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 36), new Rectangle(game.utils.actorShadow.X, game.utils.actorShadow.Y, game.utils.actorShadow.Width, game.utils.actorShadow.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
            }
        }


        /// <summary>
        /// A critical bypasses the dodge roll; with dodgeChance 0, a roll of 0 still dodges.
        /// Returns true when this hit kills.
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
                    game.utils.snd.playSnd("slime_hit", 1f, 0f, 0f, "REPLACE", false);
                }
                if (critical)
                {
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
                    // Loot is placed before trash runs, then game.utils.enemies counts the kill.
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
                dodge = 5;
                return false;
            }
        }


        /// <summary>
        /// Compares the player's tile by reference with the tile two steps south. On a match, the
        /// slime steps into the tile between them.
        /// </summary>
        public override void move()
        {
            pos = currentTile.getPos();

            Tile pt = game.dungeon.getPlayerTile();

            Tile below = currentTile.getNextTile("S");
            if (below != null) {
                Tile twoBelow = below.getNextTile("S");
                if (twoBelow != null) {
                    if (pt == twoBelow) {
                        nextTile = below;
                        // The move needs checkInteractable() to return null. Anything found there
                        // cancels the move and clears nextTile so that update does not relocate
                        // the slime.
                        if (nextTile.checkInteractable() == null)
                        {
                            game.utils.snd.playSnd("slime_move");
                            state = "MOVING";
                            return;
                        }
                        else
                        {
                            nextTile = null;
                        }
                    }
                }
            }
            // Reached when there is no tile below, no second tile, the player is elsewhere, or the
            // middle tile is occupied.
            state = "MOVED";

        }

        /// <summary>
        /// Next(0, 101) &lt; 15 succeeds on 0 to 14, which is 15 of the 101 rolls, and then passes
        /// poison 0; otherwise it passes -1. Damage is 2 on a critical and 1 otherwise, with a
        /// final argument of 1 in both cases.
        /// </summary>
        public override void attackPlayer(Player pl, bool critical)
        {
            int poison = -1;
            if (game.utils.rand.Next(0, 101) < poisonChance) {
                poison = 0;
            }
            if (critical)
            {
                pl.damage(2, critical, poison, 1);
            }
            else
            {
                pl.damage(1, critical, poison, 1);
            }
        }
    }
}
