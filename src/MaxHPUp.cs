/*
 * A pickup, also offered as a Buyable with a biome-dependent price, that raises the player's
 * maximum life by one up to a cap of 18. It shares the jump, bounce and auto-pick movement of the
 * other item pickups. drawAt lets it be drawn at any screen position without a tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class MaxHPUp : Entity, Collectable, Buyable
    {
        Vector2 pos;
        Tile parent;
        AniSprite spr;
        float jumpSpeed;
        float zoffset;
        bool bounced;
        Player pl;
        bool autopick;
        /// <summary>
        /// Price: 80, 120, 160 or 200 for biomes 0 to 3; any other biome leaves it at 0.
        /// </summary>
        int value;
        string name;
        Game1 game;

        public MaxHPUp(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;

            if (game.dungeon.biome == 0)
                value = 80;
            else if (game.dungeon.biome == 1)
                value = 120;
            else if (game.dungeon.biome == 2)
                value = 160;
            else if (game.dungeon.biome == 3)
                value = 200;

            name = "max hp +";

            // The tile may be null. In that case pos stays at zero and only drawAt and the Buyable
            // getters are usable, because draw, trash and update's auto-pick all read the tile.
            if (parent != null)
                pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 8);

            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += 0.12f;

                // There is no cap check here. collect is called on every falling update of the
                // arc; at 18 max life each call does nothing, so the item lands and stays, with
                // the auto-pick effect added on each of those updates.
                if (autopick && jumpSpeed > 0)
                {
                    game.utils.effectManager.addEffect("ITEM_AUTOPICK", new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth() - 0.01f);
                    collect(pl);
                }

                zoffset += jumpSpeed;

                if (zoffset >= 0)
                {
                    if (bounced)
                        zoffset = 0;
                    else
                    {
                        jumpSpeed = -1;
                        zoffset = -0.01f;
                        bounced = true;
                    }
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();

            if (zoffset != 0)
                spr.DrawFrame(batch, new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 8);
            else
                spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 8);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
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
            jumpSpeed = -3;
        }

        public void collect(Player pl)
        {
            // Example: a max of 17 becomes 18 and the item is removed; at 18, nothing changes.
            if (pl.getLife().getMax() < 18)
            {
                pl.getLife().setMax(pl.getLife().getMax() + 1);
                game.utils.snd.playSnd("max_hp_up");
                trash();
            }
        }

        public void autoPick(Player pl)
        {
            this.pl = pl;
            autopick = true;
        }

        public int getValue()
        {
            return value;
        }

        public string getName()
        {
            return name;
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }

        /// <summary>
        /// Draws at the given position at a fixed depth of 0.7, with the shadow offset the same way
        /// as in draw; the tile is not used.
        /// </summary>
        public void drawAt(SpriteBatch batch, Vector2 pos)
        {
            spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 8);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
        }
    }
}
