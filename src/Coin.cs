/*
 * A floor pickup worth a set amount of gold, which is given to its constructor. It sits in a
 * tile's entity list, hops when placed through setTile, and animates and draws like the other
 * floor items here. collect adds the gold, plays a sound and leaves the tile. After autoPick names
 * a player, update calls collect once the hop is past its peak, with no capacity check.
 */
using EverCrawl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Coin : Entity, Collectable
    {
        private Vector2 pos;
        private Tile parent;

        private AniSprite spr;
        private float jumpSpeed;
        private float zoffset;
        private bool bounced;

        private int value;

        private Player pl;
        private bool autopick;

        private Game1 game;

        public Coin(Tile parent, int value, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            this.value = value;
            pos = parent.getPos();

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
            bounced = false;
            autopick = false;
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 10);

            // The same hop as the other items: speed -3 rises about 36 pixels over 25 frames,
            // bounces once at speed -1 on the first landing, then rests at zoffset 0.
            if (jumpSpeed < 0f || zoffset != 0f)
            {
                jumpSpeed += 0.12f;

                if (autopick && jumpSpeed > 0f)
                {
                    game.utils.effectManager.addEffect("ITEM_AUTOPICK", new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth() - 0.01f);
                    collect(pl);
                }

                zoffset += jumpSpeed;

                if (zoffset >= 0f)
                {
                    if (bounced)
                    {
                        zoffset = 0;
                    }
                    else
                    {
                        
                        jumpSpeed = -1f;
                        zoffset = -0.01f;
                        bounced = true;
                    }
                }
            }

        }

        public void draw(SpriteBatch batch)
        {
            // Re-read on each draw, so a coin moved to another tile is drawn there.
            pos = parent.getPos();

            if (zoffset != 0f)
            {
                spr.DrawFrame(batch, new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 0);
            }
            else
            {
                spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 0);
            }
            // The shadow stays at ground level and depth 0.85 while the coin is in the air.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + Game1.tileSize / 2+2), game.utils.itemShadow, Color.White, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
        }

        
        public int getValue()
        {
            return value;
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
            jumpSpeed = -3f;
        }

        /// <summary>
        /// Gold is given without any check, and the coin leaves its tile on every call.
        /// </summary>
        public void collect(Player pl)
        {
            pl.changeGold(value);
            game.utils.snd.playSnd("coin_pickup", "REPLACE");
            trash();

        }

        public void autoPick(Player pl)
        {
            this.pl = pl;
            autopick = true;
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            // bounced is not reset here, so once a coin has bounced, a later hop ends at its first
            // landing.
            jump();
        }

    }
}
