/*
 * A wall entity with no sprite and no behaviour: it never draws, updates, jumps or takes damage.
 * It only tracks the tile it sits on and that tile's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class InvisibleWall : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private Game1 game;

        public InvisibleWall(Tile t, Game1 game)
        {
            this.game = game;
            parent = t;
            pos = t.getPos();
        }

        public void update(float elapsed)
        {
        }

        public void draw(SpriteBatch batch)
        {
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public void jump()
        {
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        /// <summary>
        /// Refreshes pos from t and registers this wall on t. Leaving the previous tile happens
        /// only through trash.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            pos = t.getPos();
            t.addEntity(this);
            jump();
        }
    }
}
