/*
 * A locked variant of the chest with richer loot: once a player hits it, it opens, waits 30
 * updates between each of five auto-picked collectables, then breaks and leaves one final item.
 * The collectable roll adds a double-health pickup. The final roll covers ten outcomes, including
 * max-life and full-life items. The opening player stored by damage is handed to every later drop
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class LockedChest : Entity, Targetable
    {
        Tile parent;
        /// <summary>
        /// Optional fixed final reward that skips the ten-way roll.
        /// </summary>
        Entity dropEntity;
        Vector2 pos;
        Vector2 drawPos;
        /// <summary>
        /// 0 closed, 1 opening, 2 dispensing, 3 spent; update acts only in states 1 and 2.
        /// </summary>
        int state;
        AniSprite spr;
        /// <summary>
        /// Updates left before the next dispense step.
        /// </summary>
        int idle;
        /// <summary>
        /// Collectables given so far; the sixth step is the final drop.
        /// </summary>
        int drops;
        Player pl;
        Game1 game;

        public LockedChest(Tile t, Game1 game, Entity dropEntity = null)
        {
            this.game = game;
            state = 0;

            parent = t;
            pos = t.getPos();
            drawPos = new Vector2(pos.X + 2, pos.Y - 4);
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("LOCKED_CHEST"));
            idle = 0;
            drops = 0;

            if (dropEntity != null)
                this.dropEntity = dropEntity;
        }

        public void update(float elapsed)
        {
            if (state == 1)
            {
                spr.UpdateFrame(elapsed, true, 10, 11);

                // When the animation ends, frame 9 is held and a 30-update pause begins. update
                // then spends 31 updates per step, 186 in all for five collectables and the final
                // drop.
                if (spr.getDone())
                {
                    state = 2;
                    spr.setFrame(9);

                    idle = 30;
                }
            }
            else if (state == 2)
            {
                if (idle > 0)
                {
                    idle--;
                    return;
                }

                // drops 0 to 4 give the five collectables.
                if (drops < 5)
                {
                    dropCollectable(pl);
                    idle = 30;
                    drops++;
                }
                else
                {
                    // Break step: shake, effects at a depth just off the chest's row, sound, then
                    // the final reward, then state 3 so dispensing stops.
                    game.utils.screenshake = 10;
		            game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 14, drawPos.Y - 14), parent.getRowDepth() - 0.001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 14, drawPos.Y - 14), parent.getRowDepth() - 0.001f);
                    game.utils.snd.playSnd("crate_break");

                    drop(pl);

                    state = 3;
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            // Re-reads the tile position each frame, so drawPos and the break effects follow the
            // tile; the sprite is raised 7 pixels.
            pos = parent.getPos();
            drawPos.X = pos.X;
            drawPos.Y = pos.Y - 7;

            spr.DrawFrame(batch, drawPos, parent.getRowDepth() + 0.001f, 32, 38);
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            // Hits without a player are ignored, so the drops always have a player to auto-pick
            // into, and so are hits on a chest that is already open or spent.
            if (pl != null && state == 0)
            {
                game.utils.snd.playSnd("chest_open");
                state = 1;
                this.pl = pl;
                return true;
            }

            return false;
        }

        protected void dropCollectable(Player pl)
        {
            if (pl != null)
            {
                // Rolls 0 to 3: coin, health, double health or armor. Both health items need the
                // player below max life, and armor needs them below max armor; otherwise a coin is
                // given, so each roll spawns one auto-picked item. Nothing happens without a
                // player.
                int r = game.utils.rand.Next(0, 4);

                if (r == 0)
                {
                    Coin c = new Coin(parent, 5, game);
                    parent.addEntity(c);
                    c.jump();
                    c.autoPick(pl);
                }
                else if (r == 1)
                {
                    if (!pl.getLife().isMaxLife())
                    {
                        Health c = new Health(parent, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                    else
                    {
                        Coin c = new Coin(parent, 5, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                }
                else if (r == 2)
                {
                    if (!pl.getLife().isMaxLife())
                    {
                        Health2x c = new Health2x(parent, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                    else
                    {
                        Coin c = new Coin(parent, 5, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                }
                else if (r == 3)
                {
                    if (!pl.getLife().isMaxArmor())
                    {
                        Armor c = new Armor(parent, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                    else
                    {
                        Coin c = new Coin(parent, 5, game);
                        parent.addEntity(c);
                        c.jump();
                        c.autoPick(pl);
                    }
                }
            }
        }

        /// <summary>
        /// Final reward: dropEntity if set, otherwise a roll of 0 to 9 in which every result has a
        /// branch, so every roll gives an item. Gated items fall back to dropDefault's potion, and
        /// none of them auto-pick.
        /// </summary>
        protected void drop(Player pl)
        {
            if (dropEntity != null)
            {
                parent.addEntity(dropEntity);
                dropEntity.jump();
            }
            else
            {
                // lootspawns
                int drop = game.utils.rand.Next(0, 10);

                if (drop == 0)
                {
                    Potion c = new Potion(parent, game, true);
                    parent.addEntity(c);
                    c.jump();
                }
                // antidote drop
                else if (drop == 1)
                {
                    // Antidotes are not given in biome 0; the default potion drops instead.
                    if (parent.getBiome() != 0)
                    {
                        Antidote a = new Antidote(parent, game, true);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 2)
                {
                    // The cap is checked on the dungeon's player, not the opener. At 18 or more
                    // max life a potion drops instead, matching the cap in MaxHPUp.collect.
                    if (game.dungeon.getPlayer().getLife().getMax() < 18)
                    {
                        MaxHPUp c = new MaxHPUp(parent, game);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 3)
                {
                    FullHP c = new FullHP(parent, game);
                    parent.addEntity(c);
                    c.jump();
                }
                else if (drop == 4)
                {
                    // Each item class is checked by its number, and locked classes fall back to
                    // the potion. These items get true where the plain chest passes false.
                    if (!game.utils.itemClasses.isLocked(8))
                    {
                        Kunai t = new Kunai(parent, game, true);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 5)
                {
                    if (!game.utils.itemClasses.isLocked(9))
                    {
                        Hatchet a = new Hatchet(parent, game, true);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 6)
                {
                    if (!game.utils.itemClasses.isLocked(10))
                    {
                        Gauntlet a = new Gauntlet(parent, game, true);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 7)
                {
                    if (!game.utils.itemClasses.isLocked(12))
                    {
                        Elixir a = new Elixir(parent, game, true);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 8)
                {
                    if (!game.utils.itemClasses.isLocked(13))
                    {
                        Bomb a = new Bomb(parent, game, true);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 9)
                {
                    if (!game.utils.itemClasses.isLocked(14))
                    {
                        Feather a = new Feather(parent, game);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
            }
        }

        /// <summary>
        /// Shared fallback for unavailable rolls; pl is not read.
        /// </summary>
        protected void dropDefault(Player pl)
        {
            Potion c = new Potion(parent, game, true);
            parent.addEntity(c);
            c.jump();
        }

        public Vector2 getPos()
        {
            return pos;
        }

        /// <summary>
        /// Tile-sized box at pos, which only draw updates.
        /// </summary>
        public Rectangle getTargetPosition()
        {
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }

        /// <summary>
        /// Empty, because locked chests do not hop.
        /// </summary>
        public void jump()
        {
        }

        public int getState()
        {
            return state;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        /// <summary>
        /// Rebinds to t and adds itself to t's entities; jump is a no-op here.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
