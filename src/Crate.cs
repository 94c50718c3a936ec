/*
 * A breakable prop that sits on a tile, takes its sprite from the tile's biome, and when hit
 * spawns either a preset entity or a random drop before removing itself. The constructor fixes the
 * texture, source rectangle and draw offset once. draw re-reads the parent tile's position every
 * frame and caches drawPos, which damage later uses to place its hit effects. damage plays effects
 * and sound, then calls drop and then trash, so anything dropped is added to the tile before the
 * crate leaves it. Most spawned entities are also given a jump.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Crate : Entity, Targetable
    {
        /// <summary>
        /// Tile that owns this crate; drawing depth, spawning drops and removal all go through it.
        /// </summary>
        private Tile parent;
        /// <summary>
        /// Optional preset entity released on break in place of a random drop.
        /// </summary>
        private Entity dropEntity;
        private Texture2D tex;
        private Vector2 pos;
        /// <summary>
        /// Screen position of the sprite, recomputed in each draw and reused by damage for effect
        /// placement, so it reflects the last drawn frame.
        /// </summary>
        private Vector2 drawPos;
        /// <summary>
        /// Per-biome shift from the tile corner to the sprite's top-left; for example, biome 0
        /// draws at (x + 2, y - 4).
        /// </summary>
        private Vector2 drawOffset;
        private Rectangle src;
        private int type;
        private Game1 game;

        /// <summary>
        /// dropEntity stays null unless one is supplied, which sends drop to the random table
        /// instead.
        /// </summary>
        public Crate(Tile t, Game1 game, Entity dropEntity = null)
        {
            this.game = game;
            this.parent = t;
            this.pos = t.getPos();

            if(dropEntity != null)
            {
                this.dropEntity = dropEntity;
            }

            // Biomes 0 to 3 each choose a sheet; any other biome value sets none of tex, src or
            // drawOffset.
            if(t.getBiome() == 0)
            {
                type = 0;
                drawOffset = new Vector2(2, -4);
                tex = game.utils.spriteManager.getTexture("CRATE");
                src = new Rectangle(0, 0, 28, 35);
            }
            else if(t.getBiome() == 1)
            {
                // Next(0, 2) yields 0 or 1, selecting one of two 30-pixel-wide mushroom frames at
                // x = 0 or x = 30.
                int i = game.utils.rand.Next(0, 2);
                type = 1;
                drawOffset = new Vector2(1, -6);
                tex = game.utils.spriteManager.getTexture("MUSHROOM");
                src = new Rectangle(i * 30, 0, 30, 30);
            }
            else if(t.getBiome() == 2)
            {
                type = 2;
                drawOffset = new Vector2(3, -6);
                tex = game.utils.spriteManager.getTexture("CRYSTAL");
                src = new Rectangle(0, 0, 27, 33);
            }
            else if (t.getBiome() == 3)
            {
                type = 3;
                drawOffset = new Vector2(1, -6);
                tex = game.utils.spriteManager.getTexture("VASE");
                src = new Rectangle(0, 0, 30, 34);
            }
        }

        public void update(float elapsed)
        {

        }

        public void draw(SpriteBatch batch)
        {
            // Refreshing from the parent each frame keeps the sprite aligned if the tile's
            // position changes after construction.
            pos = parent.getPos();
            drawPos.X = pos.X + drawOffset.X;
            drawPos.Y = pos.Y + drawOffset.Y;

            // The sprite sorts at the tile row's depth, while the shadow uses a fixed 0.9 depth
            // and the GENERIC sheet's actorShadow region, offset (3, 16) from the tile corner.
            batch.Draw(tex, drawPos, src, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, parent.getRowDepth());
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 3, pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);
        }

        /// <summary>
        /// Any hit breaks the crate regardless of the damage amount or critical flag, and the
        /// method always returns true. Both effects are placed 14 px up and left of drawPos, at the
        /// row depth minus 0.001.
        /// </summary>
        public bool damage(int damage, bool critical, Player pl = null)
        {
            game.utils.screenshake = 5;
            game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 14f, drawPos.Y - 14f), parent.getRowDepth() - 0.001f);
            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 14f, drawPos.Y - 14f), parent.getRowDepth() - 0.001f);
            game.utils.snd.playSnd("crate_break", "REPLACE");
            // The drop is spawned onto parent before the crate removes itself from it; pl, when
            // given, lets pickups be collected immediately.
            drop(pl);
            trash();

            return true;
        }

        protected void drop(Player pl)
        {
            if(dropEntity != null)
            {
                // A preset ShroomHead has its targets reset before it re-enters the tile.
                if (dropEntity is ShroomHead)
                {
                    ((ShroomHead)dropEntity).resetTargets();
                } 
                parent.addEntity(dropEntity);
                dropEntity.jump();
            }
            else
            {
                // Next excludes its upper bound, so results run from 0 to maxDropCrate - 1. With a
                // value of 12, each of the branches 0 to 11 has a 1-in-12 chance. A result above
                // 11 matches no branch and nothing spawns. Coins, health, armor and double health
                // are auto-picked when a player is passed; the other drops only jump out.
                int drop = game.utils.rand.Next(0, game.dungeon.maxDropCrate);

                if (drop == 0)
                {
                    Coin c = new Coin(parent, 5, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                    {
                        c.autoPick(pl);
                    }
                }
                else if (drop == 1)
                {
                    Health c = new Health(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                    {
                        c.autoPick(pl);
                    }
                }
                else if (drop == 2)
                {
                    Armor c = new Armor(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                    {
                        c.autoPick(pl);
                    }
                }
                else if (drop == 3)
                {
                    Potion c = new Potion(parent, game, false);
                    parent.addEntity(c);
                    c.jump();
                }
                else if (drop == 4)
                {
                    // Result 4 spawns the biome's enemy; the biome 1 ShroomHead is added without a
                    // jump.
                    if (parent.getBiome() == 0)
                    {
                        Goblin g = new Goblin(parent, game);
                        parent.addEntity(g);
                        g.jump();
                    }
                    else if (parent.getBiome() == 1)
                    {
                        parent.addEntity(new ShroomHead(parent, game));
                    }
                    else if (parent.getBiome() == 2)
                    {
                        Squid g = new Squid(parent, game);
                        parent.addEntity(g);
                        g.jump();
                    }
                    else if (parent.getBiome() == 3)
                    {
                        Wasp w = new Wasp(parent, game);
                        parent.addEntity(w);
                        w.jump();
                    }
                }
                else if(drop == 5)
                {
                    Health2x c = new Health2x(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                    {
                        c.autoPick(pl);
                    }
                }
                else if(drop == 6) //Antidote
                {
                    // Antidotes never drop in biome 0; that roll becomes a coin through
                    // dropDefault.
                    if(parent.getBiome() != 0)
                    {
                        Antidote c = new Antidote(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
                else if(drop == 7)
                {
                    // Results 7 to 11 check item ids 8, 9, 10, 12 and 13 for kunai, hatchet,
                    // gauntlet, elixir and bomb, and fall back to a coin while the item is locked.
                    if(!game.utils.itemClasses.isLocked(8))
                    {
                        Kunai c = new Kunai(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
                else if(drop == 8)
                {
                    if(!game.utils.itemClasses.isLocked(9))
                    {
                        Hatchet c = new Hatchet(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
                else if(drop == 9)
                {
                    if(!game.utils.itemClasses.isLocked(10))
                    {
                        Gauntlet c = new Gauntlet(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
                else if(drop == 10)
                {
                    if(!game.utils.itemClasses.isLocked(12))
                    {
                        Elixir c = new Elixir(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
                else if(drop == 11)
                {
                    if(!game.utils.itemClasses.isLocked(13))
                    {
                        Bomb c = new Bomb(parent, game, false);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else
                    {
                        dropDefault(pl);
                    }
                }
            }
        }

        /// <summary>
        /// Fallback drop, producing the same coin as result 0, including the auto-pick when a
        /// player is given.
        /// </summary>
        protected void dropDefault(Player pl)
        {
            Coin c = new Coin(parent, 5, game);
            parent.addEntity(c);
            c.jump();
            if (pl != null)
            {
                c.autoPick(pl);
            }
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public Rectangle getTargetPosition()
        {
            // The hit box is one tile square anchored at pos, with coordinates truncated to ints.
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }

        public void jump()
        {

        }

        public void trash()
        {
            // This only detaches the crate from the tile; the parent field still refers to it.
            parent.removeEntity(this);
        }

        /// <summary>
        /// pos is not updated here; draw picks up the new tile's position on its next call.
        /// </summary>
        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
