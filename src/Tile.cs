/*
 * Represents one cell of a dungeon row: it holds the entities standing on it, fills itself at
 * random or from text descriptors, answers neighbour and walkability queries, and draws its floor
 * and entities. Neighbours come through the parent row: getNextRow is north, getPrevRow is south,
 * and the row's own tile list covers east and west. addEntity and removeEntity only queue changes,
 * and update applies them before iterating. Entity moves made during that iteration therefore do
 * not alter the list being enumerated. Random spawning shares cooldown counters on game.dungeon
 * across all tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public class Tile
    {
        private int position;       // index (from west to east) of the tile in the row.
        /// <summary>
        /// Column of the floor graphic in the tileset, from 0 to 4.
        /// </summary>
        private int sprite;
        private int biome;          // biome ID (affects background, spawns).
        /// <summary>
        /// When set, draw overlays the HAZARD sprite on the floor.
        /// </summary>
        private bool hazard;
        /// <summary>
        /// Live entity list used by every query and by update and draw.
        /// </summary>
        private List<Entity> entities;
        /// <summary>
        /// Staging lists for addEntity and removeEntity, emptied at the start of each update.
        /// </summary>
        private List<Entity> newEntities;
        private List<Entity> oldEntities;
        public Dungeon.Row parent;
        private Game1 game;

        public Tile(int position, Dungeon.Row parent, Game1 game, int biome)
        {
            this.game = game;
            this.biome = biome;
            entities = new List<Entity>();
            newEntities = new List<Entity>();
            oldEntities = new List<Entity>();
            this.position = position;
            this.parent = parent;
            sprite = game.utils.rand.Next(0, 10);
            // Next(0, 10) yields 0–9, and values above 4 collapse to 0. Variant 0 therefore
            // appears 6 times in 10, and variants 1–4 once in 10 each.
            if (sprite > 4) { sprite = 0; }
        }

        public void populate()
        {
            // The cooldowns drop on every call, even one that returns early below. After a spawn
            // sets a cooldown to 2, the next call only reaches 1 and cannot spawn, while the call
            // after that reaches 0 and may.
            if (game.dungeon.enemySpawnCooldown > 0) { game.dungeon.enemySpawnCooldown--; }
            if (game.dungeon.trapSpawnCooldown > 0) { game.dungeon.trapSpawnCooldown--; }
            // To prevent soft-locking the player.
            if (position == 4 && !parent.cleanTile)
            {
                // The fifth tile gets nothing until some tile of the same row has rolled empty and
                // set parent.cleanTile.
                return;
            }
            // Rolls 0–27: 0–1 trap (2/28), 2–3 enemy (2/28), 4–7 a coin of value 1 (4/28), 8 crate
            // (1/28), and 9–27 empty (19/28). A trap or enemy roll blocked by its cooldown leaves
            // the tile empty without setting cleanTile.
            int chance = game.utils.rand.Next(0, 28);
            if ( chance < 2)    // TRAP
            {
                if (game.dungeon.trapSpawnCooldown == 0)
                {
                    game.dungeon.trapSpawnCooldown = 2;
                    spawnTrap();
                }         
            }
            else if (chance < 4) // ENEMY
            {
                if (game.dungeon.enemySpawnCooldown == 0)
                {
                    game.dungeon.enemySpawnCooldown = 2;
                    spawnEnemy();
                }
            }
            else if ( chance < 8 )
            {
                Coin c = new Coin(this, 1, game);
                entities.Add(c);
            }
            else if ( chance < 9 )
            {
                Crate c = new Crate(this, game);
                entities.Add(c);
            }
            else
            {
                parent.cleanTile = true;
            }
        }
        public void populate(Entity e)
        {
            // Adds directly to the live list, bypassing the queue used by addEntity.
            entities.Add(e);
        }
        public void populate(string eid, int mod = -1)
        {
            // Descriptors are matched with Contains in this order, so "crate|coin" becomes a crate
            // holding createEntity("coin") rather than a coin. Numeric parts go through
            // Int32.Parse, which throws on non-numeric text.
            if (eid.Contains("crate|"))
            {
                string[] parts = eid.Split('|');
                Crate c = new Crate(this, game, createEntity(parts[1]));
                entities.Add(c);
            }
            else if (eid.Contains("biome|"))
            {
                string[] parts = eid.Split('|');
                biome = Int32.Parse(parts[1]);
            }
            else if (eid.Contains("music|"))
            {
                string[] parts = eid.Split('|');
                MusicTrigger m = new MusicTrigger(this, game, Int32.Parse(parts[1]));
                entities.Add(m);
            }
            else if (eid.Contains("tutorial|"))
            {
                string[] parts = eid.Split('|');
                TutorialTrigger t = new TutorialTrigger(this, game);
                // A tutorial descriptor needs three parts after the prefix, as in
                // "tutorial|a|b|c".
                t.setTutorial(parts[1], parts[2], parts[3]);
                entities.Add(t);
            }
            else if (eid.Contains("coin|"))
            {
                string[] parts = eid.Split('|');
                Coin c = new Coin(this, Int32.Parse(parts[1]), game);
                entities.Add(c);
            }
            else
            {
                // Plain ids fall through to createEntity. mod only matters for "coin", where -1
                // means a value of 1.
                entities.Add(createEntity(eid, mod));
            }
        }
        public void spawnEnemy()
        {
            // One roll in three gives the first enemy of the biome, and the rest give the second.
            // A biome outside 0–3 spawns nothing.
            if (game.utils.rand.Next(0, 3) == 0)
            {
                if (biome == 0)
                {
                    Skelly s = new Skelly(this, game);
                    entities.Add(s);
                }
                else if (biome == 1)
                {
                    Shroomer s = new Shroomer(this, game);
                    entities.Add(s);
                }
                else if (biome == 2)
                {
                    Shark s = new Shark(this, game);
                    entities.Add(s);
                }
                else if (biome == 3)
                {
                    Hive s = new Hive(this, game);
                    entities.Add(s);
                }
            }
            else
            {
                if (biome == 0)
                {
                    Goblin s = new Goblin(this, game);
                    entities.Add(s);
                }
                else if (biome == 1)
                {
                    Slime s = new Slime(this, game);
                    entities.Add(s);
                }
                else if (biome == 2)
                {
                    Squid s = new Squid(this, game);
                    entities.Add(s);
                }
                else if (biome == 3)
                {
                    Wasp s = new Wasp(this, game);
                    entities.Add(s);
                }
            }
        }
        public void spawnTrap()
        {
            if (biome == 0)
            {
                SpikeTrap s = new SpikeTrap(this, game);
                entities.Add(s);
            }
            else if (biome == 1)
            {
                DartTrap s = new DartTrap(this, game);
                entities.Add(s);
            }
            else if (biome == 2)
            {
                // Biomes 2 and 3 split their trap evenly between two kinds, and biomes outside 0–3
                // get none.
                if (game.utils.rand.Next(0, 2) == 0)
                {
                    Water s = new Water(this, game);
                    entities.Add(s);
                }
                else
                {
                    SlipTrap s = new SlipTrap(this, game);
                    entities.Add(s);
                }
            }
            else if (biome == 3)
            {
                if (game.utils.rand.Next(0, 2) == 0)
                {
                    Pit s = new Pit(this, game);
                    entities.Add(s);
                }
                else
                {
                    SparkTrap s = new SparkTrap(this, game);
                    entities.Add(s);
                }
            }
        }
        public void switchBiome(int biome) { this.biome = biome; }
        public Entity createEntity(string eid, int mod = -1)
        {
            switch(eid)
            {
                case "crate":
                    return new Crate(this, game);
                case "chest":
                    return new Chest(this, game);
                case "lchest":
                    return new LockedChest(this, game);
                case "wall":
                    return new Wall(this, game);
                case "invisiblewall":
                    return new InvisibleWall(this, game);
                case "spiketrap":
                    return new SpikeTrap(this, game);
                case "darttrap":
                    return new DartTrap(this, game);
                case "health":
                    return new Health(this, game);
                case "armor":
                    return new Armor(this, game);
                case "gauntlet":
                    return new Gauntlet(this, game);
                case "antidote":
                    return new Antidote(this, game);
                case "coin":
                    // -1 is the "no value given" marker, so a coin created without mod is worth 1.
                    if (mod == -1) { mod = 1; }
                    return new Coin(this, mod, game);
                case "potion":
                    return new Potion(this, game);
                case "kunai":
                    return new Kunai(this, game);
                case "hatchet":
                    return new Hatchet(this, game);
                case "key":
                    return new Key(this, game);
                case "goblin":
                    return new Goblin(this, game);
                case "skeleton":
                    return new Skelly(this, game);
                case "wizard":
                    return new Wizard(this, game);
                case "shop":
                    return new Shop(this, game);
                case "slime":
                    return new Slime(this, game);
                case "shroomer":
                    return new Shroomer(this, game);
                case "plant":
                    return new Plant(this, game);
                case "shroomhead":
                    return new ShroomHead(this, game);
                case "mimic":
                    return new MimicSpawn(this, game);
                case "snek":
                    return new Snek(this, game);
                case "cyclops":
                    return new Cyclops(this, game);
                case "berokeros":
                    return new Berokeros(this, game);
                case "winswitch":
                    return new WinSwitch(this, game);
                case "crown":
                    return new Crown(this, game);
                default:
                    // Unknown ids return null rather than throwing.
                    return null;
            }
        }
        public void update(float elapsed)
        {
            // Removals run before additions, so an entity that is removed and re-added in the same
            // frame ends up listed exactly once. Players are skipped here and in draw.
            removeEntities();
            addEntities();
            foreach(Entity e in entities)
            {
                if ( !(e is Player) ) { e.update(elapsed); }
            }
        }
        public void draw(SpriteBatch batch, float vPos, Texture2D tileSet)
        {
            // The X position matches getPos: 10 + 32·position. The source rectangle picks column
            // sprite and row biome from a tileset of 32-pixel cells, and the floor is drawn at
            // depth 1.
            batch.Draw(tileSet, new Vector2(10 + (position * 32), vPos), new Microsoft.Xna.Framework.Rectangle(sprite * 32, (32 * biome), 32, 32), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            // The overlay is drawn at depth 0, the opposite end of the depth range from the floor.
            if (hazard) { game.utils.spriteManager.getSprite("HAZARD").DrawFrame(batch, new Vector2(10 + (position * 32), vPos), 0f); }
            foreach(Entity e in entities)
            {
                if (!(e is Player)) { e.draw(batch); }
            }
        } 
        public void setHazard() { hazard = true; }
        public void clearHazard() { hazard = false; }

        #region ENTITY_HANDLING
        // Returns entity that can be interacted with.
        public Entity checkInteractable()
        {
            // Returns the first entity of an interactable type, so the list's order decides which
            // one wins when several share a tile.
            foreach(Entity e in entities)
            {
                if (e is Crate || e is Chest || e is LockedChest || e is Wall || e is InvisibleWall || e is Flower || e is MimicSpawn || e is Berokeros || e is Crown) { return e; }
            }
            return null;
        }
        // Overloaded variant that takes the direction as an argument.
        public Entity checkInteractable(int direction)
        {
            // Looks in the next row (north): 0 means the same column, -1 the column to the west
            // and 1 the column to the east. A column past either edge, or any other direction
            // value, gives null.
            List<Tile> tList = parent.getNextRow();
            if (direction == 0)
            {
                return tList[position].checkInteractable();
            }
            else if (direction == -1)
            {
                if (position - 1 >= 0) { return tList[position - 1].checkInteractable(); }
                return null;
            }
            else if (direction == 1)
            {
                if (position + 1 < tList.Count) { return tList[position + 1].checkInteractable(); }
                return null;
            }
            return null;
        } 
        // Checks if any object blocks player/entity walkability.
        // isRespawn is an overload for pits, so that the player doesn't spawn within them.
        public bool checkWalkable(bool isRespawn = false)
        {
            foreach(Entity e in entities)
            {
                // Any Enemy blocks, as do solid props and Water. An empty tile is walkable.
                if (e is Crate || e is Chest || e is LockedChest || e is Wall || e is InvisibleWall || e is Flower || e is Enemy || e is MimicSpawn || e is Water) { return false; }
                // A Pit blocks all respawns, and blocks ordinary moves only once isBroke() is
                // true.
                if (e is Pit) { if (isRespawn) { return false; } if (((Pit)e).isBroke()) { return false; } }
            }
            return true;
        }
        public bool checkEnemy()
        {
            foreach (Entity e in entities)
            {
                if (e is Enemy || e is MimicSpawn) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Uses the same direction codes as checkInteractable(int), all relative to the next row.
        /// </summary>
        public Tile getNextTile(int direction) 
        {
            List<Tile> list = parent.getNextRow();
            if (direction == 0) // The tile in the next row in the same position as us
            {
                return list[position];
            }
            else if (direction == -1)   // Next tile to the west of our position
            {
                if (position - 1 >= 0) { return list[position - 1]; }
                return null;
            }
            else if (direction == 1)     // Next tile to the east of our position
            {
                if (position + 1 < list.Count) { return list[position + 1]; }
                return null;
            }
            return null;
        }
        public Tile getNextTile(string direction)
        {
            // Compass lookup in which N is the next row and S the previous row. At the ends of the
            // dungeon, or past the west or east edge, the lookup returns null, as it does for
            // unknown strings.
            if (direction == "W")
            {
                if (position - 1 >= 0) { return parent.getTiles()[position - 1]; }
                return null;
            }
            else if (direction == "E")
            {
                if (position + 1 < parent.getTiles().Count) { return parent.getTiles()[position + 1]; }
                return null;
            }
            else if (direction == "N")
            {
                if (parent.getNextRow() != null) { return parent.getNextRow()[position]; }
                return null;
            }
            else if (direction == "S")
            {
                if ( parent.getPrevRow() != null ) { if (parent.getPrevRow() != null) { return parent.getPrevRow()[position]; } return null; }
                return null;
            }
            else if (direction == "NW")
            {
                if (parent.getNextRow() != null)
                {
                    if (position - 1 >= 0) { return parent.getNextRow()[position - 1]; }
                    return null;
                }
                return null;
            }
            else if (direction == "NE")
            {
                if (parent.getNextRow() != null)
                {
                    if (position + 1 < parent.getNextRow().Count) { return parent.getNextRow()[position + 1]; }
                    return null;
                }
                return null;
            }
            else if (direction == "SE")
            {
                if (parent.getPrevRow() != null)
                {
                    if (position + 1 < parent.getPrevRow().Count) { return parent.getPrevRow()[position + 1]; }
                    return null;
                }
                return null;
            }
            else if (direction == "SW")
            {
                if (parent.getPrevRow() != null)
                {
                    if (position - 1 >= 0) { return parent.getPrevRow()[position - 1]; }
                    return null;
                }
                return null;
            }
            return null;
        }
        public Tile getEndTile(string direction) // Get the extreme tile in the direction (used for camera calculation)
        {
            Tile t = this;
            if (direction == "N")
            {
                // Follows this tile's column north to the last row. Directions other than N, E and
                // W return this tile itself.
                while(t.parent.getNextRow() != null) { t = t.parent.getNextRow()[position]; }
            }
            else if (direction == "E")
            {
                while (t.getNextTile("E") != null) { t = t.getNextTile("E"); }
            }
            else if (direction == "W")
            {
                while (t.getNextTile("W") != null) { t = t.getNextTile("W"); }
            }
            return t;
        }
        /// <summary>
        /// No bounds check is made, so an index outside the row throws ArgumentOutOfRangeException
        /// from the list.
        /// </summary>
        public Tile getTileAt(int index) { return parent.getTiles()[index]; }
        public List<Tile> getTilesInDirection(string direction)
        {
            List<Tile> tiles = new List<Tile>();
            int rowIndex = parent.getRowIndex();
            int colIndex = position;
            
            if (direction == "S")
            {
                // S excludes this tile. From row 3 it returns the tiles in rows 2, 1 and 0 of the
                // same column, nearest first.
                while(rowIndex != 0)
                {
                    tiles.Add(parent.getRow(rowIndex - 1)[position]);
                    rowIndex--;
                }
                return tiles;
            }
            else if (direction == "W")
            {
                // W includes this tile. From column 2 it returns columns 2, 1 and 0.
                while (colIndex != -1)
                {
                    tiles.Add(parent.getTiles()[colIndex]);
                    colIndex--;
                }
                return tiles;
            }
            else if (direction == "E")
            {
                // E also includes this tile and stops at the fixed index 5, so it collects columns
                // up to 4. From column 3 it returns columns 3 and 4. Any other direction returns
                // null.
                while (colIndex != 5)
                {
                    tiles.Add(parent.getTiles()[colIndex]);
                    colIndex++;
                }
                return tiles;
            }
            return null;
        }
        #endregion
        #region GETTERS
        public int getPosition() { return position; }
        /// <summary>
        /// Column 2 gives X = 10 + 64 = 74, with Y taken from the row.
        /// </summary>
        public Vector2 getPos() { return new Vector2(10 + (position * 32), parent.getVpos()); }
        /// <summary>
        /// The depth rises by 0.01 per row: row 0 gives 0.10 and row 3 gives 0.13.
        /// </summary>
        public float getRowDepth() { return 0.1f + (0.01f * parent.getRowIndex()); }
        public float getRowDepth(int index) { return 0.1f + (0.01f * index); }
        public int getRowLevel() { return parent.getRowIndex(); }
        public int getBiome() { return biome; }
        public List<Entity> getEntities() { return entities; }
        #endregion
        #region PRIVATE
        private void addEntities()
        {
            foreach (var e in newEntities) { entities.Add(e); }
            newEntities.Clear();
        }
        private void removeEntities()
        {
            foreach(var e in oldEntities) { entities.Remove(e); }
            oldEntities.Clear();
        }
        #endregion
        #region PUBLIC
        /// <summary>
        /// Queued, not immediate: the entity joins entities on this tile's next update.
        /// </summary>
        public void addEntity(Entity e) { newEntities.Add(e); }
        public void removeEntity(Entity e) { oldEntities.Add(e); }
        public bool hasEntity(string id)
        {
            // "water||snek" is true if either kind is present. Unrecognized ids return false.
            if (id == "wall") { if (entities.OfType<Wall>().Any()) { return true; } }
            else if (id == "player") { if (entities.OfType<Player>().Any()) { return true; } }
            else if (id == "water") { if (entities.OfType<Water>().Any()) { return true; } }
            else if (id == "water||snek") { if ((entities.OfType<Water>().Any()) || (entities.OfType<Snek>().Any())) { return true; } }
            else if (id == "pit") { if (entities.OfType<Pit>().Any()) { return true; } }
            return false;
        }
        public Player playerCheck()
        {
            foreach(Entity e in entities)
            {
                // Returns the first Player found, or null if there is none.
                if (e is Player) { return (Player)e; }
            }
            return null;
        }
        #endregion
    }
}
