/*
 * Defines two tile entities. WinSwitch only decorates its tile: it draws an end-room backdrop, a
 * carpet, and animated candles and flames at fixed offsets, and it ignores damage. Water chooses
 * an exit tile east or west on its first update, removes itself from the tile when none is
 * walkable, and draws only once an exit exists. Water also keeps a triggered flag for other code
 * to set and clear. It may create a SharkSpawn on its tile, and it switches sprite rows based on
 * what lies to its north.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.Timers;

namespace EverCrawl
{
    /// <summary>
    /// Decorative entity whose drawing extends well above and around its own tile.
    /// </summary>
    class WinSwitch : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private Texture2D background;
        private Texture2D carpet;
        private AniSprite candle;
        private AniSprite candle2;
        private AniSprite flame;
        private AniSprite flame2;

        private Game1 game;
        public WinSwitch(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            this.pos = parent.getPos();
            this.background = game.utils.spriteManager.getTexture("ENDROOM");
            this.carpet = game.utils.spriteManager.getTexture("CARPET");
            this.candle = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CANDLE"));
            this.candle2 = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CANDLE"));
            this.flame = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("FLAME"));
            this.flame2 = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("FLAME"));
            // The second flame and candle start at different frames so each pair does not flicker
            // in step.
            this.flame2.setFrameCount(7);
            this.candle2.setFrameCount(3);
            this.flame2.setFrame(4);
            this.candle2.setFrame(2);
            
        }

        public void update(float elapsed)
        {
            this.flame.UpdateFrame(elapsed, true, 7, 10);
            this.flame2.UpdateFrame(elapsed, true, 7, 10);
            this.candle.UpdateFrame(elapsed, true, 3, 10);
            this.candle2.UpdateFrame(elapsed, true, 3, 10);
        }
        public void draw(SpriteBatch batch)
        {
            this.pos = this.parent.getPos();
            // Depth comes from a row offset of 4 for the backdrop. The flames below go 0.001 in
            // front of it so they always draw over the backdrop.
            float d = this.parent.getRowDepth(4);


            //background
            batch.Draw(this.background, new Vector2(this.pos.X - 64, this.pos.Y - 144), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, d);
            //carpet
            batch.Draw(this.carpet, new Vector2(this.pos.X - 5, this.pos.Y - 96), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.91f);

            //candles and flames
            this.flame.DrawFrame(batch, new Vector2(this.pos.X - 28, this.pos.Y - 144), d - 0.001f, 11, 15);
            this.flame2.DrawFrame(batch, new Vector2(this.pos.X + 49, this.pos.Y - 144), d - 0.001f, 11,15);

           
            // Each candle sprite is drawn at several spots, so all copies of candle share one
            // frame and all copies of candle2 share another.
            this.candle.DrawFrame(batch, new Vector2(this.pos.X + 35, this.pos.Y - 145), 0, 1, 3);
            this.candle2.DrawFrame(batch, new Vector2(this.pos.X + 39, this.pos.Y - 139), 0, 1, 3);

            this.candle.DrawFrame(batch, new Vector2(this.pos.X + 70, this.pos.Y - 39), 0, 1, 3);
            this.candle2.DrawFrame(batch, new Vector2(this.pos.X + 66, this.pos.Y - 35), 0, 1, 3);

            this.candle.DrawFrame(batch, new Vector2(this.pos.X - 5, this.pos.Y - 81), 0, 1, 3);
            this.candle2.DrawFrame(batch, new Vector2(this.pos.X - 1, this.pos.Y - 74), 0, 1, 3);
            this.candle2.DrawFrame(batch, new Vector2(this.pos.X, this.pos.Y - 83), 0, 1, 3);
        }

        public Vector2 getPos()
        {
            return this.pos;
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        /// <summary>
        /// The switch never moves, so setTile adds it to the new tile without any hop.
        /// </summary>
        public void jump()
        {
        }

        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }
    }
    class Water : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private AniSprite spr;
        /// <summary>
        /// Exit chosen on the first update; while it is null the water draws nothing.
        /// </summary>
        private Tile exitTile;

        private Game1 game;
        private int spriteRow;
        /// <summary>
        /// A flag that other code can set, read and clear; nothing here acts on it.
        /// </summary>
        private bool triggered;
        private SharkSpawn sharkSpawn;
        private bool cantShark;
        public Water(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            this.pos = parent.getPos();
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("WATER"));
            this.triggered = false;
            this.cantShark = false;
            this.spriteRow = 1;
        }

        public void update(float elapsed)
        {
            //find an exit
            if (this.exitTile == null)
            {
                Tile E = this.parent.getNextTile("E");
                Tile W = this.parent.getNextTile("W");

                // Next(0, 2) gives 0 or 1, so each side is tried first half of the time. Example:
                // if it gives 1 and W is blocked but E is walkable, the exit becomes E.
                if (game.utils.rand.Next(0, 2) == 0)
                {
                    if (E != null && E.checkWalkable(false))
                    {
                        this.exitTile = E;
                    }
                    else if (W != null && W.checkWalkable(false))
                    {
                        this.exitTile = W;
                    }
                }
                else
                {
                    if (W != null && W.checkWalkable(false))
                    {
                        this.exitTile = W;
                    }
                    else if (E != null && E.checkWalkable(false))
                    {
                        this.exitTile = E;
                    }
                }

                // When both direct neighbours fail, the tile two steps east is checked before the
                // one two steps west.
                if (this.exitTile == null && E != null)
                {
                    Tile EE = E.getNextTile("E");
                    if (EE != null && EE.checkWalkable(false))
                    {
                        this.exitTile = EE;
                    }
                }

                if (this.exitTile == null && W != null)
                {
                    Tile WW = W.getNextTile("W");
                    if (WW != null && WW.checkWalkable(false))
                    {
                        this.exitTile = WW;
                    }
                }
                // If no exit was found, the water takes itself off its tile. exitTile stays null,
                // so any later update would search again.
                if (this.exitTile == null)
                {
                    this.parent.removeEntity(this);
                }

            }
            // Both sprites keep animating whether or not an exit was found.
            this.spr.UpdateFrame(elapsed, true, 8, 10);
            if (this.sharkSpawn != null)
            {
                this.sharkSpawn.updateSprite(elapsed);
            }
        }

        public void draw(SpriteBatch batch)
        {
            if (this.exitTile != null)
            {
                this.pos = this.parent.getPos();
                this.spr.DrawFrame(batch, this.pos, 0.8f, Game1.tileSize, Game1.tileSize, 255, this.spriteRow);
            }
        }

        public Vector2 getPos()
        {
            return this.pos;
        }

        public Tile getExit()
        {
            return this.exitTile;
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public bool isTriggered()
        {
            return this.triggered;
        }

        public void Trigger()
        {
            this.triggered = true;
        }
        public void resetTrigger()
        {
            this.triggered = false;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        public void jump()
        {
        }
        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }

        public void noShark()
        {
            this.cantShark = true;
        }

        /// <summary>
        /// Next(0, 10) returns 0 to 9, giving a one-in-ten chance of a SharkSpawn on this tile
        /// unless noShark was called first.
        /// </summary>
        public void addShark()
        {
            // A new SharkSpawn replaces any earlier one held by this field.
            if (!this.cantShark && game.utils.rand.Next(0, 10) == 0)
            {
                this.sharkSpawn = new SharkSpawn(this.parent, this.game);
            }
        }

        public void updateSprite()
        {
            Tile N = this.parent.getNextTile("N");
            bool snake = false;

            if (N != null)
            {
                // Checks the northern tile with the query string as written. With no northern tile
                // the check counts as false.
                snake = N.hasEntity("water||snek");
            }
            // The row only ever changes from 1 to 0 here; a match to the north leaves it as it
            // was.
            if (!snake)
            {
                this.spriteRow = 0;
            }
        }
    }
}
