/*
 * Runs a four-slot item shop. The constructor stocks slots 0 to 3: a single antidote in tutorial
 * mode, otherwise a random draw in createInventory. activate takes over from the player and sets
 * the player's state, after which update moves a cursor over the four slots plus an exit entry at
 * index 4. Confirming on a slot calls buy, which charges the player and places the item on the
 * tile in that slot's row north of the shop. Confirming on index 4 calls exit, which restores the
 * player's state and drops the player reference. Every inventory entry is cast to Buyable when
 * drawn or bought, so each must implement it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace EverCrawl
{
    public partial class Shop : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private AniSprite shopkeep;
        private AniSprite pointer;
        private AniSprite table;
        private Texture2D sheet;

        /// <summary>
        /// Maps slot index 0 to 3 to the item for sale. A missing key means the slot is empty or
        /// sold out, and buy removes the key after a sale.
        /// </summary>
        Dictionary<int, Entity> inventory;

        /// <summary>
        /// Cursor index: 0 to 3 are item slots and 4 is the exit entry; update keeps it within
        /// 0..4.
        /// </summary>
        int selected;
        /// <summary>
        /// Set by activate and cleared by exit. buy and exit use it, so they need activate to have
        /// run first.
        /// </summary>
        Player pl;
        bool active;
        Font f;

        Game1 game;

        public Shop(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            sheet = game.utils.spriteManager.getTexture("SHOP");
            shopkeep = new AniSprite(Vector2.Zero, sheet);
            pointer = new AniSprite(Vector2.Zero, sheet);
            table = new AniSprite(Vector2.Zero, sheet);
            table.setSameHeight(false);
            pointer.setSameHeight(false);
            if (game.utils.gamemode == "TUTORIAL")
            {
                inventory = new Dictionary<int, Entity>();
                inventory.Add(0, new Antidote(null, game, true));
            }
            else
            {
                createInventory();
            }

            f = new Font();
            active = false;
            selected = 0;
        }

        public void update(float elapsed)
        {
            shopkeep.UpdateFrame(elapsed, true, 4, 10);
            pointer.UpdateFrame(elapsed, true, 4, 10);
            table.UpdateFrame(elapsed, true, 3, 10);

            // Inventory items are updated every frame even while the shop is inactive, so their
            // own animations keep running.
            foreach (KeyValuePair<int, Entity> entry in inventory)
            {
                entry.Value.update(elapsed);
            }

            if (active)
            {
                // The else-if chain handles at most one of down, up and confirm per update call.
                if (game.utils.input.checkInput("NAV_DOWN", false) && selected < 4)
                {
                    game.utils.snd.playSnd("menu_move", "REPLACE");
                    selected += 1;
                }
                else if (game.utils.input.checkInput("NAV_UP", false) && selected > 0)
                {
                    game.utils.snd.playSnd("menu_move", "REPLACE");
                    selected -= 1;
                }
                else if (game.utils.input.checkInput("NAV_OK", false))
                {
                    if (selected == 4)
                    {
                        exit();
                        game.utils.input.trashButtons();
                    }
                    else
                    {
                        buy();
                    }
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            //drawn at 0.8
            batch.Draw(sheet, pos, new Rectangle(0, 89, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            // The shopkeeper sits 0.001 above the row depth used by the table, so the two sort
            // apart.
            shopkeep.DrawFrame(batch, new Vector2(pos.X + 39, pos.Y - 144), parent.getRowDepth() + 0.001f, 48, 48);
            table.DrawFrame(batch, new Vector2(pos.X + 32, pos.Y - 114), parent.getRowDepth(), 64, 41, 255, 48);

            // While active, the pointer moves 32 px per cursor step; for example, selected 2 draws
            // it at pos.Y - 64, on the same row as slot 2's icon.
            if (active)
            {
                //drawn at 0.8
                pointer.DrawFrame(batch, new Vector2(pos.X - 32, pos.Y - 128 + (selected * 32)), 0.8f, 32, 32, 255, 121);
                batch.Draw(sheet, new Vector2(pos.X + 32, pos.Y - 64), new Rectangle(32, 89, 64, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
                // Index 4, the exit entry, shows the panel with no text.
                if (selected < 4)
                {
                    if (inventory.ContainsKey(selected))
                    {
                        f.setTxt(((Buyable)inventory[selected]).getName());
                        // The name is centered on pos.X + 64 by subtracting half its measured
                        // width.
                        f.Draw(batch, new Vector2(pos.X + 64 - (f.getTxtMeasure(game.utils.standardFont)).X / 2, pos.Y - 57), game.utils.standardFont);

                        f.setTxt(((Buyable)inventory[selected]).getValue().ToString());
                        f.Draw(batch, new Vector2(pos.X + 48, pos.Y - 47), game.utils.standardFont);

                        batch.Draw(sheet, new Vector2(pos.X + 74, pos.Y - 47), new Rectangle(160, 89, 7, 8), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.7f);
                    }
                    else
                    {
                        f.setTxt("sold out");
                        f.Draw(batch, new Vector2(pos.X + 64 - (f.getTxtMeasure(game.utils.standardFont)).X / 2, pos.Y - 57), game.utils.standardFont);
                    }
                }
            }

            batch.Draw(sheet, new Vector2(pos.X - 64, pos.Y), new Rectangle(128, 89, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            // Slot icons stack downward from pos.Y - 128, one 32 px row per slot. Slots with no
            // key get the empty-slot frame from the sheet.
            for (int i = 0; i < 4; i += 1)
            {
                if (inventory.ContainsKey(i))
                {
                    ((Buyable)inventory[i]).drawAt(batch, new Vector2(pos.X - 64, pos.Y - 128 + (i * 32)));
                }
                else
                {
                    batch.Draw(sheet, new Vector2(pos.X - 64, pos.Y - 128 + (i * 32)), new Rectangle(96, 89, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
                }
            }
        }

        public void createInventory()
        {
            inventory = new Dictionary<int, Entity>();
            // Name pool: potion, fullhealth and antidote are always present, maxhpup only while
            // the player's max life is below 18, and each other item only when its item class
            // index is unlocked.
            List<string> added = new List<string>();
            added.Add("potion");
            added.Add("fullhealth");
            added.Add("antidote");

            if (game.dungeon.getPlayer().getLife().getMax() < 18)
            {
                added.Add("maxhpup");
            }

            if (!(game.utils.itemClasses.isLocked(8)))
            {
                added.Add("kunai");
            }

            if (!(game.utils.itemClasses.isLocked(9)))
            {
                added.Add("hatchet");
            }

            if (!(game.utils.itemClasses.isLocked(10)))
            {
                added.Add("gauntlet");
            }

            if (!(game.utils.itemClasses.isLocked(12)))
            {
                added.Add("elixir");
            }

            if (!(game.utils.itemClasses.isLocked(13)))
            {
                added.Add("bomb");
            }

            if (!(game.utils.itemClasses.isLocked(14)))
            {
                added.Add("feather");
            }

            // Draws without replacement: each pass picks a random pool entry, stores it under slot
            // i and removes it, so no item appears twice. The pool always holds at least three
            // names, so slots 0 to 2 are always filled. With exactly three names, the loop breaks
            // at i = 3 and slot 3 shows as sold out.
            for (int i = 0; i < 4; i += 1)
            {
                if (added.Count < 1)
                {
                    break;
                }

                // The upper bound of Random.Next is exclusive, so r is always a valid index.
                int r = game.utils.rand.Next(0, added.Count);

                if (added[r] == "potion")
                {
                    inventory.Add(i, new Potion(null, game,true));
                }
                else if (added[r] == "kunai")
                {
                    inventory.Add(i, new Kunai(null, game,true));
                }
                else if (added[r] == "hatchet")
                {
                    inventory.Add(i, new Hatchet(null, game,true));
                }
                else if (added[r] == "gauntlet")
                {
                    inventory.Add(i, new Gauntlet(null, game,true));
                }
                else if (added[r] == "antidote")
                {
                    inventory.Add(i, new Antidote(null, game,true));
                }
                else if (added[r] == "elixir")
                {
                    inventory.Add(i, new Elixir(null, game,true));
                }
                else if (added[r] == "bomb")
                {
                    inventory.Add(i, new Bomb(null, game,true));
                }
                else if (added[r] == "fullhealth")
                {
                    inventory.Add(i, new FullHP(null, game));
                }
                else if (added[r] == "maxhpup")
                {
                    inventory.Add(i, new MaxHPUp(null, game));
                }
                else if (added[r] == "feather")
                {
                    inventory.Add(i, new Feather(null, game));
                }
                // The pick is removed whether or not a branch matched, so the pool shrinks on
                // every pass.
                added.RemoveAt(r);
            }


        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void activate(Player pl)
        {
            this.pl = pl;
            pl.setState("SHOP");
            game.utils.snd.playSnd("shop_enter", 0.5f, 0.0f, 0.0f, "REPLACE", false);
            active = true;

            game.utils.input.trashButtons();
        }

        public void buy()
        {
            if (inventory.ContainsKey(selected))
            {
                // The player can buy when gold is at least the price; an equal amount is enough.
                if (pl.getGold() >= ((Buyable)inventory[selected]).getValue())
                {
                    Tile currentTile = parent;
                    // Walks 4 - selected tiles north of the shop tile; for example, selected 0
                    // walks 4 tiles and selected 3 walks 1. With 32 px rows, that is the same row
                    // offset, pos.Y - 128 + selected * 32, that draw uses for the slot's icon.
                    for (int i = 4; i > selected; i -= 1)
                    {
                        currentTile = currentTile.getNextTile("N");
                    }

                    pl.changeGold(-((Buyable)inventory[selected]).getValue());
                    game.utils.snd.playSnd("shop_buy", "REPLACE");
                    // The item is placed on its tile before its key is removed, so the sold slot
                    // draws as empty from then on.
                    inventory[selected].setTile(currentTile);
                    inventory.Remove(selected);
                }
                else
                {
                    game.utils.snd.playSnd("denied", "REPLACE");

                    // Failed purchases, for lack of gold or on an empty slot, get the denied sound
                    // and a screenshake of 5.
                    game.utils.screenshake = 5;
                }
            }
            else
            {
                game.utils.snd.playSnd("denied", "REPLACE");

                game.utils.screenshake = 5;
            }
        }

        public void exit()
        {
            // Returns the player to IDLE and clears pl, so a later buy or exit needs another
            // activate.
            active = false;
            pl.setState("IDLE");
            pl = null;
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
