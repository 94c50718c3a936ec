/*
 * Declares per-frame update and draw, damage with an optional Player, position access, trashing,
 * jumping and tile assignment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public interface Entity
    {
        void update(float elapsed);
        void draw(SpriteBatch batch);
        bool damage(int damage, bool critical, Player pl = null);
        Vector2 getPos();
        void trash();
        void jump();
        void setTile(Tile t);
    }
}
