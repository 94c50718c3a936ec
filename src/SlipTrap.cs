/*
 * Draws a slip trap sprite on its tile at depth 0.91 and exposes a triggered flag that Trigger
 * sets and resetTrigger clears. It plays no sound and deals no damage. update does nothing, so
 * this class never advances the AniSprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    partial class SlipTrap : Entity
    {
        Tile parent;
        Vector2 pos;
        AniSprite spr;

        Game1 game;
        /// <summary>
        /// Starts false; only Trigger and resetTrigger change it.
        /// </summary>
        bool triggered;

        public SlipTrap(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SLIP_TRAP"));
            triggered = false;
        }

        public void update(float elapsed)
        {
        }

        public void draw(SpriteBatch batch)
        {
            // The position is refreshed from the tile on every draw, so getPos returns the tile
            // position as of the last draw.
            pos = parent.getPos();
            spr.DrawFrame(batch, pos, 0.91f, Game1.tileSize, Game1.tileSize, 255, 0);
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void Trigger()
        {
            triggered = true;
        }

        public void resetTrigger()
        {
            triggered = false;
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
