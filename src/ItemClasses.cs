/*
 * Holds the catalogue of item kinds, lets the player spend gold to raise an upgradeable item's
 * star rating, and draws the selected item's info panel. init builds fifteen ItemClass entries
 * keyed 0–14, and load fetches the two sprite sheets; both must run before update or draw, which
 * index classes by the active key and call into spr and sprLocked. A star rating feeds
 * getAttributes, whose (uses, power) pair is copied onto the ItemClass and onto the pickup
 * entities built by getPickable. Star progress is written and read as text through
 * saveClassProgress and loadClassProgress, and update triggers a storage save after each purchase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{

    public class ItemClasses
    {
        /// <summary>
        /// Dictionary key of the item that update upgrades and draw shows. It is a key into
        /// classes, not an ItemClass.ID, and setActive stores it without any check.
        /// </summary>
        public int active;
        /// <summary>
        /// Keyed 0–14 by init. Keys and IDs match except keys 5 and 6, which hold IDs 6 and 5, so
        /// key-based access (update, draw) and ID-based lookups (getClass, isLocked,
        /// loadClassProgress) are not interchangeable.
        /// </summary>
        public Dictionary<int, ItemClass> classes;
        private Vector2 drawPos;
        /// <summary>
        /// Sheets for unlocked and locked item art, created by load; each item picks its frame
        /// through ItemClass.sprite.
        /// </summary>
        public AniSprite spr, sprLocked;
        private Game1 game;

        /// <summary>
        /// Stores the game reference and the fixed panel position of the item sprite; classes, spr
        /// and sprLocked stay null until init and load run.
        /// </summary>
        public ItemClasses(Game1 game)
        {
            this.game = game;
            this.drawPos = new Vector2(74, 88);
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 8);
            sprLocked.UpdateFrame(elapsed, true, 6, 8);
            // An upgrade is offered only for an item that is upgradeable, unlocked and below three
            // stars, so this path never raises star past 3.
            if (classes[active].upgradeable && !(classes[active].locked) && classes[active].star < 3)
            {
                if (game.utils.input.checkInput("CLASS_UNLOCK", false))
                {
                    // The cost doubles with each star: with 500 gold at star 1 the cost is 400,
                    // which leaves 100 gold and raises the item to star 2.
                    int cost = getUpgradeValue(classes[active].star);
                    if (game.profileGold >= cost)
                    {
                        game.profileGold -= cost;
                        game.utils.snd.playSnd("char_upgrade");
                        classes[active].star++;
                        // Recomputes uses and power from the new star, so the panel and any later
                        // pickups reflect the upgrade.
                        classes[active].setAttributes(classes[active].star);

                        //save
                        game.utils.storage.save();
                    }
                    else
                    {
                        // Not enough gold: nothing changes except a screen shake as feedback.
                        game.utils.screenshake = 5;
                    }
                }
            }
        }

        /// <summary>
        /// Must run before update or draw, because both call methods on spr and sprLocked.
        /// </summary>
        public void load()
        {
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
            sprLocked = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS_LOCKED"));
        }

        /// <summary>
        /// Rebuilds the catalogue and discards any stars set earlier, so loadClassProgress has to
        /// run after it. The constructor arguments are ID, sprite frame, name, description, unlock
        /// level, and the upgradeable and pickable flags. Entries with an unlock level above 0
        /// start locked and are registered with the progress manager, which therefore must already
        /// exist.
        /// </summary>
        public void init()
        {
            classes = new Dictionary<int, ItemClass>();
            classes.Add(0, new ItemClass(game, 0, 0, "coin", "gold for upgrades!", 0, false, false));
            classes.Add(1, new ItemClass(game, 1, 14, "health 1/2", "get half a health point", 0, false, false));
            classes.Add(2, new ItemClass(game, 2, 3, "health", "get a full health point", 0, false, false));
            classes.Add(3, new ItemClass(game, 3, 2, "shield", "protect a health point", 0, false, false));
            classes.Add(4, new ItemClass(game, 4, 8, "max hp up", "increase max hp by half point", 0, false, false));
            classes.Add(5, new ItemClass(game, 6, 15, "full hp", "get max hp", 0, false, false));
            classes.Add(6, new ItemClass(game, 5, 7, "key", "unlock a locked chest", 0, false, false));
            classes.Add(7, new ItemClass(game, 7, 4, "potion", "increase hp by power value", 0, true, true));
            classes.Add(8, new ItemClass(game, 11, 10, "antidote", "cures ailments", 0, true, true));
            classes.Add(9, new ItemClass(game, 8, 5, "kunai", "can be thrown in combat", 3, true, true));
            classes.Add(10, new ItemClass(game, 9, 6, "hatchet", "can't be thrown in combat", 9, true, true));
            classes.Add(11, new ItemClass(game, 10, 9, "gauntlet", "equip for critical attack", 15, true, true));
            classes.Add(12, new ItemClass(game, 12, 11, "elixir", "bring skill cooldown to 0", 21, true, true));
            classes.Add(13, new ItemClass(game, 13, 12, "bomb", "throw a bomb to an empty tile", 27, true, true));
            classes.Add(14, new ItemClass(game, 14, 13, "pheonix feather", "resurrect on death!", 33, false, true));
        }

        public void draw(SpriteBatch batch, Font f, Texture2D interfaceSheet)
        {
            // A locked item shows only its frame from the locked sheet; the description, stats and
            // stars are drawn only once it is unlocked.
            ItemClass i = classes[active];
            if (!i.locked)
            {
                spr.DrawFrame(batch, drawPos, 0.4f, Game1.tileSize, Game1.tileSize, 255, i.sprite);
                f.setTxt(i.description);
                // Centres the description on x = 90 by subtracting half its measured width.
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.standardFont).X / 2, 132), game.utils.standardFont, 0.9f);

                if (i.pickable)
                {
                    f.setTxt("power");
                    f.Draw(batch, new Vector2(48, 144), game.utils.standardFont, 0.9f);
                    f.setTxt(i.power.ToString());
                    // Right-aligns the value to x = 133 by subtracting its measured width from
                    // that edge.
                    f.Draw(batch, new Vector2(133 - f.getTxtMeasure(game.utils.standardFont).X, 144), game.utils.standardFont, 0.9f);
                    f.setTxt("uses");
                    f.Draw(batch, new Vector2(48, 152), game.utils.standardFont, 0.9f);
                    f.setTxt(i.uses.ToString());
                    f.Draw(batch, new Vector2(133 - f.getTxtMeasure(game.utils.standardFont).X, 152), game.utils.standardFont, 0.9f);
                }
                if (i.upgradeable)
                {
                    // The cost badge disappears at three stars, the same cap that update enforces.
                    if (i.star < 3)
                    {
                        batch.Draw(interfaceSheet, new Vector2(68, 55), new Rectangle(0, 350, 44, 14), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        f.setTxt(getUpgradeValue(i.star).ToString());
                        f.Draw(batch, new Vector2(107 - f.getTxtMeasure(game.utils.standardFont).X, 58), game.utils.standardFont_off, 0.35f);
                    }
                    // Three star slots stacked 11 pixels apart. At star 2, slots 0 and 1 use the
                    // filled source rectangle and slot 2 uses the empty one.
                    for (int j = 0; j < 3; j++)
                    {
                        if (i.star > j)
                        {
                            batch.Draw(interfaceSheet, new Vector2(35, 71 + j * 11), new Rectangle(0, 386, 11, 10), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(35, 71 + j * 11), new Rectangle(11, 386, 11, 10), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        }
                    }
                }
            }
            else
            {
                sprLocked.DrawFrame(batch, drawPos, 0.4f, Game1.tileSize, Game1.tileSize, 255, i.sprite);
            }
        }

        /// <summary>
        /// Searches by ItemClass.ID, not by dictionary key. An unknown ID falls back to classes[0],
        /// the coin entry.
        /// </summary>
        public ItemClass getClass(int ID)
        {
            foreach (var i in classes)
            {
                if (i.Value.ID == ID)
                {
                    return i.Value;
                }
            }
            return classes[0];
        }

        public void setActive(int ID)
        {
            active = ID;
        }

        public int getActive()
        {
            return active;
        }

        /// <summary>
        /// Serialises every entry as ID/star pairs joined by '|', for example "0/0|1/0|2/0|…", then
        /// removes the trailing separator. The pairs follow the dictionary's enumeration order.
        /// </summary>
        public string saveClassProgress()
        {
            string res = "";
            foreach (var i in classes)
            {
                res += i.Value.ID + "/" + i.Value.star + "|";
            }
            return res.Remove(res.Length - 1, 1);
        }

        /// <summary>
        /// Reverses saveClassProgress: each "ID/star" pair sets the star of the entry with that ID
        /// and recomputes its uses and power. A pair whose ID matches no entry is skipped.
        /// int.Parse throws on an empty or non-numeric field, so an empty string cannot be loaded.
        /// </summary>
        public void loadClassProgress(string progress)
        {
            string[] prog = progress.Split('|');
            foreach (var p in prog)
            {
                string[] unit = p.Split('/');
                int id = int.Parse(unit[0]);
                int star = int.Parse(unit[1]);
                foreach (var i in classes)
                {
                    if (i.Value.ID == id)
                    {
                        i.Value.star = star;
                        i.Value.setAttributes(star);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gold needed to go from the given star to the next one: 200, 400, then 800. Any other
        /// star value also yields 800.
        /// </summary>
        public int getUpgradeValue(int star)
        {
            switch (star)
            {
                case 0:
                    return 200;
                case 1:
                    return 400;
                case 2:
                    return 800;
            }
            return 800;
        }

        /// <summary>
        /// Builds the in-dungeon entity for an item ID (not a dictionary key) and copies the (uses,
        /// power) pair for the requested star from the matching ItemClass. An ID without a case
        /// falls through to a potion, so the method always returns an entity.
        /// </summary>
        public Entity getPickable(int ID, int star, Tile parent)
        {
            switch (ID)
            {
                case 7:
                    Potion p = new Potion(parent, game, false);
                    p.setAttributes(getClass(7).getAttributes(star));
                    return p;
                case 8:
                    Kunai k = new Kunai(parent, game, false);
                    k.setAttributes(getClass(8).getAttributes(star));
                    return k;
                case 9:
                    Hatchet h = new Hatchet(parent, game, false);
                    h.setAttributes(getClass(9).getAttributes(star));
                    return h;
                case 10:
                    Gauntlet g = new Gauntlet(parent, game, false);
                    g.setAttributes(getClass(10).getAttributes(star));
                    return g;
                case 11:
                    Antidote a = new Antidote(parent, game, false);
                    a.setAttributes(getClass(11).getAttributes(star));
                    return a;
                case 12:
                    Elixir e = new Elixir(parent, game, false);
                    e.setAttributes(getClass(12).getAttributes(star));
                    return e;
                case 13:
                    Bomb b = new Bomb(parent, game, false);
                    b.setAttributes(getClass(13).getAttributes(star));
                    return b;
                case 14:
                    Feather f = new Feather(parent, game);
                    f.setAttributes(getClass(14).getAttributes(star));
                    return f;
            }
            Potion p2 = new Potion(parent, game, false);
            p2.setAttributes(getClass(7).getAttributes(star));
            return p2;
        }

        /// <summary>
        /// Searches by ID like getClass, but an unknown ID is reported as unlocked (false).
        /// </summary>
        public bool isLocked(int ID)
        {
            foreach (var i in classes)
            {
                if (i.Value.ID == ID)
                {
                    return i.Value.locked;
                }
            }
            return false;
        }

        /// <summary>
        /// One item kind: its display data, its lock state, and a star rating that drives its uses
        /// and power. It implements Unlockable and is handed to the progress manager when its
        /// unlock level is above zero.
        /// </summary>
        public class ItemClass : Unlockable
        {
            public int ID;
            public string name;
            public string description;
            public int power;
            public int uses;
            public int sprite;
            public bool locked;
            public bool upgradeable;
            public bool pickable;
            /// <summary>
            /// Upgrade level. update raises it to at most 3, while loadClassProgress sets whatever
            /// value was saved.
            /// </summary>
            public int star;

            public ItemClass(Game1 game, int ID, int sprite, string name, string description, int unlockLevel, bool upgradeable, bool pickable)
            {
                this.ID = ID;
                this.name = name;
                this.locked = true;
                this.sprite = sprite;
                this.description = description;
                this.upgradeable = upgradeable;
                this.pickable = pickable;
                // Fills uses and power with the star-0 row before any upgrade is applied.
                setAttributes(0);
                star = 0;

                // An unlock level of 0 makes the item available from the start; any higher level
                // leaves it locked and registers it for that level.
                if (unlockLevel > 0)
                {
                    game.utils.progressManager.addUnlockable(unlockLevel, this);
                }
                else
                {
                    locked = false;
                }
            }

            /// <summary>
            /// Returns "???" in place of the name while the item is locked.
            /// </summary>
            public string getName()
            {
                if (!locked)
                {
                    return name;
                }
                return "???";
            }

            public void unlock()
            {
                locked = false;
            }

            #region unlockable implementation

            public int getType()
            {
                // Type code 2, distinct from the 1 that Palette returns.
                return 2;
            }
            public string getUnlockName()
            {
                return name;
            }
            public string getDescription()
            {
                return "find it in dungeon runs";
            }
            public void relock()
            {
                locked = true;
            }

            public int getRelativeID()
            {
                return ID;
            }
            #endregion

            /// <summary>
            /// Returns the (uses, power) pair for this item's ID at the given star, in that order.
            /// For example, ID 8 at star 3 sets p = 2 and u = 4, which gives {4, 2}. An ID or star
            /// with no matching row keeps the default of 1 use and 1 power, as happens for the coin
            /// or ID 14.
            /// </summary>
            public int[] getAttributes(int star)
            {
                int[] res = new int[2];
                int u = 1, p = 1;
                if (ID == 7)
                {
                    //Potion
                    if (star == 0)
                    {
                        p = 2;
                        u = 1;
                    }
                    if (star == 1)
                    {
                        p = 1;
                        u = 2;
                    }
                    if (star == 2)
                    {
                        p = 2;
                        u = 2;
                    }
                    if (star == 3)
                    {
                        p = 3;
                        u = 2;
                    }
                    if (star == 4)
                    {
                        p = 3;
                        u = 4;
                    }
                }
                if (ID == 8)
                {
                    if (star == 0)
                    {
                        p = 1;
                        u = 3;
                    }
                    if (star == 1)
                    {
                        p = 1;
                        u = 4;
                    }
                    if (star == 2)
                    {
                        p = 1;
                        u = 5;
                    }
                    if (star == 3)
                    {
                        p = 2;
                        u = 4;
                    }
                    if (star == 4)
                    {
                        p = 2;
                        u = 6;
                    }
                }
                if (ID == 9)
                {
                    if (star == 0)
                    {
                        p = 3;
                        u = 1;
                    }
                    if (star == 1)
                    {
                        p = 3;
                        u = 2;
                    }
                    if (star == 2)
                    {
                        p = 3;
                        u = 3;
                    }
                    if (star == 3)
                    {
                        p = 4;
                        u = 3;
                    }
                    if (star == 4)
                    {
                        p = 4;
                        u = 4;
                    }
                }
                if (ID == 10)
                {
                    if (star == 0)
                    {
                        p = 1;
                        u = 2;
                    }
                    if (star == 1)
                    {
                        p = 2;
                        u = 2;
                    }
                    if (star == 2)
                    {
                        p = 2;
                        u = 3;
                    }
                    if (star == 3)
                    {
                        p = 3;
                        u = 3;
                    }
                    if (star == 4)
                    {
                        p = 3;
                        u = 5;
                    }
                }
                if (ID == 11)
                {
                    if (star == 0)
                    {
                        p = 1;
                        u = 2;
                    }
                    if (star == 1)
                    {
                        p = 1;
                        u = 3;
                    }
                    if (star == 2)
                    {
                        p = 1;
                        u = 4;
                    }
                    if (star == 3)
                    {
                        p = 1;
                        u = 5;
                    }
                }
                if (ID == 12)
                {
                    //Elixir
                    if (star == 0)
                    {
                        p = 1;
                        u = 1;
                    }
                    if (star == 1)
                    {
                        p = 1;
                        u = 2;
                    }
                    if (star == 2)
                    {
                        p = 1;
                        u = 3;
                    }
                    if (star == 3)
                    {
                        p = 1;
                        u = 4;
                    }
                    if (star == 4)
                    {
                        p = 1;
                        u = 6;
                    }
                }
                if (ID == 13)
                {
                    if (star == 0)
                    {
                        p = 1;
                        u = 1;
                    }
                    if (star == 1)
                    {
                        p = 2;
                        u = 1;
                    }
                    if (star == 2)
                    {
                        p = 3;
                        u = 1;
                    }
                    if (star == 3)
                    {
                        p = 3;
                        u = 2;
                    }
                    if (star == 4)
                    {
                        p = 4;
                        u = 2;
                    }
                }

                // Index 0 holds uses and index 1 holds power, the layout that setAttributes below
                // reads.
                res[0] = u;
                res[1] = p;
                return res;
            }

            /// <summary>
            /// Overwrites only uses and power; the caller is responsible for setting star itself.
            /// </summary>
            public void setAttributes(int star)
            {
                int[] a = getAttributes(star);
                uses = a[0];
                power = a[1];
            }
        }
    }
}
