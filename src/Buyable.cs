/*
 * Declares a value, a name and drawing at a given position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public interface Buyable
    {
        int getValue();
        string getName();
        void drawAt(SpriteBatch batch, Vector2 pos);
    }
}
