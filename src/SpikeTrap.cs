/*
 * Implements a floor trap that stays armed until trigger() is called. It then plays a one-shot
 * animation and reaches a finished state. checkAttack deals 2 damage to the entity passed in, at
 * most once, and only while frame 3 of the animation is showing. The trap cannot be damaged, and
 * draw picks a separate sprite variant for armed, animating and finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class SpikeTrap:Entity
    {
        private Tile parent;
        private Vector2 pos;
        private AniSprite spr;
        private bool triggered;
        /// <summary>
        /// Not set in the constructor, so it starts at the C# default of false.
        /// </summary>
        private bool done;
        /// <summary>
        /// Limits checkAttack to a single hit for the trap's whole life.
        /// </summary>
        private bool attacked;
        private Game1 game;

        public SpikeTrap(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SPIKE_TRAP"));
            triggered = false;
            attacked = false;
        }

        public void update(float elapsed)
        {
            if (triggered && !done)
            {
                // Once the animation reports done, it is reset and no longer advanced, because
                // update only runs it while done is false.
                spr.UpdateFrame(elapsed, false, 6, 14);
                if (spr.getDone())
                {
                    done = true;
                    spr.Reset();
                }
            }
        }
        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            // The position is re-read from the tile on every draw, so the trap follows the tile's
            // current row position.
            if (!triggered) { spr.DrawFrame(batch, pos, 0.8f, Game1.tileSize, Game1.tileSize, 255, 0); return; }
            if (triggered && !done) { spr.DrawFrame(batch, pos, 0.8f, Game1.tileSize, Game1.tileSize, 255, 1); return; }
            spr.DrawFrame(batch, pos, 0.8f, Game1.tileSize, Game1.tileSize, 255, 2);
        }
        public bool getDone() { return done; }
        public void trigger() { triggered = true; game.utils.snd.playSnd("spike_trigger"); }
        public bool isTriggered() { return triggered; }
        public void checkAttack(Entity e)
        {
            // If checkAttack is not called while frame 3 is showing, no damage is ever dealt.
            if (triggered && !attacked && spr.getFrame() == 3) { e.damage(2, false); attacked = true; }
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void trash()
        {
        }

        public void jump()
        {
        }

        /// <summary>
        /// The trap is queued on the new tile through addEntity, so it appears in that tile's list
        /// only after the tile's next update.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
