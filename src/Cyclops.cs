/*
 * Defines a cyclops enemy that never walks and instead drives a rock-fall event over random
 * dungeon tiles. Each frame, update() runs a string-keyed state machine for attacking, dodging and
 * landing, while the event's projectiles keep advancing even during a waiting pause. The event has
 * a fixed order: move() picks targets and starts a jump the first time the cyclops stands on row
 * level 4. ready() then marks those tiles as hazards and reports readiness. doEvent() drops one
 * rock per tile and, once the rocks have landed, damages everything there; done() reports the end.
 * reset() returns every event field to its starting value so the sequence can run again.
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
    /// Adds the EventTrigger members ready(), done(), doEvent() and reset() to the usual enemy
    /// behaviour; the fields below hold that event's progress between calls.
    /// </summary>
    class Cyclops : Enemy, EventTrigger
    {
        /// <summary>
        /// Set by doEvent() once the rocks have crashed; only reset() clears it again.
        /// </summary>
        private bool eventDone;
        /// <summary>
        /// True once doEvent() has spawned the rock projectiles, so later calls only wait for them
        /// to land instead of spawning more.
        /// </summary>
        private bool shooting;
        /// <summary>
        /// Event progress: 0 before targets are chosen, 1 after move() has chosen them, 2 after
        /// ready() has marked them as hazards.
        /// </summary>
        private int eventStatus;
        /// <summary>
        /// Tiles chosen by getTarget(); each one receives a rock, a hazard mark and the crash
        /// damage.
        /// </summary>
        private List<Tile> targets;
        private List<Projectile> projectiles;
        /// <summary>
        /// Landing flag read by doEvent(); update() assigns it the return value of each
        /// projectile's update in turn, so after the loop it holds the last projectile's result.
        /// </summary>
        private bool projDone;

        /// <summary>
        /// Creates a cyclops with 4 life points, a miss chance of 25 and no critical or dodge
        /// chance; it starts in WAITING on the tile it was placed on.
        /// </summary>
        public Cyclops(Tile t, Game1 game)
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            speed = 0.4f;
            moveSpeedX = 0f;
            moveSpeedY = 0f;
            missChance = 25;
            criticalChance = 0;
            dodgeChance = 0;
            life = new Life(4, 4, game, false, false);
            life.setRandomArmored();
            
            state = "WAITING";
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            pos = currentTile.getPos();
            shooting = false;
            eventStatus = 0;
            targets = new List<Tile>();
            projectiles = new List<Projectile>();
            // Facing depends on the tile's position value: 4 gives dir 1, which draw() renders
            // flipped horizontally, and any other value gives dir 0.
            if(currentTile.getPosition() == 4) {
                dir = 1;
            }
            else {
                dir = 0;
            }
            hold = false;
        }

        public override void update(float elapsed)
        {
            // While waiting is above 0 the whole state machine below is paused, and hold also
            // freezes the countdown; projectiles, animation, jump, damage flash and attack
            // cooldown still advance after this block.
            if (waiting > 0)
            {
                if (!hold)
                {
                    waiting--;
                }
            }
            else
            {
                // IDLE starts an attack through atk() only once attackCooldown has counted down to
                // 0.
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    if (attackCooldown == 0)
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

                        // wait(30) pauses the state machine, so the switch from CRITICAL to
                        // ATTACKING_CRITICAL happens only after the pause ends.
                        wait(30);
                    }
                    else if (state == "CRITICAL")
                    {
                        state = "ATTACKING_CRITICAL";
                        // attack = 5 is decremented at the end of this same update, so the
                        // ATTACKING branch sees 4, 3, 2 and then resolves to HIT_CRIT on 1.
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
                                // Next(0, 101) yields 0 to 100, so with missChance 25 the rolls 26
                                // to 100 hit: 75 of 101, about 74 percent.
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
                        // HIT, MISS and HIT_CRIT each last for one update, after which attack is
                        // cleared and the enemy returns to WAITING.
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
                        // Movement accelerates, because moveSpeedX grows by speed every frame and
                        // is then added to the position. With speed 0.4 the cumulative offsets are
                        // 0.4, 1.2, 2.4 and 4.0 pixels. Overshooting nextTile is harmless, since
                        // the MOVED handling snaps pos to the new tile.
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

                // The tile lists change only when a walk has set nextTile; a MOVED set by move()
                // without a walk leaves nextTile null and skips this step.
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();
                }

                // attack and dodge count down only while not waiting, so the combat and dodge
                // offsets in draw() hold still during a pause.
                if (attack > 0)
                {
                    attack--;
                }

                if (dodge > 0)
                {
                    dodge--;
                }
            }

            // This runs outside the waiting pause, so the rocks keep falling while the cyclops
            // itself is paused.
            if(projectiles.Count > 0) {
                foreach(Projectile p in projectiles) {
                    projDone = p.update(elapsed);     
                }
            }

            spr.UpdateFrame(elapsed, true, 4, 8);
            // Runs every frame but changes nothing unless a jump or bounce is in progress.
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
        /// Picks a screen position from the current state, then draws the rocks, the life bar when
        /// in combat, the body or its flash frame, and a ground shadow at a fixed layer depth of
        /// 0.9.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {
            //get draw pos
            if (state == "MOVING")
            {
                // The 48 by 48 sprite is drawn 8 pixels left of and 24 above the entity position.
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
                // A dodge shifts the sprite 8 pixels, right when dir is 1 and left when dir is 0,
                // for as long as the dodge counter runs.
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

            foreach(Projectile p in projectiles) {
                p.draw(batch);
            }
            // A negative zoffset during a jump raises the sprite; the shadow subtracts zoffset
            // again so it stays on the ground.
            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float rowDepth = currentTile.getRowDepth();

            //draw hp if players in combat
            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 10), rowDepth);
            }

            SpriteEffects se = SpriteEffects.None;

            if (dir == 1)
            {
                se = SpriteEffects.FlipHorizontally;
            }

            if (damageFlash == 0)
            {
                // The normal frame comes from DrawFrame with the value 12. The flash branch
                // instead reads the first 48 by 48 cell at y = 12 * 48 = 576 of the flash sheet.
                spr.DrawFrame(
                    batch,
                    drawPos,
                    rowDepth,
                    48,
                    48,
                    255,
                    12,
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
                    new Rectangle(0, (12) * 48, 48, 48),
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
        /// Applies a hit unless it is dodged. Critical hits always land, while a normal hit is
        /// dodged only when the roll is not above dodgeChance; with dodgeChance 0 that means a roll
        /// of exactly 0, about 1 in 101. Returns true only when the life reports death; in that
        /// case loot is dropped, the enemy is trashed and the kill counter rises.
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
                    game.utils.snd.playSnd("cyclops_hit", 1f, 0f, 0f, "REPLACE", false);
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

                // A true result from life.damage is treated as the kill, which adds the extra
                // screenshake, effects, drop(pl) and trash().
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

                // Five frames of sidestep offset in draw().
                dodge = 5;

                return false;
            }
        }

        /// <summary>
        /// Never walks. The first turn on row level 4 moves eventStatus to 1 and picks targets, and
        /// the cyclops jumps only if any targets remain. Every other turn sets MOVED at once, so
        /// the turn ends in place.
        /// </summary>
        public override void move() {
            if(currentTile.getRowLevel() == 4 && eventStatus == 0) {
                eventStatus++;
                getTarget();
                if(targets.Count > 0) {
                    jump();
                    game.utils.snd.playSnd("cyclops_jump");
                }
            }
            else {
                state = "MOVED";
            }
        }

        /// <summary>
        /// Deals 2 damage on a critical and 1 otherwise.
        /// </summary>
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
        /// Needs at least two calls to report readiness. The first call after move() marks every
        /// target as a hazard, advances to status 2 and still returns false. Later calls return
        /// true while targets exist. Before move() has started the event, or after reset(), it
        /// returns false.
        /// </summary>
        public bool ready() {
            if(eventStatus == 1) {
                foreach(Tile t in targets) {
                    t.setHazard();
                }
                eventStatus++;
                return false;
            }
            else if(eventStatus == 2) {
                if(targets.Count > 0) {
                    return true;
                }
                return false;
            }
            else {
                return false;
            }
        }

        public bool done() {
            return eventDone;
        }

        /// <summary>
        /// Meant to be called repeatedly. The first call spawns one rock per target and clears
        /// projDone. Later calls do nothing until update() has set projDone; they then show the
        /// crash on each target, damage what stands there and set eventDone.
        /// </summary>
        public void doEvent() {
            if(!shooting) {
                shooting = true;
                foreach(Tile t in targets) {
                    // The rock's start and end points are both the target tile's position.
                    Projectile p = new Projectile(7, t.getPos(), t.getPos(), 0f, 1, game);
                    projectiles.Add(p);
                }
                game.utils.snd.playSnd("rock_fall");
                projDone = false;
            }
            else {
                if(projDone) {
                    foreach(Tile t in targets) {
                        game.utils.effectManager.addEffect(
                                "ROCK_FALL",
                                new Vector2(t.getPos().X - 5, t.getPos().Y - 1),
                                t.getRowDepth());

                        foreach(Entity e in t.getEntities()) {
                            // Every entity on a target tile takes 2 non-critical damage.
                            e.damage(2, false);
                        }

                    }
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("rock_crash");
                    eventDone = true;
                }
            }
        }
        
        /// <summary>
        /// Clears rocks, targets and flags and returns eventStatus to 0, so a later move() on row
        /// level 4 can start the event again.
        /// </summary>
        public void reset() {
            projectiles.Clear();
            projDone = false;
            shooting = false;
            targets.Clear();
            eventDone = false;
            eventStatus = 0;
        }

        /// <summary>
        /// Asks the dungeon for 5 random tiles and removes the cyclops's own tile if it is among
        /// them, so no rock lands on it. The break right after Remove is required, because
        /// continuing a foreach over a list that was just modified throws an
        /// InvalidOperationException.
        /// </summary>
        public void getTarget() {
            targets = game.dungeon.getRandomTiles(5);
            foreach(Tile t in targets) {
                if(t == currentTile) {
                    targets.Remove(t);
                    break;
                }
            }
        }

        /// <summary>
        /// Simulates a jump in zoffset, adding gravity of 0.12 per frame while the jump is rising
        /// or the sprite is off the ground. The first touchdown does not end it: it starts a small
        /// bounce at speed -1, shakes the screen, plays the landing sound, sets WAITING and clears
        /// the player's queue. That bounce peaks about 3.7 pixels up and lands after roughly 16
        /// frames, when zoffset snaps to 0.
        /// </summary>
        protected void jumpUpdate()
        {
            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += 0.12f;
                zoffset += jumpSpeed;

                if (zoffset >= 0)
                {
                    if (bounced)
                    {
                        zoffset = 0;
                    }
                    else
                    {
                        jumpSpeed = -1f;
                        // zoffset is set just below 0 so the outer condition stays true on the
                        // next frame and the bounce actually runs.
                        zoffset = -0.01f;
                        bounced = true;
                        game.utils.screenshake = 25;
                        game.utils.snd.playSnd("cyclops_land");
                        state = "WAITING";
                        game.dungeon.getPlayer().clearQueue();
                    }
                }
            }
        }
    }
}
