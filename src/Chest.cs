/*
 * A chest that, once hit by a player, plays its opening animation and then hands out loot on its
 * own tile over later updates. damage moves it from closed (state 0) to opening (1). update
 * finishes the animation, then in state 2 waits 30 updates between each of five auto-picked
 * collectables, before spawning one final item with break effects and settling in state 3. The
 * player passed to damage is kept in pl and handed to every later drop call. draw re-reads the
 * tile's position, so the chest follows its tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Chest : Entity, Targetable
    {
        /// <summary>
        /// Tile the chest sits on; position, row depth, biome and the entity list that receives
        /// spawned loot all come from it.
        /// </summary>
        Tile parent;
        /// <summary>
        /// Optional fixed final reward; when set, it replaces the random loot roll in drop.
        /// </summary>
        Entity dropEntity;
        Vector2 pos;
        /// <summary>
        /// Anchor for the sprite and for the break effects; the constructor's value is overwritten
        /// by the first draw call.
        /// </summary>
        Vector2 drawPos;
        /// <summary>
        /// 0 closed, 1 opening, 2 dispensing, 3 spent; update does nothing in states 0 and 3.
        /// </summary>
        int state;
        AniSprite spr;
        /// <summary>
        /// Countdown, in updates, before the next dispense step.
        /// </summary>
        int idle;
        /// <summary>
        /// Number of collectables handed out so far, from 0 to 5.
        /// </summary>
        int drops;
        /// <summary>
        /// Player who opened the chest, stored by damage and passed to every drop.
        /// </summary>
        Player pl;
        Game1 game;

        public Chest(Tile t, Game1 game, Entity dropEntity = null)
        {
            this.game = game;
            state = 0;

            parent = t;
            pos = t.getPos();
            drawPos = new Vector2(pos.X + 2, pos.Y - 4);
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CHEST"));
            idle = 0;
            drops = 0;

            if (dropEntity != null)
                this.dropEntity = dropEntity;
        }

        public void update(float elapsed)
        {
            if (state == 1)
            {
                spr.UpdateFrame(elapsed, true, 7, 10);

                // Once the animation reports done, the sprite is held on frame 6 so the chest
                // keeps looking open, and a 30-update pause starts before the first drop.
                if (spr.getDone())
                {
                    state = 2;
                    spr.setFrame(6);

                    idle = 30;
                }
            }
            else if (state == 2)
            {
                // Each step costs 30 returning updates plus the one that acts. The six steps (five
                // collectables, then the final drop) therefore take 186 updates after the
                // animation ends.
                if (idle > 0)
                {
                    idle--;
                    return;
                }

                // drops runs 0 to 4 here, giving five collectables; the sixth step takes the else
                // branch.
                if (drops < 5)
                {
                    dropCollectable(pl);
                    idle = 30;
                    drops++;
                }
                else
                {
                    // Final step: shake, break effects at a depth just off the chest's row, and
                    // the crate sound, then the last reward. Moving to state 3 stops any further
                    // dispensing.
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
            // Position is re-read from the tile each frame and the sprite is raised 7 pixels above
            // it, so drawPos and the effects track the tile.
            pos = parent.getPos();
            drawPos.X = pos.X;
            drawPos.Y = pos.Y - 7;

            spr.DrawFrame(batch, drawPos, parent.getRowDepth() + 0.001f, 32, 38);
        }

        /// <summary>
        /// Only the first hit from a player opens the chest: it plays the sound, stores the player
        /// and returns true. Hits without a player, or after opening, return false and change
        /// nothing.
        /// </summary>
        public bool damage(int damage, bool critical, Player pl = null)
        {
            if (pl != null && state == 0)
            {
                game.utils.snd.playSnd("chest_open");
                state = 1;
                this.pl = pl;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rolls 0, 1 or 2, since Next's upper bound is exclusive. Health and armor are given only
        /// when the player is below the matching maximum; otherwise a coin replaces them, so every
        /// roll spawns something. Each item is added to the chest's tile, made to jump and set to
        /// auto-pick toward the player. A null player gives nothing.
        /// </summary>
        protected void dropCollectable(Player pl)
        {
            if (pl != null)
            {
                int r = game.utils.rand.Next(0, 3);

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
        /// Final reward: the fixed dropEntity if one was given, otherwise one roll from 0 up to,
        /// but not including, game.dungeon.maxDropChest. Rolls 0 to 6 each map to an item, and
        /// items gated by biome or by itemClasses.isLocked fall back to dropDefault's potion. Rolls
        /// of 7 or more match no branch and spawn nothing. None of these items auto-pick.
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
                int drop = game.utils.rand.Next(0, game.dungeon.maxDropChest);

                if (drop == 0)
                {
                    Potion c = new Potion(parent, game, false);
                    parent.addEntity(c);
                    c.jump();
                }
                // antidote drop
                else if (drop == 1)
                {
                    // In biome 0 the antidote is swapped for the default potion.
                    if (parent.getBiome() != 0)
                    {
                        Antidote a = new Antidote(parent, game, false);
                        parent.addEntity(a);
                        a.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 2)
                {
                    // Each item class is checked by its class number; a locked class yields the
                    // default potion instead.
                    if (!game.utils.itemClasses.isLocked(8))
                    {
                        Kunai t = new Kunai(parent, game, false);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 3)
                {
                    if (!game.utils.itemClasses.isLocked(9))
                    {
                        Hatchet t = new Hatchet(parent, game, false);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 4)
                {
                    if (!game.utils.itemClasses.isLocked(10))
                    {
                        Gauntlet t = new Gauntlet(parent, game, false);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 5)
                {
                    if (!game.utils.itemClasses.isLocked(12))
                    {
                        Elixir t = new Elixir(parent, game, false);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
                else if (drop == 6)
                {
                    if (!game.utils.itemClasses.isLocked(13))
                    {
                        Bomb t = new Bomb(parent, game, false);
                        parent.addEntity(t);
                        t.jump();
                    }
                    else
                        dropDefault(pl);
                }
            }
        }

        /// <summary>
        /// Fallback reward used whenever a rolled item is unavailable; the player argument is not
        /// read.
        /// </summary>
        protected void dropDefault(Player pl)
        {
            Potion c = new Potion(parent, game, false);
            parent.addEntity(c);
            c.jump();
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public Rectangle getTargetPosition()
        {
            // Tile-sized box at pos. pos is refreshed only by draw, so after setTile the box keeps
            // the old position until the next draw.
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }

        /// <summary>
        /// Empty, because a chest does not hop; the jump call in setTile therefore has no effect.
        /// </summary>
        public void jump()
        {
        }

        /// <summary>
        /// Returns the 0 to 3 state value described on the field.
        /// </summary>
        public int getState()
        {
            return state;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        /// <summary>
        /// Points the chest at t and adds it to t's entity list; it does not remove itself from the
        /// previous tile.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
