/*
 * Places a pit that needs an exit tile to its east or west. On update it searches for one, and if
 * none is found it removes itself from its tile. draw shows nothing until an exit exists. damage
 * only marks the pit broken, while Trigger marks it broken and triggered and plays a sound.
 * resetTrigger clears the trigger flag but leaves broke set, so the broken frame keeps showing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    partial class Pit : Entity
    {
        Tile parent;
        Vector2 pos;
        Texture2D spr;

        /// <summary>
        /// Chosen lazily in update; it stays null until a walkable tile is found.
        /// </summary>
        Tile exitTile;

        Game1 game;
        bool triggered;
        bool broke;

        public Pit(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = game.utils.spriteManager.getTexture("PIT");
            triggered = false;
            broke = false;
        }

        public void update(float elapsed)
        {
            // The search runs on every update call until exitTile is set.
            if (exitTile == null)
            {
                Tile eTile = parent.getNextTile("E");
                Tile wTile = parent.getNextTile("W");
                // A coin flip decides whether east or west is tried first, so either adjacent
                // walkable side can be picked.
                if (game.utils.rand.Next(0, 2) == 0)
                {
                    if (eTile != null && eTile.checkWalkable(true))
                    {
                        exitTile = eTile;
                    }

                    else if (wTile != null && wTile.checkWalkable(true))
                    {
                        exitTile = wTile;
                    }
                }
                else
                {
                    if (wTile != null && wTile.checkWalkable(true))
                    {
                        exitTile = wTile;
                    }
                    else if (eTile != null && eTile.checkWalkable(true))
                    {
                        exitTile = eTile;
                    }
                }

                // Fallback to tiles two steps away: the east one is checked first, so it wins when
                // both are walkable.
                if (exitTile == null && eTile != null)
                {
                    Tile farTile = eTile.getNextTile("E");
                    if (farTile != null && farTile.checkWalkable(true))
                    {
                        exitTile = farTile;
                    }
                }

                if (exitTile == null && wTile != null)
                {
                    Tile farTile = wTile.getNextTile("W");
                    if (farTile != null && farTile.checkWalkable(true))
                    {
                        exitTile = farTile;
                    }
                }

                // With no exit on either side at distance one or two, the pit detaches itself from
                // its tile.
                if (exitTile == null)
                {
                    parent.removeEntity(this);
                }
            }

        }

        public void draw(SpriteBatch batch)
        {
            // Without an exit, nothing is drawn and pos is not refreshed either.
            if (exitTile != null)
            {
                pos = parent.getPos();
                if (!broke)
                {
                    // Source x 0 holds the intact frame and x 32 the broken frame, both at depth
                    // 0.91.
                    batch.Draw(spr, pos, new Rectangle(0, 0, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.91f);
                }
                else
                {
                    batch.Draw(spr, pos, new Rectangle(32, 0, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.91f);
                }
            }
        }

        public Tile getExit()
        {
            return exitTile;
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            // Sets broke but not triggered, and plays no sound.
            broke = true;
            return false;
        }

        public bool isBroke()
        {
            return broke;
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void Trigger()
        {
            broke = true;
            triggered = true;
            game.utils.snd.playSnd("hole_break");
        }

        /// <summary>
        /// broke stays true, so the pit keeps drawing as broken.
        /// </summary>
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
