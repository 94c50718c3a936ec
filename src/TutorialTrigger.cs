/*
 * A tile entity that draws the tutorial texture at its tile's position. When Trigger is called, it
 * opens a tutorial in the UI with the title, message and type given to setTutorial. It fires only
 * once until resetTrigger clears the flag, and it cannot be damaged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework.Input.Touch;

namespace EverCrawl
{
    class TutorialTrigger : Entity
    {
        Tile parent;
        Vector2 pos;
        AniSprite spr;
        Game1 game;

        bool triggered;
        string title;
        string message;
        string type;

        public TutorialTrigger(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("TUTORIAL"));
            triggered = false;
        }

        public void update(float elapsed)
        {

        }

        public void draw(SpriteBatch batch)
        {
            // Reads the tile's position on every draw, so the marker follows the tile.
            pos = parent.getPos();
            spr.DrawFrame(batch, pos, 0.91f, Game1.tileSize, Game1.tileSize, 255);
        }

        public void setTutorial(string title, string message, string type)
        {
            this.title = title;
            this.message = message;
            this.type = type;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        /// <summary>
        /// Always returns false and ignores its arguments.
        /// </summary>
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
            // setTutorial must run first, or the UI receives null for the title, message and type.
            if (!triggered)
            {
                triggered = true;
                game.utils.ui.openTutorial(title, message, type);
            }
        }

        public void resetTrigger()
        {
            triggered = false;
        }

        public void trash()
        {
        }

        public void jump()
        {
        }

        /// <summary>
        /// Points the trigger at the new tile, adds it to that tile's entities, then calls jump,
        /// which has an empty body here.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
