/*
 * Shows the animated crown goal on its tile. Damaging it calls dungeon.scrollAway and returns
 * false. trash first passes the crown's drawn position and current animation frame to the UI
 * through setWinCrown, then removes the crown from its tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// Represents the goal the player is trying to find.
    /// </summary>
    partial class Crown : Entity
    {
        AniSprite spr;
        Tile parent;
        Vector2 pos;

        Game1 game;

        public Crown(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CROWN"));
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 10);
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            float levelDepth = parent.getRowDepth(3);
            spr.DrawFrame(batch, new Vector2(pos.X + 7, pos.Y - 21), levelDepth, 18, 29, 255, 0);
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            game.dungeon.scrollAway();
            return false;
        }

        public void trash()
        {
            // Uses the same +7, -21 offset as draw and the pos stored at the last draw.
            game.utils.ui.setWinCrown(new Vector2(pos.X + 7, pos.Y - 21), spr.getFrame());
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
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
