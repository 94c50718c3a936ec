/*
 * A pickup that restores two life points, thrown into the air with one small bounce and optionally
 * collected automatically at the top of its arc. jump starts the arc and update integrates it with
 * a fixed gravity step. autoPick makes update call collect once the item starts falling. collect
 * only acts while the player is below maximum life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace EverCrawl
{
    class Health2x : Entity, Collectable
    {
        Vector2 pos;
        Tile parent;
        AniSprite spr;
        float jumpSpeed;
        float zoffset;
        bool bounced;
        Player pl;
        bool autopick;
        Game1 game;

        public Health2x(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
        }

        public void update(float elapsed)
        {
            spr.UpdateFrame(elapsed, true, 6, 8);

            // From jump's -3, speed rises by 0.12 per update and reaches the apex after about 25
            // updates. The first landing relaunches at -1 with zoffset nudged to -0.01 so this
            // branch keeps running. The second landing sets zoffset to 0 with a positive speed,
            // which ends the motion.
            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += 0.12f;

                if (autopick && jumpSpeed > 0)
                {
                    // If the player is already at full life, auto-pick is switched off and the
                    // item lands and stays on its tile.
                    if (!pl.getLife().isMaxLife())
                    {
                        game.utils.effectManager.addEffect("ITEM_AUTOPICK", new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth() - 0.01f);
                        collect(pl);
                    }
                    else
                        autopick = false;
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

            // In flight it sorts with its tile's row; on the ground it uses a fixed depth of 0.7.
            // The shadow ignores zoffset, so it stays on the floor.
            if (zoffset != 0)
                spr.DrawFrame(batch, new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 3);
            else
                spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 3);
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

        /// <summary>
        /// Adds two life and removes the item; at full life nothing happens and the item stays.
        /// </summary>
        public void collect(Player pl)
        {
            if (!pl.getLife().isMaxLife())
            {
                pl.getLife().addLife(2);
                game.utils.snd.playSnd("health_pickup", "REPLACE");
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
            jump();
        }
    }
}
