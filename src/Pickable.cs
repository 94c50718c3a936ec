/*
 * Declares an item contract: use with an optional confirm flag, pickup by a Player, dropping onto
 * a Tile, HUD drawing, use and power counts, attributes, cancelling and status flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace EverCrawl
{
    public interface Pickable
    {
        void use(bool confirm = false);
        void pickup(Player pl);
        void drop(Tile t);
        void drawHUD(SpriteBatch batch);

        int getUses();

        int getPower();
        void addUses(int uses);

        void setAttributes(int[] atts);

        void cancel();

        bool inUse();

        bool isStackable();
        bool isSuper();
    }
}
