/*
 * A wall entity whose sprite is picked from a sheet. The column depends on whether the tiles
 * directly north and south also hold walls, and on the tile's position value. The row comes from
 * the tile's biome. updateSprite stores that column in type, and draw blits the 32x40 cell 8
 * pixels above the tile. For position 0 it adds an 8-pixel side strip on the left, and for
 * position 4 one on the right. The wall never moves on its own, updates or takes damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Wall : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private Vector2 drawPos;
        private Texture2D wall;
        private Texture2D wallsides;
        private int biome;
        /// <summary>
        /// Only the values 0 and 4 get their own sprite set and side strips; every other value
        /// shares one set.
        /// </summary>
        private int tilePos;
        /// <summary>
        /// Column index into the WALL sheet, chosen by updateSprite.
        /// </summary>
        private int type;
        private Game1 game;

        public Wall(Tile t, Game1 game)
        {
            this.game = game;
            parent = t;
            tilePos = t.getPosition();
            pos = t.getPos();
            biome = t.getBiome();
            // This starting value is overwritten on every draw.
            drawPos = new Vector2(pos.X+2, pos.Y-4);
            // Runs before the textures are loaded, since it only inspects neighbouring tiles.
            updateSprite();
            wall = game.utils.spriteManager.getTexture("WALL");
            wallsides = game.utils.spriteManager.getTexture("WALLSIDES");
        }

        public void update(float elapsed)
        {
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            drawPos.X = pos.X;
            drawPos.Y = pos.Y-8;
            // The source cell is column type and row biome: for example, type 3 in biome 2 reads
            // the 32x40 rectangle at (96, 80). The small depth bump over the row depth keeps the
            // wall layered above other items drawn at that row depth.
            batch.Draw(wall, drawPos, new Rectangle(type*32, 40*biome, 32, 40), Color.White, 0, Vector2.Zero, 1, 0, parent.getRowDepth()+0.001f);

            // The side strip's source X is 0 when a wall continues south (types 2 and 3) and 8 for
            // the other edge types (4 and 6 on the left, 5 and 7 on the right).
            if (tilePos == 0)
            {
                if (type == 4 || type == 6)
                    batch.Draw(wallsides, new Vector2(drawPos.X - 8, drawPos.Y), new Rectangle(8, 0, 8, 40),
                    Color.White, 0, Vector2.Zero, 1, 0, parent.getRowDepth() + 0.001f);
                else if (type == 2 || type == 3)
                    batch.Draw(wallsides, new Vector2(drawPos.X - 8, drawPos.Y), new Rectangle(0, 0, 8, 40),
                    Color.White, 0, Vector2.Zero, 1, 0, parent.getRowDepth() + 0.001f);
            }
            else if (tilePos == 4)
            {
                if (type == 5 || type == 7)
                    batch.Draw(wallsides, new Vector2(drawPos.X + 32, drawPos.Y), new Rectangle(8, 0, 8, 40),
                    Color.White, 0, Vector2.Zero, 1, 0, parent.getRowDepth() + 0.001f);
                else if (type == 2 || type == 3)
                    batch.Draw(wallsides, new Vector2(drawPos.X + 32, drawPos.Y), new Rectangle(0, 0, 8, 40),
                    Color.White, 0, Vector2.Zero, 1, 0, parent.getRowDepth() + 0.001f);
            }
        }

        public void updateSprite()
        {
            // A missing neighbour counts as having no wall.
            Tile n = parent.getNextTile("N");
            Tile s = parent.getNextTile("S");

            bool wallNorth = false;
            if (n != null)
                wallNorth = n.hasEntity("wall");
            bool wallSouth = false;
            if (s != null)
                wallSouth = s.hasEntity("wall");

            // Mapping for north-only, south-only, both and neither: position 0 gives 6, 3, 2, 4;
            // position 4 gives 7, 3, 2, 5; any other position gives 1, 3, 2, 0. The type is fixed
            // at the moment of the call, so walls added next to this one later do not change it
            // unless updateSprite runs again.
            if (tilePos == 0)
            {
                if (wallNorth && !wallSouth)
                {
                    type = 6;
                    return;
                }
                else if (!wallNorth && wallSouth)
                {
                    type = 3;
                    return;
                }
                else if (wallNorth && wallSouth)
                {
                    type = 2;
                    return;
                }
                else
                {
                    type = 4;
                    return;
                }
            }
            else if (tilePos == 4)
            {
                if (wallNorth && !wallSouth)
                {
                    type = 7;
                    return;
                }
                else if (!wallNorth && wallSouth)
                {
                    type = 3;
                    return;
                }
                else if (wallNorth && wallSouth)
                {
                    type = 2;
                    return;
                }
                else
                {
                    type = 5;
                    return;
                }
            }
            else
            {
                if(wallNorth && !wallSouth)
                {
                    type = 1;
                    return;
                }
                else if(!wallNorth & wallSouth)
                {
                    type = 3;
                    return;
                }
                else if (wallNorth && wallSouth)
                {
                    type = 2;
                    return;
                }
                else 
                {
                    type = 0;
                    return;
                }

            }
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
        /// Only the drawn position follows the new tile. tilePos, biome and the chosen type keep
        /// their earlier values.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
