/*
 * Holds the selectable player classes and runs the class-select screen. init builds one
 * PlayerClass per class and registers the locked ones with the progress manager, load fetches the
 * two character sheets, and update and draw then act on the class stored under the active key. A
 * class goes from locked to unlocked through the progress manager, from unlocked to bought by
 * paying gold here, and then up to three stars, each paid for and each rewriting its stats through
 * setAttributes. Purchases change game.profileGold and save at once, and saveClassProgress and
 * loadClassProgress turn the bought flags and stars into a string and back. init and load must
 * both run before update or draw, which index classes and use the sprites directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace EverCrawl
{
    public class PlayerClasses
    {
        /// <summary>
        /// These constants equal the PlayerClass.ID values used in init, not the dictionary keys:
        /// keys 4, 5 and 6 hold IDs 5, 6 and 4.
        /// </summary>
        public const int FIGHTER = 0;
        public const int ARCHER = 1;
        public const int BERSERKER = 2;
        public const int LANCER = 3;
        public const int THIEF = 4;
        public const int KNIGHT = 5;
        public const int HEALER = 6;

        /// <summary>
        /// Dictionary key of the class shown on the select screen; update, draw and canPlay use it
        /// directly as a key into classes, so it must be one of the keys 0 to 6 or the indexer
        /// throws.
        /// </summary>
        public int active;
        public Dictionary<int, PlayerClass> classes;
        public AniSprite spr;
        public AniSprite sprLocked;
        Vector2 drawPos;
        private Game1 game;
        /// <summary>
        /// Gold price of buying an unlocked class, the same 200 for every class.
        /// </summary>
        int unlockValue;

        public PlayerClasses(Game1 game)
        {
            this.game = game;
            // Where the class sprite is drawn on the select screen, shared by all three draw
            // states.
            drawPos = new Vector2(66, 69);
            unlockValue = 200;
        }

        /// <summary>
        /// Advances both sprite animations, then reacts to the CLASS_UNLOCK input for the active
        /// class. An unlocked but unbought class is bought for unlockValue; otherwise a class below
        /// three stars is upgraded for getUpgradeValue of its current star. Both paths deduct gold,
        /// play a sound and save; a shortfall instead sets a screenshake of 5 and plays the denied
        /// sound, leaving gold and the class untouched.
        /// </summary>
        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 4, 8);
            sprLocked.UpdateFrame(elapsed, true, 4, 8);
            if (!classes[active].locked && !classes[active].bought)
            {
                if (game.utils.input.checkInput("CLASS_UNLOCK"))
                {
                    if (game.profileGold >= unlockValue)
                    {
                        game.profileGold -= unlockValue;
                        game.utils.snd.playSnd("char_unlock");
                        classes[active].bought = true;
                        game.utils.storage.save();
                    }
                    else
                    {
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("denied");
                    }
                    // Returning here keeps a single press from both buying the class and also
                    // upgrading it in the block below within the same frame.
                    return;
                }
            }
            // Upgrade path: star goes up by one per paid press and stops at 3, which is also when
            // draw stops showing a price.
            if (!classes[active].locked && classes[active].star < 3)
            {
                if (game.utils.input.checkInput("CLASS_UNLOCK"))
                {
                    int val = getUpgradeValue(classes[active].star);
                    if (game.profileGold >= val)
                    {
                        game.profileGold -= val;
                        game.utils.snd.playSnd("char_upgrade");
                        classes[active].star++;
                        // The stats only follow the new star once setAttributes runs; for example
                        // a fighter going from star 1 to 2 gets hp 7, startHP 5 and critChance 4.
                        classes[active].setAttributes(classes[active].star);
                        game.utils.storage.save();
                    }
                    else
                    {
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("denied");
                    }
                }
            }
        }

        /// <summary>
        /// Both sheets are drawn with the same frame index, the class ID, so sprLocked shows the
        /// locked look of the same class.
        /// </summary>
        public void load()
        {
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CHARACTERS"));
            sprLocked = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CHARACTERS_LOCKED"));
        }

        /// <summary>
        /// Builds the seven classes under keys 0 to 6 with their ID, name and unlock level. The
        /// fighter has level 0 and so starts unlocked; the others register with the progress
        /// manager at levels 6 to 36 in steps of 6, so this must run once per progress manager,
        /// since a second registration at the same level makes Dictionary.Add throw.
        /// </summary>
        public void init()
        {
            classes = new Dictionary<int, PlayerClass>();
            classes.Add(0, new PlayerClass(game, 0, "fighter", 0));
            classes.Add(1, new PlayerClass(game, 1, "archer", 6));
            classes.Add(2, new PlayerClass(game, 2, "berserker", 12));
            classes.Add(3, new PlayerClass(game, 3, "lancer", 18));
            // Key and ID part ways from here: knight has ID 5, healer ID 6 and thief ID 4, so
            // lookups by ID go through getClass rather than classes[ID].
            classes.Add(4, new PlayerClass(game, 5, "knight", 24));
            classes.Add(5, new PlayerClass(game, 6, "healer", 30));
            classes.Add(6, new PlayerClass(game, 4, "thief", 36));
        }

        /// <summary>
        /// Draws the active class in one of three states: bought shows the sprite, description,
        /// health, attributes, upgrade price and star pips; unlocked but unbought shows the sprite
        /// under an overlay with the unlock price; locked shows only the frame from the locked
        /// sheet.
        /// </summary>
        public void draw(SpriteBatch batch, Font f, Texture2D interfaceSheet)
        {
            PlayerClass c = classes[active];
            int ID = c.ID;
            if (!c.locked && c.bought)
            {
                spr.DrawFrame(batch, drawPos, 0.4f, 48, 48, 255, ID);
                f.setTxt(c.description);
                // Centers the description on x 90 by subtracting half its measured width.
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.standardFont).X / 2, 127), game.utils.standardFont, 0.9f);
                f.setTxt("life");
                f.Draw(batch, new Vector2(48, 136), game.utils.standardFont, 0.9f);
                f.setTxt(c.getHPString());
                // Right-aligns on x 133 by subtracting the full measured width; the attribute
                // values below use the same edge.
                f.Draw(batch, new Vector2(133 - f.getTxtMeasure(game.utils.standardFont).X, 136), game.utils.standardFont, 0.9f);
                // The labels are drawn as one newline-separated string in a single call, while the
                // values are split and drawn line by line so each can be right-aligned; both
                // advance 8 pixels per line, so value n sits beside label n.
                f.setTxt(c.getDrawAttr());
                f.Draw(batch, new Vector2(48, 144), game.utils.standardFont, 0.9f);
                string[] val = c.getDrawAttrVal().Split("\n");
                int baseY = 144;
                int count = 0;
                foreach (string s in val)
                {
                    f.setTxt(s);
                    f.Draw(batch, new Vector2(133 - f.getTxtMeasure(game.utils.standardFont).X, baseY + (8 * count)), game.utils.standardFont, 0.9f);
                    count++;
                }
                // The price badge only shows while another upgrade remains.
                if (c.star < 3)
                {
                    batch.Draw(interfaceSheet, new Vector2(68f, 50f), new Rectangle(0, 350, 44, 14), Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    f.setTxt(getUpgradeValue(c.star).ToString());
                    f.Draw(batch, new Vector2(107 - f.getTxtMeasure(game.utils.standardFont).X, 53), game.utils.standardFont_off, 0.35f);
                }
                // Three pips stacked 11 pixels apart, filled for each star earned and empty for
                // the rest; star 2 gives filled pips at y 66 and 77 and an empty one at 88.
                for (int i = 0; i < 3; i++)
                {
                    if (c.star > i)
                    {
                        batch.Draw(interfaceSheet, new Vector2(35, 66 + (i * 11)), new Rectangle(0, 386, 11, 10), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    }
                    else
                    {
                        batch.Draw(interfaceSheet, new Vector2(35, 66 + (i * 11)), new Rectangle(11, 386, 11, 10), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    }
                }
            }
            else if (!c.locked && !c.bought)
            {
                spr.DrawFrame(batch, drawPos, 0.4f, 48, 48, 255, ID);
                batch.Draw(interfaceSheet, new Vector2(50, 77), new Rectangle(84, 291, 80, 54), Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0.35f);
                batch.Draw(interfaceSheet, new Vector2(68f, 50f), new Rectangle(44, 350, 44, 14), Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                f.setTxt(unlockValue.ToString());
                f.Draw(batch, new Vector2(107 - f.getTxtMeasure(game.utils.standardFont).X, 53), game.utils.standardFont_off, 0.35f);
            }
            else
            {
                sprLocked.DrawFrame(batch, drawPos, 0.4f, 48, 48, 255, ID);
            }
        }

        /// <summary>
        /// Finds a class by its ID rather than its dictionary key by scanning every entry; an ID
        /// that matches none falls back to the class under key 0.
        /// </summary>
        public PlayerClass getClass(int ID)
        {
            foreach (KeyValuePair<int, PlayerClass> kvp in classes)
            {
                if (kvp.Value.ID == ID)
                {
                    return kvp.Value;
                }
            }
            return classes[0];
        }

        /// <summary>
        /// Only a class that is both unlocked and bought can be played.
        /// </summary>
        public bool canPlay()
        {
            if (!classes[active].locked && classes[active].bought)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The value is stored as a dictionary key for classes, not matched against PlayerClass.ID.
        /// </summary>
        public void setActive(int ID)
        {
            active = ID;
        }

        public int getActive()
        {
            return active;
        }

        /// <summary>
        /// Takes the bought flag from every class except ID 0, which stays bought, and clears every
        /// class's star count; locked state is left to the progress manager.
        /// </summary>
        public void resetBought()
        {
            foreach (KeyValuePair<int, PlayerClass> kvp in classes)
            {
                if (kvp.Value.ID != 0)
                {
                    kvp.Value.bought = false;
                }
                kvp.Value.star = 0;
            }
        }

        /// <summary>
        /// Writes one ID/bought/star entry per class joined by '|', then removes the trailing '|'.
        /// bought comes out as bool.ToString's "True" or "False", the form loadClassProgress tests
        /// for. A bought fighter with one star gives "0/True/1".
        /// </summary>
        public string saveClassProgress()
        {
            string progress = "";
            foreach (KeyValuePair<int, PlayerClass> kvp in classes)
            {
                progress += kvp.Value.ID.ToString() + "/" + kvp.Value.bought.ToString() + "/" + kvp.Value.star.ToString() + "|";
            }
            return progress.Remove(progress.Length - 1, 1);
        }


        /// <summary>
        /// Reads the string written by saveClassProgress. Each entry is matched to a class by ID,
        /// not by position, and sets its star and reapplies its stats; bought is only ever set to
        /// true here, so a "False" entry leaves the flag as it was. Every entry needs three
        /// '/'-separated fields with integer ID and star, or int.Parse or the array index throws;
        /// an ID matching no class is skipped.
        /// </summary>
        public void loadClassProgress(string progress)
        {
            string[] charSpecs = progress.Split('|');
            foreach (string s in charSpecs)
            {
                string[] fields = s.Split('/');
                int ID = int.Parse(fields[0]);
                string bought = fields[1];
                int star = int.Parse(fields[2]);
                foreach (KeyValuePair<int, PlayerClass> kvp in classes)
                {
                    if (kvp.Value.ID == ID)
                    {
                        if (bought == "True")
                        {
                            kvp.Value.bought = true;
                        }
                        kvp.Value.star = star;
                        kvp.Value.setAttributes(star);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Price of the next star given the current one: star 0 costs 200, star 1 costs 500, and 2
        /// or anything higher costs 1000.
        /// </summary>
        public int getUpgradeValue(int star)
        {
            if (star == 0) { return 200; } if (star == 1) { return 500; } return 1000;
        }

        /// <summary>
        /// One class's identity, unlock state and stat block. locked is driven by the progress
        /// manager through unlock and relock, bought and star by PlayerClasses, and the stat fields
        /// are overwritten by setAttributes for the current star.
        /// </summary>
        public class PlayerClass : Unlockable
        {
            public int ID;
            public string name;
            public string description;
            public int hp;
            public int startHP;
            public int missChance;
            public int critChance;
            public int dodgeChance;
            public int blockChance;
            public int skillCooldown;
            public int skillDamage;
            public bool locked;
            public bool bought;
            /// <summary>
            /// Upgrade level, 0 to 3; setAttributes and the draw helpers only have entries for
            /// these four values.
            /// </summary>
            public int star;

            /// <summary>
            /// Starts locked and unbought with star 0 stats, except that ID 0 begins bought. A
            /// positive unlockLevel registers the class with the progress manager at that level;
            /// zero or less unlocks it at once.
            /// </summary>
            public PlayerClass(Game1 game, int ID, string name, int unlockLevel)
            {
                this.ID = ID;
                this.name = name;
                locked = true;
                bought = false;
                setAttributes(0);
                star = 0;
                if(ID == 0)
                {
                    bought = true;
                }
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
            /// Hides the name as "???" until the class is unlocked.
            /// </summary>
            public string getName()
            {
                if (locked)
                {
                    return "???";
                }
                return name;
            }

            public int getHP()
            {
                return hp;
            }

            public int getStartHP()
            {
                return startHP;
            }

            /// <summary>
            /// Builds the health string from font glyphs: one '^' per two points of startHP and a
            /// trailing '$' for an odd point, then the bonus up to hp as '{' per two points and '}'
            /// for an odd one. When startHP ends on '$', that glyph becomes '#' and takes one bonus
            /// point first. Example: startHP 5 and hp 8 give "^^$", '#' absorbs one of the three
            /// bonus points, and the remaining two add one '{', giving "^^#{".
            /// </summary>
            public string getHPString()
            {
                string s = "";
                if(startHP % 2 == 0)
                {
                    for (int i = 0; i < startHP / 2; i++)
                    {
                        s += "^";
                    }
                }
                else
                {
                    for (int i = 0; i < (startHP - 1) / 2; i++)
                    {
                        s += "^";
                    }
                    s += '$';
                }
                int bonusHP = hp - startHP;
                if (bonusHP > 0)
                {
                    if (s.Last() == '$')
                    {
                        s = s.Remove(s.Length - 1, 1);
                        s += "#";
                        bonusHP -= 1;
                    }
                    if (bonusHP > 0)
                    {
                        if (bonusHP % 2 == 0)
                        {
                            for (int i = 0; i < bonusHP / 2; i++)
                            {
                                s += "{";
                            }
                        }
                        else
                        {
                            for (int i = 0; i < (bonusHP - 1) / 2; i++)
                            {
                                s += "{";
                            }
                            s += '}';
                        }
                    }
                }
                return s;
            }

            /// <summary>
            /// Same glyph scheme as the bonus part of getHPString, applied to all of hp: hp 7 gives
            /// "{{{}".
            /// </summary>
            public string getMAXHPString()
            {
                string s = "";
                if (hp % 2 == 0)
                {
                    for (int i = 0; i < hp / 2; i++)
                    {
                        s += "{";
                    }
                }
                else
                {
                    for (int i = 0; i < (hp - 1) / 2; i++)
                    {
                        s += "{";
                    }
                    s += '}';
                }
                return s;
            }

            public void unlock()
            {
                locked = false;
            }

            /// <summary>
            /// Fixed type value reported through Unlockable, 0 for every class.
            /// </summary>
            public int getType()
            {
                return 0;
            }

            public string getUnlockName()
            {
                return name + " class";
            }

            public string getDescription()
            {
                return "use in class select screen";
            }

            public void relock()
            {
                locked = true;
            }

            /// <summary>
            /// Reports the class ID to Unlockable callers.
            /// </summary>
            public int getRelativeID()
            {
                return ID;
            }

            /// <summary>
            /// Overwrites the stat fields from a fixed table by ID and star. Every class sets its
            /// description whatever the star; a star outside 0 to 3 leaves the other stats as they
            /// were, except blockChance, which every class but ID 5 sets to 0. skillDamage is only
            /// set for ID 1 and keeps its default of 0 elsewhere. hp is at least startHP in every
            /// entry, so the bonus in getHPString is never negative here.
            /// </summary>
            public void setAttributes(int star)
            {
                if (ID == 0)
                {
                    description = "dependable. strong power attack";
                    if (star == 0)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 10;
                        critChance = 0;
                        dodgeChance = 0;
                        skillCooldown = 40;
                    }
                    else if (star == 1)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 8;
                        critChance = 0;
                        dodgeChance = 2;
                        skillCooldown = 35;
                    }
                    else if (star == 2)
                    {
                        hp = 7;
                        startHP = 5;
                        missChance = 6;
                        critChance = 4;
                        dodgeChance = 4;
                        skillCooldown = 30;
                    }
                    else if (star == 3)
                    {
                        hp = 8;
                        startHP = 6;
                        missChance = 4;
                        critChance = 6;
                        dodgeChance = 8;
                        skillCooldown = 25;
                    }
                    blockChance = 0;
                }
                else if (ID == 1)
                {
                    description = "long range skill attack";
                    if (star == 0)
                    {
                        hp = 4;
                        startHP = 4;
                        missChance = 6;
                        critChance = 0;
                        dodgeChance = 4;
                        skillCooldown = 16;
                        skillDamage = 1;
                    }
                    else if (star == 1)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 6;
                        critChance = 0;
                        dodgeChance = 4;
                        skillCooldown = 14;
                        skillDamage = 1;
                    }
                    else if (star == 2)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 4;
                        critChance = 2;
                        dodgeChance = 6;
                        skillCooldown = 12;
                        skillDamage = 2;
                    }
                    else if (star == 3)
                    {
                        hp = 7;
                        startHP = 7;
                        missChance = 2;
                        critChance = 4;
                        dodgeChance = 8;
                        skillCooldown = 10;
                        skillDamage = 2;
                    }
                    blockChance = 0;
                }
                else if (ID == 2)
                {
                    description = "skill with multiple strikes";
                    if (star == 0)
                    {
                        hp = 4;
                        startHP = 4;
                        missChance = 5;
                        critChance = 6;
                        dodgeChance = 0;
                        skillCooldown = 30;
                    }
                    else if (star == 1)
                    {
                        hp = 4;
                        startHP = 4;
                        missChance = 5;
                        critChance = 8;
                        dodgeChance = 4;
                        skillCooldown = 25;
                    }
                    else if (star == 2)
                    {
                        hp = 5;
                        startHP = 5;
                        missChance = 5;
                        critChance = 10;
                        dodgeChance = 6;
                        skillCooldown = 20;
                    }
                    else if (star == 3)
                    {
                        hp = 6;
                        startHP = 6;
                        missChance = 2;
                        critChance = 12;
                        dodgeChance = 8;
                        skillCooldown = 12;
                    }
                    blockChance = 0;
                }
                else if (ID == 3)
                {
                    description = "hits all adjacent enemies";
                    if (star == 0)
                    {
                        hp = 5;
                        startHP = 4;
                        missChance = 2;
                        critChance = 5;
                        dodgeChance = 5;
                        skillCooldown = 14;
                    }
                    else if (star == 1)
                    {
                        hp = 5;
                        startHP = 4;
                        missChance = 2;
                        critChance = 6;
                        dodgeChance = 5;
                        skillCooldown = 12;
                    }
                    else if (star == 2)
                    {
                        hp = 6;
                        startHP = 5;
                        missChance = 1;
                        critChance = 8;
                        dodgeChance = 8;
                        skillCooldown = 10;
                    }
                    else if (star == 3)
                    {
                        hp = 6;
                        startHP = 6;
                        missChance = 0;
                        critChance = 10;
                        dodgeChance = 8;
                        skillCooldown = 10;
                    }
                    blockChance = 0;
                }
                else if (ID == 4)
                {
                    description = "steals gold!";
                    if (star == 0)
                    {
                        hp = 5;
                        startHP = 4;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 20;
                        skillCooldown = 16;
                    }
                    else if (star == 1)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 20;
                        skillCooldown = 14;
                    }
                    else if (star == 2)
                    {
                        hp = 6;
                        startHP = 5;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 26;
                        skillCooldown = 12;
                    }
                    else if (star == 3)
                    {
                        hp = 7;
                        startHP = 6;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 30;
                        skillCooldown = 10;
                    }
                    blockChance = 0;
                }
                else if (ID == 5)
                {
                    // Block chance only varies for this class: 25, 30, 35 and 40 for stars 0 to 3.
                    description = "chance to block";
                    if (star == 0)
                    {
                        hp = 4;
                        startHP = 3;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 5;
                        skillCooldown = 15;
                        blockChance = 25;
                    }
                    else if (star == 1)
                    {
                        hp = 4;
                        startHP = 4;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 6;
                        skillCooldown = 14;
                        blockChance = 30;
                    }
                    else if (star == 2)
                    {
                        hp = 5;
                        startHP = 4;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 7;
                        skillCooldown = 12;
                        blockChance = 35;
                    }
                    else if (star == 3)
                    {
                        hp = 5;
                        startHP = 5;
                        missChance = 5;
                        critChance = 5;
                        dodgeChance = 8;
                        skillCooldown = 10;
                        blockChance = 40;
                    }
                }
                else if (ID == 6)
                {
                    description = "dmg [ when full health";
                    if (star == 0)
                    {
                        hp = 5;
                        startHP = 3;
                        missChance = 10;
                        critChance = 1;
                        dodgeChance = 1;
                        skillCooldown = 35;
                    }
                    else if (star == 1)
                    {
                        hp = 6;
                        startHP = 4;
                        missChance = 8;
                        critChance = 1;
                        dodgeChance = 1;
                        skillCooldown = 30;
                    }
                    else if (star == 2)
                    {
                        hp = 8;
                        startHP = 5;
                        missChance = 6;
                        critChance = 2;
                        dodgeChance = 2;
                        skillCooldown = 30;
                    }
                    else if (star == 3)
                    {
                        hp = 10;
                        startHP = 6;
                        missChance = 5;
                        critChance = 3;
                        dodgeChance = 3;
                        skillCooldown = 20;
                    }
                    blockChance = 0;
                }
            }

            /// <summary>
            /// Labels for the attribute lines in draw, one per line and always ending with "skill";
            /// only the fighter gains a second, crit line from star 2 on, matching the extra line
            /// getDrawAttrVal returns for it.
            /// </summary>
            public string getDrawAttr()
            {
                string s = "";
                if (ID == 0)
                {
                    s += "miss";
                    if (star >= 2) { s += "\ncrit"; }
                }
                else if (ID == 1)
                {
                    s += "dodge";
                }
                else if (ID == 2)
                {
                    s += "crit";
                }
                else if (ID == 3)
                {
                    s += "miss";
                }
                else if (ID == 4)
                {
                    s += "dodge";
                }
                else if (ID == 5)
                {
                    s += "block";
                }
                else if (ID == 6)
                {
                    s += "dodge";
                }
                s += "\nskill";
                return s;
            }

            /// <summary>
            /// Values matching getDrawAttr line for line, built from glyphs per class and star and
            /// ending with the skill cooldown after '@'. A fighter at star 2 with cooldown 30 gives
            /// "]]", "[" and "@ 30" for miss, crit and skill. A star outside 0 to 3 adds no glyphs,
            /// leaving an empty first line before the cooldown.
            /// </summary>
            public string getDrawAttrVal()
            {
                string s = "";
                if (ID == 0)
                {
                    if (star == 0) { s += "]"; }
                    else if (star == 1) { s += "]"; }
                    else if (star == 2) { s += "]]\n["; }
                    else if (star == 3) { s += "]]\n[["; }
                }
                else if (ID == 1)
                {
                    if (star == 0) { s += "["; }
                    else if (star == 1) { s += "["; }
                    else if (star == 2) { s += "[["; }
                    else if (star == 3) { s += "[["; }
                }
                else if (ID == 2)
                {
                    if (star == 0) { s += "["; }
                    else if (star == 1) { s += "["; }
                    else if (star == 2) { s += "[["; }
                    else if (star == 3) { s += "[["; }
                }
                else if (ID == 3)
                {
                    if (star == 0) { s += "]"; }
                    else if (star == 1) { s += "]]"; }
                    else if (star == 2) { s += "]]"; }
                    else if (star == 3) { s += "]]"; }
                }
                else if (ID == 4)
                {
                    if (star == 0) { s += "[["; }
                    else if (star == 1) { s += "[["; }
                    else if (star == 2) { s += "[["; }
                    else if (star == 3) { s += "[["; }
                }
                else if (ID == 5)
                {
                    if (star == 0) { s += "["; }
                    else if (star == 1) { s += "["; }
                    else if (star == 2) { s += "["; }
                    else if (star == 3) { s += "["; }
                }
                else if (ID == 6)
                {
                    if (star == 0) { s += "["; }
                    else if (star == 1) { s += "["; }
                    else if (star == 2) { s += "["; }
                    else if (star == 3) { s += "["; }
                }
                s += "\n@ " + skillCooldown.ToString();
                return s;
            }
        }
    }
}
