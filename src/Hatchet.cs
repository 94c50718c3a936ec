/*
 * An inventory tool that a player picks up, carries, spends and drops, and that also carries a
 * fixed price and name. Its uses and power come from item class 9, or from attribute set 4 of that
 * class when it is built as the super variant. On the floor it hops, animates and draws like other
 * floor items. After pickup it leaves its tile, stops animating and world drawing, and is shown
 * through drawHUD or drawAt instead. Spending a use takes two calls to use: one starts aiming
 * through the player, and one with confirm set consumes it.
 */
using EverCrawl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Hatchet : Entity, Pickable, Buyable
    {
        private Vector2 pos;
        private Tile parent;

        private AniSprite spr;
        private float jumpSpeed;
        private float zoffset;
        private bool bounced;

        private Player player;
        private bool picked;

        private int uses;
        private int power;
        private bool inuse;

        private int value;
        private string name;

        private bool super;

        private Game1 game;

        public Hatchet(Tile parent, Game1 game, bool super = false)
        {
            this.game = game;
            this.parent = parent;
            this.super = super;
            // A null tile is accepted and leaves pos at zero until a tile is set and draw runs.
            if (parent != null)
            {
                pos = parent.getPos();
            }

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));

            bounced = false;
            player = null;
            picked = false;
            inuse = false;

            ItemClasses.ItemClass c = game.utils.itemClasses.getClass(9);

            // Super variants read uses from index 0 and power from index 1 of attribute set 4.
            // This is the same layout that setAttributes expects.
            if (!super)
            {
                uses = c.uses;
                power = c.power;
            }
            else
            {
                uses = c.getAttributes(4)[0];
                power = c.getAttributes(4)[1];
            }

            value = 50;
            name = "hatchet";
        }


        public void update(float elapsed)
        {
            // Carried hatchets freeze their animation; pickup has already reset the frame to 0.
            if (!picked)
            {
                spr.UpdateFrame(elapsed, true, 6, 10);
            }

            if (jumpSpeed < 0f || zoffset != 0f)
            {
                jumpSpeed += 0.12f;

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
            if (!picked)
            {
                pos = parent.getPos();

                if (zoffset != 0f)
                {
                    spr.DrawFrame(batch, new Vector2(pos.X, pos.Y + zoffset), parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 6);
                }
                else
                {
                    spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 6);
                }

                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X+8, pos.Y + Game1.tileSize/2+2), game.utils.itemShadow, Color.White, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.85f);

                if (super)
                {
                    // A super marker drawn near the bottom of the tile. It rises with the hop
                    // through zoffset and is drawn at the tile's row depth.
                    batch.Draw(game.utils.spriteManager.getTexture("SUPER"), new Vector2(pos.X + Game1.tileSize/2-3, pos.Y + Game1.tileSize/2 + 7 + zoffset), null,
                         Color.White, 0.0f, Vector2.Zero, 1, SpriteEffects.None, parent.getRowDepth());

                }
            }
            
            
        }

        public void drawHUD(SpriteBatch batch)
        {
            // Fixed screen coordinates rather than a tile position, at depth 0.9.
            spr.DrawFrame(batch, new Vector2(119, 1), 0.9f, Game1.tileSize, Game1.tileSize, 255, 6);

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
        /// Needs the player set by pickup. Without confirm, it only starts aiming: targets are
        /// gathered, and if there is at least one and the player is not in combat, the player
        /// enters ITEM_SHOOT and inuse is set. Otherwise a denied sound plays and screenshake is
        /// set to 5. With confirm, aiming ends and one use is spent.
        /// </summary>
        public void use(bool confirm = false)
        {
            if (!confirm)
            {
                player.getShootTargets();
                if (player.getTargets().Count > 0 && !player.isInCombat())
                {
                    player.setState("ITEM_SHOOT");
                    inuse = true;
                    game.utils.snd.playSnd("item_active", "REPLACE");
                }
                else
                {
                    game.utils.snd.playSnd("denied", "REPLACE");
                    game.utils.screenshake = 5;
                }
            }
            else
            {
                inuse = false;
                uses--;
                game.utils.snd.playSnd("axe");
                // Only an exact count of 0 triggers removal. For example, 1 use left becomes 0 and
                // removeItem is called on the player.
                if (uses == 0)
                {
                    player.removeItem();
                    // DESTROY ON THE PLAYER, NOT HERE
                }
            }
        }

        public void pickup(Player pl)
        {
            // Leaves the floor and stops any hop, so a later drop starts from rest.
            parent.removeEntity(this);
            player = pl;
            picked = true;
            spr.setFrame(0);
            jumpSpeed = 0f;
            zoffset = 0f;
        }

        public void drop(Tile t)
        {
            parent = t;
            picked = false;
            // Cleared so an aim started before the drop does not carry over.
            inuse = false;
            t.addEntity(this);
            this.jump();
        }

        public int getUses()
        {
            return uses;
        }

        public void addUses(int uses)
        {
            // No upper limit is applied to the count.
            this.uses += uses;
        }
        public int getPower()
        {
            return power;
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }

        public int getValue()
        {
            return value;
        }

        public string getName()
        {
            return name;
        }

        public void drawAt(SpriteBatch batch, Vector2 pos)
        {
            spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 6);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + Game1.tileSize / 2 + 2), game.utils.itemShadow, Color.White, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
        }

        public bool inUse()
        {
            return inuse;
        }

        public void cancel()
        {
            // Ends aiming without spending a use.
            inuse = false;
        }

        public void setAttributes(int[] atts)
        {
            uses = atts[0];
            power = atts[1];
        }

        /// <summary>
        /// Only non-super hatchets report themselves as stackable.
        /// </summary>
        public bool isStackable()
        {
            if (!super)
            {
                return true;
            }
            return false;
        }

        public bool isSuper()
        {
            return super;
        }

    }

}
