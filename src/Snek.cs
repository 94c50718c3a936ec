/*
 * Drives a ranged enemy that fights like the other enemies and also implements EventTrigger to lob
 * a projectile at a tile beside the player. update runs the shared string state machine (IDLE,
 * attack wind-up, HIT/MISS, horizontal MOVING) and advances any projectile every frame. The event
 * runs through ready, doEvent, done and reset: ready arms it on its first qualifying call and
 * reports readiness on later ones, and doEvent fires the projectile, then resolves the splash once
 * it lands. done reports completion, and reset must run before the event can arm again.
 * Construction also adds a Water entity to the starting tile.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Snek : Enemy, EventTrigger
    {
        // Eventtrigger
        bool eventDone;

        // Projectile
        protected bool shooting;
        /// <summary>
        /// Tile chosen by getTarget. It is null when no candidate tile exists, which keeps ready
        /// returning false.
        /// </summary>
        protected Tile target;
        /// <summary>
        /// The projectile in flight or landed. update advances it and stores its finished flag in
        /// projDone, and draw renders it.
        /// </summary>
        protected Projectile proj;
        protected bool projDone;
        /// <summary>
        /// 0 until ready arms the event and 1 afterwards; only reset returns it to 0.
        /// </summary>
        protected int eventStatus;

        public Snek(Tile t, Game1 game) : base()
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            // Ten times the shark's acceleration, so a slide gathers pace quickly: 0.4, 0.8, 1.2
            // pixels per frame, 2.4 pixels in three frames.
            this.speed = 0.4f;
            this.moveSpeedX = 0;
            this.moveSpeedY = 0;
            // With rolls of 0 to 100, missChance 25 misses on 26 of 101 outcomes. dodgeChance 0
            // still dodges on a roll of exactly 0.
            this.missChance = 25;
            this.criticalChance = 0;
            this.dodgeChance = 0;
            this.life = new Life(2, 2, game, false, false);
            this.state = "WAITING";
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));

            // Voda pod zvirem
            Water w = new Water(t, game);
            // The Water entity goes on t itself, so it stays on the starting tile if the snek
            // later moves.
            w.noShark();
            t.addEntity(w);

            this.pos = currentTile.getPos();
            shooting = false;

            // The event starts unfired.
            eventStatus = 0;

            // Faces dir 1 when its tile's position is 4 and dir 0 otherwise. dir also sets the
            // MOVING direction and the flip.
            if (currentTile.getPosition() == 4)
            {
                dir = 1;
            }
            else
            {
                dir = 0;
            }
            hold = false;

        }

        /// <summary>
        /// Steps the state machine only while waiting is zero, and ticks animation, jump, damage
        /// flash and cooldown every frame.
        /// </summary>
        public override void update(float elapsed)
        {
            if (waiting > 0)
            {
                // hold freezes the wait counter.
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

                    // atk starts only when attackCooldown has counted down to zero.
                    if (attackCooldown == 0)
                    {
                        atk();
                    }

                }
                // Critical flash
                else if (state == "CRITICAL_FLASH")
                {
                    // CRITICAL is set before wait(30), so the step after the wait arms a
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
                    // The outcome is settled on the frame that sees attack at 1. A critical attack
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
                    // These outcome states last one frame before returning to WAITING with attack
                    // cleared.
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
                    // MOVING is horizontal only: dir 0 slides right and any other dir slides left.
                    // The commit below removes any overshoot.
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

                // Moves the snek's entry from currentTile to nextTile and clears nextTile so the
                // commit runs once.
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

            // The projectile updates outside the waiting check, so it keeps flying while the snek
            // waits or holds.
            if (proj != null) { projDone = proj.update(elapsed); }
            spr.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (this.damageFlash > 0) { this.damageFlash--; }
            if (this.attackCooldown > 0) { this.attackCooldown--; }
        }



        /// <summary>
        /// Chooses drawPos like the other enemies. The projectile is drawn first, independent of
        /// the snek's position, and no shadow is drawn for the snek.
        /// </summary>
        public override void draw(SpriteBatch batch)
        {

            if (this.state == "MOVING")
            {
                this.drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            }
            else if ((this.attack > 0 && this.waiting == 0) || this.state == "ATTACKWAIT")
            {
                this.drawPos = new Vector2(currentTile.getPos().X - 8 + this.combatOffsetX, currentTile.getPos().Y - 24 + this.combatOffsetY);
            }
            else if (this.dodge > 0 && this.waiting == 0)
            {
                if (dir == 1)
                {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24);
                }
                else
                {
                    this.drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24);
                }

            }
            else
            {
                this.drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 24);
            }

            if (proj != null)
            {
                proj.draw(batch);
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

            if (damageFlash == 0)
            {
                this.spr.DrawFrame(batch, this.drawPos, depth, 48, 48, 255, 9, 0, Vector2.Zero, Color.White, flip);
            }
            else
            {
                // While damageFlash is non-zero, a fixed frame from the flash texture replaces the
                // animated one.
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), this.drawPos, new Rectangle(0, 432, 48, 48), Color.White, 0, Vector2.Zero, 1, flip, (float)depth);
            }

        }

        public override bool damage(int damage, bool critical, Player pl = null)
        {
            // dodgeChance is 0, but a roll of 0 still takes the dodge branch, so non-critical hits
            // are dodged 1 time in 101.
            int roll = game.utils.rand.Next(0, 101);
            if (roll > this.dodgeChance | critical == true)
            {
                this.damageFlash = 5;

                if (critical == true) { game.utils.snd.playSnd("critical_hit"); } else { game.utils.snd.playSnd("snek_hit", 1, 0, 0, "REPLACE", false); }
                if (critical == true) { game.utils.screenshake = 10; } else { game.utils.screenshake = 2; }

                game.utils.effectManager.addEffect("SLASH",
                        new Vector2(drawPos.X - 4, drawPos.Y + 4),
                        currentTile.getRowDepth() - 0.001f);

                // On a kill, the snek adds the death effects, calls drop with the attacking player
                // (null by default), trashes itself and increments the game's enemy counter.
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

            } else {
                game.utils.effectManager.addTextEffect("dodge",
                        new Vector2(pos.X, pos.Y - 22),
                        currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                // dodge = 5 shifts the sprite sideways for the next frames, toward +8 when dir is
                // 1.
                this.dodge = 5;

                return false;
            }
            
        }

        public override void move()
        {
            // Sets MOVED; the tile commit in update acts only when a nextTile is pending.
            state = "MOVED";

            if (eventStatus == 1)
            {
                currentTile.getRowLevel();
            }
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            // A critical hit deals 2 damage to the player, any other hit 1.
            if (critical) { pl.damage(2, critical); } else { pl.damage(1, critical); }
        }




        // ------------------------------------------
        // Event trigger

        // Whether the event may start (the trigger condition).
        public bool ready()
        {
            // The first call that finds eventStatus 0 and a row level above 1 arms the event. It
            // picks a target, marks it as a hazard, turns toward it and still returns false, so
            // the event can start no earlier than the next call. For example, with the snek at
            // position 3, a target at 5 gives dir 0 and a target at 2 gives dir 1.
            if (eventStatus == 0 && currentTile.getRowLevel() > 1)
            {
                eventStatus++;
                getTarget();

                if (target != null)
                {
                    target.setHazard();
                    if (target.getPosition() >= currentTile.getPosition())
                    {
                        this.dir = 0;
                    }
                    else
                    {
                        this.dir = 1;
                    }
                }
                return false;

            }
            else
            {
                // Once armed, readiness is just whether a target was found. Without one, ready
                // stays false until reset clears eventStatus.
                if (target != null)
                {
                    return true;
                }
                return false;

            }
        }

        // Whether the event has finished.
        public bool done()
        {
            return eventDone;
        }

        /// <summary>
        /// Call this repeatedly while the event runs. The first call launches a projectile from the
        /// snek's tile to the target's, and later calls do nothing until update reports the
        /// projectile finished. target must be non-null, which ready ensures before it returns
        /// true.
        /// </summary>
        public void doEvent()
        {
            // One step of the event.
            if (!shooting)
            {
                shooting = true;
                proj = new Projectile(5, currentTile.getPos(), target.getPos(), 14, 1, game);

                // Sound for projectile
                game.utils.snd.playSnd("snek_spit");

                proj.setArc(60);
                // projDone starts false, so the landing branch waits for this projectile's own
                // update result.
                projDone = false;
                
            } else {
                if (projDone)
                {
                    // explode
                    game.utils.effectManager.addEffect("BALL_SPLASH",
                        new Vector2(target.getPos().X - 16, target.getPos().Y - 19),
                        target.getRowDepth());

                    // Novy zvuk
                    game.utils.snd.playSnd("snek_ball");
                    
                    // Every entity on the target tile takes 2 non-critical damage with no player
                    // passed.
                    foreach (Entity ent in target.getEntities())
                    {
                        ent.damage(2, false, null);
                    }

                    Tile t;
                    SlipTrap s;

                    // Each diagonal neighbour of the target that exists and passes
                    // checkWalkable(false) gets a new SlipTrap. The target tile itself gets none.
                    t = target.getNextTile("NW");
                    if (t != null && t.checkWalkable(false))
                    {
                        s = new SlipTrap(t, game);
                        t.addEntity(s);
                    }

                    t = target.getNextTile("NE");
                    if (t != null && t.checkWalkable(false))
                    {
                        s = new SlipTrap(t, game);
                        t.addEntity(s);
                    }

                    t = target.getNextTile("SW");
                    if (t != null && t.checkWalkable(false))
                    {
                        s = new SlipTrap(t, game);
                        t.addEntity(s);
                    }

                    t = target.getNextTile("SE");
                    if (t != null && t.checkWalkable(false))
                    {
                        s = new SlipTrap(t, game);
                        t.addEntity(s);
                    }

                    game.utils.screenshake = 5;
                    // done now returns true. proj stays set until reset, so the landed projectile
                    // is still updated and drawn.
                    eventDone = true;
                }
            }
        }

        // Once the event has finished, its state must be reset by hand.
        public void reset()
        {
            // Returns every event field to its pre-armed value so ready can arm again; call it
            // after done reports true.
            proj = null;
            projDone = false;
            shooting = false;
            target = null;
            eventDone = false;
            eventStatus = 0;
        }



        // ------------------------------------------
        // Helpers

        // Targets one of the tiles N, NW and NE of the player, picked at random.
        public void getTarget()
        {
            // OrderBy with random keys shuffles N, NW and NE, and the first existing neighbour of
            // the player's tile becomes the target. target is overwritten on each try, so it ends
            // null when all three are missing.
            Player p = game.dungeon.getPlayer();

            foreach (string direction in new String[] { "N", "NW", "NE" }.OrderBy(x => game.utils.rand.Next()).ToArray())
            {
                target = p.getCurrentTile().getNextTile(direction);
                if (target != null)
                {
                    break;
                }
            }
        }
    }



}
