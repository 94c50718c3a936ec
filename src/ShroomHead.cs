/*
 * A mushroom trap entity that also acts as an event trigger. On creation it records whichever
 * north, south, east and west neighbour tiles exist, and starts a hop. When the hop first lands,
 * those tiles are marked as hazards and the trigger reports ready. Repeated doEvent calls then
 * play a poof over its tile and each target, and damage every entity on them once, when the poof
 * reaches frame 2. When the poof finishes, the trap removes itself. update advances the animations
 * and the hop, while draw renders the sprite, shadow and poof.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class ShroomHead : Entity, EventTrigger
    {
        private AniSprite spr;
        private AniSprite poof;
        private Tile parent;
        private bool eventDone;
        private Game1 game;
        /// <summary>
        /// zoffset is the vertical draw offset in pixels, where negative means up; jumpSpeed is
        /// added to it on each update.
        /// </summary>
        private float jumpSpeed, zoffset;
        /// <summary>
        /// bounced marks the first landing. poofing, damaged and isReady record how far the trigger
        /// sequence has gone.
        /// </summary>
        private bool bounced, poofing, damaged, isReady;
        private Vector2 pos, drawPos;
        private List<Tile> targets;
        /// <summary>
        /// Keeps the idle sound to one play per visit to sprite frame 0.
        /// </summary>
        private bool sounded;

        public ShroomHead(Tile t, Game1 game)
        {
            this.game = game;
            parent = t;
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SHROOMHEAD"));
            poof = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("POOF"));
            pos = parent.getPos();
            eventDone = false; damaged = false; poofing = false;
            targets = new List<Tile>();
           
            Tile temp = parent.getNextTile("N");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("S");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("E");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("W");
            if (temp != null)
                targets.Add(temp);

            parent.parent.setPreserved(2);
            sounded = false;
            jump();
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 4, 10);

            // The sound plays when the animation enters frame 0 and is rearmed as soon as it
            // leaves that frame.
            if (spr.getFrame() == 0 && !sounded)
            {
                game.utils.snd.playSnd("shroom_head", "REPLACE");
                sounded = true;
            }
            else if (spr.getFrame() != 0)
                sounded = false;

            // Hop trace: jump sets speed -3, and each update adds 0.12 to the speed and then adds
            // the speed to zoffset, so zoffset goes -2.88, -5.64 and so on, rising until the speed
            // turns positive. At the first landing a smaller hop at speed -1 starts just above
            // ground. At the second landing zoffset is clamped to 0, and with a positive speed the
            // condition fails, so the hop stops.
            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += 0.12f;
                zoffset += jumpSpeed;

                if(zoffset >= 0)
                {
                    if (!bounced)
                    {
                        jumpSpeed = -1;
                        zoffset = -0.01f;
                        bounced = true;
                        foreach (Tile temp in targets)
                            temp.setHazard();
                        isReady = true;
                    }
                    else
                    {
                        zoffset = 0;
                    }               
                }
            }

            if (poofing)
            {
                // The poof animation only advances once doEvent has set poofing.
                poof.UpdateFrame(elapsed, false, 11, 11);
            }

        }

        public void draw(SpriteBatch batch)
        {
            // pos is re-read from the tile on every draw, so getPos follows the tile given to
            // setTile.
            pos = parent.getPos();
            drawPos = pos;
            if (zoffset != 0)
                drawPos.Y += zoffset;

            if (poofing)
            {
                poof.DrawFrame(batch, new Vector2(parent.getPos().X, parent.getPos().Y-16), 0, 36, 44, 255, 0);
                foreach (Tile temp in targets)
                    poof.DrawFrame(batch, new Vector2(temp.getPos().X, temp.getPos().Y-16), 0, 36, 44, 255, 0);

                // The mushroom and its shadow stay visible for poof frames 0 to 2 only, then
                // vanish under the poof.
                if (poof.getFrame() < 3)
                {
                    float depth = parent.getRowDepth();
                    spr.DrawFrame(batch, drawPos, depth, Game1.tileSize, Game1.tileSize, 255, 0, 0, Vector2.Zero);
                    // The shadow uses pos rather than drawPos, so it stays on the ground while the
                    // sprite hops.
                    batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 3, pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1, 0, 0.9f);
                }
            }
            else
            {
                float depth = parent.getRowDepth();
                spr.DrawFrame(batch, drawPos, depth, Game1.tileSize, Game1.tileSize, 255, 0, 0, Vector2.Zero);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 3, pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1, 0, 0.9f);
            }
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void jump()
        {
            jumpSpeed = -3f;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        public Vector2 getPos()
        {
            return pos;
        }

        /// <summary>
        /// Targets are not rebuilt here; resetTargets recomputes them around the current parent.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }

        //Trigger methods
        public bool ready()
        {
            return isReady;
        }

        public bool done()
        {
            return eventDone;
        }

        /// <summary>
        /// Must be called repeatedly to progress. Damage lands only on a call made while the poof
        /// is on frame 2, and the damaged flag keeps it to one time. Players get the four-argument
        /// damage overload and other entities get the two-argument one. Once the poof reports done,
        /// the event completes and the trap leaves its tile.
        /// </summary>
        public void doEvent()
        {
            poofing = true;
            if (!poof.getDone())
            {
                if (!damaged)
                {
                    if (poof.getFrame() == 2)
                    {
                        game.utils.screenshake = 10;
                        foreach (Entity temp in parent.getEntities())
                        {
                            if (temp is Player)
                                ((Player)temp).damage(1, false, 0, 2);
                            else
                                temp.damage(1, false);
                        }

                        foreach (Tile target in targets)
                            foreach (Entity temp in target.getEntities())
                            {
                                if (temp is Player)
                                    ((Player)temp).damage(1, false, 0, 2);
                                else
                                    temp.damage(1, false);
                            }

                        damaged = true;
                        game.utils.snd.playSnd("shroom_head_explode", "REPLACE");
                    }
                }
            }
            else
            {
                eventDone = true;
                trash();
            }

        }

        public void reset()
        {
        }

        /// <summary>
        /// Rebuilds the list in the same N, S, E, W order as the constructor, skipping neighbours
        /// that return null.
        /// </summary>
        public void resetTargets()
        {
            targets = new List<Tile>();

            Tile temp = parent.getNextTile("N");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("S");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("E");
            if (temp != null)
                targets.Add(temp);
            temp = parent.getNextTile("W");
            if (temp != null)
                targets.Add(temp);
        }
    }
}
