/*
 * Places a bomb that hops onto its tile and later explodes over that tile and its direct
 * neighbours. Its blast is driven step by step through the EventTrigger methods. The constructor
 * collects the neighbours as targets and flags them as hazards. update advances the landing arc
 * and, once poofing is set, the explosion animation; draw reads that state to show the bouncing
 * bomb or the cloud over every affected tile. doEvent deals damage exactly once, on explosion
 * frame 2, and after the animation finishes reports done and removes the bomb from its tile.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace EverCrawl
{
    class Bomby : Entity, EventTrigger
    {
        private AniSprite spr;
        private AniSprite poof;
        private Tile parent;
        private bool eventDone;
        private Game1 game;
        /// <summary>
        /// Vertical speed in pixels per update; negative values move the sprite upward.
        /// </summary>
        private float jumpSpeed;
        /// <summary>
        /// Offset added to the drawn Y: 0 means resting on the tile, negative means in the air.
        /// </summary>
        private float zoffset;
        /// <summary>
        /// Set at the first landing so the second landing ends the arc instead of hopping again.
        /// </summary>
        private bool bounced;
        private bool poofing;
        /// <summary>
        /// Stops damage from repeating, because doEvent can be called several times while the
        /// explosion still shows frame 2.
        /// </summary>
        private bool damaged;
        private bool isReady;
        private Vector2 pos;
        private Vector2 drawPos;
        /// <summary>
        /// Existing neighbours in N, S, E, W order; a tile on an edge gives fewer than four.
        /// </summary>
        private List<Tile> targets;
        private int power;

        
        public Bomby(Tile t, Game1 game, int power)
        {
            this.game = game;

            this.parent = t;
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("PROJECTILES"));
            this.poof = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("POOF"));
            this.pos = this.parent.getPos();
            this.eventDone = false;
            this.damaged = false;
            this.poofing = false;
            this.power = power;

            this.targets = new List<Tile>();
            Tile N = t.getNextTile("N");
            if (N != null)
            {
                this.targets.Add(N);
            }
            N = t.getNextTile("S");
            if (N != null)
            {
                this.targets.Add(N);
            }
            N = t.getNextTile("E");
            if (N != null)
            {
                this.targets.Add(N);
            }
            N = t.getNextTile("W");
            if (N != null)
            {
                this.targets.Add(N);
            }

            
            this.parent.parent.setPreserved(2);
            this.isReady = true;
            // Only the neighbours are flagged as hazards, not the bomb's own tile, though the
            // blast also hits entities standing on it.
            foreach (Tile tile in this.targets)
            {
                tile.setHazard();
            }
        }

        public void update(float elapsed)
        {
            this.spr.UpdateFrame(elapsed, true, 3, 10);
            // Example after jump(): the first update gives jumpSpeed -2.88 and zoffset -2.88, and
            // the speed reaches 0 after 25 updates. The bomb then falls until zoffset is at least
            // 0.
            if (this.jumpSpeed<0f || this.zoffset != 0f)
            {
                this.jumpSpeed += 0.12f;
                this.zoffset += this.jumpSpeed;


                if (this.zoffset >= 0f)
                {
                    
                    if (this.bounced)
                    {
                        // On the second landing the bomb snaps to the ground, and with zoffset 0
                        // and a positive speed the arc stops. bounced is never cleared, so a later
                        // jump() lands without the extra hop.
                        this.zoffset = 0f;
                    }
                    else
                    {
                        // On the first landing a small second hop starts at speed -1. zoffset is
                        // set just below 0 so the loop condition still holds on the next update.
                        this.jumpSpeed = -1f;
                        this.zoffset = -0.01f;
                        this.bounced = true;
                        this.game.utils.snd.playSnd("bomb_land");
                    }
                }
            }
            if (poofing)
            {
                this.poof.UpdateFrame(elapsed, false, 11, 11);
            }
        }
        public void draw(SpriteBatch batch)
        {
            this.pos = this.parent.getPos();

            this.drawPos = this.pos;
            if (this.zoffset != 0)
            {
                this.drawPos.Y += this.zoffset;
            }
            
            if (this.poofing)
            {
                // The cloud is drawn 16 pixels above the bomb tile and above each target, all
                // sharing one animation frame.
                this.poof.DrawFrame(batch, new Vector2(this.parent.getPos().X, this.parent.getPos().Y-16), 0, 36, 44, 255);

                foreach (Tile t in this.targets)
                {
                    this.poof.DrawFrame(batch, new Vector2(t.getPos().X, t.getPos().Y - 16), 0, 36, 44, 255);
                }

                // The bomb stays visible only for explosion frames 0 to 2, so it disappears after
                // the frame that deals damage.
                if (this.poof.getFrame() < 3)
                {
                    float depth = parent.getRowDepth(); 
                    spr.DrawFrame(batch, this.drawPos, depth, Game1.tileSize, Game1.tileSize, 255, 6);

                    // The shadow uses the resting position and ignores zoffset, so it stays on the
                    // ground while the bomb hops.
                    batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(this.pos.X + 3, this.pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
                }
            }
            else
            {
                float depth = parent.getRowDepth();
                spr.DrawFrame(batch, this.drawPos, depth, Game1.tileSize, Game1.tileSize, 255, 6);

                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(this.pos.X + 3, this.pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
            }
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void jump()
        {
            this.jumpSpeed = -3.0f;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        public Vector2 getPos()
        {
            return this.pos;
        }

        /// <summary>
        /// Adds the bomb to t and starts a hop; the previous tile is not touched here.
        /// </summary>
        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }

        public bool ready()
        {
            return this.isReady;
        }

        public bool done()
        {
            return this.eventDone;
        }

        public void doEvent()
        {
            // Setting poofing makes update advance the explosion animation, so the frame checks
            // below depend on update running between calls.
            this.poofing = true;
            if (!this.poof.getDone())
            {
                // Players go through their own damage overload with extra arguments; every other
                // entity takes the plain power hit.
                if (!this.damaged && this.poof.getFrame()==2)
                {
                    game.utils.screenshake = 10;
                    this.game.utils.snd.playSnd("bomb_explode");
                    //damage players on tile
                    foreach (Entity en in this.parent.getEntities())
                    {
                        if (en is Player)
                        {
                            ((Player)en).damage(this.power, false, 0, 2);
                        }
                        else
                        {
                            en.damage(this.power, false);
                        }
                    }
                    foreach (Tile t in this.targets)
                    {
                        foreach (Entity en in t.getEntities())
                        {
                            if (en is Player)
                            {
                                ((Player)en).damage(this.power, false, 0, 2);
                            }
                            else
                            {
                                en.damage(this.power, false);
                            }
                        }
                    }
                    this.damaged = true;
                }
            }
            else
            {
                // The first call after the animation ends marks the event done and takes the bomb
                // off its tile.
                this.eventDone = true;
                this.trash();
            }
        }

        public void reset()
        {

        }
    }
}
