/*
 * Defines a hive enemy that paces east and west and, when killed, may launch up to two wasps to
 * random free tiles. update() runs the shared combat state machine and turns a finished walk into
 * either a tile change or a fall into a pit. It also flies the wasp projectiles, and once all have
 * landed it places a Wasp on each target tile and trashes the hive. damage() decides whether wasps
 * are launched, and isDead() stays false until that flight is over, so the dead hive keeps
 * updating and drawing its wasps.
 */
namespace EverCrawl
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System.Collections.Generic;

    /// <summary>
    /// An enemy whose death can turn into new Wasp enemies, by way of projectiles that fly from the
    /// hive to the spawn tiles.
    /// </summary>
    class Hive : Enemy
    {
        /// <summary>
        /// Projectiles flying from the hive to the spawn tiles; only damage() fills this list, on
        /// death.
        /// </summary>
        private List<Projectile> wasps;
        /// <summary>
        /// Tiles chosen on death; update() puts a new Wasp on each of them when the flight ends.
        /// </summary>
        private List<Tile> targets;
        /// <summary>
        /// True once no wasp flight is pending after death. It is set at once when none spawn;
        /// otherwise update() recomputes it each frame from the projectiles.
        /// </summary>
        private bool projDone;

        /// <summary>
        /// Creates a hive with 3 life points, a miss chance of 15 and a dodge chance of 2; speed 1
        /// makes its walk accelerate faster than the 0.4 of the other enemies.
        /// </summary>
        public Hive(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 1f;
            moveSpeedX = 0f;
            moveSpeedY = 0f;
            missChance = 15;
            criticalChance = 0;
            dodgeChance = 2;
            life = new Life(3, 3, game, false, false);
            
            targets = new List<Tile>();
            wasps = new List<Projectile>();
            
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            pos = currentTile.getPos();
            // dir is 0 or 1 at random, so the first step goes east or west.
            dir = game.utils.rand.Next(0, 2);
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
                    // The life check stops a dead hive, which is still updated while its wasps
                    // fly, from starting an attack.
                    if (!life.isDead() && attackCooldown == 0)
                    {
                        atk();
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
                                // Rolls of 16 to 100 beat missChance 15: 85 of 101, about 84
                                // percent.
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
                        // With speed 1 the cumulative offsets are 1, 3, 6, 10, 15 and 21. For a
                        // tile 16 pixels away, the sixth frame crosses it, and the overshoot
                        // disappears when pos is snapped to the new tile.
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

                if (state == "MOVED" && nextTile != null)
                {
                    // Stepping onto a pit ends the hive: it is trashed, a fall effect and sound
                    // play at the pit, and every Pit entity there is triggered. pos moves onto the
                    // pit tile, but currentTile and the tiles' entity lists are not changed here.
                    if (nextTile.hasEntity("pit"))
                    {
                        trash();
                        game.utils.effectManager.addEffect("FALL", new Vector2(nextTile.getPos().X, nextTile.getPos().Y), 0);
                        game.utils.snd.playSnd("fall", "REPLACE");
                        foreach (Entity e in nextTile.getEntities())
                        {
                            if (e is Pit)
                            {
                                ((Pit)e).Trigger();
                            }
                        }
                        pos = nextTile.getPos();
                        nextTile = null;
                    }
                    else
                    {
                        currentTile.removeEntity(this);
                        currentTile = nextTile;
                        currentTile.addEntity(this);
                        nextTile = null;
                        pos = currentTile.getPos();
                    }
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

            // Runs outside the waiting pause, so the wasps keep flying regardless of it.
            if(wasps.Count > 0) {
                // The wasps have landed once every projectile has; a landed one keeps reporting
                // true.
                projDone = true;
                foreach(Projectile wasp in wasps) {
                    // &= on bools evaluates both sides, so every projectile is still updated each
                    // frame even after an earlier one has reported false.
                    projDone &= wasp.update(elapsed);
                }

                // When the last projectile has landed, a new Wasp is added to each target tile and
                // the hive is trashed.
                if(projDone) {
                    foreach(Tile t in targets) {
                        Wasp w = new Wasp(t, game);
                        t.addEntity(w);
                    }
                    trash();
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
        /// Draws with the same layout as the other enemies, but skips the body and shadow once the
        /// life is dead; wasp projectiles are still drawn while they fly.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            //get draw pos
            if (state == "MOVING")
            {
                // While walking, X comes from the moving pos and Y from nextTile; the walk is
                // horizontal, so only X changes from frame to frame.
                drawPos = new Vector2(pos.X - 8, nextTile.getPos().Y - 24);
            }
            else if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
            {
                drawPos = new Vector2(
                    currentTile.getPos().X - 8 + combatOffsetX,
                    currentTile.getPos().Y - 24 + combatOffsetY);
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
            if(wasps.Count > 0) {
                foreach(Projectile p in wasps) {
                    p.draw(batch);
                }
            }
            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float rowDepth = currentTile.getRowDepth();

            //draw hp if players in combat
            if (inCombat)
            {
                // The life bar sits 4 pixels above drawPos here, against 10 for the cyclops.
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), rowDepth);
            }

            SpriteEffects se = SpriteEffects.None;

            if (dir == 1)
            {
                se = SpriteEffects.FlipHorizontally;
            }

            if (!life.isDead())
            {
                if (damageFlash == 0)
                {
                    spr.DrawFrame(
                        batch,
                        drawPos,
                        rowDepth,
                        48,
                        48,
                        255,
                        11,
                        0f,
                        Vector2.Zero,
                        Color.White,
                        se);
                }
                else
                {
                    // The flash frame is the first 48 by 48 cell at y = 11 * 48 = 528, the same 11
                    // that is passed to DrawFrame for the normal frame.
                    batch.Draw(
                        game.utils.spriteManager.getTexture("ENEMIES_FLASH"),
                        drawPos,
                        new Rectangle(0, (11) * 48, 48, 48),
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
        }

        /// <summary>
        /// Critical hits skip the dodge roll; otherwise rolls of 0 to 2 dodge, 3 of 101. On a kill,
        /// the wasp spawn decides whether the hive disappears now or after its projectiles land.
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
                    game.utils.snd.playSnd("hive_hit", 1f, 0f, 0f, "REPLACE", false);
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
                    new Vector2(drawPos.X - 4, drawPos.Y),
                    currentTile.getRowDepth() - 0.001f);

                bool hp = life.damage(damage, critical);
                if (hp)
                {
                    game.utils.screenshake = 10;

                    game.utils.effectManager.addEffect(
                        "SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y),
                        currentTile.getRowDepth() - 0.001f);

                    game.utils.effectManager.addEffect(
                        "ENEMY_DEAD",
                        new Vector2(drawPos.X - 4, drawPos.Y),
                        currentTile.getRowDepth() - 0.001f);
                    
                    // Next(0, 3) gives 0, 1 or 2 wasps.
                    int spawns = game.utils.rand.Next(0, 3);
                    if(spawns > 0) {
                        targets = game.dungeon.getRandomFreeTiles(spawns);
                        game.utils.snd.playSnd("hive_death");
                        foreach(Tile t in targets) {
                            if(t != currentTile) {
                                // A projectile is launched to each chosen tile other than the
                                // hive's own, starting from the hive's position with an arc of 60.
                                Projectile p = new Projectile(8, currentTile.getPos(), t.getPos(), 0f, 0, game);
                                p.setArc(60);
                                wasps.Add(p);
                            }
                        }
                        // Keeping projDone false holds isDead() at false until update() sees every
                        // wasp land.
                        projDone = false;
                    }
                    else {
                        game.utils.snd.playSnd("enemy_death", "REPLACE");
                        // With no wasps the hive is trashed at once, and isDead() can report true
                        // immediately.
                        projDone = true;
                        trash();
                    }

                    // drop(pl) and the kill count run on every death, with or without wasps.
                    drop(pl);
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
        /// Paces along its row, trying the neighbour to the east when dir is 0 and to the west when
        /// dir is 1. If that neighbour is missing or not walkable, it reverses dir and ends the
        /// turn in place with MOVED and no nextTile, so the next turn tries the other way.
        /// </summary>
        public override void move()
        {
            pos = currentTile.getPos();
            if (dir == 0)
            {
                nextTile = currentTile.getNextTile("E");
                if (nextTile != null && nextTile.checkWalkable(false))
                {
                    state = "MOVING";
                    game.utils.snd.playSnd("enemy_step", "REPLACE");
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
                nextTile = currentTile.getNextTile("W");
                if (nextTile != null && nextTile.checkWalkable(false))
                {
                    state = "MOVING";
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
        /// Reports death only when the life is gone and projDone is set, that is, once no wasp is
        /// still in flight.
        /// </summary>
        public bool isDead() {
            if(life.isDead() && projDone) {
                return true;
            }
            return false;
        }
    }
}
