/*
 * Acts as an invisible trigger tied to a Flower: it has no sprite, and update and draw do nothing.
 * trigger sets the public triggered flag and plays a sound. checkAttack does nothing until the
 * public ready flag has been set from outside the class; after that it calls the player's damage
 * method and sets done.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// An object that on contact with the player activates the flower pile.
    /// </summary>
    partial class FlowerTrigger : Entity
    {
        Tile parent;
        Vector2 pos;

        Flower flower;

        public bool triggered;
        /// <summary>
        /// Public, and never set to true inside this class.
        /// </summary>
        public bool ready;
        /// <summary>
        /// Not assigned in the constructor, so it starts false.
        /// </summary>
        bool done;

        Game1 game;

        public FlowerTrigger(Tile parent, Game1 game, Flower flower)
        {
            this.game = game;
            this.flower = flower;
            this.parent = parent;
            pos = parent.getPos();
            triggered = false;
            ready = false;
        }

        public void update(float elapsed)
        {
        }

        public void draw(SpriteBatch batch)
        {
        }

        public bool getDone()
        {
            return done;
        }

        public void trigger()
        {
            triggered = true;
            game.utils.snd.playSnd("flower_trigger");
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void checkAttack(Entity e)
        {
            // e is cast to Player. There is no latch, so every call made while ready repeats the
            // damage call.
            if (ready)
            {
                ((Player)e).damage(0, false, 0, 2);
                done = true;
            }
        }

        public Vector2 getPos()
        {
            // Reads the tile position live rather than using the stored pos.
            return parent.getPos();
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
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
