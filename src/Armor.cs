/*
 * A floor pickup that gives a player one point of armor when collected. setTile adds it to a
 * tile's entity list and starts a hop, update advances the hop each frame, draw follows the tile's
 * position, and collect removes it through trash. After autoPick names a player, the item collects
 * itself once it is past the hop's peak, unless that player's armor is already full.
 */
using EverCrawl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Armor : Entity, Collectable
    {
        private Vector2 pos;
        private Tile parent;

        private AniSprite spr;
        private float jumpSpeed;
        /// <summary>
        /// Height above the tile in pixels: negative while in the air, 0 when resting.
        /// </summary>
        private float zoffset;
        /// <summary>
        /// True after the first landing, so the next landing ends the hop instead of bouncing
        /// again.
        /// </summary>
        private bool bounced;

        private Player pl;
        private bool autopick;

        private Game1 game;

        public Armor(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 8);

            // Runs while the item rises or is off the ground. Trace from jump(): speed -3 gains
            // 0.12 a frame and reaches 0 after 25 frames, about 36 pixels up. It falls back,
            // bounces once with speed -1, then lands with zoffset 0 and a positive speed, which
            // stops this block.
            if (jumpSpeed < 0f || zoffset != 0f)
            {
                jumpSpeed += 0.12f;

                if (autopick && jumpSpeed > 0f)
                {
                    if (!pl.getLife().isMaxArmor())
                    {
                        game.utils.effectManager.addEffect("ITEM_AUTOPICK", new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth() - 0.01f);
                        collect(pl);
                    }
                    else
                    {
                        // With armor full, auto-pick is switched off and the item lands and stays
                        // on its tile.
                        autopick = false;
                    }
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
            pos = parent.getPos();

            if (zoffset != 0f)
            {
                spr.DrawFrame(batch, new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 2);
            }
            else
            {
                spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 2);
            }
            // The shadow stays on the ground at depth 0.85, whatever the item's height.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + Game1.tileSize / 2 + 2), game.utils.itemShadow, Color.White, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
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

        public void collect(Player pl)
        {
            if (!pl.getLife().isMaxArmor())
            {
                pl.getLife().addArmor(1);
                game.utils.snd.playSnd("armor_pickup", "REPLACE");
                trash();
            }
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
            // Cleared so a moved item bounces once again before settling.
            bounced = false;
            jump();
        }
    }
}
