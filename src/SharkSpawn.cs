/*
 * Marks a tile from which a shark can burst out. The constructor records each existing neighbour
 * tile under a keypad-style key and registers this entity on some of those tiles. While idle,
 * updateSprite counts down a random delay and then plays a fin animation, over and over; draw
 * shows the fin only while that animation runs. Trigger, given the tile that set it off, calls
 * spawnShark, which picks the first walkable tile from a per-direction list and launches a Shark
 * from the parent tile toward it. isDone reports completion once the shark reaches the MOVED
 * state, or once if no tile was free.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    partial class SharkSpawn : Entity
    {
        Tile parent;
        Vector2 pos;

        Game1 game;
        bool triggered;
        bool bypassDone;

        /// <summary>
        /// Number of updateSprite calls left before the fin shows; 0 means the fin animation is
        /// running. Random.Next(60, 240) gives 60 to 239.
        /// </summary>
        int spriteDelayCount;
        Shark shark;
        AniSprite fin;
        /// <summary>
        /// Keys: 8 N, 2 S, 4 W, 6 E, 7 NW, 9 NE, 1 SW, 3 SE. A direction gets an entry only when
        /// getNextTile returned a tile.
        /// </summary>
        Dictionary<int, Tile> spawnTiles;

        public SharkSpawn(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            triggered = false;
            bypassDone = false;
            fin = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SHARKFIN"));
            spriteDelayCount = game.utils.rand.Next(60, 240);

            spawnTiles = new Dictionary<int, Tile>();
            //spawn is either 8,6,4,2,1,3,7,9
            Tile checkTile = parent.getNextTile("N");
            if (checkTile != null)
            {
                spawnTiles.Add(8, checkTile);
            }

            // From here on, the south, west, east, south-west and south-east tiles also get this
            // entity added. The north, north-west and north-east tiles are recorded but not
            // registered.
            checkTile = parent.getNextTile("S");
            if (checkTile != null)
            {
                checkTile.addEntity(this);
                spawnTiles.Add(2, checkTile);
            }
            checkTile = parent.getNextTile("W");
            if (checkTile != null)
            {
                checkTile.addEntity(this);
                spawnTiles.Add(4, checkTile);
            }
            checkTile = parent.getNextTile("E");
            if (checkTile != null)
            {
                checkTile.addEntity(this);
                spawnTiles.Add(6, checkTile);
            }
            checkTile = parent.getNextTile("NW");
            if (checkTile != null)
            {
                spawnTiles.Add(7, checkTile);
            }
            checkTile = parent.getNextTile("NE");
            if (checkTile != null)
            {
                spawnTiles.Add(9, checkTile);
            }
            checkTile = parent.getNextTile("SW");
            if (checkTile != null)
            {
                checkTile.addEntity(this);
                spawnTiles.Add(1, checkTile);
            }
            checkTile = parent.getNextTile("SE");
            if (checkTile != null)
            {
                checkTile.addEntity(this);
                spawnTiles.Add(3, checkTile);
            }

        }

        /// <summary>
        /// Does nothing; the fin is advanced only by updateSprite, which must be called separately.
        /// </summary>
        public void update(float elapsed)
        {
        }

        public void draw(SpriteBatch batch)
        {
            // The fin is visible only while the delay is 0 and the spawn has not been triggered.
            if (!triggered && spriteDelayCount == 0)
            {
                fin.DrawFrame(batch, parent.getPos(), 0.79f, Game1.tileSize, Game1.tileSize, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.None);
            }
        }

        public void updateSprite(float elapsed)
        {
            if (!triggered)
            {
                if (spriteDelayCount == 0)
                {
                    // When the fin finishes, a new delay is drawn. The count then drops by one per
                    // call, and on reaching 0 it resets the fin and plays the swim sound; for
                    // example, a delay of 60 restarts the fin 60 calls later.
                    if (!fin.getDone())
                    {
                        fin.UpdateFrame(elapsed, false, 10, 10);

                    }
                    else
                    {
                        spriteDelayCount = game.utils.rand.Next(60, 240);
                    }

                }
                else
                {
                    spriteDelayCount -= 1;
                    if (spriteDelayCount == 0)
                    {
                        fin.Reset();
                        game.utils.snd.playSnd("shark_swim");
                    }
                }
            }
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public bool isTriggered()
        {
            return triggered;
        }

        public void Trigger(Tile t)
        {
            triggered = true;
            spawnShark(t);

        }
        /// <summary>
        /// Checks if this is done.
        /// </summary>
        public bool isDone()
        {
            // Once the shark reports MOVED, this entity unregisters from every recorded neighbour
            // and returns true. It keeps returning true on later calls while the shark stays in
            // that state.
            if (shark != null && shark.getState() == "MOVED")
            {
                //we can self remove here since we can just end the iteration
                foreach (KeyValuePair<int, Tile> spawn in spawnTiles)
                {
                    spawn.Value.removeEntity(this);
                }
                return true;
            }
            else if (bypassDone)
            {
                bypassDone = false;
                return true;
            }
            return false;
        }

        public void resetTrigger()
        {
            triggered = false;
        }

        public void spawnShark(Tile t)
        {
            // triggerKey is the keypad key of the tile that triggered the spawn. It stays 0 if that
            // tile is not a neighbour, which leaves the search list empty.
            int triggerKey = 0;
            int dir = 0;
            int type = 0;
            int[] searchTiles = new int[0];
            // The trigger tile is matched by reference against the recorded neighbours.
            foreach (KeyValuePair<int, Tile> spawnTile in spawnTiles)
            {
                if(t == spawnTile.Value)
                {
                    triggerKey = spawnTile.Key;
                    break;
                }
            }
            //stores the backup directions, so if the opposite tile is not free, go here first
            //must store directions as ints as it loops through the spots
            if(triggerKey == 1)
            {
                type = 1;
                searchTiles = new int[] { 4, 2 };
            }
            else if (triggerKey == 2)
            {
                searchTiles = new int[] { 6, 4, 1, 3 };
            }
            else if (triggerKey == 3)
            {
                searchTiles = new int[] { 6, 2 };
            }
            else if (triggerKey == 4)
            {
                type = 1;
                searchTiles = new int[] { 7, 8 };
            }
            else if (triggerKey == 6)
            {
                searchTiles = new int[] { 9, 8 };
            }
                      
            // Takes the first listed key whose tile exists and is walkable. For example, triggered
            // from 2 with the east tile blocked and the west tile free, it checks 6 and then picks
            // 4.
            foreach(int i in searchTiles)
            {
                if (spawnTiles.ContainsKey(i) && spawnTiles[i].checkWalkable(false))
                {
                    dir = i;
                    break;
                }
            }

            // dir stays 0 only when nothing matched, since 0 is never a key.
            if(dir != 0)
            {
                game.utils.effectManager.addEffect("SPLASH", new Vector2(parent.getPos().X+4, parent.getPos().Y-28), 0);
                game.utils.snd.playSnd("shark_spawn");
                // The shark starts on the parent tile and is registered there before spawnMove
                // gets the direction key, the target tile and the type.
                shark = new Shark(parent, game);
                parent.addEntity(shark);
                shark.spawnMove(dir, spawnTiles[dir], type);
                shark.jump();
            }
            else
            {
                // Lets isDone end the trigger even though no shark was created.
                bypassDone = true;
            }
        }

        public Vector2 getPos()
        {
            return parent.getPos();
        }

        /// <summary>
        /// Unregisters from every recorded neighbour; the parent tile is not touched.
        /// </summary>
        public void trash()
        {
            foreach (KeyValuePair<int, Tile> spawn in spawnTiles)
            {
                spawn.Value.removeEntity(this);
            }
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
