/*
 * Plays a one-time appearance animation for a trap, then, once triggered, plays a puff effect and
 * damages the player a single time. update advances the appearance sprite until it reports done,
 * and after trigger has been called it advances the effect until that reports done too. draw
 * checks the same flags, so each sprite is drawn only while its animation is still running.
 * checkAttack has no effect until trigger has been called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// An object that on contact with the player damages it.
    /// </summary>
    partial class BossTrap : Entity
    {
        Tile parent;
        Vector2 pos;
        AniSprite spr;
        AniSprite effect;

        /// <summary>
        /// Set by trigger; it gates both the effect animation and checkAttack.
        /// </summary>
        bool triggered;
        /// <summary>
        /// Not assigned in the constructor, so it starts false; it becomes true once the effect
        /// animation finishes.
        /// </summary>
        bool done;
        /// <summary>
        /// One-shot latch, so the player is damaged at most once per trap.
        /// </summary>
        bool attacked;
        /// <summary>
        /// Becomes true when the appearance sprite finishes; after that the sprite is neither
        /// advanced nor drawn.
        /// </summary>
        bool spawned;

        Game1 game;

        public BossTrap(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("BOSS_TRAP"));
            effect = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("POOF"));
            triggered = false;
            attacked = false;
            spawned = false;
        }

        public void update(float elapsed)
        {
            if (!spawned)
            {
                spr.UpdateFrame(elapsed, false, 13, 10);
                if (spr.getDone())
                {
                    spawned = true;
                }
            }
            if (triggered && !done)
            {
                effect.UpdateFrame(elapsed, false, 11, 11);
                if (effect.getDone())
                {
                    done = true;
                    effect.Reset();
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            // The position is refreshed from the tile on every draw, so getPos returns the tile
            // position as of the last draw, or the construction position before the first draw.
            pos = parent.getPos();
            if (!spawned)
            {
                spr.DrawFrame(batch,pos,0.8f,Game1.tileSize,Game1.tileSize);
            }
            if (triggered && !done)
            {
                // The effect is drawn 16 px above the tile, at a depth 0.001 below the row depth.
                effect.DrawFrame(batch, new Vector2(parent.getPos().X, parent.getPos().Y - 16), parent.getRowDepth() - 0.001f, 36, 44, 255, 0);
            }
        }

        public bool getDone()
        {
            return done;
        }

        public void trigger()
        {
            triggered = true;
            game.utils.snd.playSnd("spike_trigger","REPLACE");
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void checkAttack(Entity e)
        {
            // e is cast to Player, so passing any other entity throws InvalidCastException.
            if (triggered && !attacked)
            {
                ((Player)e).damage(1, false);
                attacked = true;
            }
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public void jump()
        {
        }

        public void setTile(Tile t)
        {
            // Registers only on the new tile and does not remove the entity from its previous
            // tile.
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
