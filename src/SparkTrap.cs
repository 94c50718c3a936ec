/*
 * Draws a spark trap and, once trigger is called, plays a spark effect once and damages the player
 * one time. update advances the effect until it reports done, then resets it and sets done. draw
 * shows the idle frame before triggering; afterwards it shows the triggered frame, with the effect
 * over it until done. checkAttack has no effect until trigger has been called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// An object that on contact damages the player and generates sparks
    /// </summary>
    partial class SparkTrap : Entity
    {
        Tile parent;
        Vector2 pos;
        Texture2D spr;
        AniSprite effect;

        bool triggered;
        /// <summary>
        /// Not assigned in the constructor, so it starts false.
        /// </summary>
        bool done;
        /// <summary>
        /// One-shot latch, so checkAttack damages at most once per trap.
        /// </summary>
        bool attacked;

        Game1 game;

        public SparkTrap(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = game.utils.spriteManager.getTexture("SPARK_TRAP");
            effect = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SPARK_EFFECT"));
            triggered = false;
            attacked = false;
        }

        public void update(float elapsed)
        {
            if (triggered && !done)
            {
                effect.UpdateFrame(elapsed, false, 6, 16);
                if (effect.getDone())
                {
                    done = true;
                    effect.Reset();
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            if (!triggered)
            {
            // Source x 0 holds the idle frame and x 32 the triggered frame.
            batch.Draw(spr, pos, new Rectangle(0, 0, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            }
            else
            {
                if (!done)
                {
                    // The effect is 66 px wide and starts 17 px left of the tile, so it spans the
                    // 32 px tile plus 17 px on each side.
                    effect.DrawFrame(batch, new Vector2(pos.X - 17, pos.Y - 2), parent.getRowDepth() - 0.001f, 66, 24);
                }
                batch.Draw(spr, pos, new Rectangle(32, 0, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            }
        }

        public bool getDone()
        {
            return done;
        }

        public void trigger()
        {
            triggered = true;
            game.utils.snd.playSnd("spike_trigger");
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void checkAttack(Entity e)
        {
            // e is cast to Player, so any other entity throws InvalidCastException; later calls
            // are ignored once attacked is set.
            if (triggered && !attacked)
            {
                ((Player)e).damage(0, false, 3,1);
                attacked = true;
            }
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        public void jump()
        {
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
